/*
 * Test driver for a PVP match run through PVPVirtualNetManager. Start subscribes to the test-login
 * event. The login handler waits for the config download, loads the config and car skins, stores
 * the user data and shows the ready button. Pressing ready sends a ready message and subscribes to
 * the start-game event, whose handler spawns the game prefab, writes the inspector mode settings
 * into the start data and starts the match. The result handler saves a battle log, and a replay
 * starts from that log.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestBattle : MonoBehaviour
{
    private const string prePvpPath = "InGame/PVPGameTest";

    public static TestBattle sInstance = null;

    private bool mIsLogin=false;
    public GameObject readyBtn;

    public PVPVirtualNetManager mNetworkManager;
    private SimpleJSON.JSONNode mLastBattleLog;

    [Header("战斗模式设定")]
    public ActivityType activityType;
    /// <summary>
    /// OnStartGame copies these inspector fields into the start-game data as 0/1 flags or integers.
    /// </summary>
    public bool 无尽模式=false;
    public bool 轰炸模式 = false;
    public bool 街机模式 = false;
    public bool Boss模式 = false;
    public bool 有Boss但不是Boss模式 = false;
    public int 时间限制=0;
    public int 圈数限制 = 0;
    public int 生命数 = 0;
    public bool 禁止倒计时结束游戏 = false;
    /// <summary>
    /// Map name used in the editor; outside the editor, a non-empty map name from the value config
    /// replaces it.
    /// </summary>
    public string 编辑器中地图名 = "5";

    void Start()
    {
        EventNotificationCenter.GetInstance().AddListener<SimpleJSON.JSONNode>("PVP.testLogin", Login);
        sInstance = this;
    }

    private void Login(SimpleJSON.JSONNode data)
    {
        StartCoroutine(DelayLoginForConfigUpdate(data));
    }

    IEnumerator DelayLoginForConfigUpdate(SimpleJSON.JSONNode data)
    {
        DownManager.GetInstance().Init(this);
        DownManager.GetInstance().DownloadMD5(null);
        while (!DownManager.GetInstance().isFinish)
        {
            yield return 1;
        }

        ConfigManager.GetInstance().Init();
        CarManager.GetInstance().InitSkins(ConfigManager.GetInstance().GetCarSkins());

        mIsLogin = true;

        data["userName"] =data["userName"];

        GameData.GetInstance().RefreshData(data);



        readyBtn.SetActive(true);
        // The listener is removed after the first completed login, so later login events are
        // ignored.
        EventNotificationCenter.GetInstance().RemoveListener<SimpleJSON.JSONNode>("PVP.testLogin", Login);
    }

    public void OnBtnReady()
    {
        SimpleJSON.JSONNode json = new SimpleJSON.JSONClass();
        json["ready"] = "true";

        mNetworkManager.SendMessage("PVP.testReady", json);
        readyBtn.SetActive(false);


        // The start-game listener is added only after the ready message has been sent.
        EventNotificationCenter.GetInstance().AddListener<SimpleJSON.JSONNode>("room.startGame", OnStartGame);



    }

  private void OnStartGame(SimpleJSON.JSONNode data)
    {

        GameObject pvpGame=Tools.createGameObject(prePvpPath);
      
        data["map"] =编辑器中地图名;
        data["actRuleType"] = new SimpleJSON.JSONData((int)activityType);
        data["limitTime"] = new SimpleJSON.JSONData(时间限制);
        data["forbidCountDown"] =new SimpleJSON.JSONData(禁止倒计时结束游戏?1:0);
        data["lifeCount"] = new SimpleJSON.JSONData(生命数);
        data["isLoop"] = new SimpleJSON.JSONData(无尽模式 ? 1 : 0);
        data["isBomb"] = new SimpleJSON.JSONData(轰炸模式 ? 1 : 0);
        data["isArcade"] = new SimpleJSON.JSONData(街机模式 ? 1 : 0);
        data["BossBattle"] = new SimpleJSON.JSONData(Boss模式 ? 1 : 0);
        data["circle"] = new SimpleJSON.JSONData(圈数限制);
        data["isBossBattle"] = new SimpleJSON.JSONData(有Boss但不是Boss模式 ? 1 : 0);
        if (!Application.isEditor)
        {
            string mapName=ConfigManager.GetInstance().GetValueConfig()["testMapName"];
            if (!string.IsNullOrEmpty(mapName))
            {
                data["map"] = mapName;
            }
        }


        // OnResult is set before each start, so the result callback reaches this driver, replays
        // included.
        PVPCtrlManager.GetInstance().onResultDel = OnResult;
        PVPCtrlManager.GetInstance().OnStartGame(mNetworkManager, data);
    }

    private void OnResult(SimpleJSON.JSONNode data)
    {
        // The battle log is taken from the finished match when the result arrives and becomes the
        // start data for OnReplay.
        mLastBattleLog = PVPMgrProvider.Get().GetMgr().CreateBattleLog();
        UIOverInfo.Creat(new SimpleJSON.JSONClass { { "result", data } }, true, OnReplay);
    }


    /// <summary>
    /// Replays the last match: spawns the game again, puts the shared virtual network manager into
    /// replay mode, restarts it and starts the match from mLastBattleLog. It then starts the battle
    /// logger check with no frame log; isReplay stays true afterwards.
    /// </summary>
    private void OnReplay()
    {
        GameObject pvpGame = Tools.createGameObject(prePvpPath);
        PVPCtrlManager.GetInstance().onResultDel = OnResult;

        PVPVirtualNetManager netManager = mNetworkManager;
        netManager.isReplay = true;
        StartCoroutine(netManager.StartImpl());

        PVPCtrlManager.GetInstance().OnStartGame(netManager, mLastBattleLog);


        //录像情况下，显示战斗培训界面
        BattleLogger battleLogger = BattleLogger.GetInstance();
        battleLogger.StartCheck(null);
    }
}
