/*
 * Drives the game through scripted command runs and direct construction of its level and board
 * types, checking the game's rules. The scripted tests send text commands to a GameRun, split its
 * output into the screens requested by each "screen" command, and compare board text or counters
 * across them. The last two tests build Level and Board objects directly to check level grouping
 * and board parsing.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

// The rules the jobs rest on.
public class RuleTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new class instance for each test, so every test gets its own GameRun, which
    /// Dispose then releases.
    /// </summary>
    readonly GameRun game = new GameRun();

    public void Dispose() { game.Dispose(); }

    /// <summary>
    /// Adding 7 skips "board:" and the one character after it, and Trim drops the whitespace around
    /// the rows, which the assertions show joined by a newline and four spaces.
    /// </summary>
    static string Board(string screen) { return screen.Substring(screen.IndexOf("board:") + 7).Trim(); }

    [Fact]
    public void BlocksSlideUntilStoppedPushAndComplete()
    {
        // Each level is opened by its icon number and left with "click Exit" before the next one;
        // a swipe gives two coordinates and a direction.
        string output = game.Play(JobTests.OpenCheat + "click Unlock35\nclick LevelSelect\n"
            + "icon 2\nswipe 1 2 down\nscreen\nclick Exit\n"
            + "icon 3\nswipe 0 0 right\nscreen\nclick Exit\n"
            + "icon 7\nswipe 3 0 left\nscreen\nclick Exit\n"
            + "icon 14\nswipe 4 2 up\nscreen\nclick Exit\n"
            + "icon 19\nswipe 4 5 left\nswipe 0 5 down\nswipe 0 2 right\nswipe 4 2 up\nscreen\nclick Exit\n"
            + "icon 27\nscreen\nswipe 2 2 left\nscreen\nclick Exit\n"
            + "icon 22\nswipe 4 2 left\nswipe 0 2 up\nswipe 4 1 right\nswipe 5 1 up\nswipe 5 5 left\nswipe 0 5 right\nscreen\n");
        // Screens are indexed in the order the "screen" commands run, so level 27's two screens
        // are 5 and 6 and level 22's completion screen is 7.
        string[] screens = GameRun.Screens(output);
        Assert.EndsWith(".,o1,.,x1", Board(screens[0]));
        Assert.EndsWith(".,.,o1,w,.", Board(screens[1]));
        Assert.EndsWith("x2,x1,w,.,.\n    o2,o1,.,.,.", Board(screens[2]));
        Assert.StartsWith(".,x2,.,w,x1\n    o1,.,.,.,o2", Board(screens[3]));
        Assert.StartsWith(".,.,.,.,o9\n    .,.,x1,.,o1", Board(screens[4]));
        // The left swipe at 2 2 on level 27 leaves the board exactly as before.
        Assert.Equal(Board(screens[5]), Board(screens[6]));
        Assert.Contains("Title: LEVEL 22\\nCOMPLETED!", screens[7]);
    }

    [Fact]
    public void UndoStepsBackOneMoveAtATime()
    {
        string output = game.Play(JobTests.OpenCheat + "click Unlock11\nclick LevelSelect\nicon 7\nscreen\n"
            + "swipe 3 0 left\nscreen\nswipe 0 0 up\nclick Undo\nscreen\nclick Undo\nscreen\nclick Undo\nscreen\n");
        string[] boards = GameRun.Screens(output).Select(Board).ToArray();
        Assert.NotEqual(boards[0], boards[1]);
        // Undo after the up swipe restores the board from after the left swipe, so each Undo
        // reverts one move.
        Assert.Equal(boards[1], boards[2]);
        Assert.Equal(boards[0], boards[3]);
        // A third Undo, with no move left to revert, keeps the starting board.
        Assert.Equal(boards[0], boards[4]);
    }

    [Fact]
    public void HintsAreEarnedAtStartAndPerPackageAndSpentWhenUnlocked()
    {
        string output = game.Play(JobTests.OpenCheat + "screen\nclick Unlock11\nclick LevelSelect\n"
            + JobTests.Level12 + "click Exit\n" + JobTests.OpenCheat + "screen\nclick LevelSelect\nicon 9\nclick Hint\nclick Unlock\nclick Exit\n" + JobTests.OpenCheat + "screen\n");
        string[] screens = GameRun.Screens(output);
        // The count goes 1 at start, 2 after completing level 12, then 1 again after a hint
        // unlocks level 9.
        Assert.Contains("Hints: 1", screens[0]);
        Assert.Contains("Hints: 2", screens[1]);
        Assert.Contains("Hints: 1", screens[2]);

        using GameRun ads = new GameRun();
        // When the "--ads" argument is passed, completing level 12 shows no BonusHint and leaves
        // zero hints.
        string withAds = ads.Play(JobTests.OpenCheat + "click Unlock11\nclick LevelSelect\n" + JobTests.Level12 + "screen\nclick Exit\n" + JobTests.OpenCheat + "screen\n", "--ads");
        Assert.DoesNotContain("BonusHint", withAds);
        Assert.Contains("Hints: 0", GameRun.LastScreen(withAds));
    }

    [Fact]
    public void CloudKeepsTheHigherProgress()
    {
        Directory.CreateDirectory(game.Data);
        // The seeded cloud value is 3, below the local 12, so the higher local progress is written
        // back along with the earned-hint key.
        File.WriteAllText(Path.Combine(game.Data, "icloud.txt"), "lastcompletedlevel\t3\n");
        game.Play(JobTests.OpenCheat + "click Unlock11\nclick LevelSelect\n" + JobTests.Level12);
        string cloud = File.ReadAllText(Path.Combine(game.Data, "icloud.txt"));
        Assert.Contains("lastcompletedlevel\t12", cloud);
        Assert.Contains("earnedhintlevel12\t1", cloud);
    }

    [Fact]
    public void OnlyLiteAndDemoStopAfterLevel36()
    {
        string output = game.Play(JobTests.OpenCheat + "click Unlock35\nclick LevelSelect\n" + JobTests.Level36 + "click Next\nscreen\n");
        Assert.Contains("scene: Game (level Level 37)", GameRun.LastScreen(output));
    }

    [Fact]
    public void LevelsGroupInTwelvesWithTheirColours()
    {
        // 96 levels fill groups 1 to 8, so level 100 is the 4th level of group 9.
        Assert.Equal((1, 12), (new Level(12).GetGroup(), new Level(12).GetNumberInGroup()));
        Assert.Equal((2, 1), (new Level(13).GetGroup(), new Level(13).GetNumberInGroup()));
        Assert.Equal((9, 4), (new Level(100).GetGroup(), new Level(100).GetNumberInGroup()));
        Assert.Equal(Colored.Red(), new Level(12).GetColorForGroup());
        Assert.Equal(Colored.Yellow(), new Level(13).GetColorForGroup());
        Assert.Equal(Colored.Yellow(), new Level(61).GetColorForGroup());
        Assert.Equal(UnityEngine.Color.white, new Level(100).GetColorForGroup());
    }

    [Fact]
    public void BoardsReadTopRowFirstAsWideAsTheLongestRow()
    {
        // The first text row is the top row, y 1, and the shorter row is widened to the longest
        // row's 3 columns.
        Board board = new Board("w,o1\n.,x2,o9");
        Assert.Equal((3, 2), (board.width, board.height));
        Assert.Equal(BoardObject.ObjectType.Wall, board.GetObjectForPosition(0, 1).type);
        Assert.True(board.GetObjectForPosition(1, 1).inputEnabled);
        Assert.Equal((BoardObject.ObjectType.Target, 2), (board.GetObjectForPosition(1, 0).type, board.GetObjectForPosition(1, 0).color));
        // An o9 cell holds an object but takes no input, while a "." cell yields null.
        Assert.False(board.GetObjectForPosition(2, 0).inputEnabled);
        Assert.Null(board.GetObjectForPosition(0, 0));
    }
}
