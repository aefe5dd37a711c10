/*
 * Runs one lockstep PVP race on the client. OnStartGame builds the rule, map, cars and a
 * FrameHandler from the server's start JSON. OnCD and OnRun then move the state from cd to run,
 * and incoming server turn events collect in a PVPEventList. Each Update advances the simulation
 * toward the network clock through OnUpdateFrame. While network delay is detected, it only
 * simulates up to the last fetched net turn, and it may swap in a rolled-back FrameHandler clone
 * kept by ReportLag. Local input is buffered in a PVPFrameEvent and flushed to the server by
 * SendSampleEvent. SetNetWorkManager must come first, because timing and sending go through the
 * network manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class PVPManager
{
    /// <summary>
    /// Race lifecycle states; this class itself only assigns cd, run, ranking and finish.
    /// </summary>
    [SerializeField]
    public enum PVPState
    {
        login,
        waitReady,
        cd,
        run,
        ranking,
        finish
    }

    /// <summary>
    /// While true, CheckOffline skips both the delay tip and the offline timeout.
    /// </summary>
    private bool mIsForbidCheckDelay = false;
    /// <summary>
    /// When true, frames advance by SoloFrameTime and the finish conditions in DealExtrFinishEvent
    /// are evaluated locally on every Update.
    /// </summary>
    private bool mIsConsoleGame = false;
    
    private PVPEventManager mEventManager;
    private PVPSkillFactory mSkillFactory;
    private BaseNetWorkManager mNetWorkManager;

    [SerializeField]
    public PVPState mState = PVPState.cd;
    private CreateMap mMapManager;
    private string mPlayerId;
    private PVPGameType mGameType = PVPGameType.WS;
    private bool mIsElimination;
    private CarInfo mCurCarInfo;
    private long mStartGameTime;
    private long mDeltaTime;
    /// <summary>
    /// The live simulation that OnUpdateFrame advances and that queries read from.
    /// </summary>
    private FrameHandler mCurFrameHandler;
    /// <summary>
    /// A clone from ReportLag of the furthest lagging net turn. It replaces mCurFrameHandler once
    /// the server's events for its next turn arrive, or when the live handler reports lag during
    /// delay. Null otherwise.
    /// </summary>
    private FrameHandler mCurNetFrameHandler;
    private JSONNode mBattleData;

    private PVPResult mPVPResult;

    private PVPFrameEvent mCurFrameEvent;
    private bool isReplay = false;
    private int mMapId;
    private PVPRule mRule;

    /// <summary>
    /// Holds server events per turn and the furthest fetched net turn. In replay it is seeded from
    /// the stored log.
    /// </summary>
    private PVPEventList mEventList;

    /// <summary>
    /// When true, OnRun drops server events and Send stamps the packet but does not transmit it.
    /// </summary>
    public bool isNoNet;

    public bool isConsoleGame => mIsConsoleGame;

    /// <summary>
    /// Set and cleared by JudgeNetDelayState with hysteresis. mEnterDelayStateTime is the Time.time
    /// of entry, which CheckOffline measures against.
    /// </summary>
    private bool mIsInDelayState = false;
    private float mEnterDelayStateTime;

    public SystemDelegate.VoidDelegate onUpdateFrame;
    public SystemDelegate.VoidDelegate onConfirmNetDel;
    public SystemDelegate.NetDelegate onSkillCastDel;
    public SystemDelegate.NetDelegate onSkillSendDel;

    public PVPGameType gameType => mGameType;
    
    private JSONClass mBestGradeJson = new JSONClass();
    
    public JSONClass bestGradeJson => mBestGradeJson;

    private ActivityType mActivityType = ActivityType.none;

    public ActivityType activityType => mActivityType;

    private FTFRuleType mFtfType = FTFRuleType.none;

    public FTFRuleType ftfType => mFtfType;

    public bool isElimination => mIsElimination;

    /// <summary>
    /// Unlike mCurNetLsTurn this has no null guard, so OnStartGame must have built the FrameHandler
    /// first.
    /// </summary>
    public int mCurLsTurn => mCurFrameHandler.GetLsTurn();
    
    /// <summary>
    /// Returns 0 before OnStartGame has created a FrameHandler.
    /// </summary>
    public int mCurNetLsTurn
    {
        get
        {
            if (mCurFrameHandler == null)
            {
                return 0;
            }
            return mCurFrameHandler.GetNetTurn();
        }
    }

    /// <summary>
    /// Converts the handler's net turn to time, for example net turn 7 with NetFrameTime 100 gives
    /// 700.
    /// </summary>
    public long GetCurNetTime()
    {
        return GetFrameTime(mCurNetLsTurn);
    }
    
    public PVPRule Rule => mRule;
    
    /// <summary>
    /// Order matters here. The rule is parsed before mIsElimination and boss selection. Start
    /// positions are written into each player JSON before CarInfo reads it. The boss is created
    /// before the FrameHandler, which takes the boss info. If myUserId matches no player,
    /// mCurCarInfo stays null and IsMine always returns false.
    /// </summary>
    public void OnStartGame(JSONNode data, string myUserId = "", SimpleJSON.JSONNode reconnectStateJson = null)
    {
        mGameType = (PVPGameType) data["ruleType"].AsInt;
        // bestGrade is only read when actRuleType is present.
        if (data["actRuleType"] != null)
        {
            mActivityType = (ActivityType) data["actRuleType"].AsInt;
            if (data["bestGrade"] != null)
            {
                mBestGradeJson = data["bestGrade"].AsObject;
            }
        }
        
        if (data["ftfRuleType"] != null)
        {
            mFtfType = (FTFRuleType) data["ftfRuleType"].AsInt;
        }

        mRule = new PVPRule(data);
        mPVPResult = new PVPResult();
        mBattleData = data;
        mEventManager = new PVPEventManager();
        mSkillFactory = new PVPSkillFactory();

        mState = PVPState.cd;
        mPlayerId = myUserId;

        // Parsed early so the map config can be looked up for HaveBoss. A non-numeric map leaves
        // mMapId at 0.
        Int32.TryParse((string) data["map"], out mMapId);
        var mapConfig = ConfigManager.GetInstance().GetMapInfo(mMapId);

        mIsElimination = mRule.IsArcadeModel() || mRule.LimitLifeCount() > 0;

        // A boss model from the rule takes precedence over the map config's HaveBoss.
        if (mRule.BossBattleModel() != 0)
        {
            mHaveBoss = mRule.BossBattleModel();
        }
        else if (mapConfig["HaveBoss"] != null)
        {
            mHaveBoss = mapConfig["HaveBoss"].AsInt;
        }

        // A numeric map builds by id; otherwise the raw map string is passed to CreateMap.
        if (Int32.TryParse((string) data["map"], out mMapId))
        {
            mMapManager = new CreateMap(mMapId);    
        }
        else
        {
            mMapManager = new CreateMap((string) data["map"]);
        }

        mMapManager.BuildMap();

        JSONArray playerDataArr = data["players"].AsArray;

        List<CarInfo> carInfos = new List<CarInfo>();

        ulong seed = (ulong) data["seed"].AsLong;
        for (int i = 0; i < playerDataArr.Count; i++)
        {
            JSONNode playerData = playerDataArr[i];
            // Spawn slot i is stored into the player JSON so the CarInfo constructor picks it up.
            playerData["pos"] = JsonUtility.GetVecJson(CalInitPos(i));

            CarInfo carInfo = new CarInfo(playerData);
            carInfos.Add(carInfo);
            if (mPlayerId == carInfo.GetPlayerId())
            {
                mCurCarInfo = carInfo;
            }

            carInfo.SetStartLine(mMapManager.GetStartLine());
        }

        // Stored replay events switch both this manager and the network manager into replay mode.
        // Otherwise the event list starts empty.
        if (data["replayEvents"] != null)
        {
            mEventList = new PVPEventList(data["replayEvents"]);
            mNetWorkManager.isReplay = true;
            isReplay = true;
        }
        else
        {
            mEventList = new PVPEventList(null);    
        }

        //BossBattle
        if (data["BossBattle"] != null && data["BossBattle"].AsInt > 0)
        {
            CreateBoss(data["BossBattle"].AsInt);
        }
        else if (mHaveBoss != 0)
        {
            CreateBoss(mHaveBoss);
        }
        
        mCurFrameHandler = mBossInfo == null ? new FrameHandler(carInfos, seed) : new FrameHandler(carInfos, seed, mBossInfo);
        mCurNetFrameHandler = null;
        // The first input buffer is tagged with the current lockstep turn; SendSampleEvent later
        // rolls it forward one turn at a time.
        mCurFrameEvent = new PVPFrameEvent(mCurLsTurn);
    }

    public void SetConsoleGame(bool isDeal)
    {
        mIsConsoleGame = isDeal;
    }
    
    public void OnDestroy()
    {
        onUpdateFrame = null;
        onConfirmNetDel = null;
    }
    
    /// <summary>
    /// Only acts while in cd. It records the server start time that GetCurTurnTime subtracts, and
    /// refreshes the frame handler. A countdown of 0 or below switches to run.
    /// </summary>
    public void OnCD(JSONNode data)
    {
        if (mState == PVPState.cd)
        {
            int cd = data["cd"].AsInt;
            mStartGameTime = data["gameStartTime"].AsLong;
            mCurFrameHandler.OnRefreshData(data);
            if (cd <= 0)
            {
                mState = PVPState.run;
            }
        }
    }

    /// <summary>
    /// Prefers the local car's position in the live simulation, falls back to the initial CarInfo,
    /// and returns 0 when there is no local car.
    /// </summary>
    public float y
    {
        get
        {
            if (mCurFrameHandler != null && mCurCarInfo != null)
            {
                return mCurFrameHandler.GetCarInfo(mCurCarInfo.GetPlayerId()).position.y;
            }
            if (mCurCarInfo != null)
            {
                return mCurCarInfo.position.y;
            }
            return 0;
        }
    }

    /// <summary>
    /// The payload is not read; the race is marked finished and the connection dropped.
    /// </summary>
    public void OnResult(JSONNode data)
    {
        FinishGame();
        mNetWorkManager.DisConnect();
    }

    //Boss相关开始
    private bool mIsBossBattle;
    private int mHaveBoss;
    /// <summary>
    /// Marks a boss battle with the boss present and builds BossInfo from config. It must run
    /// before the FrameHandler is constructed so the boss is included.
    /// </summary>
    private void CreateBoss(int bossId)
    {
        mIsBossBattle = true;
        mIsBossInScene = true;
        var bossConfig = ConfigManager.GetInstance().GetBossConfig(bossId);
        mBossInfo = new BossInfo(bossConfig);
    }
    
    public PVPEventList GetNetEventList()
    {
        return mEventList;
    }
    
    public bool GetBossInScene()
    {
        return mIsBossInScene;
    }

    public bool GetIsBossBattle()
    {
        return mIsBossBattle;
    }
    
    private bool mIsBossReLive;
    private float mBossReLiveWaitTime;
    private float mBossReLiveNowTime;
    private bool mIsBossReallyReLive;

    /// <summary>
    /// One-shot flag: returns true once after the revive timer in Update elapses, then resets.
    /// </summary>
    public bool GetBossIsReLive()
    {
        if (mIsBossReallyReLive)
        {
            mIsBossReallyReLive = false;
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// Starts the revive timer, which Update advances by Time.deltaTime only while in game. The
    /// flag is set on the first Update after the accumulated time exceeds waitTime, for example
    /// 2.05 seconds when waitTime is 2.
    /// </summary>
    public void BossReLive(float waitTime)
    {
        mIsBossReLive = true;
        mBossReLiveWaitTime = waitTime;
    }

    public void SetBossInScene(bool isBossInScene)
    {
        mIsBossInScene = isBossInScene;
    }
    
    //Boss相关结束

    public JSONNode CreateBattleLog()
    {
        mBattleData["replayEvents"] = mEventList.GetBattleLog();
        return mBattleData;
    }
    
    //server event
    public void OnRun(JSONNode data)
    {
        if (mState == PVPState.cd)
        {
            mState = PVPState.run;
        }

        JSONArray events = data["events"].AsArray;

        JSONClass playerTrans = data["playerTrans"].AsObject;
        int netTurn = data["netTurn"].AsInt;

        // playerTrans is stored per net turn before the in-game and no-net checks, so it is kept
        // even when the events are dropped.
        if (playerTrans != null)
        {
            mPlayerTransDatas[netTurn.ToString()] = playerTrans;
        }

        // Also checked here so the offline timeout fires when server messages arrive, not only in
        // Update.
        CheckOffline();
        
        if (!IsInGame())
        {
            Debug.LogWarning("not in game on run removed");
            return;
        }

        if (isNoNet)
        {
            return;
        }

        for (int i = 0; i < events.Count; i++)
        {
            JSONNode eventJson = events[i];
            mEventList.SetEventInfos(eventJson);
        }

        // If a lag clone is waiting and the event list now holds the events for its next net turn,
        // the clone becomes the live handler and rebuilds its world.
        if (mCurNetFrameHandler != null)
        {
            JSONArray netEvents = mEventList.GetNetEvents(mCurNetFrameHandler.GetNetTurn() + 1);
            if (netEvents != null)
            {
                mCurFrameHandler = mCurNetFrameHandler;
                mCurNetFrameHandler.BuildNewWorld();
                mCurNetFrameHandler = null;
            }
            else if (mCurNetFrameHandler.GetNetTurn() < mEventList.GetNetFetchTurn())
            {
                Debug.LogWarning(mEventList.GetNetFetchTurn() + "request turn , net turn is " + mEventList.GetNetFetchTurn());
            }
        }
    }
    
    /// <summary>
    /// Order: reset the per-frame counter, check offline, advance the simulation, run local finish
    /// rules (console only), then tick the boss revive timer. Everything after the in-game check is
    /// skipped outside run and ranking.
    /// </summary>
    public void Update()
    {
        mNetHandleCount = 0;
        
        CheckOffline();
        
        if (!IsInGame())
        {
            return;
        }

        if (mState != PVPState.finish)
        {
            OnUpdateFrame(isConsoleGame);
        }

        if (mIsConsoleGame)
        {
            DealExtrFinishEvent();    
        }

        if (mIsBossReLive)
        {
            if (mBossReLiveNowTime > mBossReLiveWaitTime)
            {
                mIsBossReLive = false;
                mBossReLiveNowTime = 0;
                mIsBossReallyReLive = true;
            }
            else
            {
                mBossReLiveNowTime += Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Finish rules are checked in order: time limit, then target finish, then elimination. The
    /// first match calls FinishRank and stops.
    /// </summary>
    private void DealExtrFinishEvent()
    {
        if (mState != PVPState.run && mState != PVPState.ranking)
        {
            return;
        }

        if (mRule.GetLimitTime() > 0 && GetCurTurnTime() > mRule.GetLimitTime())
        {
            mPVPResult.FinishRank();
            return;
        }

        // In this mode the race ends as soon as the local car appears in the rank list.
        if (mRule.IsEndWhenTargetFinish())
        {
            foreach (CarInfo carInfo in mPVPResult.GetCarRanks())
            {
                if (IsMine(carInfo.GetPlayerId()))
                {
                    mPVPResult.FinishRank();
                    return;
                }
            }
        }
        
        // count starts at the number of ranked players and drops for each one already exited, out
        // of lives, or past its arcade time limit.
        if (mIsElimination)
        {
            List<CarInfo> carInfos = PVPMgrProvider.Get().GetMgr().GetFrameHandler().GetRankPlayers();
            int count = carInfos.Count;
            List<CarInfo> deadCarInfos = new List<CarInfo>();
            foreach (CarInfo carInfo in carInfos)
            {
                if (carInfo.isExitGame)
                {
                    count--;
                    continue;
                }
                if (mRule.LimitLifeCount() > 0 && carInfo.deadCount >= mRule.LimitLifeCount())
                {
                    count--;
                    deadCarInfos.Add(carInfo);
                    continue;
                }

                if (mRule.IsArcadeModel() && carInfo.limitTime <= GetCurTurnTime())
                {
                    count--;
                    deadCarInfos.Add(carInfo);
                    continue;
                }
            }
            // Reversed so ExitGamePlayer is called in the opposite order to the rank list.
            deadCarInfos.Reverse();
            for (int i = 0; i < deadCarInfos.Count; i++)
            {
                deadCarInfos[i].isExitGame = true;
                deadCarInfos[i].exitGameTime = GetCurTurnTime();
                mPVPResult.ExitGamePlayer(deadCarInfos[i].GetPlayerId());
            }
            // Ends once nobody is left, for example with 3 players where 1 has exited and 2 are
            // dead.
            if (count <= 0)
            {
                mPVPResult.FinishRank();
                return;
            }
        }
    }

    public BossInfo GetBossInfo()
    {
        return mBossInfo;
    }
    
    /// <summary>
    /// Acts only while in game and not forbidden, and only while in delay state. Past
    /// bt_max_delay_time (default 7 s) it finishes, disconnects and broadcasts the delay in ms, for
    /// example 7.5 s gives 7500. Past bt_delay_tip_show_time (default 1 s) it broadcasts the delay
    /// tip on every call.
    /// </summary>
    private void CheckOffline()
    {
        if (!IsInGame() || mIsForbidCheckDelay)
        {
            return;
        }
        float deltaTime = (Time.time - mEnterDelayStateTime);
        if (mIsInDelayState && deltaTime > ConfigManager.GetInstance().GetValueFloat("bt_max_delay_time", 7))
        {
            FinishGame();
            mNetWorkManager.DisConnect();
            EventNotificationCenter.GetInstance().Broadcast("net_offline_tip", (long) (int) (deltaTime * 1000));
        }
        else if (mIsInDelayState && deltaTime > ConfigManager.GetInstance().GetValueFloat("bt_delay_tip_show_time", 1))
        {
            EventNotificationCenter.GetInstance().Broadcast("net_delay_tip");
        }
    }

    /// <summary>
    /// Lateral offsets for five cars per row, alternating around the centre.
    /// </summary>
    private float[] mStartPossX = new[] {0f, -1f, 1f, -2f, 2f};
    
    /// <summary>
    /// The slot index picks the column and integer division picks the row. For i = 7: x =
    /// mStartPossX[2] × unit X = 1 × unit X, and y = -(7 / 5) × unit Y = -1 × unit Y. Both units
    /// come from the value config.
    /// </summary>
    private Vector3 CalInitPos(int i)
    {
        return new Vector3()
        {
            x = mStartPossX[i % mStartPossX.Length] * ConfigManager.GetInstance().GetValueConfig()["开始位置单位X"].AsFloat,
            y = -i / mStartPossX.Length * ConfigManager.GetInstance().GetValueConfig()["开始位置单位Y"].AsFloat
        };
    }

    /// <summary>
    /// Hysteresis. It enters delay if any of these holds: the clock runs more than 300 ahead of the
    /// net turn time, the delay exceeds 300, or the weighted delay exceeds 240. It leaves only when
    /// all three drop below 160, 180 and 180. For example, a clock of 1000 against a net turn time
    /// of 650 gives 350, which enters delay. Entering suppresses events in PVPEventManager; leaving
    /// re-enables them.
    /// </summary>
    private bool JudgeNetDelayState()
    {
        long curTurnTime = GetCurTurnTime();
        int toNormalTime = ConfigManager.GetInstance().GetValue("bt_to_normal_time", 160);
        int toNormalNetDelayTime = ConfigManager.GetInstance().GetValue("bt_to_normal_net_delay_time", 180);
        int toNormalWeightDelayTime = ConfigManager.GetInstance().GetValue("bt_to_normal_weight_delay_time", 180);
        
        int toNormalDelayStateTime = ConfigManager.GetInstance().GetValue("bt_to_delay_state_time", 300);
        
        int toNormalDelayStateNetDelayTime = ConfigManager.GetInstance().GetValue("bt_to_delay_state_net_delay_time", 300);
        int toNormalDelayStateWeightDelayTime =  ConfigManager.GetInstance().GetValue("bt_to_delay_state_weight_delay_time", 240);
        
        if (mIsInDelayState)
        {
            if ((curTurnTime - GetFrameTime(mCurNetLsTurn)) < toNormalTime
                && mNetWorkManager.GetDelayTime() < toNormalNetDelayTime
                && mNetWorkManager.GetWeightDelayTime() < toNormalWeightDelayTime)
            {
                mIsInDelayState = false;
                mEventManager.SetIsNoEvent(false);
            }
        }
        else
        {
            if ((curTurnTime - GetFrameTime(mCurNetLsTurn)) > toNormalDelayStateTime
                || mNetWorkManager.GetDelayTime() > toNormalDelayStateNetDelayTime
                || mNetWorkManager.GetWeightDelayTime() > toNormalDelayStateWeightDelayTime)
            {
                mIsInDelayState = true;
                mEnterDelayStateTime = Time.time;
                mEventManager.SetIsNoEvent(true);
            }
        }

        return mIsInDelayState;
    }

    public bool IsInDelayState()
    {
        return mIsInDelayState;
    }

    /// <summary>
    /// While delayed, the simulation runs only up to the time of the furthest fetched net turn, and
    /// only if that is ahead of the handler's net turn. A lagging handler is first replaced by the
    /// stored clone.
    /// </summary>
    public void OnUpdateFrame(bool isConsoleGame)
    {
        long curTurnTime = GetCurTurnTime();
        if (JudgeNetDelayState())
        {
            if (mEventList.GetNetFetchTurn() > mCurNetLsTurn) 
            {
                if (mCurFrameHandler.IsLag())
                {
                    mCurFrameHandler = mCurNetFrameHandler;
                    mCurNetFrameHandler.BuildNewWorld();
                    mCurNetFrameHandler = null;
                }
                selogger.Log("turn is " + mCurFrameHandler.GetOpTime() + mCurFrameHandler.IsLag() + " lag " + mCurNetLsTurn + " net is sync to " + mEventList.GetNetFetchTurn());
                mCurFrameHandler.DoFrame(GetFrameTime(mEventList.GetNetFetchTurn()));
            }

            if (onUpdateFrame != null)
            {
                onUpdateFrame();   
            }
            return;
        }

        // Normally one frame step is added but capped at the clock. With op time 400 and step 100,
        // a clock of 450 gives 450 and a clock of 520 gives 500, so each Update advances at most
        // one step.
        long opTime;
        if (isConsoleGame)
        {
            opTime = mCurFrameHandler.GetOpTime() + ConfigManager.GetInstance().SoloFrameTime;
        }
        else
        {
            opTime = mCurFrameHandler.GetOpTime() + ConfigManager.GetInstance().NetFrameTime;
        }

        opTime = (curTurnTime < opTime) ? curTurnTime : opTime;

        mCurFrameHandler.DoFrame(opTime);
        
        if (onUpdateFrame != null)
        {
            onUpdateFrame();   
        }
    }

    /// <summary>
    /// Console games only. It turns each car's extra skills, and a triggered bomb, into skill
    /// events and inserts them into the event list at the live handler's current turn.
    /// </summary>
    public void DealExrSkillEvent(FrameHandler frameHandle)
    {
        if (!isConsoleGame)
        {
            return;
        }

        bool isAddEvent = false;
        SimpleJSON.JSONNode extraEvents = new SimpleJSON.JSONArray();
        foreach (CarInfo carInfo in frameHandle.GetCarInfos())
        {
            string playerId = carInfo.GetPlayerId();
            List<int> exrSkillList = carInfo.GetExrSkill();
            for (int j = 0; j < exrSkillList.Count; j++)
            {
                SimpleJSON.JSONNode addSkillEvent = new SimpleJSON.JSONArray();
                addSkillEvent.Add("skill");
                addSkillEvent.Add(playerId);
                addSkillEvent.Add(new JSONData(exrSkillList[j]));
                extraEvents.Add(addSkillEvent);
                isAddEvent = true;
            }
        }

        // Short-circuit: when bombLogicCtr.Update() returns true, GetIsBoom is not evaluated. The
        // boom flag is cleared either way.
        if (frameHandle.bombLogicCtr.Update() || frameHandle.GetIsBoom())
        {
            SimpleJSON.JSONNode addSkillEvent = new SimpleJSON.JSONArray();
            addSkillEvent.Add("skill");
            addSkillEvent.Add(new JSONData(frameHandle.GetOpTime()));
            addSkillEvent.Add(new JSONData(12312));
            extraEvents.Add(addSkillEvent);
            frameHandle.SetIsBoom(false);
            isAddEvent = true;
        }
        
        if (isAddEvent)
        {
            AddEventByTurn(mCurFrameHandler.GetLsTurn(), extraEvents);
        }
    }

    /// <summary>
    /// Turn to time, for example turn 12 with NetFrameTime 100 gives 1200.
    /// </summary>
    public long GetFrameTime(long turn)
    {
        long netFrameTime = ConfigManager.GetInstance().NetFrameTime;
        return netFrameTime * turn;
    }

    /// <summary>
    /// Keeps a clone only when none is stored or the reporting handler's net turn is further ahead;
    /// equal or older reports are ignored.
    /// </summary>
    public void ReportLag(FrameHandler frameHandler)
    {
        if (mCurNetFrameHandler == null || frameHandler.GetNetTurn() > mCurNetFrameHandler.GetNetTurn())
        {
            mCurNetFrameHandler = frameHandler.CloneFrame();
        }
    }

    private JSONArray mDirEventJson = new JSONArray();

    /// <summary>
    /// Direction events go both into the turn's event buffer and into mDirEventJson, which
    /// SendSampleEvent applies to the live handler. Index 2 is the x delta, and only a change
    /// larger than 0.1 fires the skill-send callback.
    /// </summary>
    public void AddDirEvent(JSONNode eventJson)
    {
        mDirEventJson.Add(eventJson);
        AddEvent(eventJson);
        
        float deltaX = eventJson[2].AsFloat;

        if (Mathf.Abs(deltaX) > 0.1f)
        {
            CallSkillSend(eventJson);   
        }
    }

    public void AddEvent(JSONNode eventJson)
    {
        mCurFrameEvent.AddEvent(eventJson);
    }

    /// <summary>
    /// Converts the confirmed turn to time, then confirms events and updates ranking up to that
    /// time before notifying listeners.
    /// </summary>
    public void OnConfirmNet(long netTurn)
    {
        long frameTime = GetFrameTime(netTurn);
        mEventManager.ConfirmNet(frameTime);
        mPVPResult.UpdateRanking(frameTime);
        if (onConfirmNetDel != null)
        {
            onConfirmNetDel();
        }
    }

    /// <summary>
    /// Sends the buffered input for the next lockstep turn, tagged with the furthest fetched net
    /// turn. A lost frame adds the lost flag and caps the event list's max turn at the fetched
    /// turn. Afterwards the direction events are applied locally and both buffers restart, so each
    /// input is sent only once.
    /// </summary>
    public void SendSampleEvent(int stTurn)
    {
        if (!IsInGame())
        {
            UnityEngine.Debug.LogWarning("send now "+mCurNetLsTurn);
            return;
        }

        JSONNode eventJson = new JSONClass();
        eventJson["turn"] = new JSONData(mCurLsTurn + 1);
        if (mEventList.IsLostFrame())
        {
            eventJson["lost"] = new JSONData(1);
            mEventList.SetMaxTurn(mEventList.GetNetFetchTurn());
        }
        eventJson["netTurn"] = new JSONData(mEventList.GetNetFetchTurn());
        eventJson["stTurn"] = new JSONData(stTurn);
        eventJson["events"] = mCurFrameEvent.ToJson();
        eventJson["id"] = new JSONData(mPlayerId);
        Send("PVP.Event", eventJson);

        mCurFrameHandler.SetEvents(mDirEventJson);

        mCurFrameEvent = new PVPFrameEvent(mCurLsTurn + 1);
        mDirEventJson = new JSONArray();
    }

    public PVPResult GetPVPResult()
    {
        return mPVPResult;
    }
    
    public PVPState GetState()
    {
        return mState;
    }

    public void FinishGame()
    {
        mState = PVPState.finish;
    }

    public void StartRanking()
    {
        mState = PVPState.ranking;
    }
    
    public bool IsRanking()
    {
        return mState == PVPState.ranking;
    }
    
    public bool IsInGame()
    {
        return mState == PVPState.run || mState == PVPState.ranking;
    }

    public bool IsRun()
    {
        return mState == PVPState.run;
    }

    public bool IsMine(string playerId)
    {
        if (mCurCarInfo == null)
        {
            return false;
        }
        return (playerId == mCurCarInfo.GetPlayerId());
    }

    /// <summary>
    /// Looks the car up in the live handler, because mCurCarInfo is the initial object. It requires
    /// a local player.
    /// </summary>
    private CarInfo GetMyCarInfo()
    {
        string playerId = mCurCarInfo.GetPlayerId();
        return mCurFrameHandler.GetCarInfo(playerId);
    }

    public long GetStartTime()
    {
        return mStartGameTime;
    }

    /// <summary>
    /// When re-enabling the check while still delayed, the delay timer restarts, so time spent with
    /// the check forbidden does not count toward the offline timeout.
    /// </summary>
    public void SetForbidCheckDelay(bool isForbid)
    {
        if (mIsForbidCheckDelay && !isForbid && mIsInDelayState)
        {
            mEnterDelayStateTime = Time.time;
        }
        mIsForbidCheckDelay = isForbid;
    }

    /// <summary>
    /// Elapsed network ticks since the server's start time from OnCD or SyncStateData.
    /// </summary>
    public long GetCurTurnTime()
    {
        return mNetWorkManager.GetCurTick() - mStartGameTime;
    }

    /// <summary>
    /// Integer division, for example 1050 / 100 gives turn 10.
    /// </summary>
    public long GetCurTurn()
    {
        return GetCurTurnTime() / ConfigManager.GetInstance().NetFrameTime;
    }

    public void SetNetWorkManager(BaseNetWorkManager networkManager)
    {
        mNetWorkManager = networkManager;
    }

    public BaseNetWorkManager GetNetWorkManager()
    {
        return mNetWorkManager;
    }

    public PVPEventManager GetEventManager()
    {
        return mEventManager;
    }

    public PVPSkillFactory GetSkillFactory()
    {
        return mSkillFactory;
    }

    public FrameHandler GetFrameHandler()
    {
        return mCurFrameHandler;
    }

    private static Logger logger = new Logger(new MyLogHandler("PVPManager"));
    private static Logger selogger = new Logger(new MyLogHandler("mgrError"));
    
    public void Send(string cmd, JSONNode json)
    {
        // Client tick stamp added before the no-net check, so the packet is stamped either way.
        json["cTicks"] = new JSONData(mNetWorkManager.GetCurTick() - mStartGameTime);
        if (isNoNet)
        {
            return;
        }
        mNetWorkManager.SendMessage(cmd, json);
    }

    public CreateMap GetMapManager()
    {
        return mMapManager;
    }

    public int GetMapId()
    {
        return mMapId;
    }

    public PVPRule GetPvpRule()
    {
        return mRule;
    }

    /// <summary>
    /// True only in run or ranking while the local car is alive and has not crossed the finish
    /// line.
    /// </summary>
    private bool MyCarIsRuning()
    {
        if (IsRun() || IsRanking())
        {
            if (!GetMyCarInfo().isDead && !GetMyCarInfo().isFinishLine)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Restore order: start time, simulation state, then the event list's fetch turn set to the
    /// restored net turn so fetching resumes there. Then enough map pieces are added to match the
    /// saved count, and the world is rebuilt. GetSyncStateData produces the matching data.
    /// </summary>
    public void SyncStateData(JSONNode json)
    {
        mStartGameTime = json["startTime"].AsLong;

        mCurFrameHandler.SetSyncState(json);
        mEventList.SetNetFetchTurn(mCurNetLsTurn);
        mMapManager.AddNewMap(json["mapCount"].AsInt);
        mCurFrameHandler.BuildNewWorld();
    }

    public JSONNode GetSyncStateData()
    {
        JSONNode ret = mCurFrameHandler.GetSyncStateData();
        // Written as strings; SyncStateData reads them back with AsLong and AsInt.
        ret["startTime"] = mStartGameTime.ToString();
        ret["mapCount"] = mMapManager.mapCount.ToString();
        return ret;
    }

    public void OnJump()
    {
        if (!MyCarIsRuning())
        {
             return;
        }

        // Jumps are ignored during the configured window after the race starts.
        if (GetCurTurnTime() < ConfigManager.GetInstance().GetValueConfig()["跳跃禁止时间"].AsFloat)
        {
            return;
        }
        JSONNode info = new JSONArray();
        info.Add("jump");
        info.Add(mCurCarInfo.GetPlayerId());
        CallSkillSend(info);
        AddEvent(info);
    }

    /// <summary>
    /// Uses the live car's prop skill id; an id of 0 or less means no prop is held.
    /// </summary>
    public void OnPropSkill()
    {
        if (!MyCarIsRuning() || !mCurCarInfo.IsAllowUseSkill())
        {
            return;
        }
        int skillId = GetMyCarInfo().propSkillId;
        if (skillId <= 0)
        {
            return;
        }
        SendSkillCommand(skillId);
    }

    public void OnSkill()
    {
        if (!MyCarIsRuning() || !mCurCarInfo.IsAllowUseSkill())
        {
            return;
        }
        int skillId = GetMyCarInfo().skillId;
        if (skillId <= 0)
        {
            return;
        }

        SendSkillCommand(skillId);
    }

    /// <summary>
    /// Unlike the other skill inputs, this only checks stun rather than IsAllowUseSkill.
    /// </summary>
    public void OnExrSkill(int skillId)
    {
        if (!MyCarIsRuning() || mCurCarInfo.isStunState)
        {
            return;
        }
        if (skillId <= 0)
        {
            return;
        }

        SendSkillCommand(skillId);
    }

    /// <summary>
    /// Event format is ["skill", playerId, skillId]. The skill-send callback fires before the event
    /// is queued for the next SendSampleEvent.
    /// </summary>
    private void SendSkillCommand(int skillId)
    {
        JSONNode info = new JSONArray();
        info.Add("skill");
        info.Add(mCurCarInfo.GetPlayerId());
        info.Add(new JSONData(skillId));
        CallSkillSend(info);
        AddEvent(info);
    }

    public void CallSkillCast(JSONNode json)
    {
        if (onSkillCastDel != null)
        {
            onSkillCastDel(json);
        }
    }

    public delegate void AIActionEventDel(string playerId, AIActionLogicModel aiAction);

    public AIActionEventDel aiActionEventDel;
    
    public SystemDelegate.VoidDelegate turnRunDel;

    public void CallTurnRun()
    {
        if (turnRunDel != null)
        {
            turnRunDel();
        }
    }

    private void CallSkillSend(SimpleJSON.JSONNode json)
    {
        if (onSkillSendDel != null)
        {
            onSkillSendDel(json);
        }
    }

    public void AddEventByTurn(int turn, SimpleJSON.JSONNode events)
    {
        mEventList.AddNetEvents(turn, events);
    }

    private int mNetHandleCount;

    /// <summary>
    /// playerTrans payloads from OnRun, keyed by net turn as a string.
    /// </summary>
    private JSONClass mPlayerTransDatas = new JSONClass();
    
    public SimpleJSON.JSONNode GetPlayerTrans(int turn)
    {
        return mPlayerTransDatas[turn.ToString()];
    }

    private BossInfo mBossInfo;
    private bool mIsBossInScene;
}
