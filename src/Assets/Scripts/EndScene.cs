/*
 * End screen. It logs a page view on Start. Leaving starts the fader and waits the returned
 * duration in a coroutine before loading the level select scene. The click methods only play
 * sounds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class EndScene : MonoBehaviour 
{
	// Use this for initialization
	void Start ()
	{
		Singleton<MyApplication>.Instance.logController.LogPageView ("End Scene");
	}

	public void GoToLevelSelect()
	{
		Singleton<MyApplication>.Instance.logController.LogEvent ("Interação","Clicou em Sair");
		float waitTime = Singleton<MyApplication>.Instance.fader.FadeIn();
		// FadeIn returns how long the fade takes, and the scene load waits that long.
		StartCoroutine(DelayedGoToLevelSelect(waitTime));
	}

	IEnumerator DelayedGoToLevelSelect(float delay)
	{
		yield return new WaitForSeconds(delay);
		MadLevelManager.MadLevel.LoadLevelByName("Level Select");
	}

	public void ButtonClick()
	{
		Singleton<MyApplication>.Instance.soundController.PlayClickSound();
	}
	
	public void ButtonClickUp()
	{
		Singleton<MyApplication>.Instance.soundController.PlayClickSoundUp();
	}
	
	public void ButtonClickDown()
	{
		Singleton<MyApplication>.Instance.soundController.PlayClickSoundDown();
	}
}
