/*
 * Shows an animated count of players who completed the levels on the grid page now in view. The
 * text fades in while the count is positive and fades out otherwise. Update watches the layout's
 * page number, and a page change or a leaderboard refresh event calls RefreshCountPlayer. That
 * method reads the count for the last level of the page and sets a speed so the shown number
 * reaches it in half a second. UpdateText then steps currentCount toward the target each frame
 * without overshooting.
 */
#region

using MadLevelManager;
using UnityEngine;
using UnityEngine.UI;

#endregion

public class LevelCompletedCount : MonoBehaviour {
    public MadLevelGridLayout madGridLayout;

    Text text;
    int index;
    int countPlayer;
    float currentCount;
    float countSpeed;

    #region Register/Unregister

    void OnEnable() {
        Singleton<MyApplication>.Instance.leaderboardController.LeaderboardRefreshed += RefreshCountPlayer;
    }
    void OnDisable() {
        // The singleton may already be gone during teardown, in which case the unsubscribe is
        // skipped.
        if (Singleton<MyApplication>.Instance != null) {
            Singleton<MyApplication>.Instance.leaderboardController.LeaderboardRefreshed -= RefreshCountPlayer;
        }
    }

    #endregion

    #region Initialization

    void Awake() {
        text = gameObject.GetComponent<Text>();
    }

    void Start() {
        text.color = new Color(text.color.r, text.color.g, text.color.b, 0);

        if (Singleton<MyApplication>.Instance.leaderboardController.loaded) {
            Singleton<MyApplication>.Instance.leaderboardController.RefreshLeaderboards();
        }
    }

    #endregion

    #region Counting update

    void Update() {
        // index starts at 0, so the first frame on any page other than 0 triggers a refresh.
        if (index != madGridLayout.GetCurrentPageNumber()) {
            index = madGridLayout.GetCurrentPageNumber();
            RefreshCountPlayer();
        }
        UpdateText();
    }

    void UpdateText() {
        if (countPlayer > 0) {
            // Rising counts are capped by Min and falling ones by Max, so currentCount settles
            // exactly on the target and the truncated comparison stops the stepping.
            if ((int)currentCount != countPlayer) {
                currentCount += countSpeed * Time.deltaTime;
                if (countSpeed > 0) {
                    currentCount = Mathf.Min(currentCount, countPlayer);
                } else {
                    currentCount = Mathf.Max(currentCount, countPlayer);
                }
            }

            text.text = (int)currentCount + " PLAYERS\nCOMPLETED THESE LEVELS";

            if (text.color.a < 1) {
                var color = text.color;
                // Alpha rises by 2 per second, so a full fade-in takes half a second; the fade-out
                // below uses the same rate.
                color.a = Mathf.Min(color.a + Time.deltaTime * 2, 1);
                text.color = color;
            }
        } else if (text.color.a > 0) {
            var color = text.color;
            color.a = Mathf.Max(color.a - Time.deltaTime * 2, 0);
            text.color = color;
        }
    }

    void RefreshCountPlayer() {
        if (Singleton<MyApplication>.Instance.leaderboardController.loaded) {

            countPlayer = PlayerCountForIndex(index);

            // The first loaded value is shown at once. Later changes animate: going from 40 to 60
            // gives a speed of 40 per second, which reaches 60 after 0.5 s.
            if (currentCount == 0) {
                currentCount = countPlayer;
            } else {
                countSpeed = (countPlayer - currentCount) / 0.5f;
            }
        }
    }

    int PlayerCountForIndex(int aIndex) {
        // Uses the last level of page aIndex, e.g. page 3 reads level 36. Page 9 would give 108,
        // which is capped at levelsAvailable.
        var level = Mathf.Min(aIndex * 12, Singleton<MyApplication>.Instance.levelsAvailable);

        var count = Singleton<MyApplication>.Instance.leaderboardController.GetPlayerCountForLevel(level);

        return count;
    }

    #endregion
}
