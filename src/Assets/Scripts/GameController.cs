/*
 * Runs one level scene. Awake either redirects the "Dummy" scene or parses the level from the
 * scene arguments and builds the board, and Start then sets help text, hint button state, ad
 * margin, camera fit and tutorial pointer. Update polls keys, refits the camera on resize and
 * checks whether every Target is completed, which logs, saves progress and plays a delayed
 * completion sequence. Each block move stores a Snapshot of all Undable objects for Undo, and the
 * hint button either shows a second board while held or opens the hint menu when locked. Scene
 * changes wait for the shared fader before loading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MadLevelManager;

public class GameController : MonoBehaviour {

	public bool testBoard = false;

	public BoardManager boardManager;
	public BoardManager hintManager;
	public GameObject levelCompleted;
	public GameObject packageCompleted;
	public Transform boardArea;
	public Transform hintArea;
	public RectTransform mainArea;
	public RectTransform gameArea;
	public RectTransform gameAreaWithHint;
	public Canvas gameCanvas;
	public Transform effectsLayer;
	public Text helpText;
	public Text levelText;
	public Button hintButton;
	public Sprite hintButtonLockedImage;
	public Sprite hintButtonUnlockedImage;
	public GameObject hintEffect;
	public Text hintHoldToShow;
	public Image hintCanvas;
	public GameObject hintMenu;
	public Finger fingerGame;
	public Finger fingerUI;
	public GameObject touchEffectPrefab;

	[HideInInspector]
	public Level level;
	[HideInInspector]
	public bool earnedHintForCurrentLevel;

	/// <summary>
	/// Set once every target is done; it stops further completion checks and blocks Undo.
	/// </summary>
	private bool completed;
	/// <summary>
	/// Screen size recorded when the camera was fitted in Start; CheckScreenChanges compares
	/// against it.
	/// </summary>
	private float lastWidth;
	private float lastHeight;
	private bool hintUnlocked;
	/// <summary>
	/// Time the hint was last shown, used to tell a quick tap from a hold.
	/// </summary>
	private float hintShowTime;
	/// <summary>
	/// One snapshot per player move, newest last; Undo pops from the end.
	/// </summary>
	private List<Snapshot> snapshots = new List<Snapshot>();
	/// <summary>
	/// Level on which the tutorial leads the player through the hint menu.
	/// </summary>
	private int hintHelperLevel = 8;

	void OnEnable() {
		Singleton<MyApplication>.Instance.hintController.OnHintUnlocked += OnHintUnlocked;
	}

	void OnDisable() {
		Singleton<MyApplication>.Instance.hintController.OnHintUnlocked -= OnHintUnlocked;
	}

	void Awake() {
		// Wakes the shared application object before anything here reads it.
		Singleton<MyApplication>.Instance.WakeUp();

		// The "Dummy" scene only redirects: 100 or more completed levels load End, otherwise Level
		// Select; level stays null, so Start and most of Update do nothing.
		if (MadLevel.currentLevelName == "Dummy") {
			if (Singleton<MyApplication>.Instance.player.GetLastLevelCompleted() >= 100) {
				MadLevel.LoadLevelByName("End");
			} else {
				MadLevel.LoadLevelByName("Level Select");
			}
		} else {
			if (!testBoard) {
				level = Level.LevelFromString(MadLevel.arguments);
			} else {
				// With testBoard set, the level is parsed from "0" instead of the scene arguments.
				level = Level.LevelFromString("0");
			}
			// The board is built in Awake so Start can size the camera from its dimensions.
			boardManager.SetupBoardForLevel(level);
		}
	}

	void Start() {
		if (level != null) {
			Singleton<MyApplication>.Instance.logController.LogPageView(
					string.Format("Game Level {0}", level.level.ToString("0000")));

			levelText.text = level.level.ToString();
			switch(level.level) {
			case 1:
				helpText.text = "SLIDE THE BLOCK\nTO THE TARGET";
				break;
			case 2:
				helpText.text = "YOUR BLOCK SLIDES\nIN ALL DIRECTIONS";
				break;
			case 3:
				helpText.text = "USE THE WALLS TO\nREACH THE TARGET";
				break;
			case 4:
				helpText.text = "FIND YOUR WAY OUT";
				break;
			case 5:
				helpText.text = "EACH BLOCK MATCHES\nITS OWN COLOR";
				break;
			case 7:
				helpText.text = "THE BLOCKS CAN BE\nUSED AS WALLS";
				break;
			case 14:
				helpText.text = "TARGETS CAN ALSO\nBE USED AS WALLS";
				break;
			case 15:
				helpText.text = "REMEMBER TO USE THE\nTARGETS AS WALLS";
				break;
			case 19:
				helpText.text = "YOUR BLOCKS CAN\nMOVE THE GRAY ONES";
				break;
			default:
				helpText.text = string.Empty;
				break;
			}

			// Sets hintUnlocked before the tutorial branch below reads it.
			RefreshHint();

			// Leaves room for the top banner when the device shows ads
			if (Singleton<MyApplication>.Instance.adsEnabled) {
				float bannerMargin = 90.0f;
				// Raising offsetMin.y moves the lower edge of mainArea up by 90 canvas units while
				// keeping its horizontal offset.
				mainArea.offsetMin = new Vector2(mainArea.offsetMin.x, bannerMargin);
			}

			// Must follow the help text switch, since AdjustCamera picks the smaller area whenever
			// help text is present.
			AdjustCamera();
			lastWidth = Screen.width;
			lastHeight = Screen.height;

			// set help sign
			if (level.level == 1) {
				fingerGame.gameObject.SetActive(true);
                fingerGame.FindAndFollowBlock();
			} else if (level.level == hintHelperLevel && !hintUnlocked) {
				fingerUI.gameObject.SetActive(true);
				fingerUI.FollowObject(hintButton.gameObject);
				HintMenu menu = hintMenu.GetComponent<HintMenu>();
				menu.isHintHelperLevel = true;
				hintHoldToShow.text = "TAP TO ENTER HINT MENU";
				TimedDisplay td = hintHoldToShow.gameObject.GetComponent<TimedDisplay>();
				if (td) {
					td.SetVisible(true);
					td.visibleDuration = 10000;
				}
				foreach (Block block in FindObjectsOfType<Block>()) {
					block.inputEnabled = false;
				}
			} else {
				fingerGame.gameObject.SetActive(false);
				fingerUI.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// When the level has no hint the button is hidden and hintUnlocked keeps its earlier value.
	/// </summary>
	private void RefreshHint() {
		if (Singleton<MyApplication>.Instance.hintController.IsHintAvailableForLevel(level.level)) {
			hintUnlocked = Singleton<MyApplication>.Instance.hintController.IsHintUnlockedForLevel(level.level);
			if (hintUnlocked) {
				hintButton.image.sprite = hintButtonUnlockedImage;
			} else {
				hintButton.image.sprite = hintButtonLockedImage;
			}
		} else {
			hintButton.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Orthographic size is half the visible height in world units; the larger of the width fit,
	/// height fit and 7 wins. Example: board 6x8 on 1080x1920, area 0.9 of width and 0.5 of height:
	/// width fit 6*1920/1080*0.5/0.9 ≈ 5.93, height fit 8*0.5/0.5 = 8, so size 8.
	/// </summary>
	private void AdjustCamera() {
		// scaleFactor converts canvas units to screen pixels so they can be compared with
		// Screen.width and Screen.height.
		float width = gameArea.rect.width * gameCanvas.scaleFactor;
		float height = gameArea.rect.height * gameCanvas.scaleFactor;
		Vector3 position = gameArea.position;
		if (!string.IsNullOrEmpty(helpText.text)) {
			width = gameAreaWithHint.rect.width * gameCanvas.scaleFactor;
			height = gameAreaWithHint.rect.height * gameCanvas.scaleFactor;
			position = gameAreaWithHint.position;
		}

		float boardWidthPercent = width / Screen.width;
		float boardHeightPercent = height / Screen.height;

		float orthographicSizeWidth = boardManager.board.width * Screen.height / Screen.width
				* 0.5f / boardWidthPercent;
		float orthographicSizeHeight = boardManager.board.height * 0.5f / boardHeightPercent;

		float orthographicSizeMin = 7f;
		Camera.main.orthographicSize = Mathf.Max(
				orthographicSizeWidth, orthographicSizeHeight, orthographicSizeMin);

		// Converts the area's position through the main camera to a world y; board and hint board
		// share it.
		float yPosition = Camera.main.ScreenToWorldPoint(position).y;
		boardArea.position = new Vector3(
				boardArea.position.x, yPosition, boardArea.position.z);
		hintArea.position = boardArea.position;
	}

	private void Update() {
		CheckInputButtons();
		if (level == null) {
			return;
		}
		CheckScreenChanges();
		if (!completed) {
			CheckCompletion();
		}
	}

	private void CheckInputButtons() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			GoToLevelSelect();
		} else if (Input.GetKeyDown(KeyCode.R)) {
			RestartLevel();
		}
	}

	private void CheckScreenChanges() {
		if (lastWidth != Screen.width || lastHeight != Screen.height) {
			AdjustCamera();
		}
	}

	private void CheckCompletion() {
		// Assumed complete until a target is not; with no Targets in the scene the level counts as
		// completed.
		completed = true;
		Target[] targets = FindObjectsOfType(typeof(Target)) as Target[];
		foreach (Target target in targets) {
			if (target.state != State.Completed) {
				completed = false;
				break;
			}
		}
		if (completed) { // completou o nivel
			LevelCompleted();
		}
	}

	public void PlayerDidMoveBlock(Block block) {
		if (fingerGame.enabled) {
			// The level-one pointer is hidden on the first move.
			fingerGame.Hide();
		}
		GameObject touchEffect = (GameObject) Instantiate(touchEffectPrefab);
		touchEffect.transform.SetParent(effectsLayer);
		Vector3 position = block.gameObject.transform.position;
		// Flattening z places the effect at depth 0 under the effects layer.
		position.z = 0;
		touchEffect.transform.position = position;
		touchEffect.GetComponent<SpriteRenderer>().color = block.GetComponent<SpriteRenderer>().color;
		// A snapshot is stored after every move the player makes.
		StorePositions();
	}

	private void StorePositions() {
		Snapshot snapshot = new Snapshot();
		snapshot.TakeSnapshot();
		snapshots.Add(snapshot);
	}

	public void Undo() {
		// Restores the newest snapshot, drops it, then lets the board manager update its own
		// state.
		if (!completed && snapshots.Count > 0) {
			Snapshot snapshot = snapshots[snapshots.Count-1];
			snapshot.Revert();
			snapshots.RemoveAt(snapshots.Count-1);
			boardManager.Undo();
		}
	}
		
	// ------------------------------------------------------

	private void LevelCompleted() {
		Singleton<MyApplication>.Instance.logController.LogEvent("Interação", "Concluiu Level",
			level.level);

		// LOG SOLUTION
		if (snapshots.Count >= 2) {
			// Builds "A|B" from the last two snapshots, each a comma list of block entries.
			string intermediateSnapshot = string.Empty;
			bool isFirst = true;
			for (int i = snapshots.Count-2; i < snapshots.Count; i++) {
				Snapshot snapshot = snapshots[i];
				if (!isFirst) {
					intermediateSnapshot += "|";
				}
				intermediateSnapshot += snapshot.ToSnapshotString();
				isFirst = false;
			}
			Singleton<MyApplication>.Instance.logController.LogEvent("Solução",
				string.Format("Level {0}", level.level), intermediateSnapshot);
		}

		MadLevelManager.MadLevelProfile.SetCompleted(MadLevelManager.MadLevel.currentLevelName, true);

		Singleton<MyApplication>.Instance.player.SetLevelCompleted(level.level);

		// bonus hint
		if (!Singleton<MyApplication>.Instance.adsEnabled && level.level % 12 == 0 &&
				!Singleton<MyApplication>.Instance.hintController.HasEarnedHintForLevel(level.level)) {
			Singleton<MyApplication>.Instance.hintController.EarnHintForLevel(level.level);
			earnedHintForCurrentLevel = true;
		}

		// show animation
		StartCoroutine(DelayedLevelCompleted());
	}

	/// <summary>
	/// After 0.6 s the board and canvas play completion; after another 0.6 s a panel appears:
	/// levels divisible by 12 and level 100 get the package panel (24 gives package, 25 gives
	/// level).
	/// </summary>
	IEnumerator DelayedLevelCompleted() {
        yield return new WaitForSeconds(0.6f);
		boardManager.Complete();
        Animator gameCanvasAnimator = gameCanvas.GetComponent<Animator>();
        if (gameCanvasAnimator != null) {
            gameCanvasAnimator.SetTrigger("Complete");
		}
        yield return new WaitForSeconds(0.6f);
		if (level.level % 12 == 0 || level.level == 100) {
			packageCompleted.SetActive(true);
		} else {
			levelCompleted.SetActive(true);
		}
	}

	public void RestartLevel() {
		Singleton<MyApplication>.Instance.logController.LogEvent("Interação", "Clicou em Reiniciar",
			level.level);
		StartCoroutine(DelayedRestartLevel(0));
	}

	IEnumerator DelayedRestartLevel(float delay) {
		yield return new WaitForSeconds(delay);
		MadLevel.ReloadCurrent();
	}

	public void GoToNextLevel() {
		Singleton<MyApplication>.Instance.logController.LogEvent("Interação", "Clicou em Próximo Level",
			level.level);
		// FadeIn returns the fade duration, so loading waits until the screen is covered.
		float fadeDelay = Singleton<MyApplication>.Instance.fader.FadeIn();
		StartCoroutine(DelayedGoToNextLevel(fadeDelay));
	}

	IEnumerator DelayedGoToNextLevel(float delay) {
		yield return new WaitForSeconds(delay);
		// Full builds always load the next level; demo and lite builds do so only below 36, so 35
		// advances and 36 shows the matching message scene.
		if (!Singleton<MyApplication>.Instance.isDemo && !Singleton<MyApplication>.Instance.isLite) {
			MadLevel.LoadNext(MadLevel.Type.Level);
		} else if (level.level < 36) {
			MadLevel.LoadNext(MadLevel.Type.Level);
		} else {
			if (Singleton<MyApplication>.Instance.isLite) {
				MadLevel.LoadLevelByName("Lite Message");
			} else {
				MadLevel.LoadLevelByName("Demo Message");
			}
		}		
	}

	public void GoToLevelSelect() {
		Singleton<MyApplication>.Instance.logController.LogEvent("Interação", "Clicou em Sair",
			level.level);
		float fadeDelay = Singleton<MyApplication>.Instance.fader.FadeIn();
		StartCoroutine(DelayedGoToLevelSelect(fadeDelay));
	}

	IEnumerator DelayedGoToLevelSelect(float delay) {
		yield return new WaitForSeconds(delay);
		MadLevel.LoadLevelByName("Level Select");
	}

	// ------------------------------------------------------

	public void OnHintDown() {
		if (hintUnlocked) {
			ShowHint(true);
			ButtonClickUp();
		} else {
			// The activeSelf check keeps repeated presses from reopening or re-logging the menu.
			if (!hintMenu.gameObject.activeSelf) {
				Singleton<MyApplication>.Instance.logController.LogEvent("Interação", "Abriu Menu Hint",
					level.level);
				ShowHintMenu();
				ButtonClickUp();
				if (level.level == hintHelperLevel) {
					HintMenu menu = hintMenu.GetComponent<HintMenu>();
					// On the helper level the pointer moves on to the menu's unlock button.
					fingerUI.FollowObject(menu.unlockHintButton.gameObject);
				}
			}
		}
	}

	public void OnHintUp() {
		if (hintUnlocked) {
			ShowHint(false);
			ButtonClickDown();
		}
	}

	public void ShowHint(bool show) {
		// The hint board is built lazily on first show; DisableOnHint objects and hintCanvas
		// follow its active state.
		hintManager.gameObject.SetActive(show);
		foreach (DisableOnHint disableOnHint in FindObjectsOfType<DisableOnHint>()) {
			disableOnHint.SetHintActive(hintManager.gameObject.activeSelf);
		}
		hintCanvas.gameObject.SetActive(hintManager.gameObject.activeSelf);
		if (hintManager.board == null) {
			hintManager.SetupBoardForLevel(level);
		}
		// hack for simple touch to show the hint
		if (show) {
			hintShowTime = Time.time;
			TimedDisplay bubble = hintHoldToShow.gameObject.GetComponent<TimedDisplay>();
			if (bubble) {
				bubble.SetVisible(false);
			}
		} else {
			// Releasing within 0.2 s of pressing counts as a tap, so the hold instruction bubble
			// is shown again.
			if (Time.time - hintShowTime < 0.2f) {
				TimedDisplay bubble = hintHoldToShow.gameObject.GetComponent<TimedDisplay>();
				if (bubble) {
					bubble.SetVisible(true);
				}
			}
		}
	}

	public void ShowHintMenu() {
		hintMenu.SetActive(true);
	}

	public void CloseHintMenu() {
		Animator animator = hintMenu.GetComponent<Animator>();
		if (animator != null) {
			animator.SetTrigger("Exit");
		}
		// The 0.5 s wait lets the Exit animation play before the menu is deactivated.
		StartCoroutine(DisableHintMenuAfterDelay(0.5f));
	}

	IEnumerator DisableHintMenuAfterDelay(float delay) {
		yield return new WaitForSeconds(delay);
		hintMenu.SetActive(false);
		// Rereads unlock state; a newly unlocked hint plays its effect, sound and bubble.
		RefreshHint();
		if (hintUnlocked) {
			hintEffect.SetActive(true);
			Singleton<MyApplication>.Instance.soundController.PlayHintSound();
			TimedDisplay bubble = hintHoldToShow.gameObject.GetComponent<TimedDisplay>();
			if (bubble) {
				bubble.SetVisible(true);
			}			
		}
	}

	/// <summary>
	/// Fired by the hint controller; on the helper level it ends the tutorial, restores block input
	/// and refreshes InputController.
	/// </summary>
	private void OnHintUnlocked() {
		CloseHintMenu();
		if (level.level == hintHelperLevel) {
			fingerUI.Hide();
			hintHoldToShow.text = "HOLD TO SHOW HINT";
			TimedDisplay bubble = hintHoldToShow.gameObject.GetComponent<TimedDisplay>();
			if (bubble) {
				bubble.visibleDuration = 10.0f;
			}
			foreach (Block block in FindObjectsOfType<Block>()) {
                block.inputEnabled = true;
            }
			InputController inputController = GetComponent<InputController>();
			inputController.Refresh();
		}
	}

	// ------------------------------------------------------

	public void RateApp() {
		Singleton<MyApplication>.Instance.logController.LogEvent("Interação", "Clicou em Avaliar");
		Singleton<MyApplication>.Instance.rate.RateApp();
	}

    public void ButtonClick() {
        Singleton<MyApplication>.Instance.soundController.PlayClickSound();
    }

    public void ButtonClickUp() {
        Singleton<MyApplication>.Instance.soundController.PlayClickSoundUp();
    }

    public void ButtonClickDown() {
        Singleton<MyApplication>.Instance.soundController.PlayClickSoundDown();
    }
}

// ------------------------------------------------------

class Snapshot {

	/// <summary>
	/// One entry per Undable found at capture time.
	/// </summary>
	public List<UndableSnapshot> objects = new List<UndableSnapshot>();

	public Snapshot() { }

	public void TakeSnapshot() {
		Undable[] undables = UnityEngine.Object.FindObjectsOfType(typeof(Undable)) as Undable[];
		foreach(Undable undable in undables) {
			UndableSnapshot snapshot = undable.TakeSnapshot();
			objects.Add(snapshot);
		}
	}

	public void Revert() {
		foreach(UndableSnapshot snapshot in objects) {
			snapshot.Revert();
		}
	}

	/// <summary>
	/// Only entries with a block are written: optional color number, then x, then y with no
	/// separator, comma between blocks; color 2 at x 3, y 4 gives "234".
	/// </summary>
	public string ToSnapshotString() {
		string snapshot = string.Empty;
		bool isFirst = true;
		foreach (UndableSnapshot undable in objects) {
			if (undable.undable.block != null) {
				if (!isFirst) {
					snapshot += ",";
				}
				if (undable.undable.colored != null) {
					snapshot += undable.undable.colored.colorNumber.ToString();
				}
				snapshot += undable.position.x.ToString();
				snapshot += undable.position.y.ToString();
				isFirst = false;
			}
		}	
		return snapshot;
	}
}
