/*
 * Makes a sprite act as a play button over the level grid. Hovering scales it to 1.5 and back with
 * an elastic tween. A tap or mouse-down scrolls the grid, with animation, to the last unlocked
 * level. The layout is found by tag in Awake, before Start wires the handlers.
 */
#region

using MadLevelManager;
using UnityEngine;

#endregion

public class PlayButton : MonoBehaviour {
    MadLevelGridLayout madLevelGridLayout;

    #region Setup

    void Awake() {
        var layoutGameObject = GameObject.FindWithTag("MadLevelGridLayout");
        if (layoutGameObject != null) {
            madLevelGridLayout = layoutGameObject.GetComponent<MadLevelGridLayout>();
        }
    }

    void Start() {
        var sprite = GetComponent<MadSprite>();
        if (sprite != null) {
            // set actions
            sprite.onMouseEnter += delegate(MadSprite s) {
                sprite.AnimScaleTo(Vector3.one * 1.5f, 1f, MadiTween.EaseType.easeOutElastic);
            };
            sprite.onMouseExit += delegate(MadSprite s) {
                sprite.AnimScaleTo(Vector3.one, 1f, MadiTween.EaseType.easeOutElastic);
            };
            MadSprite.Action lookAtLastUnlocked = delegate(MadSprite s) {
                var lastUnlockedLevel = madLevelGridLayout.GetLastUnlockedIcon();
                madLevelGridLayout.LookAtIconAnimate(lastUnlockedLevel);
            };
            // onTap is assigned, replacing any earlier handler, while onMouseDown is added to.
            sprite.onTap = lookAtLastUnlocked;
            sprite.onMouseDown += lookAtLastUnlocked;
        }
    }

    void Update() {}

    #endregion
}
