/*
 * Runs a two-player team lobby screen. A leader first asks the server to build a group, while a
 * member joins an existing one. Both then rely on GroupInviteManager polling, which feeds group
 * snapshots through Refresh into ChangeTeammate to redraw the teammate slot, the ready markers and
 * the start gate mIsStart. StartMatch stops polling and hands the last group JSON to
 * UITeamBuilding. Leaving sends group_cancle and tears down in TurnBack. Create activates the
 * object before InitUI, so the references cached in Awake are ready when InitUI uses them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using SimpleJSON;

public class UIBuildTeam : MonoBehaviour
{
    private bool mIsLeader = true;
    private Button mAdjustmentBtn = null;
    private Button mStartBtn = null;
    private Button mAddFriendBtn = null;
    private Button mKickBtn = null;
    private Button mTurnBackBtn = null;
    private Button mIsReadyBtn1 = null;
    private Button mIsReadyBtn2 = null;
    private Transform mTeamInfo = null;
    private RectTransform mUserData = null;
    private Text mStartText = null;
    private bool mHaveTeammate = false;
    private int mMapSelect = 0;
    /// <summary>
    /// Guards SendGroupPolling: a leader sets it only in BuildBack, while a member sets it at once
    /// in InitUI.
    /// </summary>
    private bool mHaveGroup = false;
    private bool mIsReady = false;
    /// <summary>
    /// Start gate checked by StartMatch. It is set true when the snapshot holds one player or the
    /// teammate's userState is 3 or 4, and otherwise follows the teammate's ready state.
    /// </summary>
    private bool mIsStart = false;
    /// <summary>
    /// Teammate entry last drawn by SetCarAndSkill. ChangeTeammate compares against it to skip
    /// redundant reloads, and Button_Kick reads its userId.
    /// </summary>
    private JSONNode mTeammateJson = null; 
    /// <summary>
    /// Group node from the latest Refresh, passed to UITeamBuilding when the match starts.
    /// </summary>
    private JSONNode mGroupJson = null; 
    //CreateNew
    public static UIBuildTeam Create(bool isLeader,int map = 0)
    {
        GameObject obj = UIManager.GetInstance().CreateUI("UI/UITeamBuild/UITeamBuild2v2");
        obj.SetActive(true);
        UIBuildTeam Com = obj.GetComponent<UIBuildTeam>();
        Com.InitUI(isLeader,map);
        return Com;
    }

    private void InitUI(bool isLeader,int map)
    {
        mIsLeader = isLeader;
        if (isLeader == true)
        {
            mMapSelect = map;
            mHaveTeammate = false;
            // Polling for the leader starts only in BuildBack, after the server has answered
            // group_build.
            BuildGroup();
            SetTeammate(mHaveTeammate);
            SetPlayerState(mUserData, true, true);
            mStartText.text = ConfigManager.GetInstance().GetText("button_begin");
        }
        else
        {
            // A member joins a group that already exists, so polling starts without a build
            // request.
            mHaveGroup = true;
            mStartText.text = ConfigManager.GetInstance().GetText("button_ready");
            SetPlayerState(mUserData, false,false);
            SendGroupPolling();
        }
        AddAllListen();
        GameDataRefresh();
        // Also redraws the local slot whenever UIComponent invokes focusDel, in addition to the
        // game_data_change event.
        gameObject .GetComponent<UIComponent>().focusDel += GameDataRefresh ;
        Gow.c(gameObject).Find<Text>("readyword").text = ConfigManager.GetInstance().GetText("ready");
        Gow.c(gameObject).Find<Text>("readyword1").text = ConfigManager.GetInstance().GetText("ready");
        Gow.c(gameObject).Find<Text>("noreadyword").text = ConfigManager.GetInstance().GetText("no_ready");
        Gow.c(gameObject).Find<Text>("noreadyword1").text = ConfigManager.GetInstance().GetText("no_ready");
    }

    public void AddTeammate(JSONNode json)
    {
        ChangeTeammate(json);
    }

    void Awake()
    {
        mStartBtn = Gow.c(gameObject).Find<Button>("Button_Start");
        mStartText = Gow.c(mStartBtn.gameObject).Find<Text>("word");
        mAdjustmentBtn = Gow.c(gameObject).Find<Button>("Button_Adjustment");
        mTurnBackBtn = Gow.c(gameObject).Find<Button>("Button_Back");
        mTeamInfo = Gow.c(gameObject).Find<Transform>("teamList");
        mAddFriendBtn = Gow.c(mTeamInfo.gameObject).Find<Button>("1invite");
        mUserData = Gow.c(gameObject).Find<RectTransform>("user");
        Gow.c(mUserData.gameObject).Find<Text>("userName").text = GameData.GetInstance().userName;
        mKickBtn = Gow.c(gameObject).Find<Button>("kick");
        mKickBtn.gameObject.SetActive(false);
        mIsReadyBtn1 = Gow.c(gameObject).Find<Button>("Button_Ready1");
        mIsReadyBtn2 = Gow.c(gameObject).Find<Button>("Button_Ready2");
        mIsReadyBtn1.gameObject.SetActive(false);
        mIsReadyBtn2.gameObject.SetActive(false);
    }
    void BuildGroup()
    {
        JSONNode root = new JSONClass();
        root["userId"] = (JSONNode)new JSONData(GameData.GetInstance().userId);
        root["token"] = (JSONNode)new JSONData(GameData.GetInstance().token);
        root["map"] = (JSONNode)new JSONData(mMapSelect);
        root["game_type"] = (JSONNode)new JSONData(2);
        string api = "group_build";
        NetManager.GetInstance().Send(api, root, new SystemDelegate.NetDelegate(BuildBack));
    }
    void BuildBack(JSONNode json)
    {
        // Only gm_user_not_online closes the screen; any other ret value is treated as a built
        // group and starts polling.
        int ret = json["ret"].AsInt;
        if (ret == YMRetCode.gm_user_not_online)
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("net_" + ret), null, null);
            Destroy(gameObject);
            return;
        }
        mHaveGroup = true;
        SendGroupPolling();
    }
    void SendGroupPolling()
    {
        if (!mHaveGroup)
        {
            return;
        }
        // Refresh receives each group snapshot; DestroyTeam and Return are handed over as the
        // poller's other two callbacks.
        GroupInviteManager.sInstance.StartGroupPoll(Refresh, DestroyTeam,Return);
    }
    public void Refresh(JSONNode result)
    {
        // Snapshots that arrive while the screen is inactive are dropped, so the slot keeps its
        // last drawn state.
        if (gameObject != null && gameObject.activeSelf )
        {
            mGroupJson = result["group"];
            ChangeTeammate(result["group"]);
        }
    }
    void GameDataRefresh()
    {
        // The car comes from the shared build data's carId and the girl type from GirlManager, so
        // each refresh reflects the current selection.
        JSONNode gamedata = GameData.GetInstance().jsonBuildData ;
        Car car = CarManager.GetInstance().GetCarInfo(gamedata["carId"].AsInt);
        PlayerDataRefresh(mUserData, car.carId, car.materialId, GirlManager.GetInstance().girlType);
    }

    /// <summary>
    /// Redraws one player slot. isRight goes to LoadCarSprite and is false only for the teammate.
    /// GirlHolder is purged before the girl model is loaded into it.
    /// </summary>
    private void PlayerDataRefresh(Transform trans, int carId, int carMaterial ,int girlType ,bool isRight= true)
    {

        Image carImage = Gow.c(trans.gameObject).Find<Image>("imageCar");
        ImageResource.LoadCarSprite(carImage, carId, isRight, carMaterial);
        GameObject girlHolder = Gow.c(trans.gameObject).Find("GirlHolder");
        BJUtility.PurgeChildren(girlHolder, true, true);
        Image skillIcon = Gow.c(trans.gameObject).Find<Image>("skillIcon");
        skillIcon.overrideSprite = ImageResource.LoadSkillSprite(girlType);
        GameObject girl = ImageResource.LoadUIGirl(girlHolder, girlType);
    }

    //添加事件监听
    void AddAllListen()
    {
        mTurnBackBtn.onClick.AddListener(Button_Back);
        mAdjustmentBtn.onClick.AddListener(Button_Adjustment);
        mStartBtn.onClick.AddListener(Button_Start);
        mAddFriendBtn.onClick.AddListener (Button_AddFriend );
        mKickBtn.onClick.AddListener(Button_Kick);
        mIsReadyBtn1.onClick.AddListener(Button_IsReady);
        mIsReadyBtn2.onClick.AddListener(Button_IsReady);
        // Removed again in OnDestroy, the only listener here that is not on this object's own
        // buttons.
        EventNotificationCenter.GetInstance().AddListener("game_data_change", GameDataRefresh);
    }

    private void ChangeTeammate(JSONNode json)
    {
        JSONArray users = json["players"].AsArray;
        // Example: players [me] gives haveTeammate false and sets mIsStart, so a lone leader can
        // start; [me, friend] leaves mIsStart to the friend's ready state further down.
        bool haveTeammate = users.Count == 1 ? false : true;
        if (haveTeammate == false)
        {
            mIsStart = true;
        }
        // Slot widgets are rebuilt only when presence flips, because SetTeammate also resets the
        // teammate marker to not ready.
        if (haveTeammate != mHaveTeammate)
        {
            mHaveTeammate = haveTeammate;
            SetTeammate(mHaveTeammate);
        }
        foreach (JSONNode user in users)
        {
            // Readiness is looked up in playerState under the userId string; a state of 1 means
            // ready and any other value means not ready.
            bool isReady = json["playerState"][(string)user["userId"]]["state"].AsInt == 1 ? true : false;
            // int.Parse requires GameData's userId to be a numeric string. For the local entry,
            // only a change of the ready flag triggers a redraw.
            if (user["userId"].AsInt == int.Parse(GameData.GetInstance().userId))
            {
                if (isReady != mIsReady)
                {
                    mIsReady = isReady;
                    ReadyState();
                }
            }
            else
            {
                // A teammate userState of 3 or 4 calls StartMatch, which destroys this screen, so
                // the loop stops there.
                if (user["userState"].AsInt == 3 || user["userState"].AsInt == 4)
                {
                    mIsStart = true;
                    StartMatch();
                    break;
                }
                // Example: a teammate state of 0 sets mIsStart to false, so the leader's start
                // press shows group_wait_ready instead.
                mIsStart = isReady;
                SetPlayerState(mTeamInfo, !mIsLeader, isReady);
                // The first sighting of a teammate always loads their car and skill. Later
                // snapshots reload only when carId, skillId or carMaterial differ from the cached
                // entry.
                if (mTeammateJson == null)
                {
                        SetCarAndSkill(user);
                    continue;
                }

                if (mTeammateJson["carId"].AsInt == user["carId"].AsInt
                    && mTeammateJson["skillId"].AsInt == user["skillId"].AsInt
                    && mTeammateJson["carMaterial"].AsInt == user["carMaterial"].AsInt)
                {
                    continue;
                }
                else
                {
                    SetCarAndSkill(user);
                }
            }
        }
    }

    private void SetCarAndSkill(JSONNode player)
    {
        // skillId is passed as the girlType argument, so it picks both the teammate's skill icon
        // and their girl model.
        PlayerDataRefresh(mTeamInfo, player["carId"].AsInt,player["carMaterial"].AsInt, player["skillId"].AsInt, false);
        Gow.c(mTeamInfo.gameObject).Find<Text>("userName").text = player["userName"];
        mTeammateJson = player;
    }

    private void SetTeammate(bool haveTeammate,bool isReady = false)
    {
        // The invite button shows only for an empty slot, and kick shows only for a leader with a
        // teammate. The teammate's role label is the opposite of mIsLeader.
        mAddFriendBtn.gameObject.SetActive(!haveTeammate);
        mKickBtn.gameObject.SetActive(haveTeammate && mIsLeader);
        Gow.c(mTeamInfo.gameObject).Find<Image>("info").gameObject.SetActive(haveTeammate);
        SetPlayerState(mTeamInfo, !mIsLeader, isReady);
    }

    private void SetPlayerState(Transform trans, bool isLeader, bool isReady)
    {
        // Looks up the member, ready and noready children under trans, so both the user and
        // teamList slots need that layout.
        GameObject member = Gow.c(trans.gameObject).Find("member");
        if (isLeader)
        {
            Gow.c(member).Find<Text>("text").text = ConfigManager.GetInstance().GetText("group_leader");
        }
        else
        {
            Gow.c(member).Find<Text>("text").text = ConfigManager.GetInstance().GetText("group_member");
        }
        if (isReady)
        {
            Gow.c(trans.gameObject).Find("noready").SetActive(false);
            Gow.c(trans.gameObject).Find("ready").SetActive(true);
        }
        else
        {
            Gow.c(trans.gameObject).Find("noready").SetActive(true);
            Gow.c(trans.gameObject).Find("ready").SetActive(false);
        }
    }

    //移出事件监听
    void OnDestroy()
    {
        EventNotificationCenter.GetInstance().RemoveListener("game_data_change", GameDataRefresh);
    }
    #region Events

    //调整按钮
    void Button_Adjustment()
    {
        // A ready member is blocked from changing their build; leaders are never blocked here.
        if (!mIsLeader && mIsReady)
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("group_ready_now"),null,null);
            return; 
        }
        UIBuildChoose.Create(mMapSelect,GameType.friendly,-1,0,1);
    }

    void Button_Kick()
    {
        JSONNode root = new JSONClass();
        // Targets the teammate cached by SetCarAndSkill. No response handler is passed to Send.
        root["kickId"] = (JSONNode)new JSONData(mTeammateJson["userId"].AsInt);

        string api = "group_kick";
        NetManager.GetInstance().Send(api, root);
    }

    void Button_Start()
    {
        // The shared start button starts the match for a leader and toggles readiness for a
        // member.
        if (mIsLeader)
        {
            StartMatch();
        }
        else
        {
            ReadyChange();
        }
    }

    private void StartMatch()
    {
        if (!mIsStart)
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("group_wait_ready"), null, null);
            return; 
        }
        // Polling stops before the next screen is created, so no further snapshot reaches this
        // object once Destroy runs.
        GroupInviteManager.sInstance.StopPoll();
        UITeamBuilding.Create(mGroupJson, 1);
        StopAllCoroutines();
        Destroy(gameObject);
    }

    private void ReadyState()
    {
        // For a member, swaps the start label between ready and cancel-ready text. It also shows
        // the two Button_Ready overlays, whose click only shows group_ready_now.
        if (mIsReady && !mIsLeader)
        {
            mStartText.text = ConfigManager.GetInstance().GetText("button_offready");
            mIsReadyBtn1.gameObject.SetActive(true);
            mIsReadyBtn2.gameObject.SetActive(true);
        }
        if (!mIsReady && !mIsLeader)
        {
            mStartText.text = ConfigManager.GetInstance().GetText("button_ready");
            mIsReadyBtn1.gameObject.SetActive(false);
            mIsReadyBtn2.gameObject.SetActive(false);
        }
        // A leader only gets their own ready marker updated here.
        SetPlayerState(mUserData, mIsLeader, mIsReady); 
    }

    private void ReadyChange()
    {
        // The flag flips and the UI redraws before group_ready is sent; a later snapshot that
        // disagrees resets mIsReady in ChangeTeammate.
        mIsReady = !mIsReady;
        ReadyState();
        JSONNode root = new JSONClass();
        root["userId"] = (JSONNode)new JSONData(GameData.GetInstance().userId);
        int ready = mIsReady ? 1 : 0;
        root["isReady"] = (JSONNode)new JSONData(ready);
        string api = "group_ready";
        NetManager.GetInstance().Send(api, root);
    }

    void Button_AddFriend()
    {
        GroupInviteManager.sInstance.UIFriendInvite = UIFriendInvite.Create(true);
    }

    void Button_Back()
    {
        // Same guard as Button_Adjustment: a ready member must unready before leaving.
        if (!mIsLeader && mIsReady)
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("group_ready_now"), null, null);
            return;
        }
        Return();
    }

    void Button_IsReady()
    {
        UIPopupWarn.Create(ConfigManager.GetInstance().GetText("group_ready_now"), null, null);
    }

    #endregion

    //解散队伍
    void DestroyTeam()
    {
        UIComponent ui = gameObject.GetComponent<UIComponent>();
        // Passes this UIComponent to UIManager.DestroyUIS and stops polling before destroying the
        // object. Reached both from the poller and from TurnBack.
        UIManager.GetInstance().DestroyUIS(ui);
        GroupInviteManager.sInstance.StopPoll();

        Destroy(gameObject);
    }
    void Return()
    {
        // Teardown does not happen here; it waits for the server's answer in TurnBack.
        StopAllCoroutines();
        JSONNode root = new JSONClass();
        root["userId"] = (JSONNode)new JSONData(GameData.GetInstance().userId);
        string api = "group_cancle";
        NetManager.GetInstance().Send(api, root, TurnBack);
    }
    void TurnBack(JSONNode json)
    {
        int ret = json["ret"].AsInt;
        // ret 0 and gm_user_not_in_group both close the screen. Positive codes show net_<code>
        // text, and negative codes are ignored.
        if (ret == 0 || ret == YMRetCode.gm_user_not_in_group)
        {
            DestroyTeam();
        }
        else if (ret > 0)
        {
            ErrorTip(ret);
        }
    }
    #region 地图

    /// <summary>
    /// 设置地图
    /// </summary>
    void SetMapList(int mapId)
    {
        // Stores the map that BuildGroup sends and that Button_Adjustment passes to UIBuildChoose;
        // nothing is sent from here.
        mMapSelect = mapId;
    }
    #endregion
    //错误提示
    void ErrorTip(int ret)
    {
        // Example: ret 12 looks up the text key net_12.
        string error = "net_" + ret.ToString();
        UIPopupWarn.Create(ConfigManager.GetInstance().GetText(error));
    }
}
