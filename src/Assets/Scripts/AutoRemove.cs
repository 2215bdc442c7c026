/*
 * Destroys its own GameObject once the frame time it has added up reaches delay seconds.
 */
using UnityEngine;

public class AutoRemove : MonoBehaviour {

	public float delay;

	private float timeCount;

	void Update () 
	{
		timeCount += Time.deltaTime;
		if (timeCount >= delay) 
		{
			GameObject.Destroy(gameObject);
		}
	}

}
