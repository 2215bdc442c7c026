/*
 * Fills the screen shown after a group of twelve levels. The title names the finished range, and
 * two block images and a next marker are colored from the groups of the current and next level.
 * Groups 1 to 4 tint a block with their color, while later groups use dark gray and, for the next
 * level, color the next marker instead. Hint objects are hidden unless a hint was earned, and
 * after level 100 they and the inner block are always hidden.
 */
#region

using UnityEngine;
using UnityEngine.UI;

#endregion

public class PackageCompletedController : MonoBehaviour {
    public Text title;
    public Image blockOut;
    public Image blockIn;
    public Image next;
    public GameObject[] hintObjects;

    GameController gameController;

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
        var currentLevel = gameController.level;
        var nextLevel = new Level(currentLevel.level + 1);

        // Assumes the current level ends a group, so level 24 gives 13-24. Level 100 ends a short
        // final group and is set to read 97-100.
        var firstLevelOfCompleted = currentLevel.level - 11;
        if (currentLevel.level == 100) {
            firstLevelOfCompleted = 97;
        }

        title.text = "LEVELS " + firstLevelOfCompleted + "-" + currentLevel.level + "\nCOMPLETED!";

        // Starting from the images' own colors leaves the next marker unchanged when the next
        // level is in groups 1 to 4.
        var currentBlockOutColor = blockOut.color;
        var currentBlockInColor = blockIn.color;
        var currentNextColor = next.color;
        // color for block level 1
        if (currentLevel.GetGroup() <= 4) {
            currentBlockOutColor = currentLevel.GetColorForGroup();
        } else {
            // Later groups use a gray of 50, darker than the 70 used on the select-grid icons.
            currentBlockOutColor = new Color(50 / 255.0f, 50.0f / 255.0f, 50 / 255.0f);
        }
        // color for block level 2
        if (nextLevel.GetGroup() <= 4) {
            currentBlockInColor = nextLevel.GetColorForGroup();
        } else {
            currentBlockInColor = new Color(50 / 255.0f, 50.0f / 255.0f, 50 / 255.0f);
            // color for next number 
            currentNextColor = nextLevel.GetColorForGroup();
        }
        // save alpha
        currentBlockOutColor.a = blockOut.color.a;
        currentBlockInColor.a = blockIn.color.a;
        currentNextColor.a = next.color.a;
        // set color
        blockOut.color = currentBlockOutColor;
        blockIn.color = currentBlockInColor;
        next.color = currentNextColor;

        if (!gameController.earnedHintForCurrentLevel) {
            foreach (var hintObject in hintObjects) {
                hintObject.SetActive(false);
            }
        }

        // Level 100 has no following level, so the hints and the inner block are hidden whether or
        // not a hint was earned.
        if (currentLevel.level == 100) {
            foreach (var hintObject in hintObjects) {
                hintObject.SetActive(false);
            }
            blockIn.gameObject.SetActive(false);
        }
    }

    void PlayLevelCompletedSound() {
        Singleton<MyApplication>.Instance.soundController.PlayLevelCompletedEventSound();
    }

    void PlayMoveSound() {
        Singleton<MyApplication>.Instance.soundController.PlayMoveSound();
    }

    void PlayHitSound() {
        Singleton<MyApplication>.Instance.soundController.PlayHitSound();
    }

    void PlayHintSound() {
        // The hint sound plays only when a hint was earned for this level, matching the hint
        // objects left visible.
        if (gameController.earnedHintForCurrentLevel) {
            Singleton<MyApplication>.Instance.soundController.PlayHintSound();
        }
    }

    #endregion
}
