/*
 * Crashes the parent truck, then shows the "You crashed" failure.
 */
using UnityEngine;

public class FailChecker : MonoBehaviour
{
    public void Fail()
    {
        transform.parent.GetComponent<TruckController>().Crash();
        UIHandlerBase.Instance.ShowFail("You crashed");
    }
}
