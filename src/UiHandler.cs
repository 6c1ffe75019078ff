/*
 * Drives in-game UI actions. Pause and resume toggle a shared pause flag, the truck's pause state
 * and the mobile controls canvas. Next level raises the unlock count when needed, saves it and
 * loads the menu scene. Retry reloads the current scene. A save-point notice bounces and fades in,
 * then fades out and is reset and hidden.
 */
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

public class UiHandler : UIHandlerBase {
    [SerializeField]
   private Transform savePoint;
    /// <summary>
    /// Keeps the notice's start position, taken in Awake, to put it back after each presentation.
    /// </summary>
    private Vector3 orgPos = Vector3.zero;
    public override void Awake()
    {
        base.Awake();
        // Hides the save-point notice at start, at its own position.
        if (savePoint)
        {
            orgPos = savePoint.localPosition;
            SPPresentFinish();
        }
    }

    public void ShowMenu() {
        UIHandlerBase.Instance.ShowPage(0,.5f);
    }

    public void PauseGame()
    {
        GameManager.isPause = true;
        GameManager.Instance._mainCar.GetComponent<TruckController>().Pause();
        ShowPage(4);
        MobileControls.instance.GetComponent<Canvas>().enabled = false;
    }
    public void ResumeGame()
    {
        ShowPage(0);
        GameManager.isPause = false;
        GameManager.Instance._mainCar.GetComponent<TruckController>().PauseExit();
       

        MobileControls.instance.GetComponent<Canvas>().enabled = true;
    }

    public void NextLevel() {
        // Only completing the highest unlocked level unlocks another: current 2 with 3 unlocked
        // gives 4, while replaying level 0 changes nothing.
        if (LevelSelectionHandler.currentLevel >= LevelSelectionHandler.unlockedLevels - 1) {
            LevelSelectionHandler.unlockedLevels++;
        }
        PlayerPrefs.SetInt(GameEnums.levelsCompleted, LevelSelectionHandler.unlockedLevels);
        // Set before loading because a static value carries over into the menu scene.
        UIHandlerBase.StartPageIndex = 4;
        SceneManager.LoadScene("Menu");
    }
    public void SavePointPresentation()
    {
        // Recaptured here so that SPPresentFinish restores the notice to where it sits now.
        orgPos = savePoint.localPosition;
        savePoint.gameObject.SetActive(true);
        savePoint.GetComponent<Image>().DOFade(1, 0);
        // From() animates from 40 units above back down to the current spot, and its completion
        // starts the fade-out.
        savePoint.DOLocalMoveY(savePoint.localPosition.y + 40, 0.6f).From().SetEase(Ease.InOutBounce).OnComplete(SPPresentOut);
        savePoint.GetComponent<Image>().DOFade(0, 0.6f).From().SetEase(Ease.InOutBounce);
    }
    private void SPPresentOut()
    {
        savePoint.GetComponent<Image>().DOFade(0, 0.3f).SetEase(Ease.InBounce).SetDelay(.5f).OnComplete(SPPresentFinish);
    }
    void SPPresentFinish()
    {
        savePoint.localPosition = orgPos;
        savePoint.gameObject.SetActive(false);
    }
    public void OnlyRetry()
    {
        UIHandlerBase.totalRetrys += 1;
        GameManager.startFromSavePoint = false;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
    public void ExitGame()
    {
        cancelTimer();
        StartCoroutine(ShowRetryPage(0.0f));
    }
}
