/*
 * Shows the on or off sprite for the shared sound setting and flips that setting when tapped.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundButton : MonoBehaviour {

    private Image image;
    public Sprite onImage;
    public Sprite offImage;

    void Awake() {
        // The Image is cached in Awake so that Refresh in Start can use it.
        image = gameObject.GetComponent<Image> ();
    }

	void Start () {
        Refresh ();
    }

    private void Refresh() {
        if (Singleton<MyApplication>.Instance.soundController.IsSoundEnabled()) {
            image.sprite = onImage;
        } else {
            image.sprite = offImage;
        }
    }

    public void Toogle() {
        // Refreshing after the toggle makes the sprite match the new state.
        Singleton<MyApplication>.Instance.soundController.ToggleSound ();
        Refresh ();
    }
}
