/*
 * Refills the player's fuel when its body enters, then hides the can, so each can works once.
 */
using UnityEngine;

public class FuelCan : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.attachedRigidbody != TruckController.player.rb)
            return;
        TruckController.player.RefillFuel();
        gameObject.SetActive(false);
    }
}
