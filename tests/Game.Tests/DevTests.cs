/*
 * Drives the game's debug mode and its test scenes through GameHost's console and checks both what
 * the screen shows and what the server fixture from GameTests recorded. Each test starts its own
 * game or games on that fixture. Until and UntilShown are the polling loop the tests share: they
 * alternate show with a wait until a condition holds or a real-time budget runs out. They hand
 * back the last screen, so the assertion that follows fails on what was actually displayed. The
 * replay test chains games in order: a TestBattle race uploads its logs, later TestReplay games
 * start on fresh data folders, and Reported reads the verdicts from the server's error reports.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

// The makers' tools as the launcher starts them: the debug mode (--debug, the asset's isDebugMode) and the test
// scenes (--scene NAME). They run alone: their races run in real time, for long, and beside other tests' games they
// failed at random (lists of the engine found corrupt, a crashed test host).
[Collection("DevTests")]
public class DevTests : GameTests
{
    /// <summary>
    /// Folder under the test output directory where the replay test looks for the TestBattle game's
    /// uploaded logs, in its subfolder named 1.
    /// </summary>
    static readonly string sLogs = Path.Combine(AppContext.BaseDirectory, "BattleLog");

    // Runs the game until done holds for the screen (`show`, every step seconds of game time), for at most so many
    // seconds of real time; the last screen.
    static string Until(GameHost game, Func<string, bool> done, double seconds = 20, double step = 0.1)
    {
        // The budget is wall-clock time, not game time: how much game time a wait covers depends
        // on captureFramerate.
        var clock = System.Diagnostics.Stopwatch.StartNew();
        string screen;
        // The condition is tested before each wait, so a condition already true costs no frames.
        // The loop also stops when the real-time budget is spent, and then the returned screen may
        // not satisfy done. The step is formatted with the invariant culture, so the console
        // always gets a dot decimal such as 0.1.
        while (!done(screen = game.Run("show")) && clock.Elapsed.TotalSeconds < seconds)
            game.Run("wait " + step.ToString(System.Globalization.CultureInfo.InvariantCulture));
        return screen;
    }

    // The same for a game in real time, looking at its screen once a second.
    static string UntilShown(GameHost game, string text, double seconds)
    {
        // Polls once per game second. With captureFramerate 0 each wait 1 takes about a second of
        // wall clock, so a 90-second budget is roughly 90 polls.
        return Until(game, s => s.Contains(text), seconds, 1);
    }

    bool Reported(string text)
    {
        // True when any error the server has recorded carries the text in its content field; with
        // no errors recorded it is false.
        return mServer.errors.Any(e => e["content"].ToString().Contains(text));
    }

    GameHost StartDebug()
    {
        // Shares the test's data folder with Start; the last argument turns the debug mode on.
        var game = new GameHost(mData, mPort, null, true);
        // Like Start: waits for the login bundle and one short step more before callers click on
        // the login screen.
        game.WaitFor("UIRoot/UILogin/Bundle");
        game.Run("wait 0.1");
        return game;
    }

    [Fact]
    public void DebugModeShowsTheFrameRateAndPicksAServerFromTheList()
    {
        // A plain game first, to show the frame counter and the server-list button exist only
        // under debug. It is disposed before the debug game starts.
        using (var game = Start())
        {
            string screen = game.Run("show");
            Assert.DoesNotContain("ShowFps", screen);
            Assert.DoesNotContain("CreateServerList", screen);
        }
        using (var game = StartDebug())
        {
            // The counter reads two numbers, the second with one decimal, such as 60 16.7. Until
            // polls for it because the first frames may not show it yet.
            const string fps = "UIRoot/ShowFps  Text \"\\d+ \\d+\\.\\d\"";
            Assert.Matches(fps, Until(game, s => Regex.IsMatch(s, fps)));
            game.Run("click UIRoot/UILogin/CreateServerList");
            // Picks the first cloned entry of the server list. The assertions show the pick fills
            // the URL field, and Eval confirms the same URL reached NetManager's gate URL, not
            // only the input field.
            game.Run("click UIRoot/UILogin/serverList/urlList/url(Clone)/Button");
            string screen = game.Run("show");

            Assert.Contains("serverList/urlList/url(Clone)/Text  Text \"本机服务器\"", screen);
            Assert.Contains("serverList/Url  InputField \"http://127.0.0.1:8000/race_car\"", screen);
            Assert.Equal("http://127.0.0.1:8000/race_car", game.Eval("NetManager", "GetInstance", "GetGateUrl"));
        }
    }

    [Fact]
    public void DebugModeRaceShowsTheProfilerWhoseButtonsActAndEveryThirdTapUploadsTheReplay()
    {
        // Uploads from this test go into its own data folder, so the directory check below starts
        // from nothing.
        mServer.logDir = Path.Combine(mData, "uploads");
        using (var game = StartDebug())
        {
            // Register leaves the new account in its guide race. Waiting for the profiler's timer
            // to read 3s gives every counter time to show a number.
            Register(game, "devracer01");
            string screen = game.WaitFor("UIRoot/UIInGame/profiler/timeText  Text \"3s\"", 30);
            foreach (var text in new[] { "sampleTurnText", "netTurnText", "lsTurnText", "eventTurnText", "goldText", "delayText" })
                Assert.Matches("UIRoot/UIInGame/profiler/" + text + "  Text \"\\d+\"", screen);

            // Opens the test panel, toggles the skill marks, then taps the net button twice, so
            // isNoNet goes true and then back to false.
            game.Run("click UIRoot/UIInGame/profiler/Button_Test");
            game.Run("click UIRoot/UIInGame/profiler/test/Button_SkillMarks");
            game.Run("click UIRoot/UIInGame/profiler/test/Button_Net");
            Assert.Contains("profiler/test/skillExistText  Text \"skill exist mark:", game.Run("show"));
            Assert.Equal(true, game.Eval("PVPCtrlManager", "GetInstance", "isNoNet"));
            game.Run("click UIRoot/UIInGame/profiler/test/Button_Net");
            Assert.Equal(false, game.Eval("PVPCtrlManager", "GetInstance", "isNoNet"));

            // Two taps and a second of game time leave no upload folder at all; only the third tap
            // uploads.
            game.Run("click UIRoot/UIInGame/profiler/UISaveLogger/Button_Replay_upload");
            game.Run("click UIRoot/UIInGame/profiler/UISaveLogger/Button_Replay_upload");
            game.Run("wait 1");
            Assert.False(Directory.Exists(mServer.logDir));
            game.Run("click UIRoot/UIInGame/profiler/UISaveLogger/Button_Replay_upload");
            // Uploads are filed per user, in a folder named after the player's userId as GameData
            // holds it.
            string dir = Path.Combine(mServer.logDir, (string)game.Eval("GameData", "GetInstance", "userId"));
            // The upload can take several frames to arrive, so the test waits until the folder
            // holds both files, a battle log with replay events and a frame log.
            Until(game, _ => Directory.Exists(dir) && Directory.GetFiles(dir).Length == 2);
            var files = Directory.GetFiles(dir);
            Assert.Contains(files, f => Path.GetFileName(f).StartsWith("battle_log_") && File.ReadAllText(f).Contains("\"replayEvents\""));
            Assert.Contains(files, f => Path.GetFileName(f).StartsWith("battle_frame_log_"));
        }
    }

    [Fact]
    public void CheatIsRefusedAsALiveServerRefusesItUnlessATestAllowsIt()
    {
        using (var game = StartDebug())
        {
            // ToLobby gets past the guide race, so the lobby's cheat button can be reached.
            ToLobby(game, "devracer02");
            Cheat(game);
            // By default the server answers the cheat with 404 in the warning popup, and gems stay
            // at the 100 a new account starts with.
            Assert.Contains("UIRoot/UIPopupWarn/warnText  Text \"404\"", game.WaitFor("UIPopupWarn"));
            Assert.Equal(100, game.Eval("GameData", "GetInstance", "gem"));

            game.Run("click UIRoot/UIPopupWarn/Button_OK");
            // From here on the server accepts cheats for this test. The same form then sets gem
            // and glory to the typed 5000 and 30.
            mServer.AllowCheats();
            Cheat(game);
            Assert.Contains("UIRoot/UIPopupWarn/warnText  Text \"恭喜您，作弊成功！\"", game.WaitFor("恭喜您"));
            Assert.Equal(5000, game.Eval("GameData", "GetInstance", "gem"));
            Assert.Equal(30, game.Eval("GameData", "GetInstance", "glory"));
        }
    }

    /// <summary>
    /// Fills all three fields of the cheat form; the callers check only gem and glory.
    /// </summary>
    static void Cheat(GameHost game)
    {
        game.Run("click UIRoot/UIMain/Button_Cheat");
        game.Run("type UIRoot/UICheat/gem 5000");
        game.Run("type UIRoot/UICheat/gold 2000");
        game.Run("type UIRoot/UICheat/glory 30");
        game.Run("click UIRoot/UICheat/Button_OK");
    }

    [Fact]
    public void TestBattleRacesTheFakeServerToItsResultAndItsReplayPassesTheCheck()
    {
        using (var game = new GameHost(mData, mPort, "TestBattle"))
        {
            // Frames follow the wall clock, the pace the race in this scene runs at.
            game.captureFramerate = 0;
            UntilShown(game, "TestBattle/readyBtn  Button", 20);
            game.Run("click TestBattle/readyBtn");
            Assert.Contains("UIRoot/UIInGame/Rank/rankText", UntilShown(game, "UIRoot/UIInGame/Rank/rankText", 20));
            // Allows up to 90 seconds for the race to end and its result screen to show a rank
            // from 1 to 4 and a distance.
            string result = UntilShown(game, "UIRoot/UIOverInfo/Button_Ok", 90);
            Assert.Matches("UIRoot/UIOverInfo/rank/value  Text \"[1-4]\"", result);
            Assert.Matches("UIRoot/UIOverInfo/distance/value  Text \"\\d+\"", result);

            // After Ok, the same race runs again as a replay and must reach a result screen of its
            // own.
            game.Run("click UIRoot/UIOverInfo/Button_Ok");
            Assert.DoesNotContain("UIOverInfo", UntilShown(game, "UIRoot/UIInGame/Rank/rankText", 20));
            string replay = UntilShown(game, "UIRoot/UIOverInfo/Button_Ok", 90);
            // Takes the first line of the first result that mentions rank/value and requires it
            // word for word in the replay's result. Without a check frame report, the replay
            // matched the race.
            Assert.Contains(result.Split('\n').First(l => l.Contains("rank/value")), replay);
            Assert.False(Reported("check frame"));
        }
    }

    [Fact]
    public void TestReplayReplaysTheUploadedLogAndReportsTheTurnsThatDiffer()
    {
        // Debug mode is on so the profiler's upload button exists in this TestBattle race.
        using (var game = new GameHost(mData, mPort, "TestBattle", true))
        {
            game.captureFramerate = 0;
            UntilShown(game, "TestBattle/readyBtn  Button", 20);
            game.Run("click TestBattle/readyBtn");
            // Waits until the net turn counter reads a two-digit number from 30 to 99, so the race
            // is that far in before its logs are uploaded.
            Until(game, s => Regex.IsMatch(s, "profiler/netTurnText  Text \"[3-9]\\d\""), 30, 0.5);
            // Upload time. Files written from one second before it count as this run's; older
            // files in the shared folder do not.
            var start = DateTime.UtcNow;
            // Three taps, because only every third tap uploads.
            for (int i = 0; i < 3; i++)
                game.Run("click UIRoot/UIInGame/profiler/UISaveLogger/Button_Replay_upload");
            Until(game, _ => Directory.Exists(Path.Combine(sLogs, "1"))
                && new DirectoryInfo(Path.Combine(sLogs, "1")).GetFiles().Count(f => f.LastWriteTimeUtc >= start.AddSeconds(-1)) == 2, 20, 0.5);
        }
        // A fresh data folder for each TestReplay game, so it starts without the racing game's
        // saved state.
        using (var game = new GameHost(GameHost.NewDataPath(), mPort, "TestReplay"))
        {
            game.captureFramerate = 0;
            UntilShown(game, "UIRoot/UILogin", 30);
            // Replaying the untouched log must not report a check frame error.
            Assert.False(Reported("check frame"));
        }

        // The newest frame log by write time, the one just uploaded.
        var frames = new DirectoryInfo(Path.Combine(sLogs, "1")).GetFiles("battle_frame_log_*").OrderBy(f => f.LastWriteTimeUtc).Last();
        var log = JsonNode.Parse(File.ReadAllText(frames.FullName));
        // Sets the first pos value of entry 1 under key 20 to 5. The next TestReplay game must
        // then report turn 20.
        log["20"]["1"]["pos"][0] = 5;
        File.WriteAllText(frames.FullName, log.ToJsonString());
        using (var game = new GameHost(GameHost.NewDataPath(), mPort, "TestReplay"))
        {
            game.captureFramerate = 0;
            UntilShown(game, "UIRoot/UILogin", 30);
            Assert.True(Reported("turn 20"));
        }
    }

    [Fact]
    public void TestBattleWithNetRacesOnTheBattleServerToItsResult()
    {
        using (var game = new GameHost(mData, mPort, "TestBattleWithNet"))
        {
            game.captureFramerate = 0;
            UntilShown(game, "TestBattleWithNet/readyBtn  Button", 20);
            // The scene logs in as test1 by itself, before ready is tapped.
            Assert.Equal("test1", game.Eval("GameData", "GetInstance", "userId"));
            game.Run("click TestBattleWithNet/readyBtn");
            // The progress path lists car3, so other racers share this race.
            Assert.Contains("UIDisProgress/path/rank/car3", UntilShown(game, "UIRoot/UIInGame/Rank/rankText", 20));
            // Polls mIsFinish once a second for up to 90 seconds, then asserts it, so a timeout
            // fails here.
            Until(game, _ => (bool)game.Eval("PVPCtrlManager", "GetInstance", "mIsFinish"), 90, 1);
            Assert.True((bool)game.Eval("PVPCtrlManager", "GetInstance", "mIsFinish"));
            Assert.DoesNotContain("Rank/rankText", game.Run("show"));
        }
    }

    [Fact]
    public void PVPStressTestingOpensItsConnectionsWithTheRaceAndClosesThemWithIt()
    {
        using (var game = new GameHost(mData, mPort, "PVPStressTesting"))
        {
            game.captureFramerate = 0;
            UntilShown(game, "TestBattleWithNet/readyBtn  Button", 20);
            // Before ready, the scene has already joined four players on the battle server: three
            // stress players and test1, compared after sorting.
            Until(game, _ => mServer.battle.players.Length == 4, 10);
            Assert.Equal(new[] { "stress0", "stress1", "stress2", "test1" }, mServer.battle.players.OrderBy(p => p));
            game.Run("click TestBattleWithNet/readyBtn");
            UntilShown(game, "UIRoot/UIInGame/Rank/rankText", 20);
            Until(game, _ => (bool)game.Eval("PVPCtrlManager", "GetInstance", "mIsFinish"), 90, 1);
            // Once the race is finished, the battle server's player list must drop to zero within
            // 10 seconds, showing the connections closed with the race.
            Until(game, _ => mServer.battle.players.Length == 0, 10);
            Assert.Empty(mServer.battle.players);
        }
    }

    [Fact]
    public void TestLogsInAGuestAndEntersARoomOnTheBattleServer()
    {
        using (var game = new GameHost(mData, mPort, "Test"))
        {
            // A short step lets the scene build its buttons before the login click.
            game.Run("wait 0.2");
            game.Run("click Test/Button_Login");
            // Within 5 seconds of real time, the user id text shows a quoted guest name ending in
            // digits.
            Assert.Matches("Test/mUsrID  Text \"\"guest\\d+\"\"", game.WaitFor("guest", 5));
            game.Run("click Test/Button_Enter");
            Assert.Contains("Test/mRoomID  Text \"Enter Room!!!\"", game.WaitFor("Enter Room", 5));
        }
    }

    [Fact]
    public void GameLogicTestLogsInTheTestersAndTakesThemThroughMatchingToTheirRaces()
    {
        using (var game = new GameHost(mData, mPort, "GameLogicTest"))
        {
            game.captureFramerate = 0;
            // Waits up to 40 seconds until nine players are ready across the battle server's
            // groups, whose sizes, sorted, must be 1, 4 and 4.
            Until(game, _ => mServer.battle.ready.Values.Sum(r => r.Length) == 9, 40, 1);
            Assert.Equal(new[] { 1, 4, 4 }, mServer.battle.ready.Values.Select(r => r.Length).OrderBy(n => n));
        }
    }

    [Fact]
    public void SkillEditorPlaysATableSkillFromMyCarOnACarAheadOrTheOtherWay()
    {
        using (var game = new GameHost(mData, mPort, "SkillEditor"))
        {
            // The editor is used only once DownManager's isFinish is true.
            Until(game, _ => (bool)game.Eval("DownManager", "GetInstance", "isFinish"));
            game.Run("wait 0.1");
            // With isMe as the scene starts, skill 12312 flies from my car and its hit lands on a
            // car under enemys.
            game.Run("type SkillEditor/skillId 12312");
            game.Run("click SkillEditor/Button_Start");
            Assert.Contains("myCar/Player/effectMount/effect_skill_play_12312(Clone)  Animation \"bomb_fly\"", game.Run("show"));
            Assert.Matches("enemys/car\\d/effect_buff_play_12312\\(Clone\\)  Animation \"bomb_hit\"", game.WaitFor("effect_buff_play"));

            // Finish plus half a second removes every effect object. The isMe click then swaps the
            // roles, so the skill flies from an enemy car and hits my car.
            game.Run("click SkillEditor/Button_Finish");
            game.Run("click SkillEditor/isMe");
            game.Run("wait 0.5");
            Assert.DoesNotContain("effect_", game.Run("show"));
            game.Run("click SkillEditor/Button_Start");
            Assert.Matches("enemys/car\\d/effect_skill_play_12312\\(Clone\\)  Animation \"bomb_fly\"", game.Run("show"));
            Assert.Contains("myCar/effect_buff_play_12312(Clone)  Animation \"bomb_hit\"", game.WaitFor("effect_buff_play"));
        }
    }

    [Fact]
    public void SkillEffectPlaysTheEffectPlacedInTheSceneToTheMarkAndEndsIt()
    {
        using (var game = new GameHost(mData, mPort, "SkillEffect"))
        {
            game.Run("wait 0.1");
            game.Run("click SkillEffect/Button_Start");
            // The effect placed in the scene starts on bomb_fly and must switch to bomb_boom
            // within 5 seconds.
            Assert.Contains("effect_skill_play_12312  Animation \"bomb_fly\"", game.Run("show"));
            Assert.Contains("effect_skill_play_12312  Animation \"bomb_boom\"", game.WaitFor("bomb_boom", 5));
        }
    }
}

/// <summary>
/// Tests in this collection run one at a time and never beside other collections' tests.
/// </summary>
[CollectionDefinition("DevTests", DisableParallelization = true)]
public class DevTestsCollection { }
