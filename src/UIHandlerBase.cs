/*
 * Runs a page-based UI in which one page from a serialized array is shown at a time. ShowPage
 * starts a coroutine that hides the active pages, waits, shows the chosen page, and then picks
 * background music and ad actions from the page index and whether the scene is "All Levels". Fail
 * either opens the continue page (3), with a countdown run in Update, or opens the retry page (1)
 * through ShowRetryPage. Static counters and StartPageIndex keep their values across scene loads,
 * so Retry and GoMenu set StartPageIndex before loading "Menu" and Start opens it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Serializable, so Unity draws it as a nested block in the Inspector, with the defaults shown
/// below.
/// </summary>
[System.Serializable]
public class UiElementSet
{
    public Transform[] elements;
    public float Delay;
    public float distance = 500f;
    public float time = 0.4f;
    public float elementsDelay = 0.01f;
    public bool needFade = true;
}

public class UIHandlerBase : MonoBehaviour
{
    [SerializeField] public GameObject ingameObj;
    [SerializeField] public GameObject helpIngame;
    [SerializeField] public GameObject challengeGameObj;
	public Text levelTxt;
    public Text ingameDetail;

    [SerializeField] public GameObject[] giftButtons;
    [SerializeField] public GameObject[] giftButtonsChMode;
    /// <summary>
    /// Static, so it keeps its value across SceneManager.LoadScene. Retry and GoMenu write it just
    /// before reloading, and Start reads it.
    /// </summary>
    [SerializeField] public static int StartPageIndex;

    [SerializeField] public Button challengeBtn;
    [SerializeField] public Button avatarBtn;

	[SerializeField] public Button pauseButton;
	[SerializeField] private SoundManager _soundManager;

	[SerializeField] public Image fuelLevelImg;

    [SerializeField]
    private Button testVideoButton;
    [SerializeField]
    private GameObject[] pages;
    [SerializeField]
    public Text[] textfields;
    public Text lfTitle;
    public Text lcTitle;

    [SerializeField]
    private Image failtimer;
    [SerializeField]
    private Text timerTxt;
    public static int totalContinues = 0;
    public static int totalFails = 0;
    private bool startTimer = false;
    [SerializeField]
    private Button continueBtn;
    /// <summary>
    /// Countdown value in seconds. It starts at 4 but is drawn against 5, so the fill image begins
    /// at 0.8 rather than full.
    /// </summary>
    private float timerVal = 4;
    [SerializeField] private Text _retryText;
    public static int totalRetrys = 0;
    public static int skinIndex;

    public static GameManager _Manager;

    [SerializeField] private GameObject sounOn;
    [SerializeField] private GameObject soundOff;
    [SerializeField] private Text failTxt;
    [SerializeField] private Text coinTxt;
		
    public static UIHandlerBase Instance = null;

    public virtual void Awake()
    {
        // The most recent Awake wins, so after a scene load Instance points to the new scene's
        // handler.
        Instance = this;
        CheckSoundBtn();
        
    }

    void Start()
    {
        Debug.Log(" StartPageIndex "+StartPageIndex);
        // Opens the page chosen before the last scene load, which is 0 on a first launch because
        // the static defaults to zero.
        ShowPage(StartPageIndex);
        if(SceneManager.GetActiveScene().name == "All Levels")
        {
            testVideoButton.gameObject.SetActive(false);
        }

        int pic = PlayerPrefs.GetInt(GameEnums.ProfilePic,0);
    }

    public void ShowPage(int index,float delay=0)
    {
        // Callers that pass only an index bind to the one-argument overload below. Both overloads
        // run the same coroutine.
        StartCoroutine(ShowPageFun(index,delay));
    }

    public void ShowPage(int index)
    {
        StartCoroutine(ShowPageFun(index,0));
    }

    IEnumerator ShowPageFun(int index , float _delay)
    {
        // Every active page is hidden first. Pages with a UIBase are handed to its
        // TweenOutAllElements, and the rest are deactivated at once.
        foreach (GameObject obj in pages)
        {
            if((obj!=null)	&& (obj.activeSelf))
            {
                if(obj.GetComponent<UIBase>())
                {
                    obj.GetComponent<UIBase>().TweenOutAllElements();
                }
                else
                {
                    obj.SetActive(false);
                }
            }
        }

        // This wait separates the old page's exit from the new page's appearance. Fail uses a
        // 1-second wait so the continue page shows after the crash.
        yield return new WaitForSeconds(_delay);

        // The index is not range-checked, so an index past the end of pages throws here.
        if(pages[index]!=null) pages[index].SetActive(true);

        Debug.Log("page Index "+index);

        if(AdManager.instance)  AdManager.instance.HideLCMoreGames();

        // Returning to the menu's page 0 gives the next run a fresh set of three continues.
        if(index == 0 && SceneManager.GetActiveScene().name != "All Levels")
        {
            totalContinues = 0;
        }

        
        // Page 0 plays track 0, and the ad page type depends on the scene: InGame for "All
        // Levels", Menu otherwise.
        if( index == 0 )
        {
			_soundManager.PlayBgOf(0,true);
            if(SceneManager.GetActiveScene().name == "All Levels")
            {
                if(AdManager.instance)  AdManager.instance.RunActions(AdManager.PageType.InGame,  1 ,0);
            }
            else
            {
                if(AdManager.instance)  AdManager.instance.RunActions(AdManager.PageType.Menu,  1 ,0);
            }
        }
        else if(index == 1)
        {
            if(SceneManager.GetActiveScene().name == "All Levels")
            {
                // currentLevel is zero-based, so level index 4 displays as "Level 5".
                lfTitle.text = "Level " + (LevelSelectionHandler.currentLevel + 1);
                _soundManager.PlayBgOf(1, false);
                if(AdManager.instance)  AdManager.instance.RunActions(AdManager.PageType.LF,  totalFails , PlayerPrefs.GetInt(GameEnums.bestScore) );
                if(AdManager.instance)  AdManager.instance.ShowLCMoreGames();
            }
            else
            {
			    _soundManager.PlayBgOf(1,true);
            }
        }
        else if(index == 4)
        {
            if(SceneManager.GetActiveScene().name == "All Levels")
            {
            }
            else
            {
                _soundManager.PlayBgOf(1,false);
                if(AdManager.instance)  AdManager.instance.RunActions(AdManager.PageType.LvlSelection,  totalFails , PlayerPrefs.GetInt(GameEnums.bestScore) );
            }
        }
        else if( index == 2)
        {
            if(SceneManager.GetActiveScene().name == "All Levels")
            {
                lcTitle.text = "Level " + (LevelSelectionHandler.currentLevel + 1);
                if(AdManager.instance)  
                {
                    Debug.Log("unlocked "+LevelSelectionHandler.currentLevel);
                    // Passes the one-based number of the level just completed, matching the title
                    // above.
                    AdManager.instance.RunActions(AdManager.PageType.LC,  LevelSelectionHandler.currentLevel + 1  ,0);
                    AdManager.instance.ShowLCMoreGames();
                }
                _soundManager.PlayBgOf(2,false);
            }
        }
        else if( index == 3)
        {
            if(SceneManager.GetActiveScene().name == "All Levels")
            {
                if(AdManager.instance)  
                {
                    AdManager.instance.RunActions(AdManager.PageType.PreLF,  1  ,0);
                }
                _soundManager.PlayBgOf(3,false);
            }
        }
        else if( index == 5)
        {
            if(SceneManager.GetActiveScene().name == "All Levels")
            {
                if(AdManager.instance)  
                {
                    AdManager.instance.RunActions(AdManager.PageType.LF,  totalFails , PlayerPrefs.GetInt(GameEnums.bestScore) );
                    AdManager.instance.ShowLCMoreGames();
                }
            }
            else
            {
                if(AdManager.instance)  AdManager.instance.RunActions(AdManager.PageType.Upgrade,  totalFails , PlayerPrefs.GetInt(GameEnums.bestScore) );
            }
        }
        else if( index == 8)
        {
        }




    }

    public void StartGame()
    {
    }

    public void PauseGame()
    {
        GameManager.isPause = true;
        ShowPage(4);
    }

    public void ResumeGame()
    {
        GameManager.isPause = false;
        ShowPage(0);
    }

    public void Fail()
    {
        Debug.Log("Fail "+GameManager.Score);

		// Hides the on-screen controls so they can't be used while the fail or continue pages are
		// up.
		MobileControls.instance.GetComponent<Canvas>().enabled = false;
        if(GameManager._mode == GameMode.challenge)
        {
            // Challenge mode never offers a continue and goes to the retry page after 1 second.
            StartCoroutine(ShowRetryPage(1));
        }
        else
        {
            // Each run allows three continues, since totalContinues only resets when a new run
            // starts. The countdown starts now, one second before the continue page appears.
            if(totalContinues < 3)
            {
                startTimer = true;
                ShowPage(3,1);
            }
            else
            {
                StartCoroutine(ShowRetryPage(1));
            }
        }
    }




    public void ShowScores()
    {
        // The raw score is written before it is multiplied, and the animation below then counts up
        // to the multiplied value in the same field.
        textfields[1].text   = GameManager.Score + string.Empty;
        // The multiplier is flips plus one. For example, score 120 with 2 flips becomes 360, and
        // with 0 flips the score stays 120.
        GameManager.Score *= (GameManager.stuntFlips + 1);
        // Each ValueTo tween runs for 2 seconds after a 0.5-second delay and calls the named
        // private method on this object with each value.
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", GameManager.Score,"onupdate","OnUpdateVal","time",2,"delay",0.5f));
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", GameManager.stuntFlips,"onupdate","OnFlipUpdate","time",2,"delay",0.5f));
        // Coins come only from flips: 2 flips give 250 × 3 = 750, added to the store straight away
        // while the text animates.
        GameManager.coinsCollected = 250 * (GameManager.stuntFlips + 1);
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", GameManager.coinsCollected,"onupdate","OnUpdateCash","time",2,"delay",0.5f));
        StoreManager.AddCoins( GameManager.coinsCollected,false);
        // The check uses the multiplied score, so the saved best score and the submitted score
        // include the flip bonus.
        if(GameManager.Score > PlayerPrefs.GetInt(GameEnums.bestScore))
        {
            PlayerPrefs.SetInt(GameEnums.bestScore,GameManager.Score);
            if(AdManager.instance)  AdManager.instance.SubmitScore(PlayerPrefs.GetInt(GameEnums.bestScore));
        }
    }


    private void OnUpdateCash(int val){
        textfields[3].text =   val.ToString();
    }

    private void OnFlipUpdate(int val){
        textfields[2].text  ="X"+val;
    }

    private void OnUpdateVal(int val){
        textfields[1].text  =  val + string.Empty;
    }


    /// <summary>
    /// Resets the countdown to 4 for the next continue prompt and stops Update from advancing it.
    /// </summary>
    public void cancelTimer()
    {
        startTimer = false;
        timerVal = 4f;
    }

    void Update ()
    {
        if(startTimer)
        {
             
            // With timerVal at 2.6, the fill is 0.52 and the text shows "3". Negative values are
            // clamped, so the text stays at "0" during the final two seconds.
            timerVal -= Time.deltaTime;
            failtimer.fillAmount = timerVal/5;
            int val = Mathf.RoundToInt(timerVal);
            val = Mathf.Clamp(val,0,10);
            timerTxt.text = val.ToString();
            if(timerVal<=0)
            {
                // After zero the page stays up, but continuing is no longer possible.
                continueBtn.interactable = false;
            }
            // Past -2, about 6 seconds after Fail, the timer stops and the retry page opens with
            // no extra delay.
            if(timerVal <= -2)
            {
                startTimer = false;
                // Clears any Fail call still pending through Invoke on this behaviour so it cannot
                // fire again after the retry page opens.
                CancelInvoke("Fail");
                StartCoroutine(ShowRetryPage(0));
            }
        }

    }

    /// <summary>
    /// delay is the wait in seconds. totalFails is static, so it keeps counting across scene loads
    /// and is passed to the ad actions.
    /// </summary>
    public IEnumerator ShowRetryPage(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Counted here rather than in Fail, so a fail followed by a continue does not add to
        // totalFails.
        totalFails += 1;
         
        // In challenge mode the button reads "Retry", and otherwise it reads "Next".
        _retryText.text = GameManager._mode == GameMode.challenge ? "Retry":"Next";
        Debug.Log("ShowRetryPage ");
        ShowPage(1);
    }

    public void VideoContinue()
    {
        if (AdManager.instance)
        {
            // The game continues only if the reward callback reports success. Without an AdManager
            // it continues straight away.
            AdManager.instance.ShowRewardVideoWithCallback(new AdManager.RewardVideoCallback((bool result) =>
            {
                if (result)
                    ContinueGame();
            }));
        }
        else
        {
            ContinueGame();
        }
    }

    public void ContinueGame()
    {
        Debug.Log("Continue Game ");
        // Uses up one of the continues that Fail checks against its limit of three.
        totalContinues += 1;
        cancelTimer();
        // The timer is cancelled before GameManager takes over, so Update cannot open the retry
        // page during the resumed run.
        GameManager.Instance.Continue();
    }

    public void Retry()
    {
        // Reloads "Menu" and asks the next scene's Start to open page 5.
        StartPageIndex = 5;
        totalRetrys += 1;
        SceneManager.LoadScene("Menu");
    }

    public void GoMenu()
    {
        StartPageIndex = 0;
        SceneManager.LoadScene("Menu");
    }

    public void ShowScoreIngame(string str)
    {
        textfields[0].text =   str;
    }

    public void SoundOn ()
    {
        SoundManager.obj.EnableSounds();
        SoundManager.obj.EnableMusic();
        CheckSoundBtn();

    }

    public void SoundOff ()
    {
        SoundManager.obj.DisableMusic();
        SoundManager.obj.DisableSounds();
        CheckSoundBtn();
    }

    void CheckSoundBtn () 
    {
        // The two buttons are always opposites, both driven by SoundManager's mute flag after each
        // change.
        sounOn.SetActive (!SoundManager.ismutesound);
        soundOff.SetActive (SoundManager.ismutesound);

    }

    public void ShowFail(string str)
    {
        // Fail runs first, so failTxt is set while the page switch is still waiting on its delay.
        Fail();
        failTxt.text = str;
    }
		
}
