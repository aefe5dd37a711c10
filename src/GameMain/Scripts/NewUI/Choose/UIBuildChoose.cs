/*
 * Prepares a match: the player reviews the car, girl, skill and selected props for a map, then
 * confirms. InitUI stores the map, game type, activity and chapter, wires the buttons and draws
 * everything through RefreshUI. RefreshUI runs again on focus and on "game_data_change".
 * Confirming first sends "ingame_check" to the server. If that check reports an ongoing game, the
 * panel reconnects to it; otherwise GotoEnterGame opens the screen or starts the mode that fits
 * the game type, then closes this panel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;
using SimpleJSON;
using System;
using static SystemDelegate;

using Date = System.DateTime;
using BundleFramework;
using BestHTTP.SocketIO;

public class UIBuildChoose : MonoBehaviour
{
    Transform mPropTr;
    Image mCarIcon;
    Button mBtnBack;
    Button mBtnOk;
	Button mBtnProp;
    Button mBtnCar;

    int mMap;
    int mPropMaxSelectCount;
    string mSkillName;
    string mSkillInfo;

    GameType mGameType;
    int mActId;
    JSONClass mMapJson;

    int mChapterId;
    int mChapterNum;
    GameObject mShouldDestory = null;

    /// <summary>
    /// The defaults are actId -1, chapterId 0 and num 1; shouldDstory, when given, is destroyed as
    /// soon as OK is pressed.
    /// </summary>
    public static UIBuildChoose Create(int map, GameType gameType, int actId = -1, int chapterId = 0, int num = 1, GameObject shouldDstory = null)
    {
        GameObject uiObj = UIManager.GetInstance().CreateUI("UI/UI/UIBuildChoose");
        uiObj.SetActive(true);
        UIBuildChoose ui = uiObj.GetComponent<UIBuildChoose>();
        ui.InitUI(map, gameType, actId, chapterId, num, shouldDstory);

        return ui;
    }

    public void InitUI(int map, GameType gameType, int actId, int chapterId, int num, GameObject shouldDstory = null)
    {
        mGameType = gameType;
        mMap = map;
        mActId = actId;
        mChapterId = chapterId;
        mChapterNum = num;
        mShouldDestory = shouldDstory;

        Gow gowUI = Gow.c(gameObject);

        Button buttonRecommend = Gow.c(gameObject).Find<Button>("Button_recommend");
        buttonRecommend.onClick.AddListener(Button_Recommend);

        mBtnOk = gowUI.Find<Button>("Button_Ok");
        mBtnOk.onClick.AddListener(ButtonOk);

        mBtnBack = gowUI.Find<Button>("Button_Back");
        mBtnBack.onClick.AddListener(Button_Back);
        gowUI.Find<Button>("Button_girl").onClick.AddListener(Button_Girl);

        mBtnCar = gowUI.Find<Button>("Button_car");
        mBtnCar.GetComponentInChildren<Text>().text = ConfigManager.GetInstance().GetText("change");
        mBtnCar.onClick.AddListener(Button_Car);
        // The field is reused: after this line mBtnCar refers to the scan button, not the car
        // button.
        mBtnCar = gowUI.Find<Button>("Button_Scan");
        mBtnCar.GetComponentInChildren<Text>().text = ConfigManager.GetInstance().GetText("button_scan_change");
        mBtnCar.onClick.AddListener(Button_Scan);

        gowUI.Find<Button>("Button_NewGuide").onClick.AddListener(Button_NewGuide);
        // The guide button is hidden when CheckCtrlBundle returns true for "newGuide".
        if (BundleManager.CheckCtrlBundle("newGuide"))
        {
            gowUI.Find("Button_NewGuide").SetActive(false);
        }

        mPropMaxSelectCount = PropManager.GetInstance().propMaxCount;
        // Buttons prop1 to propN, where N is PropManager's max count, all lead to Button_Prop,
        // which opens the prop selection screen without using its argument.
        for (int i = 0; i < mPropMaxSelectCount; ++i)
        {
            Button btn = gowUI.Find<Button>("prop" + (i + 1));
            btn.onClick.AddListener(() => { Button_Prop(i + 1); });
        }
        mPropTr = gowUI.Find<Transform>("propList");


        UIComponent uiComponent = gameObject.GetComponent<UIComponent>();
        // This is an assignment, so it replaces any focus handler already on the component; focus
        // then only triggers OnResume, which redraws.
        uiComponent.focusDel = new VoidDelegate(OnResume);

        RefreshUI();
        EventNotificationCenter.GetInstance().AddListener("game_data_change", RefreshUI);

        // 挑战模式  免费图另算
        GameObject beginBtn = gowUI.Find("Button_Ok");
        // pvp_1v4 and pve_1v4 label the confirm button with the "button_begin" text; every other
        // type gets "button_ok".
        if (gameType == GameType.pvp_1v4 || gameType == GameType.pve_1v4)
        {
            Gow.c(beginBtn).Find<Text>("word").text = ConfigManager.GetInstance().GetText("button_begin");
        }
        else
        {
            Gow.c(beginBtn).Find<Text>("word").text = ConfigManager.GetInstance().GetText("button_ok");
        }
        // pve_1v4 hides the prop area and shows the chapter as "chapterId-num"; for example,
        // chapter 3 with num 2 shows "3-2".
        if (gameType == GameType.pve_1v4)
        {
            gowUI.Find("prop").SetActive(false);
            GameObject chapterObj = gowUI.Find("Chapter");
            chapterObj.SetActive(true);
            chapterObj.GetComponentInChildren<Text>().text = chapterId + "-" + num;
        }
        gowUI.Find("Button_recommend").GetComponentInChildren<Text>().text = ConfigManager.GetInstance().GetText("Button_recommend");
        gowUI.Find<Text>("skillword").text = ConfigManager.GetInstance().GetText("key_portable skills");
        gowUI.Find<Text>("changeword").text = ConfigManager.GetInstance().GetText("change");
    }
    void RefreshUI()
    {
        JSONNode jsonBuildData = GameData.GetInstance().jsonBuildData;

        string language = PlatformMetaData.Instance.language.ToString();

        Car car = CarManager.GetInstance().GetCarInfo(jsonBuildData["carId"].AsInt);
        // Skill texts are read from the current girl type's skill config under the language name
        // followed by "Name" or "Explain".
        mSkillName = (string)ConfigManager.GetInstance().GetSkillConfig(GirlManager.GetInstance().girlType)[language + "Name"];
        mSkillInfo = (string)ConfigManager.GetInstance().GetSkillConfig(GirlManager.GetInstance().girlType)[language + "Explain"];
        ImageResource.LoadCarSprite(Gow.c(gameObject).Find<Image>("ImageCar"), car.carId, true, car.materialId);
        GameObject girlHolder = Gow.c(gameObject).Find("GirlHolder");
        BJUtility.PurgeChildren(girlHolder, true, true);
        GameObject girlObj = ImageResource.LoadUIGirl(girlHolder, GirlManager.GetInstance().girlType);
        Gow.c(gameObject).Find<Text>("carName").text = CarManager.GetInstance().GetCarInfo(jsonBuildData["carId"].AsInt).GetName(language);
        Gow.c(gameObject).Find<Text>("skillName").text = mSkillName;

        int type = ConfigManager.GetInstance().GetCarTypeById(jsonBuildData["carId"].AsInt);
        Gow.c(gameObject).Find<Text>("carInfo").text = ConfigManager.GetInstance().GetCarPropConfig(type, 1).GetInfo();

        // 道具显示
        Gow carObj = Gow.c(mPropTr.gameObject);

        for (int i = 0; i < mPropMaxSelectCount; ++i)
        {
            GameObject item = carObj.Find("prop" + (i + 1).ToString());
            // A prop id of 0 marks an empty slot: the icon and name are hidden and the "null"
            // marker is shown. Any other id shows that prop's icon and localized name.
            int propId = PropManager.GetInstance().GetSelectProp(i);
            if (propId != 0)
            {
                JSONNode propNode = ConfigManager.GetInstance().GetSkillConfig(propId);
               
                Gow.c(item).Find("icon").SetActive(true);
                Gow.c(item).Find("textword").SetActive(true);
                Gow.c(item).Find<Image>("icon").sprite = ImageResource.LoadPropSkillSprite(propNode["id"].AsInt);
                // This one prop id gets an extra ImageChange call on its icon.
                if(propId == 12109)
                {
                    UIManager.GetInstance().ImageChange(Gow.c(item).Find<Image>("icon"));
                }

                Gow.c(item).Find<Text>("textword").text = (string)propNode[language+"Name"];
            }
            else
            {
                Gow.c(item).Find("icon").SetActive(false);
                Gow.c(item).Find("textword").SetActive(false);
                Gow.c(item).Find("null").SetActive(true);
            }
        }
    }
    void SendInitBuildData()
    {
        string netCmd = string.Empty;
        JSONNode netData = new JSONClass();
        NetManager.GetInstance().Send(netCmd, netData, GetBuildData);
    }
    public void GetBuildData(JSONNode data)
    {
        JSONNode buildData = new JSONClass();
        buildData["carId"] = "0";
        buildData["girlType"] = "0";
    }
    void OnResume()
    {
        RefreshUI();
    }
    void OnDestroy()
    {
        EventNotificationCenter.GetInstance().RemoveListener("game_data_change", RefreshUI);
    }

    #region button事件
    public void Button_Back()
    {
        // If current activity data exists, the activity info screen is reopened before this panel
        // closes.
        if (GameData.GetInstance().jsonCurActData != null)
        {
            UIActivityInfo.Create(0);
        }
        Destroy(gameObject);
    }

    public void ButtonOk()
    {
        // The caller's object is destroyed before the server check, whatever the check returns.
        if(mShouldDestory != null)
        {
            Destroy (mShouldDestory);
        }
		StartCoroutine(ButtonOkImpl());
    }
	private void SendActivityMatch()
    {
        string netCmd = "activity_match";
        JSONNode netData = new JSONClass();
        netData["actId"] = ActivityManager.GetInstance().GetActConfig(mActId).GetId().ToString();
        NetManager.GetInstance().Send(netCmd, netData, StartPveActive);
    }

    private void StartPveActive(JSONNode json)
    {
        // Only ret 0 starts the activity PVE in the returned room; other results do nothing here.
        if (json["ret"].AsInt == 0)
        {
            PVEManager.GetInstance().StartPVE(mMap, true, (string)json["roomId"]);
        }
    }


    /// <summary>
    /// SendImpl runs as a nested coroutine, so the result is read only after the request finishes.
    /// Global error handling is off, so a nonzero ret is shown here as the text for
    /// "net_&lt;ret&gt;"; for example, ret 5 looks up "net_5".
    /// </summary>
    public System.Collections.IEnumerator ButtonOkImpl()
	{
		NetCommand netCommand = new NetCommand();
		netCommand.node = "ingame_check";
		netCommand.data = new JSONClass();
		netCommand.errorGlobalHandle = false;

		yield return StartCoroutine(NetManager.GetInstance().SendImpl(netCommand));

		JSONNode resultJson = netCommand.result;
		if (resultJson["ret"].AsInt != 0)
		{
            UIPopupInfo.Create(ConfigManager.GetInstance().GetText("net_" + (string)resultJson["ret"]));
		}
		else
		{
			// A playerState of 4 reconnects to the returned gameId instead of entering a new game,
			// and on this path the panel itself stays open.
			if (resultJson["playerState"].AsInt == 4)
			{
				string gameId = (string)resultJson["gameId"];
				JSONNode json = new JSONClass();
				json["gameId"] = gameId;

				InGameLinker inGameLinker = InGameLinker.CreateGame (UIManager.GetInstance().gameObject);
                UILoadingView loadingView = UILoadingView.Create();

                // The lambda returns the loading view's object while it exists and null once it
                // has been destroyed, through Unity's overloaded null check.
                inGameLinker.StartConnectWithCheckTime(json, (JSONNode json2) => { return loadingView != null ? loadingView.gameObject : null; },
                    null, null);

            }
            else
			{
			    GotoEnterGame();
			}
		}
	}


    void GotoEnterGame()
    {
        // The player state is set to 2 before any screen opens. The checks are separate ifs, so a
        // type that matches more than one runs each matching path, and the panel is destroyed in
        // every case.
        GameData.GetInstance().SetPlayerState(2);
		if (mGameType == GameType.pvp_1v4 || BT.IsActivityGame(mGameType) || mGameType == GameType.pvp_semifinals)
        {
            UISoloBuilding.Create(mMap, mGameType, mActId);
        }
        if(mGameType == GameType.pvp_2v2)
        {
            UIBuildTeam.Create(true, mMap);
        }
        if (mGameType == GameType.pve_1v4)
        {
            PVEManager.GetInstance().StartPVE(mMap, false, string.Empty);
        }
        // Activity PVE asks the server for a match; the game starts in StartPveActive when the
        // reply arrives.
        if(mGameType == GameType.pve_activity)
        {
            SendActivityMatch();
        }
        Destroy(gameObject);
    }

    public void Button_Prop(int num)
    {
        UIPropSelect.Create();
    }

    public void Button_Car()
    {
        JSONNode json = new JSONClass();
        json["skillName"] = mSkillName;
        json["skillInfo"] = mSkillInfo;
        UICarChoose.Create(json, 0, false);
    }

    void Button_Recommend()
    {
        // For pve_activity, mMap is passed to GetStoryConfig with 0, and that config's map
        // supplies the map info; for other types, mMap is the map id itself.
        if (mGameType == GameType.pve_activity)
        {
            StoryConfig storyConfig = StoryManager.GetInstance().GetStoryConfig(mMap, 0);
            mMapJson = ConfigManager.GetInstance().GetMapInfo(storyConfig.map).AsObject;
        }
        else
        {
            mMapJson = ConfigManager.GetInstance().GetMapInfo(mMap).AsObject;
        }
        JSONNode json = new JSONClass();
        json["skillName"] = mSkillName;
        json["skillInfo"] = mSkillInfo;
        // The map's "Recommend" value goes to UICarChoose, or 0 when the key is absent. The third
        // argument is true here and false in Button_Car.
        if (mMapJson["Recommend"] != null)
        {
            UICarChoose.Create(json, mMapJson["Recommend"].AsInt, true);
        }
        else
        {
            UICarChoose.Create(json, 0, true);
        }
    }

    public void Button_Scan()
    {
        UIScanCar.Create(true);
    }

    public void Button_Girl()
    {
        UIGirlChoose.CreateGirlChoose();
    }

    public void Button_NewGuide()
    {
        // The guide screen receives this panel's object name.
        UINewGuide.Create(gameObject.name);
    }
    #endregion
}
