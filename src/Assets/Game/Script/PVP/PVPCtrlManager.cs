/*
 * Runs one PVP battle session on its GameObject. OnStartGame records the game id, creates a
 * PVPManager and registers it with PVPMgrProvider, then starts a coroutine that subscribes to
 * server events, builds the view, preloads resources, reports BattleReady and marks loading
 * finished. Only after that flag is set does Update drive the manager and car controls each frame
 * and watch for server silence before the race starts. Countdown, run, result and exit events
 * arrive through EventNotificationCenter and are passed to the manager and the public delegates.
 * Results end the session either directly or after polling the server, and each of those exits
 * disconnects and destroys this object.
 */
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// BattleMode Ctrl manager
/// </summary>
public class PVPCtrlManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so GetInstance returns null until this component has awoken, and otherwise
    /// returns the most recently awoken instance.
    /// </summary>
    private static PVPCtrlManager sInstance = null;

    private PVPViewManager mViewManager;
    private BaseNetWorkManager mNetWorkManager;

    /// <summary>
    /// Receives the final result data; OnNetResult only completes a non-forced result when this is
    /// set.
    /// </summary>
    public SystemDelegate.NetDelegate onResultDel;
    public SystemDelegate.NetDelegate onCDDel;
    /// <summary>
    /// Called for another player's exit message, after that player's car has been marked as exited.
    /// </summary>
    public SystemDelegate.NetDelegate onExitGameDel;

    /// <summary>
    /// Receives a loading fraction and text; the loader reports 0.8 after resource preload and 1 at
    /// the end.
    /// </summary>
    public SystemDelegate.FloatStringDelegate onLoadDel;
    public SystemDelegate.VoidDelegate onLoadFinishDel;
    public SystemDelegate.VoidDelegate onLoadStartDel;

    public LoadResource mLoadRes;

    private UIPopupInfo mNetDelayTip;

    /// <summary>
    /// Copied into the PVP manager on every Update once loading has finished.
    /// </summary>
    public bool isNoNet = false;
    /// <summary>
    /// One-shot switch: Update calls TestReconnect when it is true and clears it in the same frame.
    /// </summary>
    public bool isCutDownNet = false;
    /// <summary>
    /// Refreshed from the network manager each frame after loading, and not updated before that.
    /// </summary>
    public bool isConnected = false;

    private string mGameID;

    public string GameID { get { return mGameID; } set { mGameID = value; } }

    private bool mIsLoadFinish = false;

    private bool mIsFinish = false;

    /// <summary>
    /// Time.time of the last countdown or run message, or of load finish; Update compares it
    /// against mMaxDelayTimeBeforeRun until the race starts.
    /// </summary>
    private float mLstNetRealTime = 0;

    /// <summary>
    /// Seconds of server silence allowed before the race starts, read from config in OnStartGame
    /// with 7 as the default.
    /// </summary>
    private float mMaxDelayTimeBeforeRun = 0;

    /// <summary>
    /// Set as soon as any exit message arrives, and makes SendPolling add the single flag.
    /// </summary>
    private bool mIsSingleResult = false;

    private bool mIsBossBattle = false;

    public BaseNetWorkManager netManager { get { return mNetWorkManager; } }
    public bool IsLoadFinish()
    {
        return mIsLoadFinish;
    }

    public static PVPCtrlManager GetInstance()
    {
        return sInstance;
    }

    /// <summary>
    /// Must run before anything else drives the battle: it resets the finish flags, prefers roomId
    /// over gameId as the game id, and shares the given network manager with the new PVPManager. A
    /// non-null syncStateJson means rejoining a running game and turns on the loader's reconnect
    /// steps. Expects a PVPViewManager on the same GameObject.
    /// </summary>
    public void OnStartGame(BaseNetWorkManager netWorkManager, JSONNode data, JSONNode syncStateJson = null)
    {
        mMaxDelayTimeBeforeRun = ConfigManager.GetInstance().GetValueFloat("bt_max_delay_time_before_run", 7f);
        mIsLoadFinish = false;
        mIsFinish = false;

        if (data["roomId"] != null)
        {
            mGameID = data["roomId"].Value;
        }
        else
        {
            mGameID = data["gameId"].Value;
        }

        PVPManager pvpManager = new PVPManager();

        mNetWorkManager = netWorkManager;
        pvpManager.SetNetWorkManager(netWorkManager);
        PVPMgrProvider.Get().SetMgr(pvpManager);

        mViewManager = gameObject.GetComponent<PVPViewManager>();
        GameData.GetInstance().isBattle = true;
        StartCoroutine(StartGameImpl(data, syncStateJson));
    }

    private IEnumerator StartGameImpl(JSONNode data, JSONNode syncStateJson)
    {
        // Yielding an int waits one frame before the listeners are added and loading begins.
        yield return 1;

        EventNotificationCenter.GetInstance().AddListener<JSONNode>("PVP.countdown", OnNetCD);
        EventNotificationCenter.GetInstance().AddListener<JSONNode>("PVP.run", OnNetRun);
        EventNotificationCenter.GetInstance().AddListener<JSONNode>("PVP.result", OnNetResult);
        EventNotificationCenter.GetInstance().AddListener<JSONNode>("PVP.exitEvent", OnExitGame);
        EventNotificationCenter.GetInstance().AddListener<long>("net_offline_tip", OnEventNetOffline);

        PVPManager pvpManager = PVPMgrProvider.Get().GetMgr();
        pvpManager.OnStartGame(data, GameData.GetInstance().userId, syncStateJson);

        // Delay checks stay off for the whole load and are only turned back on right before
        // loading is marked finished.
        pvpManager.SetForbidCheckDelay(true);
        // On reconnect the saved state is applied before the view is built from data.
        if (syncStateJson != null)
        {
            pvpManager.SyncStateData(syncStateJson);
        }

        yield return StartCoroutine(mViewManager.StartGame(data));

        if (mLoadRes != null)
        {
            yield return StartCoroutine(mLoadRes.PreloadImpl());
            // After the preload, unused assets are released and a garbage collection runs one
            // frame later.
            yield return Resources.UnloadUnusedAssets();
            yield return 1;
            System.GC.Collect();
        }

        CallLoadingRate(0.8f, ConfigManager.GetInstance().GetText("load_res"));

        yield return 1;
        yield return StartCoroutine(PreloadDynamicResource());

        // Tells the server the client is ready and sends the current measured delay; 0 is sent
        // when no PVPNetWorkManager instance exists.
        JSONNode battleReadyJson = new JSONClass();
        long delayTime = 0;
        if (PVPNetWorkManager.GetInstance() != null)
        {
            delayTime = PVPNetWorkManager.GetInstance().delayTime;
        }
        battleReadyJson["delay"] = new JSONData(delayTime);

        mNetWorkManager.SendMessage("PVP.BattleReady", battleReadyJson);

        if (syncStateJson != null)
        {
            // Both waits end once IsReconnectFinish returns true, which its body does on every
            // call.
            yield return StartCoroutine(ReconnectOper());
            while (!IsReconnectFinish())
            {
                yield return 1;
            }
        }

        CallLoadingRate(1f, ConfigManager.GetInstance().GetText("load_over"));

        // The order matters: mIsLoadFinish lets Update run, and mLstNetRealTime is reset last so
        // the pre-race silence timer counts from load finish rather than from OnStartGame.
        pvpManager.SetForbidCheckDelay(false);
        mIsLoadFinish = true;
        CallLoadFinish();
        mLstNetRealTime = Time.time;
    }

    /// <summary>
    /// Polls IsReconnectFinish once per frame and exits when it returns true.
    /// </summary>
    private IEnumerator ReconnectOper()
    {
        float waitTime = ConfigManager.GetInstance().GetValueConfig()["重连最大同步时间"].AsFloat;
        if (waitTime <= 0.1f)
        {
            waitTime = 15;
        }

        float nowWaitTime = 0;
        float startTime = Time.realtimeSinceStartup;

        Queue<int> lastTurnQueue = new Queue<int>();
        while (true)
        {
            yield return 1;
            if (IsReconnectFinish())
            {
                Debug.LogWarning("reconnect state is finish");
                break;

            }

            nowWaitTime = (Time.realtimeSinceStartup - startTime);


        }
    }

    /// <summary>
    /// Logs the manager's current net turn and reports the reconnect as finished.
    /// </summary>
    private bool IsReconnectFinish()
    {
        PVPManager pvpManager = PVPMgrProvider.Get().GetMgr();
        Debug.LogWarning("reconnect net turn is " + pvpManager.mCurNetLsTurn);
        return true;
    }


    private void Awake()
    {
        sInstance = this;
    }

    /// <summary>
    /// Nothing runs until StartGameImpl has finished loading, so the manager and controllers are
    /// not updated during loading.
    /// </summary>
    private void Update()
    {
        if (!mIsLoadFinish)
        {
            return;
        }
        PVPMgrProvider.Get().GetMgr().isNoNet = isNoNet;
        PVPMgrProvider.Get().GetMgr().Update();

        if (mViewManager.GetCarController() != null)
        {
            mViewManager.GetCarController().UpdateControl();
        }

        if (isCutDownNet)
        {
            mNetWorkManager.TestReconnect();
            isCutDownNet = false;
        }

        isConnected = mNetWorkManager.IsConnect();


        // Pre-race watchdog. With the default 7 seconds, if the last countdown or run message came
        // at Time.time 10 and none arrives by 17.01, the game is finished and handled as an
        // offline event, which returns to login.
        if (PVPMgrProvider.Get().GetMgr().mState < BattleState.RaceStart)
        {
            if (Time.time - mLstNetRealTime > mMaxDelayTimeBeforeRun)
            {
                PVPMgrProvider.Get().GetMgr().FinishGame();
                OnEventNetOffline(0);
            }
        }
    }

    /// <summary>
    /// Listeners are removed with the same handlers they were added with, then the manager's
    /// OnDestroy runs and the battle flag is cleared.
    /// </summary>
    private void OnDestroy()
    {
        EventNotificationCenter.GetInstance().RemoveListener<JSONNode>("PVP.countdown", OnNetCD);
        EventNotificationCenter.GetInstance().RemoveListener<JSONNode>("PVP.run", OnNetRun);
        EventNotificationCenter.GetInstance().RemoveListener<JSONNode>("PVP.result", OnNetResult);
        EventNotificationCenter.GetInstance().RemoveListener<JSONNode>("PVP.exitEvent", OnExitGame);

        EventNotificationCenter.GetInstance().RemoveListener<long>("net_offline_tip", OnEventNetOffline);

        PVPMgrProvider.Get().GetMgr().OnDestroy();
        GameData.GetInstance().isBattle = false;
    }

    /// <summary>
    /// Each countdown message also resets the pre-race silence timer.
    /// </summary>
    private void OnNetCD(JSONNode data)
    {
        PVPMgrProvider.Get().GetMgr().OnCD(data);
        mLstNetRealTime = Time.time;
        if (onCDDel != null)
        {
            onCDDel(data);
        }
    }

    /// <summary>
    /// Every run message refreshes the silence timer, goes to the manager, and is followed by the
    /// client-side finish check.
    /// </summary>
    private void OnNetRun(JSONNode data)
    {
        mLstNetRealTime = Time.time;
        PVPMgrProvider.Get().GetMgr().OnRun(data);
        CheckFinishForClient();
    }

    /// <summary>
    /// mIsFinish makes this run once per session, so a second result, or one that follows the local
    /// player's exit, is ignored. A force value above 0 ends the game at once without calling
    /// onResultDel. Otherwise, with onResultDel set, console games deliver the result directly and
    /// other games poll the server until it confirms. With no delegate set, the session is not torn
    /// down here.
    /// </summary>
    private void OnNetResult(JSONNode data)
    {
        if (mIsFinish)
        {
            return;
        }

        mIsFinish = true;
        PVPMgrProvider.Get().GetMgr().OnResult(data);

        if (data["force"].AsInt > 0)
        {
            BreakOutGame();
            return;
        }

        if (onResultDel != null)
        {
            PVPManager pvpMgr = PVPMgrProvider.Get().GetMgr();
            if (pvpMgr.isConsoleGame)
            {
                Result(data);
            }
            else
            {
                SendPolling();
            }
        }
    }

    /// <summary>
    /// Tears the game down first, then passes data to onResultDel, which must be non-null here.
    /// </summary>
    private void Result(JSONNode data)
    {
        BreakOutGame();
        onResultDel(data);
    }

    /// <summary>
    /// Ends the local player's ranking when any rule trips. The rules are: gold reaching a positive
    /// limit (limit 100 and gold 100 finishes); any lost hp when the rule forbids losing blood; or
    /// obstacle collisions reaching a positive limit. A limit of 0 turns its check off.
    /// </summary>
    private void CheckFinishForClient()
    {
        CarInfo myCarInfo = PVPViewManager.GetInstance().GetMyCarController().GetCarInfo();

        PVPRule pvpRule = PVPMgrProvider.Get().GetMgr().GetPvpRule();

        //check gold
        bool isneedFinish = false;
        if (pvpRule.GetLimitGold() > 0 && myCarInfo.gold >= pvpRule.GetLimitGold())
        {
            isneedFinish = true;
        }

        if (pvpRule.IsForbidBloodLoseModel() && myCarInfo.hp < myCarInfo.hpMax)
        {
            isneedFinish = true;
        }

        if (pvpRule.LimitCollidetObstacleCount() > 0 && myCarInfo.collideObstacleCount >= pvpRule.LimitCollidetObstacleCount())
        {
            isneedFinish = true;
        }

        if (isneedFinish)
        {
            PVPMgrProvider.Get().GetMgr().GetPVPResult().FinishRank();
        }
    }

    /// <summary>
    /// An exit for the local user is handled as a result. For anyone else, that player's car is
    /// marked exited with the message time and onExitGameDel is told.
    /// </summary>
    private void OnExitGame(JSONNode json)
    {
        mIsSingleResult = true;
        string player = json["userId"].Value;
        if (player == GameData.GetInstance().userId)
        {
            OnNetResult(json);
        }
        else
        {
            CarInfo carInfo = PVPMgrProvider.Get().GetMgr().GetFrameHandler().GetCarInfo(player);
            carInfo.isExitGame = true;
            carInfo.exitGameTime = json["time"].AsLong;

            if (onExitGameDel != null)
            {
                onExitGameDel(json);
            }
        }
    }

    /// <summary>
    /// A ret of 0 ends the game with this response; any other value waits 2 seconds and sends the
    /// poll again, with no limit on the number of rounds.
    /// </summary>
    private IEnumerator PollingSendPolling(JSONNode data)
    {
        if (data["ret"].AsInt == 0)
        {
            Result(data);
            yield break;
        }

        yield return new WaitForSeconds(2f);
        SendPolling();
    }

    /// <summary>
    /// Asks the server for the game-over state. The id comes from GameID, or from the current room
    /// data's roomId when GameID is empty, and the single flag is added after an exit message. Each
    /// reply starts PollingSendPolling as a coroutine on this object.
    /// </summary>
    private void SendPolling()
    {
        string cmd = "game_over_polling";

        JSONNode pollingParam = new JSONClass();
        if (string.IsNullOrEmpty(GetInstance().GameID))
        {
            pollingParam["gameId"] = GameData.GetInstance().jsonCurActRoomData["roomId"];
        }
        else
        {
            pollingParam["gameId"] = GetInstance().GameID;

        }
        if (mIsSingleResult)
        {
            pollingParam["single"] = new JSONData(1);
        }
        NetManager.GetInstance().Send(cmd, pollingParam, (JSONNode json) =>
        {
            StartCoroutine(PollingSendPolling(json));
        });
    }

    /// <summary>
    /// On ret 0 it leaves the battle UI, disconnects and destroys this object, stores the straight
    /// count when the result has one, then calls onResultDel and unloads resources.
    /// </summary>
    private void PollingSendPollingg(JSONNode data)
    {
        if (data["ret"].AsInt == 0)
        {
            UIManager.GetInstance().TurnBack();
            PVPNetWorkManager.GetInstance().DisConnect();
            Destroy(gameObject);

            //handel the PVP match rank's dataNode
            JSONNode results = data["result"];

            if (results["ftfstraight"] != null)
            {
                int ftfStraight = results["ftfstraight"].AsInt;
                FaceToFaceManager.GetInstance().SetStrightCount(ftfStraight);
            }

            onResultDel(data);
            ApplicationManager.GetInstance().UnLoadResourceGC();
        }
    }

    /// <summary>
    /// Every offline notification, including the pre-race timeout in Update, sends the player back
    /// to login and shows a popup.
    /// </summary>
    private void OnEventNetOffline(long offlineTime)
    {
        BackToLogin();
        UIPopupInfo.Create(ConfigManager.GetInstance().GetText("bt_offline_back_to_login"));
    }

    /// <summary>
    /// Disconnects before destroying this object; OnDestroy then removes the event listeners.
    /// </summary>
    public void BackToLogin()
    {
        PVPNetWorkManager.GetInstance().DisConnect();
        Destroy(gameObject);
        UIManager.GetInstance().TurnBackToLogin();
    }

    /// <summary>
    /// Loads the UI girl for the current girl type under a temporary parent placed at (1000, 1000,
    /// 1000), keeps it for one frame, then destroys it.
    /// </summary>
    private IEnumerator PreloadDynamicResource()
    {
        GameObject preObjParent = new GameObject("grilPreLoad");
        preObjParent.transform.position = new Vector3(1000f, 1000f, 1000f);
        ImageResource.LoadUIGirl(preObjParent, GirlManager.GetInstance().girlType);
        yield return 1;
        Destroy(preObjParent);
    }

    public void CallLoadingRate(float rate, string loadText)
    {
        if (onLoadDel != null)
        {
            onLoadDel(rate, loadText);
        }
    }

    public void CallLoadStart()
    {
        if (onLoadStartDel != null)
        {
            onLoadStartDel();
        }
    }

    public void CallLoadFinish()
    {
        if (onLoadFinishDel != null)
        {
            onLoadFinishDel();
        }
    }

    /// <summary>
    /// Finishes the game in the manager before leaving the battle UI, disconnecting and destroying
    /// this object; resource cleanup runs last.
    /// </summary>
    public void BreakOutGame()
    {
        PVPMgrProvider.Get().GetMgr().FinishGame();
        UIManager.GetInstance().TurnBack();
        PVPNetWorkManager.GetInstance().DisConnect();
        Destroy(gameObject);
        ApplicationManager.GetInstance().UnLoadResourceGC();
    }

}
