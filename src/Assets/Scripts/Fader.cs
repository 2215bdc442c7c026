using UnityEngine;
using UnityEngine.SceneManagement;

public class Fader : MonoBehaviour
{
	public Texture2D fadeTexture;		// the texture that will overlay the screen. This can be a black image or a loading graphic
	public float fadeDuration = 0.1f;  	// the fade length in seconds
	public Color color = Color.white;
	public float delay = 0;

	float time = 0;
	int drawDepth = -1000;			// the texture's order in the draw hierarchy: a low number means it renders on top
	int fadeDir = -1;				// the direction to fade: 1 = in, -1 = out

	void OnEnable() {
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }

    void OnDisable() {
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

	void OnGUI()
	{
		// time doubles as the overlay's alpha: 0 leaves the screen clear and 1 covers it
		// completely, so fadeDir 1 (FadeIn) covers the screen.
		GUI.color = new Color(color.r, color.g, color.b, time);	// set the alpha and color
		GUI.depth = drawDepth;						// make the black texture render on top (drawn last)
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeTexture);
	}

	void Update()
	{
		if (delay > 0)
		{
			delay -= Time.deltaTime;
			delay = Mathf.Max(delay, 0);
		}
		else
		{
			// With fadeDuration 0.1 and deltaTime 0.02, alpha moves 0.2 per frame, so a full sweep
			// takes five frames.
			time += fadeDir * (Time.deltaTime / fadeDuration);	// scaled by deltaTime to keep fading constant if the fps changes
	    	time = Mathf.Clamp01(time);						// clamp alpha between 0 and 1
		}
	}

	public float FadeIn()
	{
		fadeDir = 1;
		return fadeDuration;
	}

	public float FadeIn(Color fadeColor)
	{
		color = fadeColor;
		return FadeIn();
	}

	public float FadeOut()     
	{     		
		fadeDir = -1;
		return fadeDuration;
	}

	public float FadeOutAfterDelay(float delay)
	{
		this.delay = delay;
		return FadeOut();
	}

	public void Show() {
		time = 1;
		// A direction of 0 holds the alpha at 1 until FadeIn or FadeOut is called.
		fadeDir = 0;
	}

	private void OnLevelFinishedLoading (Scene scene, LoadSceneMode mode) {
		// A new scene clears an overlay that is still showing, such as the one FadeIn raised
		// before the load.
		if (time > 0) {
			FadeOut();
		}
	}
}
