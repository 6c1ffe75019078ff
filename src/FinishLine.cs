/*
 * Finishes the race when the player's body enters. Setting isPause blocks a second finish, and the
 * complete page and the scores are then shown.
 */
using UnityEngine;

public class FinishLine : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D other)
    {
        if (GameManager.isPause || other.attachedRigidbody != TruckController.player.rb)
            return;
        GameManager.isPause = true;
        TruckController.player.FinishRace();
        LevelHandler.finisheffects.SetActive(true);
        UIHandlerBase.Instance.ShowPage(2);
        UIHandlerBase.Instance.ShowScores();
    }
}
