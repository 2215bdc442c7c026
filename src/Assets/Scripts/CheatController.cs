/*
 * Debug panel. On Start it fills text fields with player progress, cloud values, the dry-run flag
 * and the hint count. Its buttons reset local progress, clear cloud data, add a hint, toggle
 * dry-run or mark levels completed. Each of these then reloads the current scene so the fields
 * refresh.
 */
using UnityEngine;
using UnityEngine.UI;

using MadLevelManager;

public class CheatController : MonoBehaviour 
{
	public Text lastLevel;
	public Text iCloudLastLevel;
	public Text iCloudFirstVersion;
	public Text iCloudCameFromLite;
	public Text dryRun;
	public Text hints;

	void Start ()
	{
		lastLevel.text = Singleton<MyApplication>.Instance.player.GetLastLevelCompleted().ToString();
		iCloudLastLevel.text = Singleton<MyApplication>.Instance.player.GetICloudLastLevel().ToString();
		iCloudFirstVersion.text = Singleton<MyApplication>.Instance.player.GetFirstVersion().ToString();
		iCloudCameFromLite.text = Singleton<MyApplication>.Instance.player.CameFromLite()?"Yes":"No";
		dryRun.text = Singleton<MyApplication>.Instance.logController.dryRun?"Yes":"No";
		hints.text = Singleton<MyApplication>.Instance.hintController.GetHints().ToString();
	}

	public void ResetLocalProgress()
	{
		MadLevelProfile.Reset();
		Singleton<MyApplication>.Instance.hintController.Reset();
		// Runs after the profile and hint resets and clears every PlayerPrefs key.
		PlayerPrefs.DeleteAll();
		Reload();
	}

	public void ClearICloudData()
	{
		Singleton<MyApplication>.Instance.player.ClearCloudData();
		Singleton<MyApplication>.Instance.hintController.ClearCloudData();
		Reload();
	}

	public void AddHint()
	{
		Singleton<MyApplication>.Instance.hintController.EarnCheatHint(1);
		Reload();
	}

	public void ToggleDryRun()
	{
		bool old = Singleton<MyApplication>.Instance.logController.dryRun;
		Singleton<MyApplication>.Instance.logController.SetDryRunForever(!old);
		Reload();
	}

	public void UnlockLevels(int level)
	{
		for (int i = 1; i <= level; i++)
		{
			// For example, UnlockLevels(3) marks "Level 01", "Level 02" and "Level 03". A value of
			// 0 or less marks nothing but still reloads.
			string levelName = "Level " + i.ToString("00");
			MadLevelProfile.SetCompleted(levelName, true);
		}
		Reload();
	}

	public void Reload()
	{
		MadLevel.ReloadCurrent();
	}

	public void GoToLevelSelect()
	{
		MadLevel.LoadLevelByName("Level Select");
	}
}
