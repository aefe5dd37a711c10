/*
 * Stands in for a battle server inside the client: messages the game would send are handled here
 * and answered by broadcasting events through EventNotificationCenter. Time is a millisecond tick
 * taken from Time.time in Init and advanced every frame unless paused. PVP.BattleReady sets the
 * start time one configured countdown ahead and runs a coroutine that broadcasts countdown events
 * each frame until that moment. Each PVP.Event is echoed back at the next end of frame as a
 * numbered PVP.run turn, and result and exit reports are rebroadcast under new names. Init must
 * run, through Start or directly, before GetInstance returns this object.
 */
using System.Collections.Generic;

using UnityEngine;
using SimpleJSON;


public class PVENetWorkManager : BaseNetWorkManager
{
    public static PVENetWorkManager sInstance;
    JSONArray mResult;
    JSONArray mEvents = new JSONArray();
    JSONArray mCurEvents = new JSONArray();

    /// <summary>
    /// Turn counter for echoed events; it is reset to 0 on BattleReady and incremented before each
    /// echo, so the first turn is 1.
    /// </summary>
    int mLsTurn;


    long mChallengeLimit;

    bool mIsChallenge;
    int mPlayerCount;

    /// <summary>
    /// Tick in milliseconds at which the countdown reaches zero.
    /// </summary>
    long mGameStartTime;

    int mServerStartTime;

    public float test_curTime;

    public bool isPause { get; set; }

    public PVENetWorkManager()
    {
    }

    void Start()
    {
        Init();
    }


    public void CleanCurTime()
    {
        sInstance.test_curTime = 0;
    }


    public void StopImpl()
    {
        StopAllCoroutines();
    }

    public static PVENetWorkManager GetInstance()
    {
        return sInstance;
    }


    public void Init()
    {
        sInstance = this;
        mCurTick = (long)(Time.time * 1000);
        Debug.LogWarning("cur time is " + mCurTick);
    }

    //模拟后端
    public System.Collections.IEnumerator StartImpl()
    {

        yield return StartCoroutine(Countdown());

        if (!isReplay)
        { 
            yield return StartCoroutine(Run());
        }

    }

    void Update()
    {
        if (isPause)
        {
            return;
        }
        // deltaTime is in seconds, so it is scaled to milliseconds; time spent paused is not
        // counted.
        mCurTick += (long)(Time.deltaTime * 1000);
    }

    public override void SendMessage(string cmd, JSONNode msgBody)
    {
        if (cmd == "PVP.BattleReady")
        {
            mResult = null;
            mLsTurn = 0;
            CleanCurTime();

            // gameCDTime is added to a millisecond tick, so it is read as milliseconds: at tick
            // 10000 with a value of 3000, the game starts at 13000.
            mGameStartTime = GetCurTick() + ConfigManager.GetInstance().GetValueConfig()["gameCDTime"].AsInt;
            Debug.LogWarning(mCurTick + " start time is " + mGameStartTime);
            StartCoroutine(StartImpl());
            return;
        }

        if (cmd == "PVP.Event")
        {
            mCurEvents = msgBody["events"].AsArray;
            StartCoroutine(SendBack());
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

    System.Collections.IEnumerator SendBack()
    {
        // Waiting for the end of the frame delivers the echo after the current frame's work, not
        // inside the caller's SendMessage.
        yield return new WaitForEndOfFrame();
        mLsTurn++;

        JSONNode json = new JSONClass();
        string cmd = "PVP.run";
        json["cmd"] = new JSONData(cmd);
        JSONArray eventsJson = new JSONArray();
        JSONClass resultJson = new JSONClass();

        json["events"] = mCurEvents;
        json["turn"] = new JSONData(mLsTurn);

        eventsJson.Add(json);
        resultJson["events"] = eventsJson;
        resultJson["netTurn"] = new JSONData(mLsTurn);

        // Elapsed milliseconds since the planned start; this is negative if events arrive during
        // the countdown.
        test_curTime = GetCurTick() - mGameStartTime;
        logger.Log("send back " + test_curTime);
        EventNotificationCenter.GetInstance().Broadcast<JSONNode>(cmd, resultJson);
       
    }

    void WrapTime(JSONNode json)
    {
        json["t"] = new JSONData(GetCurTick());
        json["d"] = new JSONData(0);
    }


    System.Collections.IEnumerator Ready()
    {
        mPlayerCount = 0;
        JSONNode json = new JSONClass();
        json["userId"] = new JSONData("1");

        string cmd = "room.startGame";
        json["cmd"] = new JSONData(cmd);
        json["seed"] = new JSONData(GetRealTick());
       

        // SimpleJSON creates the players array on the first Add to a missing key.
        json["players"].Add(BuildNewCar("1",6,6));
        json["ruleType"] = new JSONData(2);

        json["players"].Add(BuildNewCar("2",5,5));
        json["players"].Add(BuildNewCar("3", 6, 5));
        json["players"].Add(BuildNewCar("4", 8,7));
        yield return 1;
        WrapTime(json);

        logger.Log(json);

        EventNotificationCenter.GetInstance().Broadcast<JSONNode>(cmd, json);
    }


    JSONNode BuildNewCar(string id,int carId, int carLevel)
    {
        // Cars alternate around the center, 10 units apart: the first is at x 0, then -10, 10 and
        // -20. The table allows 11 cars between resets of mPlayerCount.
        float[] pos = { 0,-1,1,-2,2,-3,3,-4,4,-5,5 };
        JSONNode propModifiers = new JSONClass();
        propModifiers["hp"] = new JSONData(carLevel);
        propModifiers["sp"] = new JSONData(carLevel);
        propModifiers["re_sp"] = new JSONData(carLevel);
        propModifiers["g"] = new JSONData(carLevel);
        propModifiers["v"] = new JSONData(carLevel);
        propModifiers["a"] = new JSONData(carLevel);

        JSONNode data = new JSONClass();
        data["pos"] = JsonUtility.GetVecJson(new Vector3(pos[mPlayerCount] * 10, 0, 0));
        data["carId"] = new JSONData(carId);
        data["carLevel"] = propModifiers;
        data["name"] = new JSONData("测试的玩家");
        data["userId"] = id;
        data["skillId"] = new JSONData(12000);
        JSONArray array = new JSONArray();
        array.Add(new JSONData(12100));
        array.Add(new JSONData(12101));
        array.Add(new JSONData(12102));
        data["propSkills"] = array;

       
        mPlayerCount += 1;

        return data;
    }


    System.Collections.IEnumerator Countdown()
    {
        JSONNode json = new JSONClass();
        string cmd = "PVP.countdown";
        json["cmd"] = new JSONData(cmd);
        json["cd"] = ConfigManager.GetInstance().GetValueConfig()["gameCDTime"];
        json["gameStartTime"] = new JSONData(mGameStartTime);

        long cd = 0;

        PVPMgrProvider.Get().GetMgr().SetConsoleGame(true);

        // The check comes after the broadcast, so the last event sent carries a cd at or below
        // zero; for example, a start of 13000 at tick 12000 sends 1000.
        do
        {
            yield return 1;
            cd = mGameStartTime - GetCurTick();
            json["cd"] = new JSONData(cd);
            logger.Log("cd" + json);
            WrapTime(json);
            EventNotificationCenter.GetInstance().Broadcast<JSONNode>(cmd, json);
        } while (cd > 0);

    }

    System.Collections.IEnumerator Run()
    {
        yield return 1;
    }

    private float GetTargetTurnTime(int turn)
    {
        // Turn time in seconds: frame time multiplied by turn, plus the server start, both in
        // milliseconds, divided by 1000.
        return (ConfigManager.GetInstance().SoloFrameTime * turn + mServerStartTime) / 1000f;
    }

    public override long GetCurTick()
    {
        return mCurTick;
    }

    static UnityEngine.Logger logger = new Logger(new MyLogHandler("PVPVirtualNetManager"));
}
