// Stand-in for the ad and leaderboard service: the members UIHandlerBase calls. Its instance is set only where a
// scene holds one, and a reward video reports no reward.
using UnityEngine;

public class AdManager : MonoBehaviour
{
    public enum PageType { InGame, Menu, LF, LvlSelection, LC, PreLF, Upgrade }
    public delegate void RewardVideoCallback(bool result);
    public static AdManager instance;

    void Awake() => instance = this;
    public void HideLCMoreGames() { }
    public void ShowLCMoreGames() { }
    public void RunActions(PageType page, int value, int score) { }
    public void SubmitScore(int score) { }
    public void ShowRewardVideoWithCallback(RewardVideoCallback callback) => callback(false);
}
