/*
 * Stands in for a PVP server inside the client. SendMessage reacts to a few commands, and
 * coroutines broadcast server-style messages through EventNotificationCenter. StartImpl runs the
 * sequence: a login broadcast, a wait for PVP.testReady, a room.startGame with four cars, and a
 * wait for PVP.BattleReady, which fixes mGameStartTime. Then comes a countdown broadcast every
 * frame until the start, and a PVP.run broadcast each turn until PVP.ReportResult sets mResult.
 * Replay mode skips login and ready and generates no turns. Time comes from GetCurTick, which
 * follows Time.time in milliseconds in single no-net mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PVPVirtualNetManager : BaseNetWorkManager
{
    private static Logger logger = new Logger(new MyLogHandler("PVPVirtualNetManager"));
    private bool mIsReady = false;
    private bool mIsBattleReady = false;
    private SimpleJSON.JSONArray mResult;
    private int mLsTurn = 0;
    private int mPlayerCount = 0;
    private long mGameStartTime;
    private int mServerStartTime = 0;
    private AIEventManager mAIManager;

    private SimpleJSON.JSONArray mEvents = new SimpleJSON.JSONArray();
    private SimpleJSON.JSONArray mCurEvents = new SimpleJSON.JSONArray();
    private void Start()
    {
        // Set before StartImpl, so the Run path is taken unless isNoNetSingle is changed before
        // the countdown ends.
        isNoNetSingle = true;
        StartCoroutine(StartImpl());
    }
    public IEnumerator StartImpl()
    {
        // Replay still waits for BattleReady and runs the countdown, but broadcasts no turns.
        if (isReplay == false)
        {
            mIsReady = false;
            yield return StartCoroutine(Login());
            while (mIsReady == false)
            {
                yield return 1;
            }
            yield return StartCoroutine(Ready());
        }
        else
        {
            mIsReady = true;
            mIsBattleReady = false;
        }
        while (mIsBattleReady == false)
        {
            yield return 1;
        }
        yield return StartCoroutine(Countdown());
        if (isReplay == false)
        {
            if (isNoNetSingle == true)
            {
                yield return StartCoroutine(Run());
            }
            else
            {
                yield return StartCoroutine(RunForNet());
            }
        }

    }

    private void Update()
    {
    }

    /// <summary>
    /// Commands not listed below are ignored.
    /// </summary>
    public override void SendMessage(string cmd, SimpleJSON.JSONNode msgBody)
    {
        if (cmd == "PVP.testReady")
        {
            mIsReady = true;
            return;
        }
        if (cmd == "PVP.BattleReady")
        {
            mIsBattleReady = true;
            // The start time is now plus gameCDTime milliseconds, on the GetCurTick clock.
            mGameStartTime = GetCurTick() + ConfigManager.GetInstance().GetValueConfig()["gameCDTime"].AsInt;
            return;
        }
        if (cmd == "PVP.Event")
        {
            // Replaces rather than appends. mCurEvents is not cleared after a turn, so each turn
            // carries the last received events until the next PVP.Event.
            mCurEvents = msgBody["events"].AsArray;
        }
        if (cmd == "PVP.ReportResult")
        {
            mResult = msgBody["ranks"].AsArray;
            EventNotificationCenter.GetInstance().Broadcast("PVP.result", msgBody);
        }
        if (cmd == "PVP.ReportExitData")
        {
            EventNotificationCenter.GetInstance().Broadcast("PVP.exitEvent", msgBody);
        }
    }

    /// <summary>
    /// Stamps server time t and d = 0; outside single mode the tick is first refreshed from the
    /// real clock.
    /// </summary>
    private void WrapTime(SimpleJSON.JSONNode json)
    {
        if (isNoNetSingle == false)
        {
            mCurTick = GetRealTick();
        }
        json["t"] = new SimpleJSON.JSONData(GetCurTick());
        json["d"] = new SimpleJSON.JSONData(0);
    }
    private IEnumerator Login()
    {
        SimpleJSON.JSONNode json = new SimpleJSON.JSONClass();
        json["userId"] = new SimpleJSON.JSONData("1");
        json["userName"] = new SimpleJSON.JSONData("测试1");
        const string cmd = "PVP.testLogin";
        json["cmd"] = new SimpleJSON.JSONData(cmd);
        yield return 1;
        WrapTime(json);
        EventNotificationCenter.GetInstance().Broadcast(cmd, json);
    }

    private IEnumerator Ready()
    {
        mPlayerCount = 0;
        SimpleJSON.JSONNode json = new SimpleJSON.JSONClass();
        // The own car gets groupId 1 and is always first, since mPlayerCount is reset just above;
        // the other three cars get groupIds 2 to 4 and real = 0.
        SimpleJSON.JSONNode userCarJson = BuildNewCar("1", 5, 2, 1, 1, 是否把自己当机器人 ? 0 : 1, 1);
        json["userId"] = new SimpleJSON.JSONData("1");
        const string cmd = "room.startGame";
        json["cmd"] = new SimpleJSON.JSONData(cmd);
        json["seed"] = new SimpleJSON.JSONData(GetRealTick());
        json["players"].Add(userCarJson);
        json["ruleType"] = new SimpleJSON.JSONData(2);

        json["players"].Add(BuildNewCar("2", 5, 2, 2, 1, 0, 1));
        json["players"].Add(BuildNewCar("3", 6, 2, 3, 1, 0, 1));
        json["players"].Add(BuildNewCar("4", 8, 2, 4, 1, 0, 1));

        yield return 1;
        WrapTime(json);
        logger.Log(json.ToString());
        EventNotificationCenter.GetInstance().Broadcast(cmd, json);
    }

    private SimpleJSON.JSONNode BuildNewCar(string id, int carId, int carLevel, int groupId, int isEntity, int isReal, int meterialId)
    {
        // Spawn slots alternate around 0 and are scaled by 10, so the first four cars sit at x =
        // 0, -10, 10, -20. The table holds 11 slots, picked by mPlayerCount.
        float[] posList = new float[] { 0, -1, 1, -2, 2, -3, 3, -4, 4, -5, 5 };
        SimpleJSON.JSONNode carLevelJson = new SimpleJSON.JSONClass();
        carLevelJson["hp"] = new SimpleJSON.JSONData(carLevel);
        carLevelJson["sp"] = new SimpleJSON.JSONData(carLevel);
        carLevelJson["re_sp"] = new SimpleJSON.JSONData(carLevel);
        // Every stat takes the same carLevel value.
        carLevelJson["g"] = new SimpleJSON.JSONData(carLevel);
        carLevelJson["v"] = new SimpleJSON.JSONData(carLevel);
        carLevelJson["a"] = new SimpleJSON.JSONData(carLevel);
        SimpleJSON.JSONNode userCarJson = new SimpleJSON.JSONClass();
        userCarJson["pos"] = JsonUtility.GetVecJson(new Vector3(posList[mPlayerCount] * 10, 0, 0));
        userCarJson["carId"] = new SimpleJSON.JSONData(carId);
        userCarJson["carLevel"] = carLevelJson;
        userCarJson["name"] = new SimpleJSON.JSONData("测试的玩家");
        userCarJson["userId"] = id;
        userCarJson["skillId"] = new SimpleJSON.JSONData(12050);
        userCarJson["groupId"] = new SimpleJSON.JSONData(groupId);
        userCarJson["isEntity"] = new SimpleJSON.JSONData(isEntity);
        userCarJson["real"] = new SimpleJSON.JSONData(isReal);
        userCarJson["carMaterial"] = new SimpleJSON.JSONData(meterialId);
        SimpleJSON.JSONArray propSkillJson = new SimpleJSON.JSONArray();
        propSkillJson.Add(new SimpleJSON.JSONData(12104));
        userCarJson["propSkills"] = propSkillJson;
        mPlayerCount++;
        return userCarJson;

    }
    /// <summary>
    /// When set, the own car is sent with real = 0, like the other cars.
    /// </summary>
    public bool 是否把自己当机器人;
    private IEnumerator Countdown()
    {
        // The console-game flag and a fresh AI manager are set up as the countdown begins.
        PVPMgrProvider.Get().GetMgr().SetConsoleGame(true);
        mAIManager = new AIEventManager();
        mAIManager.Init();

        SimpleJSON.JSONNode json = new SimpleJSON.JSONClass();
        const string cmd = "PVP.countdown";
        json["cmd"] = new SimpleJSON.JSONData(cmd);

        json["cd"] = ConfigManager.GetInstance().GetValueConfig()["gameCDTime"];
        json["gameStartTime"] = new SimpleJSON.JSONData(mGameStartTime);
        // The do-while broadcasts at least once, one broadcast per frame, and the last one has cd
        // <= 0.
        long cd = 0;
        do
        {
            yield return 1;
            cd = mGameStartTime - GetCurTick();
            json["cd"] = new SimpleJSON.JSONData(cd);
            logger.Log("cd" + json.ToString());
            WrapTime(json);
            EventNotificationCenter.GetInstance().Broadcast(cmd, json);

        } while (cd > 0);
    }
    /// <summary>
    /// Milliseconds from game start to the latest turn broadcast, on the GetCurTick clock.
    /// </summary>
    public float test_curTime;
    private IEnumerator Run()
    {
        mServerStartTime = ConfigManager.GetInstance().GetValueConfig()["ServerStartTime"].AsInt;
        float startTime = Time.realtimeSinceStartup;
        // startTime is taken before this ServerStartTime wait, so the wait counts toward the turn
        // deadlines.
        yield return new WaitForSeconds(mServerStartTime / 1000f);
        // Turn n is due (NetFrameTime * n + ServerStartTime) / 1000 seconds after startTime: 50 ms
        // frames and a 1000 ms start put turn 3 at 1.15 s.
        float targetTime = GetTargetTurnTime(mLsTurn);
        while (true)
        {
            if (mResult != null)
            {
                break;
            }
            mLsTurn++;
            SimpleJSON.JSONNode json = new SimpleJSON.JSONClass();
            const string cmd = "PVP.run";
            json["cmd"] = new SimpleJSON.JSONData(cmd);
            SimpleJSON.JSONArray eventsJson = new SimpleJSON.JSONArray();
            SimpleJSON.JSONClass resultJson = new SimpleJSON.JSONClass();
            // The turn is wrapped as events: [{cmd, events, turn}] plus netTurn, without time
            // stamps.
            json["events"] = mCurEvents;
            json["turn"] = new SimpleJSON.JSONData(mLsTurn);
            eventsJson.Add(json);


            resultJson["events"] = eventsJson;
            resultJson["netTurn"] = new SimpleJSON.JSONData(mLsTurn);
            test_curTime = GetCurTick() - mGameStartTime;
            logger.Log("send back " + test_curTime);

            EventNotificationCenter.GetInstance().Broadcast(cmd, resultJson);
            targetTime = GetTargetTurnTime(mLsTurn);

            // If frames run late, the next turns go out one per frame until they catch up.
            while (Time.realtimeSinceStartup - startTime < targetTime)
            {
                yield return 1;
            }
        }

    }
    private IEnumerator RunForNet()
    {
        mServerStartTime = ConfigManager.GetInstance().GetValueConfig()["ServerStartTime"].AsInt;
        float startTime = Time.realtimeSinceStartup;
        yield return new WaitForSeconds(mServerStartTime / 1000f);
        float targetTime = GetTargetTurnTime(mLsTurn);
        mEvents = new SimpleJSON.JSONArray();
        while (true)
        {
            if (mResult != null)
            {
                break;
            }
            mLsTurn++;
            SimpleJSON.JSONNode json = new SimpleJSON.JSONClass();
            const string cmd = "PVP.run";
            SimpleJSON.JSONArray eventsJson = new SimpleJSON.JSONArray();
            // Unlike Run, this path stamps the turn with WrapTime and broadcasts the bare array,
            // with no cmd field.
            json["events"] = mCurEvents;
            json["turn"] = new SimpleJSON.JSONData(mLsTurn);
            eventsJson.Add(json);
            WrapTime(json);
            mEvents = new SimpleJSON.JSONArray();


            EventNotificationCenter.GetInstance().Broadcast(cmd, eventsJson);
            targetTime = GetTargetTurnTime(mLsTurn);
            // Already past the deadline: the next turn is built in the same frame without
            // yielding, until the loop catches up.
            if (Time.realtimeSinceStartup - startTime > targetTime)
            {
                continue;
            }
            while (Time.realtimeSinceStartup - startTime < targetTime)
            {
                yield return 1;
            }
        }
    }
    private float GetTargetTurnTime(int turn)
    {
        // NetFrameTime is read from ConfigManager on each call; the result is in seconds.
        return (ConfigManager.GetInstance().NetFrameTime * turn + mServerStartTime) / 1000f;
    }
    public override long GetCurTick()
    {
        // In single mode the tick is Time.time in milliseconds, so it follows Unity's timeScale.
        // Otherwise the last stored mCurTick is returned, which WrapTime refreshes.
        if (isNoNetSingle == true)
        {
            mCurTick = (long)(Time.time * 1000);
        }
        return mCurTick;
    }
}
