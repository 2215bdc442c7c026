// The start: sets the engine stand-in up, registers the scenes, loads Level Select and runs
// the typed commands (see README), printing what the game prints.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using MadLevelManager;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Drives the game from text commands, one frame at a time. Each command finds the scene objects it
/// needs anew.
/// </summary>
public static class Program
{
    /// <summary>
    /// Passes the console streams to Run, which takes any reader and writer, so the same loop can
    /// be fed from elsewhere.
    /// </summary>
    public static int Main(string[] args)
    {
        return Run(args, Console.In, Console.Out);
    }

    /// <summary>
    /// Sets the engine up, loads "Level Select" and settles it. It then reads commands until input
    /// ends or a quit command, and returns 0 in both cases.
    /// </summary>
    public static int Run(string[] args, TextReader input, TextWriter output)
    {
        // The host's own replies go to Engine.Out, so it has to point at output before the first
        // scene loads.
        Engine.Out = output;
        string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Blicke");
        // "--data" takes the next argument as the folder. If "--data" is the last argument, it is
        // ignored and the LocalApplicationData default stays.
        int at = Array.IndexOf(args, "--data");
        if (at >= 0 && at + 1 < args.Length) data = args[at + 1];
        Directory.CreateDirectory(data);
        Application.persistentDataPath = data;
        Application.dataPath = FindAssets();
        Screen.width = 640;
        Screen.height = 1136;
        Screen.dpi = 326;
        Application.platform = RuntimePlatform.IPhonePlayer;
        // Each flag counts when it appears anywhere in args.
        Scenes.Register(args.Contains("--lite"), args.Contains("--demo"), args.Contains("--ads"));
        MadLevel.LoadLevelByName("Level Select");
        // Settling here means the first command sees the loaded scene, not the load still pending.
        Settle();

        string line;
        // Engine.quit is tested before each read, so after "quit" no further line is read.
        while (!Engine.quit && (line = input.ReadLine()) != null)
        {
            // Everything from '#' on is a comment, and a line left empty is skipped without an
            // echo. For example, "swipe 2 3 up # go" runs "swipe 2 3 up".
            int hash = line.IndexOf('#');
            string command = (hash >= 0 ? line.Substring(0, hash) : line).Trim();
            if (command.Length == 0) continue;
            output.WriteLine("> " + command);
            // The trimmed command is not empty, so words has at least one entry and words[0]
            // exists.
            try { Execute(command.Split(' ', StringSplitOptions.RemoveEmptyEntries)); }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                output.WriteLine("? " + e.Message);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        // Preferences are saved only here, once the loop has ended.
        PlayerPrefs.Save();
        return 0;
    }

    /// <summary>
    /// Walks up from the executable's folder to the first folder holding src/Assets. If none does,
    /// it falls back to src/Assets under the working directory.
    /// </summary>
    static string FindAssets()
    {
        for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            if (Directory.Exists(Path.Combine(dir.FullName, "src", "Assets")))
                return Path.Combine(dir.FullName, "src", "Assets");
        return Path.GetFullPath("src/Assets");
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count && !Engine.quit; i++) Engine.Frame();
    }

    // Runs frames until what the command started has played out: nothing pending for 3 frames.
    static void Settle()
    {
        // The idle count restarts whenever the engine is busy or a block moves, and the loop gives
        // up after 600 frames. For example, busy on frames 1 to 4 and idle from frame 5 on ends
        // after frame 7.
        for (int i = 0, idle = 0; i < 600 && idle < 3 && !Engine.quit; i++)
        {
            Engine.Frame();
            idle = Engine.Busy || Object.FindObjectsOfType<Block>().Any(b => b.IsMoving()) ? 0 : idle + 1;
        }
    }

    static void Execute(string[] words)
    {
        // A missing argument becomes "", which int.Parse rejects with a FormatException, so the
        // reply starts with "?".
        string arg = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "wait":
                // Seconds become whole frames by dividing by Time.deltaTime and truncating. With a
                // deltaTime of 0.02, "wait 1" runs 50 frames, and no settling follows.
                Frames((int)(float.Parse(arg, CultureInfo.InvariantCulture) / Time.deltaTime));
                return;
            case "swipe":
                Swipe(int.Parse(arg), int.Parse(words[2]), words[3]);
                break;
            case "click":
            case "press":
            case "release":
                // The name is rejoined from the remaining words, so names that contain spaces
                // still match.
                Press(words[0], string.Join(" ", words.Skip(1)));
                break;
            case "icon":
                // An icon is chosen by its level's arguments string and tapped through onTap as if
                // touched.
                MadLevelIcon icon = Icons().FirstOrDefault(i => i.level.arguments == arg);
                if (icon == null) Engine.Out.WriteLine("? no icon " + arg);
                else icon.onTap?.Invoke(icon);
                break;
            case "page":
                // Pages are 1-based with 12 icons each, so "page 2" looks at the icon at index 12.
                // A page past the last icon does nothing.
                MadLevelIcon first = Icons().ElementAtOrDefault((int.Parse(arg) - 1) * 12);
                if (first != null) Object.FindObjectsOfType<MadLevelGridLayout>()[0].LookAtIconAnimate(first);
                break;
            case "key":
                // The key counts as down for exactly one frame, then is cleared.
                Input.keyDown = Enum.Parse<KeyCode>(arg);
                Engine.Frame();
                Input.keyDown = KeyCode.None;
                break;
            case "screen":
                PrintScreen();
                return;
            case "screenshot":
                Camera.main.GetComponent<TakeScreenshot>().takeScreenshot = true;
                break;
            case "quit":
                Engine.quit = true;
                return;
            default:
                Engine.Out.WriteLine("? unknown command " + words[0]);
                return;
        }
        // Reached only by swipe, click, press, release, icon, page, key and screenshot. The
        // screen, wait and quit commands and unknown words return earlier.
        Settle();
    }

    static MadLevelIcon[] Icons() { return Object.FindObjectsOfType<MadLevelIcon>(); }

    static void Swipe(int x, int y, string direction)
    {
        GameController game = Object.FindObjectsOfType<GameController>().FirstOrDefault();
        // Picks the first active child of the blocks layer whose rounded board position equals (x,
        // y). For example, a block at (2.4, 3.0) matches "swipe 2 3".
        Block block = game == null ? null : Pieces(game.boardManager.blocksLayer)
            .Select(t => t.GetComponent<Block>()).FirstOrDefault(b => Cell(b.boardPosition.position) == (x, y));
        if (block == null)
        {
            Engine.Out.WriteLine("? no block at " + x + " " + y);
            return;
        }
        Vector2 step = direction switch
        {
            "up" => new Vector2(0, 1), "down" => new Vector2(0, -1), "left" => new Vector2(-1, 0), "right" => new Vector2(1, 0),
            _ => throw new ArgumentException("direction is up, down, left or right")
        };
        Vector3 start = Camera.main.WorldToScreenPoint(block.transform.position);
        // Screen pixels per world unit along x, so the drag covers exactly one board unit.
        float cell = Camera.main.WorldToScreenPoint(new Vector3(1, 0, 0)).x - Camera.main.WorldToScreenPoint(new Vector3(0, 0, 0)).x;
        Input.mouseHeld = true;
        // Seven positions, i from 0 to 6, each followed by a frame while the mouse is held, move
        // from the block's centre to one unit away. The release then gets a frame of its own.
        for (int i = 0; i <= 6; i++)
        {
            Input.mousePosition = start + (Vector3)(step * (cell * i / 6));
            Engine.Frame();
        }
        Input.mouseHeld = false;
        Engine.Frame();
    }

    static void Press(string how, string name)
    {
        // Takes the first object with exactly this name that has a Button, MadSprite or
        // PointerHandlers.
        GameObject target = Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
            .FirstOrDefault(go => go.name == name && (go.GetComponent<Button>() != null || go.GetComponent<MadSprite>() != null || go.GetComponent<PointerHandlers>() != null));
        if (target == null)
        {
            Engine.Out.WriteLine("? no active button " + name);
            return;
        }
        Button button = target.GetComponent<Button>();
        PointerHandlers pointer = target.GetComponent<PointerHandlers>();
        // "press" sends only down, and "release" sends only up. "click" sends down, then up, then
        // the button's onClick (only when it is enabled and interactable), then the sprite's
        // onTap.
        if (how != "release" && pointer != null) pointer.down?.Invoke();
        if (how != "press" && pointer != null) pointer.up?.Invoke();
        if (how == "click" && button != null && button.enabled && button.interactable) button.onClick.Invoke();
        if (how == "click" && target.GetComponent<MadSprite>() is MadSprite sprite) sprite.onTap?.Invoke(sprite);
    }

    /// <summary>
    /// Inactive children are skipped, so hidden pieces neither match a swipe nor show on the
    /// printed board.
    /// </summary>
    static IEnumerable<Transform> Pieces(Transform layer) { return layer.Cast<Transform>().Where(t => t.gameObject.activeInHierarchy); }

    /// <summary>
    /// Math.Round rounds halves to even, so 2.5 gives 2 and 3.5 gives 4.
    /// </summary>
    static (int, int) Cell(Vector2 p) { return ((int)Math.Round(p.x), (int)Math.Round(p.y)); }

    static void PrintScreen()
    {
        TextWriter o = Engine.Out;
        o.WriteLine("scene: " + Scenes.current + " (level " + MadLevel.currentLevelName + ")  fader: " + GUI.color.a.ToString("0.00", CultureInfo.InvariantCulture));
        foreach (Text text in Object.FindObjectsOfType<Text>())
            if (text.enabled)
                o.WriteLine("  " + text.name + ": " + text.text.Replace("\n", "\\n")
                    + (text.color.a < 1 ? " (alpha " + text.color.a.ToString("0.00", CultureInfo.InvariantCulture) + ")" : ""));
        // Level icons are left out here because the page line below lists them with their state.
        IEnumerable<string> buttons = Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
            .Where(go => go.GetComponent<PointerHandlers>() != null || go.GetComponent<MadSprite>() is MadSprite s && s.onTap != null && !(s is MadLevelIcon)
                || go.GetComponent<Button>() is Button b && b.enabled && b.interactable)
            .Select(go => go.name);
        o.WriteLine("  buttons: " + string.Join(", ", buttons));
        foreach (Finger finger in Object.FindObjectsOfType<Finger>())
            o.WriteLine("  finger: " + finger.name + " at " + finger.transform.position.x.ToString("0.00", CultureInfo.InvariantCulture)
                + ", " + finger.transform.position.y.ToString("0.00", CultureInfo.InvariantCulture));

        MadLevelGridLayout layout = Object.FindObjectsOfType<MadLevelGridLayout>().FirstOrDefault();
        if (layout != null)
        {
            int page = layout.GetCurrentPageNumber();
            o.WriteLine("  page " + page + ": " + string.Join(", ", Icons().Skip((page - 1) * 12).Take(12)
                .Select(i => i.level.arguments + (i.locked ? " locked" : i.completed ? " completed" : " open"))));
        }

        GameController game = Object.FindObjectsOfType<GameController>().FirstOrDefault();
        if (game != null && game.boardManager.board != null)
        {
            bool hint = game.hintManager.gameObject.activeInHierarchy;
            // While the hint board is active, it is printed instead of the play board.
            BoardManager shown = hint ? game.hintManager : game.boardManager;
            o.WriteLine("  touch effects: " + Object.FindObjectsOfType<AutoRemove>().Length + ", flashing floors: "
                + Object.FindObjectsOfType<BoardFloor>().Count(f => !f.GetComponent<SpriteRenderer>().color.Equals(Color.white)));
            o.WriteLine(hint ? "  hint board:" : "  board:");
            int width = shown.board.width, height = shown.board.height;
            string[,] cells = new string[width, height];
            // Layers are put in the order walls, targets, blocks, so a later layer overwrites an
            // earlier one in the same cell. Positions off the board and null values leave the cell
            // as it was.
            void Put(Transform t, Func<Transform, string> look)
            {
                (int x, int y) = Cell(t.GetComponent<BoardPosition>().position);
                string value = look(t);
                if (x >= 0 && y >= 0 && x < width && y < height && value != null) cells[x, y] = value;
            }
            foreach (Transform t in Pieces(shown.wallsLayer)) Put(t, _ => "w");
            foreach (Transform t in Pieces(shown.targetsLayer))
                Put(t, p => p.GetComponent<Target>() is Target target && target.state == State.Completed ? null : "x" + p.GetComponent<Colored>().colorNumber);
            foreach (Transform t in Pieces(shown.blocksLayer))
                Put(t, p => (p.GetComponent<Block>() is Block block && block.state == State.Completed ? "*" : "o") + p.GetComponent<Colored>().colorNumber);
            // Rows print from y = height - 1 down to 0, so up on the board is up in the output,
            // and empty cells show ".". For example, a row might read "w,.,o1,x2".
            for (int y = height - 1; y >= 0; y--)
                o.WriteLine("    " + string.Join(",", Enumerable.Range(0, width).Select(x => cells[x, y] ?? ".")));
        }
    }
}
