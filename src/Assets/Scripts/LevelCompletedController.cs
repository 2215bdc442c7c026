/*
 * Fills the level-completed screen with a title naming the finished level, then at most one of two
 * optional messages. The players-completed line appears only for levels outside both fixed lists,
 * and only when the leaderboard count is positive. The rate objects appear only on the listed rate
 * levels outside demo mode, so the two never show together. The GameController is found by tag in
 * Awake and read in Start, so Start relies on that lookup.
 */
#region

using UnityEngine;
using UnityEngine.UI;

#endregion

public class LevelCompletedController : MonoBehaviour {
    public Text title;
    public Text playersCompleted;
    public GameObject[] rateObjects;

    GameController gameController;

    /// <summary>
    /// Level numbers on which the rate prompt is shown. The same list also suppresses the
    /// players-completed message.
    /// </summary>
    readonly int[] rateLevels = {23, 29, 33, 38, 43, 48, 51, 56, 65, 70, 75, 79, 82, 85, 89, 92, 96};
    /// <summary>
    /// Early levels that never get a players-completed message.
    /// </summary>
    readonly int[] excludedPlayerCompletedLevels = {1, 2, 3, 4};

    #region Setup

    void Awake() {
        var gameControllerGameObject = GameObject.FindWithTag("GameController");
        if (gameControllerGameObject != null) {
            gameController = gameControllerGameObject.GetComponent<GameController>();
        }
    }

    #endregion

    #region Display

    void Start() {
        // A newline splits the title into two lines, e.g. "LEVEL 7" over "COMPLETED!".
        title.text = "LEVEL " + gameController.level.level + "\nCOMPLETED!";

        CheckAndDisplayPlayersCompleted();
        CheckAndDisplayRate();
    }

    void PlaySound() {
        Singleton<MyApplication>.Instance.soundController.PlayLevelCompletedEventSound();
    }

    void CheckAndDisplayPlayersCompleted() {
        var shouldShowPlayerCompleted = false;
        // not in rate levels
        if (System.Array.IndexOf(excludedPlayerCompletedLevels, gameController.level.level) == -1 && System.Array.IndexOf(rateLevels, gameController.level.level) == -1) {
            var playerCount = Singleton<MyApplication>.Instance.leaderboardController.GetPlayerCountForLevel(gameController.level.level);
            if (playerCount > 0) {
                shouldShowPlayerCompleted = true;
                playersCompleted.text = "YOU AND " + playerCount + " PLAYERS\nCOMPLETED THIS LEVEL";
            }
        }

        // The flag is applied in every case, so the text is hidden for excluded levels and for a
        // zero count.
        playersCompleted.gameObject.SetActive(shouldShowPlayerCompleted);
    }

    void CheckAndDisplayRate() {
        var shouldShowRate = false;
        // only in rate levels
        // not in demo
        if (!Singleton<MyApplication>.Instance.isDemo && System.Array.IndexOf(rateLevels, gameController.level.level) != -1) {
            shouldShowRate = true;
        }
        // Every rate object shares the one visibility flag.
        foreach (var rateObject in rateObjects) {
            rateObject.SetActive(shouldShowRate);
        }
    }

    #endregion
}
