/*
 * Tracks a run in static fields that outlive scene reloads. Awake either starts fresh, saving the
 * car's spawn and resetting the score, or, after Continue reloads the scene, moves the car to the
 * saved point. Update sets the score each frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance;
    public static bool isPause;
    public static int Score, stuntFlips, coinsCollected;
    public static GameMode _mode;
    public static bool startFromSavePoint;
    public static Vector3 savedPoint;
    public GameObject _mainCar;
    private Vector3 startPos;

    void Awake()
    {
        Instance = this;
        isPause = false;
        startPos = _mainCar.transform.position;
        if (startFromSavePoint)
        {
            _mainCar.transform.position = savedPoint;
            startFromSavePoint = false;
        }
        else
        {
            savedPoint = startPos;
            Score = 0;
            stuntFlips = 0;
            UIHandlerBase.totalContinues = 0;
        }
    }

    void Update()
    {
        if (isPause)
            return;
        // Score is the straight distance from the build position, even after a resume: a car
        // resumed at the save point (150, 1), with its spawn at (0, 1), scores 150 at once.
        Score = (int)Vector3.Distance(startPos, _mainCar.transform.position);
        UIHandlerBase.Instance.ShowScoreIngame(Score.ToString());
    }

    public void Continue()
    {
        startFromSavePoint = true;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
