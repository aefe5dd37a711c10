/*
 * Test driver for a PVP match against a server through PVPNetWorkManager. Start sets a fixed host
 * and port and runs StartConnectImpl, which checks server delay, connects, sends a test login and
 * subscribes to the login reply. The reply handler waits for the config download and shows the
 * ready button. Ready either asks for a new match with the inspector mode settings or, when
 * isReconnectBattle is set, asks for the data of the game in mGameId. Setting closeSocket forces a
 * disconnect and reconnect, after which ConnectCallback sends an init message for the current
 * game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestBattleWithNet:MonoBehaviour
{
    /// <summary>
    /// Command name used both for the login request and for the event that carries its reply.
    /// </summary>
    public static readonly string sTestLogin = "PVP.testLogin";
    private const string prePvpPath = "InGame/PVPGameTest";
    private const string mUrl = "127.0.0.1";
    private int mPort = 9901;


    public GameObject readyBtn;
    /// <summary>
    /// Inspector switch checked every frame; Update clears it after one reconnect.
    /// </summary>
    public bool closeSocket = false;
    public bool isReconnectBattle=false;
    public PVPStressTesting stressTesting;

    

    [Header("战斗模式设定")]
    public bool 无尽模式 = false;
    public bool 街机模式 = false;
    public bool 轰炸模式 = false;
    public int 时间限制 = 0;
    public int 生命数 = 0;
    public bool 禁止倒计时结束游戏 = false;
    public int 圈数=0;

    private bool mIsLogin =false;

    /// <summary>
    /// Set when a match starts or is rejoined; before that, the empty value is what init and
    /// reconnect requests send.
    /// </summary>
    private string mGameId=string.Empty;

    void Start()
    {
        PVPNetWorkManager.GetInstance().url = mUrl;
        PVPNetWorkManager.GetInstance().port = mPort;
        StartCoroutine(StartConnectImpl());




        TestSaveLogger.Create(false, CarFrame.GetInstance().gameObject);


    }
     void Update()
    {
        if (closeSocket)
        {
            PVPNetWorkManager.GetInstance().DisConnect();
            StartCoroutine(PVPNetWorkManager.GetInstance().Connect(ConnectCallback));
            closeSocket = false;
        }
    }

    IEnumerator StartConnectImpl()
    {
        // The loop body runs once: one delay check followed by a 0.1 second wait.
        yield return 1;
        InGameLinker inGameLinker = InGameLinker.CreateGame(this.gameObject);
        for (int i = 0; i < 1; i++)
        {
            yield return StartCoroutine(inGameLinker.CheckServerDelay(null, null));
            yield return new WaitForSeconds(0.1f);
        }

        yield return StartCoroutine(PVPNetWorkManager.GetInstance().Connect(ConnectCallback));
        SimpleJSON.JSONNode loginJson=new SimpleJSON.JSONClass();
        loginJson["userId"] = "test1";
        SendJson(sTestLogin, loginJson);
        // The reply listener is added right after the login is sent.
        EventNotificationCenter.GetInstance().AddListener<SimpleJSON.JSONNode>("PVP.testLogin", Login);
    }

    void ConnectCallback(string retCode,string info)
    {
        // Any code other than "0" is dropped without a message.
        if (retCode!="0")
        {
            return;
        }
        Debug.LogWarning("callback connect ");
        // The first connection happens before login, so it sends nothing; only reconnects after
        // login send the init message with the stored game id.
        if (!mIsLogin)
        {
            return;
        }

        SimpleJSON.JSONNode json = new SimpleJSON.JSONClass();
        json["gameId"] = mGameId;
        json["userId"] = GameData.GetInstance().userId;
        Debug.LogWarning("send init json "+json);
        SendJson("PVP.init",json);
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

        yield return 1;
        ConfigManager.GetInstance().Init();
        CarManager.GetInstance().InitSkins(ConfigManager.GetInstance().GetCarSkins());

        // Set before the ready button appears, so every reconnect from this point on sends the
        // init message.
        mIsLogin = true;


        GameData.GetInstance().RefreshData(data);



        readyBtn.SetActive(true);
        EventNotificationCenter.GetInstance().RemoveListener<SimpleJSON.JSONNode>("PVP.testLogin", Login);
    }



     public void OnBtnReady()
    {
        SimpleJSON.JSONNode json = new SimpleJSON.JSONClass();
        // Normal path: a ready request with the mode settings, plus a start-game listener.
        // Reconnect path: a request for mGameId's game data, plus a listener for that reply
        // instead.
        if (!isReconnectBattle)
        {
            json["ready"] = "true";
            json["limitTime"] = new SimpleJSON.JSONData(时间限制);
            json["forbidCountDown"] = new SimpleJSON.JSONData(禁止倒计时结束游戏 ? 1 : 0);
            json["lifeCount"] = new SimpleJSON.JSONData(生命数);
            json["isLoop"] = new SimpleJSON.JSONData(无尽模式 ? 1 : 0);
            json["isArcade"] = new SimpleJSON.JSONData(街机模式 ? 1 : 0);
            json["circle"] =new SimpleJSON.JSONData(圈数);
            json["isBomb"] = new SimpleJSON.JSONData(轰炸模式 ? 1 : 0);



            SendJson("PVP.testReady", json);
            readyBtn.SetActive(false);

            EventNotificationCenter.GetInstance().AddListener<SimpleJSON.JSONNode>("room.startGame", OnStartGame);
        }
        else
        {
            SimpleJSON.JSONNode json2 = new SimpleJSON.JSONClass();
            json2["gameId"] = mGameId;
            json2["userId"] =GameData.GetInstance().userId;
            SendJson("PVP.GetGameData", json2);
            Debug.LogWarning("now is reconnect");

            readyBtn.SetActive(false);
            EventNotificationCenter.GetInstance().AddListener<SimpleJSON.JSONNode>("PVP.GetGameData", OnReconnectGame);
        }

       
    }

    private void OnStartGame(SimpleJSON.JSONNode data)
    {

        GameObject pvpGame = Tools.createGameObject(prePvpPath);
        // The game id is stored so later reconnects and reconnect requests can name this match.
        mGameId = data["gameId"].Value;
        Debug.LogWarning("game id is "+mGameId);
        PVPCtrlManager.GetInstance().OnStartGame(PVPNetWorkManager.GetInstance(), data);
    }


    private void OnReconnectGame(SimpleJSON.JSONNode data)
    {
        // Without a gameData entry, a popup is shown and no game is created.
        if (data["gameData"]==null)
        {
            UIPopupInfo.Create("reconnect fail");
            return;
        }
        Debug.LogWarning("get date from server about reconnect");
        GameObject pvpGame = Tools.createGameObject(prePvpPath);
        mGameId = data["gameData"]["gameId"].Value;
        Debug.LogWarning("game id is " + mGameId);
        // Rejoining also passes the reply's syncState to the start call.
        PVPCtrlManager.GetInstance().OnStartGame(PVPNetWorkManager.GetInstance(), data["gameData"], data["syncState"]);
    }

    /// <summary>
    /// Every outgoing message goes through the shared PVPNetWorkManager.
    /// </summary>
    private void SendJson(string cmd,SimpleJSON.JSONNode json)
    {
        PVPNetWorkManager.GetInstance().SendMessage(cmd,json);
    }
}
