/*
 * Activates only the level object indexed by the shared current level and hides all the others,
 * then caches the finish-effects object in a static field and hides it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class LevelHandler : MonoBehaviour {

    [SerializeField]
    GameObject[] allLevels;
    [SerializeField] bool isTesting;
	[SerializeField] int testingLevel;
	public static GameObject finisheffects;
	void Awake () {
		if(isTesting){
			// Test level numbers count from one, so 3 selects index 2.
			LevelSelectionHandler.currentLevel = (testingLevel-1);
		}
        foreach(GameObject o in allLevels)
        {
            o.SetActive(false);
        }
        allLevels[LevelSelectionHandler.currentLevel].SetActive(true);
		
		finisheffects = GameObject.Find ("FinishEffects");
		finisheffects.SetActive (false);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
