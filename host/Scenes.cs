// Builds, in code, the objects that each scene and prefab of the game holds, wired as the
// scene files would wire them. Art is blank; buttons run what the scene wires to them.
using System;
using MadLevelManager;
using UnityEngine;
using UnityEngine.UI;

// What an EventTrigger with PointerDown/PointerUp entries does in a scene: the host presses it.
public class PointerHandlers : MonoBehaviour
{
    /// <summary>
    /// Left null unless a scene wires them; in these scenes only the Hint button gets both, bound
    /// to GameController.OnHintDown and OnHintUp.
    /// </summary>
    public Action down, up;
}

/// <summary>
/// Every scene builder here starts with MainCamera and Canvas, then hangs its controls under that
/// canvas and wires each button straight to a method of the scene's controller component.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Names the scene being built or last built; null before any scene is built.
    /// </summary>
    public static string current;

    /// <summary>
    /// The lite, demo and ads flags are captured by the prefab closure and reach only
    /// MyApplication; the scene names are the keys handed to Engine.RegisterScene.
    /// </summary>
    public static void Register(bool lite, bool demo, bool ads)
    {
        Engine.RegisterPrefab(Singleton<MyApplication>.prefabName, () => MyApplicationPrefab(lite, demo, ads));
        Add("Level Select", LevelSelect);
        Add("Game", Game);
        Add("End", End);
        Add("Cheat", Cheat);
        // Both message scenes share one builder; the flag picks the text and which object handles
        // Back.
        Add("Lite Message", () => Message(false));
        Add("Demo Message", () => Message(true));
    }

    static void Add(string name, Action build)
    {
        // The wrapper sets current before build runs, so current already holds this scene's name
        // while its objects are created.
        Engine.RegisterScene(name, () => { current = name; build(); });
    }

    static GameObject Obj(string name, object parent = null, params Type[] types)
    {
        GameObject go = new GameObject(name, types);
        // Resolves the parent from a Transform, a GameObject or any other Component such as a
        // Canvas or Text; null or any other object leaves the new object at the scene root.
        Transform p = parent as Transform ?? (parent as GameObject)?.transform ?? (parent as Component)?.transform;
        if (p != null) go.transform.SetParent(p);
        return go;
    }

    static GameObject Inactive(GameObject go)
    {
        // Returns the same object so a deactivated object can be built and assigned in one
        // expression, as with controller.info.
        go.SetActive(false);
        return go;
    }

    static Text Label(string name, object parent, string text = "")
    {
        // Gives each label its own RectTransform object under the parent; text defaults to empty,
        // so Label("Level", canvas) shows nothing until the game sets it.
        Text label = Obj(name, parent, typeof(RectTransform)).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Button Button(string name, object parent, Action onClick)
    {
        GameObject go = Obj(name, parent, typeof(RectTransform), typeof(Image));
        Button button = go.AddComponent<Button>();
        // A null action leaves the click list empty so the caller can attach its own handler, as
        // SoundButton does once its component exists and the Hint button does through
        // PointerHandlers.
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    static RectTransform Area(string name, object parent, float width, float height, float x, float y)
    {
        // Sets size and world position only; MainArea's 640 by 1136 rect sits at (320, 568), half
        // its size on each axis.
        RectTransform area = (RectTransform)Obj(name, parent, typeof(RectTransform)).transform;
        area.rect = new Rect(0, 0, width, height);
        area.position = new Vector3(x, y, 0);
        return area;
    }

    /// <summary>
    /// A 1x1 RGB texture without mipmaps, used wherever a field needs some texture.
    /// </summary>
    static Texture2D Blank() { return new Texture2D(1, 1, TextureFormat.RGB24, false); }

    static void MainCamera()
    {
        GameObject camera = Obj("Main Camera", null, typeof(Camera), typeof(TakeScreenshot));
        // Unity's Camera.main looks up this tag, and z = -10 puts the camera behind the z = 0
        // plane.
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -10);
    }

    static Canvas Canvas()
    {
        return Obj("Canvas", null, typeof(RectTransform), typeof(Animator)).AddComponent<Canvas>();
    }

    static GameObject MyApplicationPrefab(bool lite, bool demo, bool ads)
    {
        // Every controller goes on this one root object and is also stored in a field of
        // MyApplication; the flags from Register go straight into isLite, isDemo and adsEnabled.
        GameObject root = Obj("MyApplication");
        MyApplication app = root.AddComponent<MyApplication>();
        app.version = "1.0";
        app.isLite = lite;
        app.isDemo = demo;
        app.adsEnabled = ads;
        app.soundController = root.AddComponent<SoundController>();
        // Reflection gives each public AudioSource field of SoundController an AudioSource on its
        // own child object named after the field; fields of other types are left as they are.
        foreach (System.Reflection.FieldInfo field in typeof(SoundController).GetFields())
            if (field.FieldType == typeof(AudioSource))
                field.SetValue(app.soundController, Obj(field.Name, root).AddComponent<AudioSource>());
        app.logController = root.AddComponent<LogController>();
        // The GAv4 object is not parented under root; it goes through Engine.Prefab, and its
        // tracker component becomes googleAnalyticsPrefab.
        app.logController.googleAnalyticsPrefab = Engine.Prefab(Obj("GAv4")).AddComponent<GoogleAnalyticsV4>();
        app.fader = root.AddComponent<Fader>();
        app.fader.fadeTexture = Blank();
        app.rate = root.AddComponent<Rate>();
        app.rate.androidAppBundle = "com.example.puzzlegame";
        app.rate.iOSAppId = "0000000000";
        app.player = root.AddComponent<PlayerController>();
        app.leaderboardController = root.AddComponent<LeaderboardController>();
        app.hintController = root.AddComponent<HintController>();
        app.iAPController = root.AddComponent<IAPController>();
        app.adsController = root.AddComponent<AdsController>();
        return root;
    }

    static Rank Rank(object parent)
    {
        // Image, button and block all sit on one object, so block is the same Image the button
        // uses; tapping calls GoToEndScene in whichever scene holds the rank.
        GameObject go = Obj("Rank", parent, typeof(RectTransform), typeof(Image));
        Rank rank = go.AddComponent<Rank>();
        rank.button = go.AddComponent<Button>();
        rank.button.onClick.AddListener(rank.GoToEndScene);
        rank.effect = Obj("RankEffect", go, typeof(Image)).GetComponent<Image>();
        rank.shine = Obj("RankShine", go, typeof(Image)).GetComponent<Image>();
        rank.block = go.GetComponent<Image>();
        rank.text = Label("RankText", go);
        return rank;
    }

    static void LevelSelect()
    {
        MainCamera();
        Canvas canvas = Canvas();
        LevelSelectController controller = Obj("LevelSelectController").AddComponent<LevelSelectController>();

        // The icon is built first as a template and only then handed to the grid.
        GameObject icon = Obj("Icon");
        MadLevelIcon levelIcon = icon.AddComponent<MadLevelIcon>();
        // The handler casts the tapped sprite back to MadLevelIcon before passing it to
        // controller.LoadLevel.
        levelIcon.onTap = s => controller.LoadLevel((MadLevelIcon)s);
        LevelSelectIcon selectIcon = icon.AddComponent<LevelSelectIcon>();
        selectIcon.levelNumber = Obj("Number", icon).AddComponent<MadText>();
        selectIcon.block = Obj("Block", icon).AddComponent<MadSprite>();
        selectIcon.effect = Obj("Effect", icon).AddComponent<MadSprite>();
        selectIcon.effectColorAnim = selectIcon.effect.gameObject.AddComponent<MadAnimColor>();
        selectIcon.noShadowTexture = Blank();
        GameObject grid = Obj("Grid");
        grid.tag = "MadLevelGridLayout";
        controller.madLevelGridLayout = grid.AddComponent<MadLevelGridLayout>();
        // MadLevelGridLayout clones this template once per level of type Level when it wakes.
        controller.madLevelGridLayout.iconTemplate = Engine.Prefab(icon).GetComponent<MadLevelIcon>();

        // LevelCompletedCount reads from the same grid layout the controller uses.
        Label("PlayersCompleted", canvas).gameObject.AddComponent<LevelCompletedCount>().madGridLayout = controller.madLevelGridLayout;
        // The info panel starts hidden, and its text and close button are its children, so they
        // hide with it.
        controller.info = Inactive(Obj("InfoPanel", canvas, typeof(Animator)));
        Label("InfoText", controller.info, "A SLIDING-BLOCK PUZZLE");
        Button("CloseInfo", controller.info, controller.CloseInfo);
        controller.infoButton = Button("Info", canvas, controller.ShowInfo).gameObject;
        controller.leaderboardButton = Button("Leaderboard", canvas, controller.ShowLeaderboard).gameObject;
        // The LITE logo starts hidden.
        controller.subVersionLogo = Inactive(Label("LiteLogo", canvas, "LITE").gameObject);
        controller.rankArea = Obj("RankArea", canvas);
        controller.rankAreaText = Label("RankAreaText", controller.rankArea, "YOUR RANK");
        controller.rankAreaRank = Rank(controller.rankArea);
        controller.bottomArea = Obj("BottomArea", canvas, typeof(RectTransform));
        // Play has no Button: it is a MadSprite with a PlayButton component.
        Obj("Play", controller.bottomArea, typeof(MadSprite), typeof(PlayButton));
        Button("Rate", controller.bottomArea, controller.RateApp);
        Button("Facebook", controller.bottomArea, controller.LikeOnFacebook);
        SoundButton(controller.bottomArea);
        Button("Cheat", canvas, controller.CheatButtonClick);
    }

    static void SoundButton(object parent)
    {
        // Built without a listener because Toogle must be bound to the SoundButton component,
        // which is added only after the button exists.
        Button button = Button("Sound", parent, null);
        SoundButton sound = button.gameObject.AddComponent<SoundButton>();
        sound.onImage = new Sprite { name = "SoundOn" };
        sound.offImage = new Sprite { name = "SoundOff" };
        button.onClick.AddListener(sound.Toogle);
    }

    static BoardManager Board(string name, Transform area, bool hint)
    {
        // Each call builds its own four prefabs, so the board and the hint board share none.
        GameObject go = Obj(name, area, typeof(Animator));
        BoardManager board = go.AddComponent<BoardManager>();
        board.hintBoard = hint;
        // All four layers hang under Anchor in the order floors, targets, blocks, walls.
        board.anchor = Obj("Anchor", go).transform;
        board.floorsLayer = Obj("Floors", board.anchor).transform;
        board.targetsLayer = Obj("Targets", board.anchor).transform;
        board.blocksLayer = Obj("Blocks", board.anchor).transform;
        board.wallsLayer = Obj("Walls", board.anchor).transform;
        Type shown = typeof(SpriteRenderer);
        // The hint flag picks slimmer prefabs: hint pieces keep only BoardPosition, the renderer
        // and, for blocks and targets, Colored, leaving out Wall, BoardFloor, Block, Target,
        // Undable, DisableOnHint and the block Animator.
        board.floorPrefab = hint ? Piece("Floor", typeof(BoardPosition), shown) : Piece("Floor", typeof(BoardPosition), shown, typeof(BoardFloor));
        board.wallPrefab = hint ? Piece("Wall", typeof(BoardPosition), shown) : Piece("Wall", typeof(BoardPosition), shown, typeof(Wall));
        board.blockPrefab = hint ? Piece("Block", typeof(BoardPosition), typeof(Colored), shown)
            : Piece("Block", typeof(BoardPosition), typeof(Colored), typeof(Block), typeof(Undable), shown, typeof(Animator), typeof(DisableOnHint));
        board.targetPrefab = hint ? Piece("Target", typeof(BoardPosition), typeof(Colored), shown)
            : Piece("Target", typeof(BoardPosition), typeof(Colored), typeof(Target), typeof(Undable), shown, typeof(DisableOnHint));
        return board;
    }

    static GameObject Piece(string name, params Type[] types)
    {
        // Pieces are built unparented and passed through Engine.Prefab.
        return Engine.Prefab(Obj(name, null, types));
    }

    static Finger Finger(string name, object parent, Type look)
    {
        GameObject go = Obj(name, parent, typeof(Animator));
        Finger finger = go.AddComponent<Finger>();
        // Finger and shadow get the same look type: SpriteRenderer for the in-game finger, Image
        // for the UI one.
        finger.finger = Obj("Finger", go, look);
        finger.shadow = Obj("Shadow", go, look);
        // Deactivated after the children are built, so both start hidden with it.
        Inactive(go);
        return finger;
    }

    static void Game()
    {
        MainCamera();
        Canvas canvas = Canvas();
        GameObject controllerObject = Obj("GameController");
        controllerObject.tag = "GameController";
        GameController game = controllerObject.AddComponent<GameController>();
        // InputController sits beside GameController on the object tagged GameController.
        controllerObject.AddComponent<InputController>();
        game.gameCanvas = canvas;
        game.mainArea = Area("MainArea", canvas, 640, 1136, 320, 568);
        game.gameArea = Area("GameArea", game.mainArea, 600, 760, 320, 580);
        // Compared with GameArea, the with-hint area is 120 units shorter (640 against 760) and
        // its y is 60 lower (520 against 580).
        game.gameAreaWithHint = Area("GameAreaWithHint", game.mainArea, 600, 640, 320, 520);
        // Board and hint areas are unparented root objects.
        game.boardArea = Obj("BoardArea").transform;
        game.hintArea = Obj("HintArea").transform;
        game.boardManager = Board("Board", game.boardArea, false);
        game.hintManager = Board("HintBoard", game.hintArea, true);
        // Hidden only after Board has built its prefabs, so the hint board is complete while
        // inactive.
        Inactive(game.hintManager.gameObject);
        game.effectsLayer = Obj("Effects").transform;
        GameObject touch = Obj("TouchEffect", null, typeof(SpriteRenderer));
        // The touch effect gets a half-second AutoRemove delay before it becomes the prefab.
        touch.AddComponent<AutoRemove>().delay = 0.5f;
        game.touchEffectPrefab = Engine.Prefab(touch);

        game.levelText = Label("Level", canvas);
        game.helpText = Label("Help", canvas);
        // Undo, Restart and Exit get DisableOnHint; the Sound and Hint buttons do not.
        foreach (Button button in new[] { Button("Undo", canvas, game.Undo), Button("Restart", canvas, game.RestartLevel), Button("Exit", canvas, game.GoToLevelSelect) })
            button.gameObject.AddComponent<DisableOnHint>();
        SoundButton(canvas);
        // No click handler: presses reach GameController through PointerHandlers.down and up
        // instead.
        game.hintButton = Button("Hint", canvas, null);
        PointerHandlers hintPress = game.hintButton.gameObject.AddComponent<PointerHandlers>();
        hintPress.down = game.OnHintDown;
        hintPress.up = game.OnHintUp;
        game.hintButtonLockedImage = new Sprite { name = "HintLocked" };
        game.hintButtonUnlockedImage = new Sprite { name = "HintUnlocked" };
        game.hintEffect = Inactive(Obj("HintEffect", canvas));
        game.hintHoldToShow = Label("HintBubble", canvas, "HOLD TO SHOW HINT");
        Obj("HintBubbleImage", game.hintHoldToShow, typeof(Image));
        // The bubble fades in over 0.2 s, stays 2 s and fades out over 0.5 s, 2.7 s in all; its
        // image is a child of the label.
        TimedDisplay bubble = game.hintHoldToShow.gameObject.AddComponent<TimedDisplay>();
        bubble.text = game.hintHoldToShow;
        bubble.fadeInDuration = 0.2f;
        bubble.visibleDuration = 2f;
        bubble.fadeOutDuration = 0.5f;
        // Inactive returns the GameObject, so GetComponent<Image> fetches the Image added with it.
        game.hintCanvas = Inactive(Obj("HintCanvas", canvas, typeof(Image))).GetComponent<Image>();
        // fingerGame stays at the scene root, while fingerUI goes under the canvas.
        game.fingerGame = Finger("FingerGame", null, typeof(SpriteRenderer));
        game.fingerUI = Finger("FingerUI", canvas, typeof(Image));

        // The menu starts hidden; its buttons call HintMenu methods except Close, which calls
        // GameController.CloseHintMenu.
        GameObject menuObject = Inactive(Obj("HintMenu", canvas, typeof(Animator)));
        HintMenu menu = menuObject.AddComponent<HintMenu>();
        menu.hintsRemainingText = Label("HintsRemaining", menuObject);
        menu.errorText = Label("Error", menuObject);
        menu.unlockHintButton = Button("Unlock", menuObject, menu.UnlockHint).gameObject;
        menu.buyHintButton = Button("Buy", menuObject, menu.BuyHint).gameObject;
        // The Buy button's GameObject is the label's parent.
        Label("BuyText", menu.buyHintButton);
        menu.watchVideoButton = Button("Watch", menuObject, menu.WatchVideo).gameObject;
        menu.closeButton = Button("Close", menuObject, game.CloseHintMenu).gameObject;
        game.hintMenu = menuObject;

        // Both completion panels start hidden, and both Next buttons call GoToNextLevel;
        // rateObjects holds the single Rate button.
        game.levelCompleted = Inactive(Obj("LevelCompleted", canvas));
        LevelCompletedController completed = game.levelCompleted.AddComponent<LevelCompletedController>();
        completed.title = Label("Title", game.levelCompleted);
        completed.playersCompleted = Label("PlayersCompleted", game.levelCompleted);
        completed.rateObjects = new[] { Button("Rate", game.levelCompleted, game.RateApp).gameObject };
        Button("Next", game.levelCompleted, game.GoToNextLevel);

        game.packageCompleted = Inactive(Obj("PackageCompleted", canvas));
        PackageCompletedController package = game.packageCompleted.AddComponent<PackageCompletedController>();
        package.title = Label("Title", game.packageCompleted);
        package.blockOut = Obj("BlockOut", game.packageCompleted, typeof(Image)).GetComponent<Image>();
        package.blockIn = Obj("BlockIn", game.packageCompleted, typeof(Image)).GetComponent<Image>();
        package.next = Obj("NextBlock", game.packageCompleted, typeof(Image)).GetComponent<Image>();
        package.hintObjects = new[] { Label("BonusHint", game.packageCompleted, "+1 HINT").gameObject };
        Button("Next", game.packageCompleted, game.GoToNextLevel);
    }

    static void End()
    {
        MainCamera();
        Canvas canvas = Canvas();
        EndScene end = Obj("EndScene").AddComponent<EndScene>();
        Label("Congratulations", canvas, "YOU COMPLETED\nALL LEVELS");
        // The End scene reuses Rank, so its rank also calls GoToEndScene when tapped.
        Rank(canvas);
        Button("Back", canvas, end.GoToLevelSelect);
    }

    static void Cheat()
    {
        MainCamera();
        Canvas canvas = Canvas();
        CheatController cheat = Obj("CheatController").AddComponent<CheatController>();
        cheat.lastLevel = Label("LastLevel", canvas);
        cheat.iCloudLastLevel = Label("ICloudLastLevel", canvas);
        cheat.iCloudFirstVersion = Label("ICloudFirstVersion", canvas);
        cheat.iCloudCameFromLite = Label("ICloudCameFromLite", canvas);
        cheat.dryRun = Label("DryRun", canvas);
        cheat.hints = Label("Hints", canvas);
        Button("ResetLocalProgress", canvas, cheat.ResetLocalProgress);
        Button("ClearICloudData", canvas, cheat.ClearICloudData);
        Button("AddHint", canvas, cheat.AddHint);
        Button("ToggleDryRun", canvas, cheat.ToggleDryRun);
        // C# foreach gives a fresh variable each pass, so each lambda keeps its own count:
        // Unlock11 calls UnlockLevels(11) and Unlock100 calls UnlockLevels(100).
        foreach (int count in new[] { 11, 35, 99, 100 })
            Button("Unlock" + count, canvas, () => cheat.UnlockLevels(count));
        Button("Reload", canvas, cheat.Reload);
        Button("LevelSelect", canvas, cheat.GoToLevelSelect);
    }

    static void Message(bool demo)
    {
        MainCamera();
        Canvas canvas = Canvas();
        LiteAndDemoController message = Obj("LiteAndDemoController").AddComponent<LiteAndDemoController>();
        Label("Message", canvas, demo ? "THIS IS THE DEMO" : "THIS IS THE LITE VERSION");
        // The four store and subscribe buttons are wired the same way in both versions.
        Button("GetFullVersion", canvas, message.GetFullVersion);
        Button("DownloadForIOS", canvas, message.DownloadForIOS);
        Button("DownloadForAndroid", canvas, message.DownloadForAndroid);
        Button("Subscribe", canvas, message.Subscribe);
        // In the demo, Back goes through a separate NavigationController object; in the lite
        // version, the message controller handles it.
        if (demo) Button("Back", canvas, Obj("Navigation").AddComponent<NavigationController>().GoToLevelSelect);
        else Button("Back", canvas, message.GoToLevelSelect);
    }
}
