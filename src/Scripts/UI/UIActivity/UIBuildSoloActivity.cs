/*
 * Runs the matchmaking room for a solo activity race. Create spawns and activates the prefab,
 * Awake wires the buttons and shows the user name, and InitUI sends the match request. A
 * successful reply stores the room in activityData and GameData.jsonCurActRoomData and starts
 * polling. Each poll reports how many players are already known and redraws the other players'
 * slots. Polling repeats one second later until the server reports the room full; then the PVP
 * server address is set, a connection is made and the game starts. Back asks the server to remove
 * the player and closes the panel only on success.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using SimpleJSON;
using System.Collections;

public class UIBuildSoloActivity : MonoBehaviour
{
    /// <summary>
    /// Parent of the player slots; slot i is found at the child path "i/info".
    /// </summary>
    Transform teamInfo;
    private Button mButtonBcak;
    private Button mButtonstart;

    Button mButtonAdjustment;

    /// <summary>
    /// Latest room state: first data["data"] from the match reply, later the whole poll reply. It
    /// must carry roomId and players.
    /// </summary>
    SimpleJSON.JSONNode activityData;

    public static UIBuildSoloActivity Create()
    {
        GameObject goTmp = UIManager.GetInstance().CreateUI("UI/UIActivity/UIBuildSoloActivity");
        goTmp.SetActive(true);
        UIBuildSoloActivity pBuildPanel = goTmp.GetComponent<UIBuildSoloActivity>();
        pBuildPanel.InitUI();
        return pBuildPanel;
    }

    void Awake()
    {
        teamInfo = Gow.c(gameObject).Find<Transform>("teamList");
        Gow.c(gameObject).Find<Button>("Button_Back").onClick.AddListener(() => { Button_Back(); });
        Gow.c(gameObject).Find<Button>("Button_Start").onClick.AddListener(() => { Button_Start(); });
        Gow.c(gameObject).Find<Text>("userName").text = GameData.GetInstance().userName;
    }

    // Use this for initialization
    void Start()
    {
    }

    void InitUI()
    {
        Send_SingleMatch();
    }

    /// <summary>
    /// Draws the local player's own car, girl and skill icon from GameData and GirlManager. The
    /// girl holder is purged first so repeated refreshes do not stack models.
    /// </summary>
    void GameDataRefresh()
    {
        Car car1 = CarManager.GetInstance().GetCarInfo(GameData.GetInstance().jsonBuildData["carId"].AsInt);
        ImageResource.LoadCarSprite(Gow.c(gameObject).Find<Image>("imageCar"), car1.carId, true, car1.materialId);
        GameObject girlHolder1 = Gow.c(gameObject).Find("GirlHolder");
        BJUtility.PurgeChildren(girlHolder1, true, true);
        Gow.c(gameObject).Find<Image>("skillIcon").overrideSprite = ImageResource.LoadSkillSprite(GirlManager.GetInstance().girlType);
        GameObject girl1 = ImageResource.LoadUIGirl(girlHolder1, GirlManager.GetInstance().girlType);
    }

    void Refresh_PlayerInfo()
    {
        // Entries start at index 1, and entry i fills slot i, replacing its loading placeholder
        // with the car, skill and name.
        if (activityData["players"].Count > 1)
        {
            for (int i = 1; i < activityData["players"].Count; i++)
            {
                Transform pIn = teamInfo.Find((i) + "/info");
                SimpleJSON.JSONNode jsonCarInfo = activityData["players"][i];
                pIn.Find("carBg").gameObject.SetActive(false);
                pIn.Find("loading").gameObject.SetActive(false);
                pIn.Find("car").gameObject.SetActive(true);
                pIn.Find("skill").gameObject.SetActive(true);
                // 刷新载具 / 技能
                ImageResource.LoadCarSprite(Gow.c(pIn.gameObject).Find<Image>("car"), jsonCarInfo["carId"].AsInt, true, jsonCarInfo["carMaterial"].AsInt);
                Gow.c(pIn.gameObject).Find<Image>("skill").overrideSprite = ImageResource.LoadSkillSprite(jsonCarInfo["skillId"].AsInt);

                // 刷新名字
                Gow.c(pIn.gameObject).Find<Text>("name").text = jsonCarInfo["userName"];
            }
        }
    }

    

    //房间满了连接服务器
    private void RoomFull(JSONNode json)
    {
        // The server address comes from the room-full reply and must be set on PVPNetWorkManager
        // before Connect runs.
        PVPNetWorkManager.GetInstance().url = json["server"]["ip"].Value;

        PVPNetWorkManager.GetInstance().port = json["server"]["port"].AsInt;

        StartCoroutine(StartConnectImpl(json));
    }

    IEnumerator StartConnectImpl(JSONNode json)
    {
        // Waits for the connect coroutine, whose callback sends PVP.init, then pauses 2.5 seconds
        // before checking the connection. If the connection is not up by then, a warning is shown
        // and the game does not start.
        yield return StartCoroutine(PVPNetWorkManager.GetInstance().Connect(ConnectCallback));

        yield return new WaitForSeconds(2.5f);

        if (PVPNetWorkManager.GetInstance().IsConnect())
        {
            DoStartGame(json);
        }
        else
        {
            UIPopupWarn.Create("连接服务器失败", null, null);
        }
    }

    private const string sPrePvpPath = "InGame/PVPGame";

    /// <summary>
    /// The PVP scene object and loading screen are created first, then the controller is started
    /// with the room-full reply.
    /// </summary>
    void DoStartGame(JSONNode data)
    {
        GameObject PVPModel = Tools.createGameObject(sPrePvpPath);
        UISoloLoading.Create(data, GameData.GetInstance().jsonCurActRoomData["map_id"].AsInt);
        PVPCtrlManager.GetInstance().OnStartGame(PVPNetWorkManager.GetInstance(), data, null);
        // When the result arrives, the entry whose userId matches the local user opens
        // UIActivityUserInfo with that rank entry. The handler refers to no member of this panel,
        // so destroying the panel right afterwards does not cut it off.
        PVPCtrlManager.GetInstance().onResultDel += json =>
        {
            foreach (JSONNode rank in json["result"]["ranks"].Childs)
                if (rank["userId"].Value == GameData.GetInstance().userId)
                    UIActivityUserInfo.Create(rank);
        };
        Destroy(gameObject);
    }

    void ConnectCallback(string retCode, string info)
    {
        // Any return code other than "0" skips the init message.
        if (retCode != "0")
        {
            return;
        }

        JSONNode json = new JSONClass();

        // The room id from the room data serves as the game id for PVP.init.
        json["gameId"] = (string)activityData["roomId"];
        json["userId"] = GameData.GetInstance().userId;

        PVPNetWorkManager.GetInstance().SendMessage("PVP.init", json);
    }

    //发送单人赛匹配
    private void Send_SingleMatch()
    {
        string netModel = "Activity_single_match";
        SimpleJSON.JSONNode jsonParam = new SimpleJSON.JSONClass();
        jsonParam["userId"] = new JSONData(GameData.GetInstance().userId);
        jsonParam["key"] = (string)GameData.GetInstance().jsonCurActData["key"];
        jsonParam["map"] = (string)GameData.GetInstance().jsonCurActData["map_id"];
        jsonParam["ruleType"] = (string)GameData.GetInstance().jsonCurActData["ruleType"];
        jsonParam["room_id"] = (string)GameData.GetInstance().jsonCurActData["room_id"];
        jsonParam["playerNum"] = (string)GameData.GetInstance().jsonCurActData["playerNum"];//人数选择
        NetManager.GetInstance().Send(netModel, jsonParam, Get_SingleMatch);
    }

    
    //取得单人赛匹配
    private void Get_SingleMatch(SimpleJSON.JSONNode data)
    {
        if (data["ret"].AsInt == 0)
        {
            Debug.LogWarning(data);
            activityData = data["data"];
            // Also stored in GameData so DoStartGame and UIActivityUserInfo can read map_id and
            // roomId from it.
            GameData.GetInstance().jsonCurActRoomData = data["data"];
            Send_IngamePolling();
        }
        else
        {
            // Any exception while reading info or error is swallowed. A reply with neither field
            // shows nothing, and polling never starts.
            try
            {
                if (((string)data["info"]).Length > 0)
                {
                    UIPopupWarn.Create(data["info"], null, null);
                }
                else if (((string)data["error"]).Length > 0)
                {
                    UIPopupWarn.Create(data["error"], null, null);
                }
            }
            catch (System.Exception)
            {
            }
        }
    }

    /// <summary>
    /// Spaces successive polls one second apart.
    /// </summary>
    IEnumerator Daley_Player()
    {
        yield return new WaitForSeconds(1f);
        Send_IngamePolling();
    }
    /// <summary>
    /// 发送获取房间玩家请求
    /// </summary>
    private void Send_IngamePolling()
    {
        string netModel = "Activity_ingame_polling";
        SimpleJSON.JSONNode jsonParam = new SimpleJSON.JSONClass();
        jsonParam["userId"] = new JSONData(GameData.GetInstance().userId);
        jsonParam["token"] = new JSONData(GameData.GetInstance().token);
        jsonParam["avtivity_room_id"] = (string)activityData["roomId"];
        // num is the number of players this client already knows, e.g. 3 after three entries.
        jsonParam["num"] = activityData["players"].Count.ToString();//人数选择
        jsonParam["playerNum"] = (string)GameData.GetInstance().jsonCurActData["playerNum"];//人数选择
        NetManager.GetInstance().Send(netModel, jsonParam, Get_IngamePolling);
    }

    //房间匹配结果
    private void Get_IngamePolling(SimpleJSON.JSONNode data)
    {
        // ret 0 replaces the room state with the whole reply and redraws. ret 1 means the room is
        // full and stops polling, and ret 2 only logs. Both 0 and 2 fall through to schedule the
        // next poll, while ret 1 and errors return first.
        if (data["ret"].AsInt == 0)
        {
            Debug.LogWarning(data);
            activityData = data;
            GameData.GetInstance().jsonCurActRoomData = data;
            Refresh_PlayerInfo();
        }
        else if (data["ret"].AsInt == 1)//匹配成功
        {
            RoomFull(data);
            return;
        }
        else if (data["ret"].AsInt == 2)
        {
            Debug.LogWarning(data);
        }
        else
        {
            try
            {
                if (((string)data["info"]).Length > 0)
                {
                    UIPopupWarn.Create(data["info"], null, null);
                }
                else if (((string)data["error"]).Length > 0)
                {
                    UIPopupWarn.Create(data["error"], null, null);
                }
            }
            catch (System.Exception)
            {
            }
            return;
        }
        StartCoroutine(Daley_Player());
    }

    /// <summary>
    /// 大乱斗模式退出房间
    /// </summary>
    private void Send_OutPlayerToRoom()
    {
        string activityAdress = "Activity_OutPlayerToRoom";
        SimpleJSON.JSONNode jsonParam = new SimpleJSON.JSONClass();
        jsonParam["userId"] = new JSONData(GameData.GetInstance().userId);
        jsonParam["avtivity_room_id"] = (string)activityData["roomId"];
        NetManager.GetInstance().Send(activityAdress, jsonParam, Get_OutPlayerToRoom);
    }

    private void Get_OutPlayerToRoom(SimpleJSON.JSONNode data)
    {
        if (data["ret"].AsInt == 0)
        {
            // The panel closes only after the server confirms the leave. On failure it stays open
            // and the error is shown.
            Destroy(gameObject);
        }
        else
        {
            try
            {
                if (((string)data["info"]).Length > 0)
                {
                    UIPopupWarn.Create(data["info"], null, null);
                }
                else if (((string)data["error"]).Length > 0)
                {
                    UIPopupWarn.Create(data["error"], null, null);
                }
            }
            catch (System.Exception)
            {
            }
        }
    }

    /// <summary>
    /// Runs each time the panel is enabled, so the local player's own display is refreshed whenever
    /// the panel becomes active again.
    /// </summary>
    private void OnEnable()
    {
        GameDataRefresh();//查看其他人界面时，刷新自己的界面
    }

    public void Button_Start()
    {
    }

    public void Button_Back()
    {
        Send_OutPlayerToRoom();
    }
}
