/*
 * Loads the level-select scene by name right away, with no fade.
 */
#region

using UnityEngine;

#endregion

public class NavigationController : MonoBehaviour {
    #region Movement

    public void GoToLevelSelect() {
        MadLevelManager.MadLevel.LoadLevelByName("Level Select");
    }

    #endregion
}
