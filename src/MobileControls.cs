/*
 * Holds the pedal and lean values that buttons set, for others to read through the getters and the
 * static instance. Fuel is shown on the UI bar as a share of 100, so fuel 50 fills the bar to 0.5.
 */
using UnityEngine;

public class MobileControls : MonoBehaviour
{
    public static MobileControls instance;
    private float acc, lean;

    void Awake()
    {
        instance = this;
    }

    public float GetAcc()
    {
        return acc;
    }

    public float GetLean()
    {
        return lean;
    }

    public void SetAcc(float value)
    {
        acc = value;
    }

    public void SetLean(float value)
    {
        lean = value;
    }

    public void SetPlayerFuelGUI(float fuel)
    {
        UIHandlerBase.Instance.fuelLevelImg.fillAmount = fuel / 100;
    }

    public void ShowOutofFuelUI()
    {
        UIHandlerBase.Instance.ShowFail("Out of fuel");
    }
}
