using System.IO;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

// The rules the race rests on, through the game's PVPManager and FrameHandler with their map and cars.
[Collection("PlayerLoop")]
public class RaceRulesTests
{
    readonly PVPManager mMgr = new PVPManager();

    /// <summary>
    /// Both rule classes share the "PlayerLoop" collection, so xUnit never runs them in parallel on
    /// the shared static loop. The loop is reset before each race is built.
    /// </summary>
    public RaceRulesTests()
    {
        PlayerLoop.Reset();
        // Game data is saved under a temp folder for this run.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "race-rules");
        GameData.GetInstance().RefreshData(JSON.Parse("{\"userId\":\"p1\"}"));
        PVPMgrProvider.Get().SetMgr(mMgr);
        var net = new GameObject("net").AddComponent<PVENetWorkManager>();
        net.Init();
        mMgr.SetNetWorkManager(net);
        var builder = new GameObject("pve").AddComponent<PVEManager>();
        var message = new JSONClass();
        message["ruleType"] = new JSONData(2);
        message["seed"] = new JSONData(7);
        message["map"] = new JSONData(0);
        message["players"] = new JSONArray();
        // The levels fall from p1 to p3. The ranking test expects p1, p2, p3 in that order after
        // 3000 ms.
        int[] levels = { 11, 6, 1 };
        for (int i = 0; i < 3; i++)
            message["players"].Add(builder.BuildNewCar(1, "p" + (i + 1), 1001, i, levels[i], 1, 1, 1, 1, levels[i], "car" + i, new JSONArray()));
        mMgr.OnStartGame(message, "p1");
        // A zero countdown starting at the current tick lets the race begin at once.
        mMgr.OnCD(JSON.Parse("{\"cd\":0,\"gameStartTime\":" + net.GetCurTick() + "}"));
        mMgr.OnRun(JSON.Parse("{\"events\":[],\"netTurn\":0}"));
        // At 10 frames a second, each Step is 100 ms of game time, matching the 100 ms turns of
        // RunTurns.
        Time.captureFramerate = 10;
    }

    CarInfo Car(string id) { return mMgr.GetFrameHandler().GetCarInfo(id); }

    // Runs the race's turns for so many milliseconds of race time.
    void Run(long ms)
    {
        var frames = mMgr.GetFrameHandler();
        // Each pass steps the player loop once, so MonoBehaviours update between turns. The loop
        // ends once the op time reaches end.
        for (long end = frames.GetOpTime() + ms; frames.GetOpTime() < end;)
        {
            PlayerLoop.Step();
            frames.DoFrame(end);
        }
    }

    // The view events the race raises, as "event carId".
    System.Collections.Generic.List<string> Listen(params string[] names)
    {
        var heard = new System.Collections.Generic.List<string>();
        foreach (var name in names)
            EventNotificationCenter.GetInstance().AddListener<PVPViewEvent>(name, e => heard.Add(e.eventName + " " + e.carId));
        return heard;
    }

    [Fact]
    public void CarsSideBySideCollideAndLoseControlForAWhile()
    {
        var heard = Listen("PVP_effect_collide");
        // p2 sits 30 units beside p1, so the two overlap. The bounce must leave them at least 60
        // apart.
        Car("p2").position = Car("p1").position - new Vector3(30, 0, 0);
        Run(100);

        Assert.Contains("PVP_effect_collide p2", heard);
        Assert.True(Car("p2").isUnControl);
        Assert.True(Mathf.Abs(Car("p2").position.x - Car("p1").position.x) >= 60);
        // 200 ms past the rule's lost-control time gives slack for turn rounding.
        Run(mMgr.GetPvpRule().GetCollideLostTime() + 200);
        Assert.False(Car("p2").isUnControl);
    }

    // A car steered into the side of the road bounces off by the wall's restitution, and takes control and speed again.
    [Fact]
    public void CarDrivenIntoTheWallBouncesOffAndRegainsControl()
    {
        Run(1000);
        float speed = Car("p1").SpeedY;
        // p1 is put at x = 165 moving sideways at 200. The asserts expect it back below 160 once
        // control returns.
        Car("p1").position = new Vector3(165, Car("p1").position.y, 0);
        Car("p1").velocity = new Vector3(200, Car("p1").velocity.y, 0);
        Car("p1").PostLogic();
        Run(60);

        Assert.True(Car("p1").isUnControl);
        Run(mMgr.GetPvpRule().GetCollideLostTime() + 300);
        Assert.False(Car("p1").isUnControl);
        Assert.True(Car("p1").position.x < 160, Car("p1").position.ToString());
        Run(2000);
        // Two seconds after the bounce, p1 must be above 90% of its speed before the hit.
        Assert.True(Car("p1").SpeedY > 0.9f * speed, Car("p1").SpeedY + " " + speed);
    }

    [Fact]
    public void SkillHitsTheRivalsAndItsBuffEndsOnTime()
    {
        var heard = Listen("PVP_effect_buff_Cast", "PVP_effect_buff_end");
        Run(1000);
        var skill = mMgr.GetSkillFactory().CreateSkill("p1", Car("p1").position, ConfigManager.GetInstance().GetSkillConfig(12004), 0);
        skill.OnStart();
        Run(100);

        // Only who was hit is checked, not the order, so the events are sorted.
        Assert.Equal(new[] { "PVP_effect_buff_Cast p2", "PVP_effect_buff_Cast p3" }, heard.OrderBy(h => h));
        Run(2500);
        float slowed = Car("p2").SpeedY;
        // 2600 ms after the cast the buff still holds: no end event yet. By 3600 ms both have
        // ended.
        Assert.Equal(2, heard.Count);
        Run(1000);
        Assert.Contains("PVP_effect_buff_end p2", heard);
        Assert.Contains("PVP_effect_buff_end p3", heard);
        Run(3000);
        // The slowed speed is under 60% of p2's speed once the buff is gone.
        Assert.True(slowed < 0.6f * Car("p2").SpeedY);
    }

    // Runs a console race's turns (as the solo race's net manager serves them) for so many milliseconds of race
    // time, the first turn with the given event.
    void RunTurns(long ms, string firstEvent = "")
    {
        mMgr.SetConsoleGame(true);
        var frames = mMgr.GetFrameHandler();
        for (long end = frames.GetOpTime() + ms; frames.GetOpTime() < end; firstEvent = "")
        {
            // Each turn is numbered one past the last run turn. The loop's step clears firstEvent
            // after the first pass.
            mMgr.OnRun(JSON.Parse("{\"events\":[{\"turn\":" + (frames.GetLsTurn() + 1) + ",\"events\":[" + firstEvent + "]}]}"));
            PlayerLoop.Step();
            frames.DoFrame(frames.GetOpTime() + 100);
        }
    }

    // A car that dies comes back after the rule's dead time with its revival skill: invincible for the skill's time.
    [Fact]
    public void ACarThatDiesComesBackInvincibleForAWhile()
    {
        var heard = Listen("PVP_effect_dead", "PVP_effect_revival", "PVP_effect_buff_Cast");
        // This config must make p2 die within the run, as the asserts expect.
        Car("p2").SetConfig(JSON.Parse("{\"伤害\":1000}"));
        // The dead time plus 500 ms covers the revival and its immunity buff.
        RunTurns(mMgr.GetPvpRule().GetDeadTime() + 500);

        Assert.Equal(new[] { "PVP_effect_dead p2", "PVP_effect_revival p2", "PVP_effect_buff_Cast p2" }, heard);
        Assert.True(!Car("p2").isDead && Car("p2").IsImmunity());
    }

    // The start dash (a tap in the countdown's dash window) counts in the race's first second only.
    [Fact]
    public void TheStartDashCountsInTheRacesFirstSecondOnly()
    {
        var heard = Listen("PVP_effect_buff_Cast");
        RunTurns(200, "[\"skill\",\"p1\",12300]");
        Assert.Equal(new[] { "PVP_effect_buff_Cast p1" }, heard);
        RunTurns(1000);
        // A tap at 1200–1400 ms is past the first second, so no second buff is raised.
        RunTurns(200, "[\"skill\",\"p2\",12300]");
        Assert.Single(heard);
    }

    // A lagging online race rebuilds its world from the server's turn, then predicts the next turn alone: the server's
    // events of the rebuilt turn are not run a second time.
    [Fact]
    public void ALaggingRaceRunsTheServersEventsOnce()
    {
        var heard = Listen("PVP_effect_buff_Cast");
        mMgr.SetConsoleGame(true);
        var frames = mMgr.GetFrameHandler();
        // This runs one turn ahead, so the server's turn below arrives for a race that has already
        // moved past it.
        frames.DoFrame(frames.GetOpTime() + 100);
        mMgr.OnRun(JSON.Parse("{\"events\":[{\"turn\":" + (frames.GetNetTurn() + 1) + ",\"events\":[[\"skill\",\"p2\",12300]]}]}"));
        // The handler is fetched again, since the one held before OnRun may no longer be the
        // manager's.
        frames = mMgr.GetFrameHandler();
        PlayerLoop.Step();
        frames.DoFrame(frames.GetOpTime() + 100);

        Assert.Equal(new[] { "PVP_effect_buff_Cast p2" }, heard);
    }

    // The copy a lagging race keeps carries the car's destroyed obstacles and spends its tilt energy in step.
    [Fact]
    public void ACopyOfTheRaceKeepsTheCarsObstaclesAndTiltSpending()
    {
        Run(1000);
        var frames = mMgr.GetFrameHandler();
        Car("p1").SetDestroyObstacle(JSON.Parse("{\"isObstacle\":1,\"id\":5}"), false);
        Car("p1").MountBuff("tilt", JSON.Parse("{\"id\":12313}"));
        for (int i = 0; i < 3; i++)
            Car("p1").Run(20);
        // The copy is taken mid-buff, after 60 ms of tilt spending. Both then run the same 60 ms
        // and must match.
        var copy = frames.CloneFrame();
        for (int i = 0; i < 3; i++)
        {
            copy.GetCarInfo("p1").Run(20);
            Car("p1").Run(20);
        }

        Assert.Equal(Car("p1").GetDestroyRecord().ToString(), copy.GetCarInfo("p1").GetDestroyRecord().ToString());
        Assert.Equal(Car("p1").SpeedSp, copy.GetCarInfo("p1").SpeedSp);
    }

    // Cars that cross the line in the same turn finish at the same time: they are ranked in the order they crossed.
    [Fact]
    public void CarsFinishingInOneTurnAreRankedInTheOrderTheyCrossed()
    {
        // p3 is ahead sideways at the same distance. p2 is added first, so it must rank first.
        Car("p2").position = new Vector3(0, 20000, 0);
        Car("p3").position = new Vector3(80, 20000, 0);
        mMgr.GetPVPResult().AddFinishCar(Car("p2"));
        mMgr.GetPVPResult().AddFinishCar(Car("p3"));

        Assert.Equal(new[] { "p2", "p3" }, mMgr.GetPVPResult().GetCarRanks().Select(c => c.GetPlayerId()));
    }

    [Fact]
    public void CarsAreRankedByDistanceAndByTheirArrival()
    {
        var heard = Listen("PVP_effect_finish_line");
        Run(3000);
        Assert.Equal(new[] { "p1", "p2", "p3" }, mMgr.GetFrameHandler().GetRankPlayers().Select(c => c.GetPlayerId()));
        // This waits at most 400 × 100 ms = 40 s for all three to finish.
        for (int i = 0; i < 400 && heard.Count < 3; i++)
            Run(100);

        Assert.Equal(3, heard.Count);
        var ranks = mMgr.GetPVPResult().GetCarRanks();
        // Result ranks follow the order of the finish events.
        Assert.Equal(heard, ranks.Select(c => "PVP_effect_finish_line " + c.GetPlayerId()));
        Assert.True(ranks[0].finishTime < ranks[2].finishTime);
    }

    // An online race's frames are copies (rollback to the server's turn): the copy's ranking still has each car once.
    [Fact]
    public void AFinishedCarIsRankedOnceInACopyOfTheRace()
    {
        var heard = Listen("PVP_effect_finish_line");
        for (int i = 0; i < 400 && heard.Count == 0; i++)
            Run(100);
        var copy = mMgr.GetFrameHandler().CloneFrame();
        // The copy rebuilds its world from its cloned state before running on.
        copy.BuildNewWorld();
        copy.DoFrame(copy.GetOpTime() + 100);

        // The ids are sorted, because only that each car appears once is checked.
        Assert.Equal(new[] { "p1", "p2", "p3" }, copy.GetRankPlayers().Select(c => c.GetPlayerId()).OrderBy(id => id));
    }
}
