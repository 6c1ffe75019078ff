/*
 * Starts the game by asking the shared UI handler to show page 4.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Menu : MonoBehaviour {

	void Awake() {
	}

	public void StartGame() {
        UIHandlerBase.Instance.ShowPage(4, 1f);
    }

	void Update() {
	}
}
