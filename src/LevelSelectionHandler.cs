/*
 * Starts a level from the selection page. A level number above the unlocked count, read from saved
 * progress with 1 as the default, is refused; otherwise the number is stored zero-based, so 1
 * becomes 0, and the level scene loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelSelectionHandler : MonoBehaviour
{
    public static int currentLevel;
    public static int unlockedLevels;

    void Awake()
    {
        unlockedLevels = PlayerPrefs.GetInt(GameEnums.levelsCompleted, 1);
    }

    public void PlayLevel(int level)
    {
        if (level > unlockedLevels)
        {
            Debug.Log("Level " + level + " is locked");
            return;
        }
        currentLevel = level - 1;
        UIHandlerBase.StartPageIndex = 0;
        SceneManager.LoadScene("All Levels");
    }
}
