/*
 * A floor tile that flashes a lightened form of a given colour and fades back to white over 0.7
 * seconds.
 */
using UnityEngine;

public class BoardFloor : MonoBehaviour 
{
	public BoardPosition boardPosition;

	private SpriteRenderer spriteRenderer;

	private const float animationDuration = 0.7f;
	private bool animating;
	private float animationTime;
	private Color animationColor;

	public BoardFloor()
	{
	}

	void Awake ()
	{
		boardPosition = gameObject.GetComponent<BoardPosition>();
		spriteRenderer = GetComponent<SpriteRenderer>();
	}

	void Update ()
	{
		UpdateColorAnimation();
	}

	public void AnimateToColor(Color color)
	{
		animating = true;
		// Each channel is lightened as (c+1)/1.4. For example, a 0 channel becomes about 0.71 and
		// a 0.4 channel becomes 1.0.
		animationColor = new Color((color.r + 1) / 1.4f, (color.g + 1) / 1.4f, (color.b + 1) / 1.4f);
		spriteRenderer.color = animationColor;
		animationTime = animationDuration;
	}

	private void UpdateColorAnimation()
	{
		if (animating)
		{
			animationTime = Mathf.Max (animationTime - Time.deltaTime, 0);
			if (animationTime > 0)
			{
				// animationTime/animationDuration falls from 1 to 0, so the colour moves from
				// animationColor toward white.
				spriteRenderer.color = Color.Lerp(Color.white, animationColor, animationTime/animationDuration);
			}
			else
			{
				animationColor = Color.white;
				spriteRenderer.color = animationColor;
				animating = false;
			}

		}
	}
}
