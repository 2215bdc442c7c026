/*
 * While a hint is shown, hides and locks whichever sprite, image, text, block and button sit on
 * the same GameObject, and restores them afterwards. Enabling saves the current visibility and
 * input state first; disabling writes them back. One previousVisible and one previousInput serve
 * all components, so the last one checked wins: text over image over sprite, and button over
 * block.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisableOnHint : MonoBehaviour 
{
	private SpriteRenderer spriteRenderer;
	private Image image;
	private Block block;
	private Button button;
	private Text text;
	
	private bool hintActive;

	private bool previousVisible;
	private bool previousInput;

	public DisableOnHint()
	{
	}

	private void Awake()
	{
		spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
		image = gameObject.GetComponent<Image>();
		block = gameObject.GetComponent<Block>();
		button = gameObject.GetComponent<Button>();
		text = gameObject.GetComponent<Text>();
	}

	public void SetHintActive(bool active)
	{
		// A repeated call with the same value does nothing, so the saved values are not
		// overwritten with the hidden state.
		if (active != hintActive)
		{
			hintActive = active;
			if (hintActive)
			{
				OnHintEnabled();
			}
			else
			{
				OnHintDisabled();
			}
		}
	}

	private void SavePreviousValues()
	{
		if (spriteRenderer)
		{
			previousVisible = spriteRenderer.enabled;
		}
		if (image)
		{
			previousVisible = image.enabled;
		}
		if (text)
		{
			previousVisible = text.enabled;
		}
		if (block)
		{
			previousInput = block.inputEnabled;
		}
		if (button)
		{
			previousInput = button.interactable;
		}
	}

	private void OnHintEnabled()
	{
		SavePreviousValues();
		if (spriteRenderer)
		{
			spriteRenderer.enabled = false;
		}
		if (image)
		{
			image.enabled = false;
		}
		if (text)
		{
			text.enabled = false;
		}
		if (block)
		{
			block.inputEnabled = false;
		}
		if (button)
		{
			button.interactable = false;
		}
	}
	
	private void OnHintDisabled()
	{
		if (spriteRenderer)
		{
			spriteRenderer.enabled = previousVisible;
		}
		if (image)
		{
			image.enabled = previousVisible;
		}
		if (text)
		{
			text.enabled = previousVisible;
		}
		if (block)
		{
			block.inputEnabled = previousInput;
		}
		if (button)
		{
			button.interactable = previousInput;
		}
	}
}
