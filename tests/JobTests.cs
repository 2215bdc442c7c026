/*
 * Drives the game end to end through GameRun: each test types commands into a run and asserts on
 * the text it prints, either the whole output or the blocks that its "screen" commands produced.
 * Each test instance gets its own GameRun and so its own data folder, which Dispose deletes. Calls
 * to Play within one test share that folder, so saved progress, preferences and the cloud and
 * leaderboard files carry from one start to the next, while static state starts over in each load
 * context. Some tests write files into the folder before the first start, or pass a before action
 * that sets stub state for one run only.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

// One test a job of the game, each run as the host runs it: typed commands on a data folder of its own.
public class JobTests : IDisposable
{
    /// <summary>
    /// Each entry is 12 characters long, so OpenCheat.Substring(12) leaves 30 clicks. The Cheat
    /// scene test relies on this: after 30 clicks Level Select still shows, and the 31st click
    /// opens Cheat.
    /// </summary>
    public static readonly string OpenCheat = string.Concat(Enumerable.Repeat("click Cheat\n", 31));
    /// <summary>
    /// Swipe lists that finish levels 12, 36 and 100. Tests open each of these levels after using
    /// the Cheat scene to unlock up to the level before it.
    /// </summary>
    public const string Level12 = "icon 12\nswipe 2 3 up\nswipe 3 5 down\nswipe 3 0 left\nswipe 2 5 right\n";
    public const string Level36 = "icon 36\nswipe 5 0 left\nswipe 3 0 up\nswipe 2 0 up\nswipe 3 4 left\nswipe 1 4 up\nswipe 2 3 right\n";
    const string Level100 = "icon 100\nswipe 5 3 up\nswipe 5 4 left\nswipe 1 6 right\nswipe 2 4 down\nswipe 2 1 up\nswipe 2 4 right\n"
        + "swipe 1 0 right\nswipe 2 0 up\nswipe 5 4 down\nswipe 2 6 down\nswipe 2 0 left\nswipe 0 0 up\n";

    /// <summary>
    /// Made per test instance, so each test starts on an unused data folder under the temp path.
    /// </summary>
    readonly GameRun game = new GameRun();

    public void Dispose() { game.Dispose(); }

    string File(string name) { return Path.Combine(game.Data, name); }

    [Fact]
    public void StartShowsLevelSelectWithItsServices()
    {
        string output = game.Play("screen\n");
        Assert.Contains("Banner ad requested", output);
        Assert.Contains("iCloud: initialised", output);
        Assert.Contains("GameSparks: device authenticated as player", output);
        Assert.Contains("Google Analytics screen: Level Select", output);
        Assert.Contains("scene: Level Select", output);
    }

    [Fact]
    public void LevelSelectOpensOnlyTheFirstLevelAndQuitsOnEscape()
    {
        // Level 2 is locked, so "icon 2" leaves Level Select on screen. "key Escape" quits the
        // game, so the fourth "screen" is never run, which is why exactly three screens are
        // expected.
        string output = game.Play("icon 2\nscreen\npage 9\nscreen\nclick Play\nscreen\nkey Escape\nscreen\n");
        string[] screens = GameRun.Screens(output);
        Assert.Contains("scene: Level Select", screens[0]);
        Assert.Contains("page 1: 1 open, 2 locked, 3 locked", screens[0]);
        Assert.Contains("page 9: 97 locked, 98 locked, 99 locked, 100 locked, dummy locked", screens[1]);
        Assert.Contains("RankText: COMPLETE\\nALL LEVELS", screens[1]);
        Assert.Contains("page 1:", screens[2]);
        Assert.Equal(3, screens.Length);
    }

    [Fact]
    public void PlayingALevelCompletesItAndOpensTheNext()
    {
        string output = game.Play("icon 1\nscreen\nswipe 0 1 right\nscreen\n");
        Assert.Contains("Help: SLIDE THE BLOCK\\nTO THE TARGET", output);
        Assert.Contains("finger: FingerGame", output);
        Assert.Contains("Title: LEVEL 1\\nCOMPLETED!", GameRun.LastScreen(output));
        // A new start on the same folder, so level 1 only shows as completed here if the first run
        // saved it.
        Assert.Contains("page 1: 1 completed, 2 open, 3 locked", game.Play("screen\n"));
    }

    [Fact]
    public void UndoRestartExitAndNext()
    {
        string output = game.Play("icon 1\nswipe 0 1 right\nclick Next\nscreen\nswipe 1 2 down\nclick Undo\nscreen\n"
            + "swipe 1 2 down\nclick Restart\nscreen\nswipe 1 2 down\nkey R\nscreen\nclick Exit\nscreen\n");
        string[] screens = GameRun.Screens(output);
        // Cuts each screen from its first "board:" on, so the comparisons ignore the lines above
        // the board. The view after Undo, after Restart and after key R must each match the view
        // of level 2 as it first opens.
        string[] boards = screens.Select(screen => screen.Substring(screen.IndexOf("board:") + 1).Trim()).ToArray();
        Assert.Contains("scene: Game (level Level 02)", screens[0]);
        Assert.Equal(boards[0], boards[1]);
        Assert.Equal(boards[0], boards[2]);
        Assert.Equal(boards[0], boards[3]);
        Assert.Contains("scene: Level Select", screens[4]);
    }

    [Fact]
    public void CompletingAPackageShowsItAndEarnsABonusHint()
    {
        // Unlock11 leaves level 12 as the one step to the end of the 1-12 package; Level12 then
        // finishes it.
        string output = game.Play(OpenCheat + "click Unlock11\nclick LevelSelect\n" + Level12 + "screen\n");
        Assert.Contains("Title: LEVELS 1-12\\nCOMPLETED!", output);
        Assert.Contains("BonusHint: +1 HINT", output);
    }

    [Fact]
    public void HintMenuUnlocksAndShowsTheHintBoard()
    {
        string output = game.Play(OpenCheat + "click Unlock11\nclick LevelSelect\nicon 7\nscreen\nclick Exit\nicon 8\nscreen\n"
            + "click Hint\nscreen\nclick Unlock\nscreen\npress Hint\nscreen\nrelease Hint\nscreen\n");
        string[] screens = GameRun.Screens(output);
        // At level 7 the buttons line has no Hint; at level 8 the hint tip appears.
        Assert.DoesNotContain("Hint", screens[0].Split('\n').First(l => l.Contains("buttons:")));
        Assert.Contains("TAP TO ENTER HINT MENU", screens[1]);
        Assert.Contains("Unlock", screens[2]);
        Assert.Contains("HintBubble: HOLD TO SHOW HINT", screens[3]);
        Assert.Contains("hint board:\n    .,.,.,.,.\n    .,.,.,.,.\n    o2,.,.,.,.\n    x2,.,.,.,.\n    .,x1,.,o1,.", screens[4]);
        Assert.Contains("  board:", screens[5]);
    }

    /// <summary>
    /// Unlocking the hint at level 9 uses up the only hint, so level 10's hint menu shows none
    /// remaining when Buy is clicked.
    /// </summary>
    const string EmptyHintMenu = "click Unlock11\nclick LevelSelect\nicon 9\nclick Hint\nclick Unlock\nclick Exit\nicon 10\nclick Hint\nscreen\nclick Buy\nscreen\n";

    [Fact]
    public void BuyingHintsIsDeclinedUnlessTheStorePays()
    {
        string declined = game.Play(OpenCheat + EmptyHintMenu);
        Assert.Contains("HintsRemaining: NO HINTS REMAINING", declined);
        Assert.Contains("Error: PURCHASE COULD NOT BE COMPLETED", GameRun.LastScreen(declined));
        // Runs again on the folder the declined purchase left behind, after first telling the
        // store stub to pay. The hint count is then expected to read 3.
        string paid = game.Play("icon 10\nclick Hint\nclick Buy\nscreen\n",
            before: type => type("UnityEngine.Purchasing.UnityPurchasing").GetMethod("PayForTest").Invoke(null, null));
        Assert.Contains("HintsRemaining: HINTS REMAINING: 3", GameRun.LastScreen(paid));
    }

    [Fact]
    public void WatchingAVideoEarnsAHintOnlyWhenItFinishes()
    {
        string commands = OpenCheat + "click Unlock11\nclick LevelSelect\nicon 9\nclick Hint\nclick Watch\nscreen\npress Hint\nscreen\n";
        // Builds a before action that readies a "rewardedVideo" ending with the named ShowResult.
        // The first run below passes no action, so no video is ready and it shows the no-video
        // error.
        Action<Func<string, Type>> Video(string result)
        {
            return type => type("UnityEngine.Advertisements.Advertisement").GetMethod("MakeReadyForTest")
                .Invoke(null, new[] { "rewardedVideo", Enum.Parse(type("UnityEngine.Advertisements.ShowResult"), result) });
        }
        Assert.Contains("Error: NO VIDEOS AVAILABLE. TRY AGAIN LATER", game.Play(commands, "--ads"));
        Assert.Contains("Error: VIDEO SKIPPED", game.Play(commands, "--ads", Video("Skipped")));
        Assert.Contains("Error: VIDEO FAILED TO BE SHOWN", game.Play(commands, "--ads", Video("Failed")));
        Assert.Contains("hint board:", game.Play(commands, "--ads", Video("Finished")));
    }

    [Fact]
    public void SoundOffStaysOffAcrossStarts()
    {
        // Sound is switched off by the first click, so completing level 1 logs no sound. The
        // second start still logs none, which shows the setting was saved. A second click turns
        // sound back on.
        string output = game.Play("click Sound\nicon 1\nswipe 0 1 right\n");
        Assert.DoesNotContain("Sound: ", output);
        Assert.DoesNotContain("Sound: ", game.Play("icon 1\n"));
        Assert.Contains("Sound: clickSoundUp", game.Play("click Sound\nicon 1\n"));
    }

    [Fact]
    public void RateStoresTheVersionAndOpensTheStore()
    {
        Assert.Contains("OpenURL: https://itunes.apple.com/app/id0000000000", game.Play("click Rate\n"));
        // The PlayerPrefs stub saves its pairs as key, tab, value lines in playerprefs.txt, so the
        // stored version can be read straight from that file.
        Assert.Contains("RatedVersion\t1.0", System.IO.File.ReadAllText(File("playerprefs.txt")));
    }

    [Fact]
    public void FacebookOpensItsAppWhenInstalledElseItsPage()
    {
        Assert.Contains("OpenURL: https://www.facebook.com/examplepuzzlegame", game.Play("click Facebook\n"));
        // The stub keeps installed URL schemes in a static set. Because each run has a fresh load
        // context, this install holds for this run only, and the first run opens the web page
        // instead.
        Assert.Contains("OpenURL: fb://profile/000000000000000", game.Play("click Facebook\n",
            before: type => type("IOSSharedApplication").GetMethod("InstallAppForTest").Invoke(null, new object[] { "fb" })));
    }

    [Fact]
    public void CheatSceneOpensAfter31ClicksAndItsButtonsWork()
    {
        string output = game.Play(OpenCheat.Substring(12) + "screen\nclick Cheat\nscreen\nclick AddHint\nclick ToggleDryRun\nclick Unlock11\nscreen\n"
            + "click ClearICloudData\nclick ResetLocalProgress\nscreen\nclick LevelSelect\nscreen\n");
        string[] screens = GameRun.Screens(output);
        Assert.Contains("scene: Level Select", screens[0]);
        Assert.Contains("scene: Cheat", screens[1]);
        // A fresh folder already shows iCloud progress at 1 and one hint before any cheat button
        // is used. AddHint then raises the hint count to 2, and Unlock11 sets LastLevel to 11.
        Assert.Contains("LastLevel: 0\n  ICloudLastLevel: 1\n  ICloudFirstVersion: 1.0\n  ICloudCameFromLite: No\n  DryRun: No\n  Hints: 1", screens[1]);
        Assert.Contains("LastLevel: 11", screens[2]);
        Assert.Contains("DryRun: Yes\n  Hints: 2", screens[2]);
        // ClearICloudData and ResetLocalProgress together bring both level counters and the hint
        // count to zero.
        Assert.Contains("LastLevel: 0\n  ICloudLastLevel: 0", screens[3]);
        Assert.Contains("Hints: 0", screens[3]);
        Assert.Contains("scene: Level Select", screens[4]);
    }

    [Fact]
    public void CompletingAllLevelsEndsWithTheRank()
    {
        Directory.CreateDirectory(game.Data);
        // Gives the leaderboard one other player before the start, yet the player who finishes all
        // levels is still expected to rank #1.
        System.IO.File.WriteAllText(File("gamesparks-players.txt"), "another 100\n");
        string output = game.Play(OpenCheat + "click Unlock99\nclick LevelSelect\n" + Level100 + "click Next\nscreen\nclick Back\npage 9\nscreen\n");
        string[] screens = GameRun.Screens(output);
        Assert.DoesNotContain("EXCEPTION", output);
        Assert.Contains("scene: End", screens[0]);
        Assert.Contains("RankText: #1", screens[0]);
        Assert.Contains("scene: Level Select", screens[1]);
        Assert.Contains("RankText: #1", screens[1]);
        // After all levels are finished, page 9 of Level Select shows the dummy slot as open and
        // keeps the rank.
        Assert.Contains("dummy open", screens[1]);
    }

    [Fact]
    public void LiteVersionSendsPastLevel36ToItsMessage()
    {
        // "--lite" makes a finished level 36 lead to the Lite Message scene on "click Next".
        // "--demo" then sends a tap on level 40 to the Demo Message scene.
        string output = game.Play(OpenCheat + "click Unlock35\nclick LevelSelect\n" + Level36
            + "click Next\nscreen\nclick GetFullVersion\nclick DownloadForAndroid\nclick Subscribe\nclick Back\nscreen\n", "--lite");
        string[] screens = GameRun.Screens(output);
        Assert.Contains("scene: Lite Message", screens[0]);
        Assert.Contains("OpenURL: https://itunes.apple.com/app/id0000000000", output);
        Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.example.puzzlegame", output);
        Assert.Contains("action=Clicou em Subscribe", output);
        Assert.Contains("scene: Level Select", screens[1]);
        Assert.Contains("scene: Demo Message", game.Play(OpenCheat + "click Unlock100\nclick LevelSelect\nicon 40\nscreen\n", "--demo"));
    }

    [Fact]
    public void AnalyticsReceiveEveryEventUntilDryRun()
    {
        string output = game.Play("icon 1\n");
        Assert.Contains("Unity Analytics: Selecionou Level {label: 1}", output);
        Assert.Contains("Google Analytics event: category=Interação action=Selecionou Level label=1 dimension1=Não", output);
        Assert.Contains("Google Analytics screen: Game Level 0001 dimension1=Não", output);
        string dry = game.Play(OpenCheat + "click ToggleDryRun\nclick LevelSelect\nicon 1\n");
        // The search starts at the echoed "click ToggleDryRun" command, so analytics logged at
        // start-up, before dry run was on, are not counted.
        Assert.DoesNotContain("Analytics", dry.Substring(dry.IndexOf("click ToggleDryRun")));
    }

    [Fact]
    public void CloudProgressCompletesLevelsAndAddsHints()
    {
        Directory.CreateDirectory(game.Data);
        // Seeds the cloud store in the stub's key, tab, value format before the first start. The
        // run should then show levels up to 20 as completed, level 21 open, rank #5, and "Sim" for
        // came-from-lite.
        System.IO.File.WriteAllText(File("icloud.txt"), "lastcompletedlevel\t20\nearnedhintcheat\t3\ncamefromlitekey\t1\ncompletedalllevelsrankkey\t5\n");
        string output = game.Play("page 9\nscreen\npage 2\nscreen\nicon 21\nclick Hint\nscreen\n");
        Assert.Contains("RankText: #5", GameRun.Screens(output)[0]);
        Assert.Contains("page 2: 13 completed, 14 completed, 15 completed, 16 completed, 17 completed, 18 completed, 19 completed, 20 completed, 21 open", output);
        Assert.Contains("HintsRemaining: HINTS REMAINING: 5", output);
        Assert.Contains("dimension1=Sim", output);
        game.Play("icon 21\nclick Hint\nclick Unlock\n");
        // Unlocking a hint writes the unlock to the cloud store file, not only to local prefs.
        Assert.Contains("unlockedhint21\t1", System.IO.File.ReadAllText(File("icloud.txt")));
    }

    [Fact]
    public void LeaderboardCountsCompletedPlayers()
    {
        Directory.CreateDirectory(game.Data);
        // Two other players with results of 12 and 30 on the leaderboard; both are counted for the
        // level-1 to 12 page and for level 5.
        System.IO.File.WriteAllText(File("gamesparks-players.txt"), "one 12\ntwo 30\n");
        string output = game.Play(OpenCheat + "click Unlock11\nclick LevelSelect\nscreen\nicon 5\nswipe 2 2 up\nswipe 0 1 up\nscreen\n");
        string[] screens = GameRun.Screens(output);
        Assert.Contains("PlayersCompleted: 2 PLAYERS\\nCOMPLETED THESE LEVELS", screens[0]);
        Assert.Contains("PlayersCompleted: YOU AND 2 PLAYERS\\nCOMPLETED THIS LEVEL", screens[1]);
        // The player's own entry is added as a 32-character hex id followed by the level number.
        Assert.Matches(@"\n[0-9a-f]{32} 5\n", System.IO.File.ReadAllText(File("gamesparks-players.txt")));
    }

    [Fact]
    public void ScreenshotWritesAPngOfTheScreenSize()
    {
        string output = game.Play("screenshot\n");
        string line = output.Split('\n').First(l => l.StartsWith("Took screenshot to: "));
        string path = line.Substring("Took screenshot to: ".Length).Trim();
        byte[] png = System.IO.File.ReadAllBytes(path);
        System.IO.File.Delete(path);
        // Checks the first four bytes, which begin the PNG signature. Bytes 16 to 23 are the width
        // and height fields of the header chunk, each four bytes long, and must match the stub's
        // screen size.
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4));
        Assert.Equal(new byte[] { 0, 0, 2, 128, 0, 0, 4, 112 }, png.Skip(16).Take(8));
    }

    [Fact]
    public void FaderBubbleFingerAndEffectsMove()
    {
        // Shows the fader going from 1.00 to 0.00 within one second. The finger hint shows on
        // level 1 but not level 2. Touch effects and flashing floors are gone after one second.
        // The hint bubble's alpha is partway up just after Unlock and back to 0.00 after three
        // seconds.
        string output = game.Play("screen\nwait 1\nscreen\nicon 1\nscreen\nswipe 0 1 right\nclick Next\nswipe 1 2 down\nscreen\nwait 1\nscreen\n"
            + "click Exit\n" + OpenCheat + "click Unlock11\nclick LevelSelect\nicon 9\nclick Hint\nclick Unlock\nscreen\nwait 3\nscreen\n");
        string[] screens = GameRun.Screens(output);
        Assert.Contains("fader: 1.00", screens[0]);
        Assert.Contains("fader: 0.00", screens[1]);
        Assert.Contains("finger: FingerGame at -1.50, -0.59", screens[2]);
        Assert.DoesNotContain("finger:", screens[3]);
        Assert.Contains("touch effects: 1, flashing floors: 2", screens[3]);
        Assert.Contains("touch effects: 0, flashing floors: 0", screens[4]);
        Assert.Matches(@"HintBubble: HOLD TO SHOW HINT \(alpha 0\.[1-9]", screens[5]);
        Assert.Contains("HintBubble: HOLD TO SHOW HINT (alpha 0.00)", screens[6]);
    }
}
