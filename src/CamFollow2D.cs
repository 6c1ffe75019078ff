/*
 * Keeps the camera's x and y on the player truck every frame, holding its own z, until StopCam
 * freezes it.
 */
using UnityEngine;

public class CamFollow2D : MonoBehaviour
{
    public static CamFollow2D instance;
    private bool stopped;

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if (stopped || !TruckController.player)
            return;
        Vector3 p = TruckController.player.transform.position;
        transform.position = new Vector3(p.x, p.y, transform.position.z);
    }

    public void StopCam()
    {
        stopped = true;
    }
}
