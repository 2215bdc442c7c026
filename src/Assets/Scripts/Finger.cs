/*
 * Places a pointer over a chosen object and keeps its shadow matched to the finger. Awake caches
 * the renderers of the finger and shadow children, Start records the shadow's offset and base
 * color, and LateUpdate reapplies offset, rotation and alpha each frame after animation has moved
 * the finger. Either SpriteRenderer or UI Image children are supported.
 */
using UnityEngine;
using UnityEngine.UI;

public class Finger : MonoBehaviour {

	public GameObject finger;
	public GameObject shadow;

	private Animator animator;
	private SpriteRenderer fingerSpriteRenderer;
	private SpriteRenderer shadowSpriteRenderer;
	private Image fingerImage;
	private Image shadowImage;
	private Vector3 shadowPositionOffset;
	private Color shadowColor;

	void Awake() {
		animator = GetComponent<Animator>();
		fingerSpriteRenderer = finger.gameObject.GetComponent<SpriteRenderer>();
		shadowSpriteRenderer = shadow.gameObject.GetComponent<SpriteRenderer>();
		fingerImage = finger.gameObject.GetComponent<Image>();
		shadowImage = shadow.gameObject.GetComponent<Image>();
	}

	void Start() {
		// The offset is captured once, so the shadow keeps its authored distance from the finger
		// however the finger animates.
		shadowPositionOffset = shadow.transform.localPosition - finger.transform.localPosition;
		if (shadowSpriteRenderer) {
			shadowColor = shadowSpriteRenderer.color;
		} else if (shadowImage) {
			shadowColor = shadowImage.color;
		}
	}

	public void FindAndFollowBlock() {
		// Uses whichever Block the search returns first; with no Block in the scene the pointer
		// stays where it is.
		Block[] blocks = FindObjectsOfType(typeof(Block)) as Block[];
		if (blocks.Length > 0) {
			Block block = blocks[0];
			FollowObject(block.gameObject);
		}
	}

	public void FollowObject(GameObject go) {
		// Keeps its own z so its draw depth is unchanged.
		transform.position = new Vector3(go.transform.position.x, go.transform.position.y, transform.position.z);
	}

	void LateUpdate() {
		shadow.transform.localPosition = finger.transform.localPosition + shadowPositionOffset;
		shadow.transform.localRotation = finger.transform.localRotation;
		if (shadowSpriteRenderer) {
			shadowSpriteRenderer.color = new Color(shadowColor.r, shadowColor.g, shadowColor.b,
				(fingerSpriteRenderer.color.a) * shadowColor.a);		
		} else if (shadowImage) {
			shadowImage.color = new Color(shadowColor.r, shadowColor.g, shadowColor.b,
				(fingerImage.color.a) * shadowColor.a);		
		}
	}

	public void Hide() {
		gameObject.SetActive(false);
	}
}
