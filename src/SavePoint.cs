/*
 * When the player's body passes, saves this trigger's position as the restart point and shows the
 * save notice.
 */
using UnityEngine;

public class SavePoint : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.attachedRigidbody != TruckController.player.rb)
            return;
        GameManager.savedPoint = transform.position;
        ((UiHandler)UIHandlerBase.Instance).SavePointPresentation();
    }
}
