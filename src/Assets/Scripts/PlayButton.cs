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
        var onSelfClicked = GetComponent<MadSprite>();
        if (onSelfClicked != null) {
            // set actions
            onSelfClicked.onMouseEnter += delegate(MadSprite s) {
                onSelfClicked.AnimScaleTo(Vector3.one * 1.5f, 1f, MadiTween.EaseType.easeOutElastic);
            };
            onSelfClicked.onMouseExit += delegate(MadSprite s) {
                onSelfClicked.AnimScaleTo(Vector3.one, 1f, MadiTween.EaseType.easeOutElastic);
            };
            MadSprite.Action lookAtLastUnlocked = delegate(MadSprite s) {
                var lastUnlockedLevel = madLevelGridLayout.GetLastUnlockedIcon();
                madLevelGridLayout.LookAtIconAnimate(lastUnlockedLevel);
            };
            onSelfClicked.onTap = lookAtLastUnlocked;
            onSelfClicked.onMouseDown += lookAtLastUnlocked;
        }
    }

    void Update() {}

    #endregion
}
