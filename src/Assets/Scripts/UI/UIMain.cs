/*
 * Builds and drives the main menu screen. Create instantiates the prefab and calls InitUI, which
 * loads story data, finds buttons by object name, wires their click handlers and labels, and
 * chooses between reconnecting to a running game and showing the announcement popup. Refresh sets
 * button and badge visibility from GameData. It runs at the end of InitUI, whenever UIComponent
 * fires focusDel, and on each on_msg event. Most menu buttons play a click animation and then open
 * their screen through DelayExecute after a half-second pause.
 */
using System.Collections;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class UIMain : MonoBehaviour
{
    /// <summary>
    /// Parameterless callback that DelayExecute invokes once its wait is over.
    /// </summary>
    private delegate void ExecuteDel();

    /// <summary>
    /// Preloader whose PreloadImpl coroutine StartPreLoad runs; when it is unassigned, the preload,
    /// the asset unload and the garbage collection are all skipped.
    /// </summary>
    public LoadResource mLoadRes;

    /// <summary>
    /// InitUI hides this label; SetNotive and SetHonor only replace its text and do not show it
    /// again.
    /// </summary>
    public Text textNotice;

    /// <summary>
    /// Name read from the UIName input by SendName; GetName copies it into GameData only after the
    /// server answers with ret 0.
    /// </summary>
    private string nameTemp = string.Empty;

    private Button mButtonSet;

    private Button mButtonGameSolo;

    private Button mButtonFriend;

    private Button mButtonGameTeam;

    private Button mButtonShop;

    private Button mButtonRank;

    private Button mButtonGirl;

    private Button mButtonCar;

    private Button mButtonScan;

    private Button mButtonName;

    private Button mButtonCheat;

    private Button mButtonInfo;

    private Button mSecretStoreButton;

    private Button mChallenge;

    /// <summary>
    /// Popup created by Button_Name. ChangeName reads its mNewName and passes its EditUserNameBack
    /// as the reply handler, so Button_Name must run before ChangeName.
    /// </summary>
    private UIUserName mChangeName;

    /// <summary>
    /// DelayExecute keeps this object active during its half-second wait and hides it before
    /// running the callback.
    /// </summary>
    private GameObject mObstruct;

    private GameObject mCarFrame;
    public Image iconPvp;

    /// <summary>
    /// Name popup created lazily by OnShowUserName. CloseUIWarn destroys it and sets the field back
    /// to null, so the next call builds a fresh one.
    /// </summary>
    private GameObject UIName;

    /// <summary>
    /// Login payload stored by InitUI; its playerState decides whether the client reconnects to a
    /// game.
    /// </summary>
    private JSONNode mLoginData;

    private StoryDataManager mStoryData;

    /// <summary>
    /// Activity id used by the Button_Show ranking. It stays -1 until RefreshVipActInfo accepts a
    /// VIP message, and ButtonActRankShow ignores clicks while it is negative.
    /// </summary>
    private int mShowActId = -1;

    private void Awake()
    {
        // Each focus event on the UIComponent reruns Refresh, so the badges reflect any state that
        // changed while another screen was on top.
        gameObject.GetComponent<UIComponent>().focusDel += new SystemDelegate.VoidDelegate(Refresh);

        // The returned instance is discarded here and for FriendManager below; these calls only
        // make sure GetInstance has run before the menu is used.
        ConsumableManager.GetInstance();

        // Every on_msg event is routed to GetFirst; OnDestroy removes this listener.
        EventNotificationCenter.GetInstance().AddListener<MsgInfo>("on_msg", GetFirst);

        // Button_Show starts hidden, and only RefreshVipActInfo turns it on.
        gameObject.Find("Button_Show").SetActive(value: false);

        FriendManager.GetInstance();
    }

    private void Start()
    {
    }

    /// <summary>
    /// A null loginData skips the reconnect check and always leads to the announcement when
    /// isCanCreateAd is true; isCanCreateAd false suppresses the announcement in every branch.
    /// </summary>
    public static UIMain Create(JSONNode loginData = null, bool isCanCreateAd = true)
    {
        var gameObject = UIManager.GetInstance().CreateUI("UI/UI/UIMain");
        UIMain component = gameObject.GetComponent<UIMain>();
        component.InitUI(loginData, isCanCreateAd);
        return component;
    }

    private void Update()
    {
    }

    private void OnDestroy()
    {
        // Both event-center subscriptions made by this component are removed here, so the events
        // stop calling into a destroyed object.
        EventNotificationCenter.GetInstance().RemoveListener("game_data_change", RefreshUserName);
        EventNotificationCenter.GetInstance().RemoveListener<MsgInfo>("on_msg", GetFirst);
    }

    public void InitUI(JSONNode loginData, bool isCanCreateAd)
    {
        // Refreshing needs a StoryDataManager among the parents. Any exception is swallowed,
        // including a null loginData or a missing manager, so the rest of the menu still builds.
        mStoryData = GetComponentInParent<StoryDataManager>();
        try
        {
            mStoryData.Refresh(loginData["story"]);
        }
        catch
        {
        }


        mCarFrame = UIManager.GetInstance().CreateUI("UI/CarFrame");

        // Every lookup goes by the object's name in the prefab, so a renamed child breaks that
        // button's wiring. Names such as Button_Gril are used exactly as they appear.
        gameObject.Find<Button>("Button_Single").onClick.AddListener(ButtonSingle);
        mButtonSet = gameObject.Find<Button>("Button_Set");
        mButtonGameSolo = gameObject.Find<Button>("Button_Game_SOLO");
        mButtonGameTeam = gameObject.Find<Button>("Button_Game_Team");
        mButtonFriend = gameObject.Find<Button>("Button_Friend");
        mButtonShop = gameObject.Find<Button>("Button_Shop");
        mButtonRank = gameObject.Find<Button>("Button_Rank");
        mButtonGirl = gameObject.Find<Button>("Button_Gril");
        mButtonCar = gameObject.Find<Button>("Button_Car");
        mButtonScan = gameObject.Find<Button>("Button_Scan");
        mButtonName = gameObject.Find<Button>("Button_Name");
        mChallenge = gameObject.Find<Button>("Button_Challenge");

        gameObject.Find<Button>("Button_saiche").onClick.AddListener(Button_Car);
        gameObject.Find<Button>("Button_nvlang").onClick.AddListener(Button_Gril);
        mButtonCheat = gameObject.Find<Button>("Button_Cheat");
        mSecretStoreButton = gameObject.Find<Button>("Button_MysteriousShop");
        // The cheat button is hidden outside debug mode, and Button_Cheat repeats the same check
        // before it opens anything.
        if (!PlatformMetaData.Instance.isDebugMode)
        {
            mButtonCheat.gameObject.SetActive(value: false);
        }

        mButtonInfo = gameObject.Find<Button>("pvpinfo");
        gameObject.Find<Button>("zhezhao_btn").onClick.AddListener(CloseRefit);
        // Button captions are read from ConfigManager text keys rather than from the prefab.
        mButtonShop.gameObject.Find<Text>("word").text = ConfigManager.GetInstance().GetText("button_shop");
        mButtonRank.gameObject.Find<Text>("word").text = ConfigManager.GetInstance().GetText("button_rank");
        mButtonGirl.gameObject.Find<Text>("word").text = ConfigManager.GetInstance().GetText("button_refit");
        mButtonCar.gameObject.Find<Text>("word").text = ConfigManager.GetInstance().GetText("button_test_drive");
        mButtonScan.gameObject.Find<Text>("word").text = ConfigManager.GetInstance().GetText("button_scan");
        mButtonFriend.gameObject.Find<Text>("word").text = ConfigManager.GetInstance().GetText("button_friend");
        gameObject.Find<Button>("Button_Mail").onClick.AddListener(ButtonMail);
        gameObject.Find<Button>("Button_Show").onClick.AddListener(ButtonActRankShow);
        // The first-charge button is wired here; Refresh later decides whether it is visible.
        var button = gameObject.Find<Button>("Button_ADFirst_Charge");
        button.onClick.AddListener(ButtonADFirstCharge);
        button.GetComponentInChildren<Text>().text = ConfigManager.GetInstance().GetText("first_gift");
        UIManager.GetInstance().ImageChange(gameObject.Find<Image>("showBg"));
        mObstruct = gameObject.Find("obstruct");
        mButtonSet.onClick.AddListener(Button_Set);
        mButtonName.onClick.AddListener(Button_Name);
        // The lambdas capture the button fields, so these handlers read them at click time, after
        // this method has assigned them.
        mButtonGameSolo.onClick.AddListener(delegate
        {
            Button_Game_SOLO(mButtonGameSolo.gameObject, mStoryData);
        });
        mSecretStoreButton.onClick.AddListener(ButtonSecretStore);
        mButtonFriend.onClick.AddListener(delegate
        {
            Button_Friend(mButtonFriend.gameObject);
        });
        mButtonGameTeam.onClick.AddListener(delegate
        {
            Button_Game_Team(mButtonGameTeam.gameObject);
        });
        mButtonShop.onClick.AddListener(delegate
        {
            Button_Shop(mButtonShop.gameObject);
        });
        mChallenge.onClick.AddListener(Challenge);
        mButtonRank.onClick.AddListener(delegate
        {
            Button_Rank(mButtonRank.gameObject);
        });
        mButtonGirl.onClick.AddListener(delegate
        {
            Refit(mButtonGirl.gameObject);
        });
        // The car button calls Button_Scan, which opens the car chooser, and the scan button calls
        // Button_Deblock.
        mButtonCar.onClick.AddListener(delegate
        {
            Button_Scan(mButtonScan.gameObject);
        });
        mButtonScan.onClick.AddListener(delegate
        {
            Button_Deblock();
        });
        mButtonCheat.onClick.AddListener(Button_Cheat);
        mButtonInfo.onClick.AddListener(Button_Info);
        gameObject.Find<Button>("Button_NewGuide").onClick.AddListener(Button_NewGuide);
        // CheckCtrlBundle returning true hides a feature. The same test gates firstRecharge in
        // Refresh and secretstore in IsOpendSecretStore.
        if (BundleManager.CheckCtrlBundle("newGuide"))
        {
            gameObject.Find("Button_NewGuide").SetActive(false);
        }

        // Fills the name and glory fields now; the game_data_change subscription on the next line
        // refills them whenever game data changes.
        RefreshUserName();
        EventNotificationCenter.GetInstance().AddListener("game_data_change", RefreshUserName);
        textNotice.gameObject.SetActive(value: false);
        Refresh();
        mLoginData = loginData;
        if (mLoginData != null && mLoginData["playerState"] != null)
        {
            int playerState = mLoginData["playerState"].AsInt;
            // playerState 4 reconnects to the gameId from the login data behind a loading view,
            // and the announcement is skipped. The callback returns the loading view's GameObject,
            // or null once that view has been destroyed.
            if (playerState == 4)
            {
                string gameId = mLoginData["gameId"];
                JSONNode param = new JSONClass();
                param["gameId"] = gameId;
                InGameLinker inGameLinker = InGameLinker.CreateGame(UIManager.GetInstance().gameObject);
                UILoadingView uILoadingView = UILoadingView.Create();
                inGameLinker.StartConnectWithCheckTime(param, (JSONNode json) => (!(uILoadingView != null)) ? null : uILoadingView.gameObject);
            }
            else if (isCanCreateAd)
            {
                UIAnnouncement.Create();
            }
        }
        else if (isCanCreateAd)
        {
            UIAnnouncement.Create();
        }

        // The follow-up steps are started last: the activity-list request after a 0.5 s wait, the
        // VIP banner, and the asset preload.
        StartCoroutine(UpDateActivityList());
        RefreshVipActInfo();
        StartCoroutine(StartPreLoad());
    }

    /// <summary>
    /// Opens the activity named by the pve_activeId config value. Any exception, for example a
    /// missing key, is swallowed, so the click then does nothing.
    /// </summary>
    private void Challenge()
    {
        try
        {
            UIActivityInfo.Create(ConfigManager.GetInstance().GetValueConfig()["pve_activeId"].AsInt);
        }
        catch
        {
        }
    }

    /// <summary>
    /// After the preload finishes, unused assets are unloaded, one more frame passes, and only then
    /// is a full garbage collection forced.
    /// </summary>
    private IEnumerator StartPreLoad()
    {
        if (mLoadRes != null)
        {
            yield return StartCoroutine(mLoadRes.PreloadImpl());
            yield return Resources.UnloadUnusedAssets();
            yield return 1;
            System.GC.Collect();
        }
    }

    /// <summary>
    /// The mail button and its badge show while GetMailState is true, and chilun shows while it is
    /// false. The first-charge button shows only while firstCharge is 0, and the firstRecharge
    /// bundle flag overrides that by hiding it afterwards.
    /// </summary>
    public void Refresh()
    {
        RefreshActBtn();
        gameObject.Find("mail").SetActive(GameData.GetInstance().GetMailState());
        gameObject.Find("Button_Mail").SetActive(GameData.GetInstance().GetMailState());
        gameObject.Find("chilun").SetActive(!GameData.GetInstance().GetMailState());
        gameObject.Find("Button_ADFirst_Charge").SetActive(GameData.GetInstance().firstCharge == 0);
        gameObject.Find("tipFriend").SetActive(GameData.GetInstance().GetFriendState());
        mSecretStoreButton.gameObject.SetActive(IsOpendSecretStore());
        if (BundleManager.CheckCtrlBundle("firstRecharge"))
        {
            gameObject.Find("Button_ADFirst_Charge").SetActive(false);
        }
    }

    /// <summary>
    /// finalCode -1 hides ActivityNew2. A value of 1 shows the semifinal child and 2 shows the
    /// finals child. Any other value shows ActivityNew2 but leaves both children as they were.
    /// </summary>
    private void RefreshActBtn()
    {
        int finalCode = ConfigManager.GetInstance().finalCode;
        GameObject activityNew = base.gameObject.Find("ActivityNew");
        GameObject activityNew2 = base.gameObject.Find("ActivityNew2");
        if (finalCode == -1)
        {
            activityNew2.SetActive(value: false);
        }
        else
        {
            activityNew2.SetActive(value: true);
            if (finalCode == 1)
            {
                base.gameObject.Find("activitySemi").SetActive(value: true);
                base.gameObject.Find("activityFinals").SetActive(value: false);
            }
            else if (finalCode == 2)
            {
                base.gameObject.Find("activitySemi").SetActive(value: false);
                base.gameObject.Find("activityFinals").SetActive(value: true);
            }
        }
    }

    private void PlayClickAni(Animator ani)
    {
        ani.SetTrigger("click");
    }

    /// <summary>
    /// Example: a click starts this coroutine, the obstruct object stays visible for 0.5 s, then it
    /// is hidden and the delegate opens the requested screen.
    /// </summary>
    private IEnumerator DelayExecute(ExecuteDel del)
    {
        mObstruct.SetActive(value: true);
        yield return new WaitForSeconds(0.5f);
        mObstruct.SetActive(value: false);
        del();
    }

    /// <summary>
    /// Glory is mapped to a ladder step by GetGloryLadder, and that step picks the icon sprite. The
    /// raw glory number is shown next to the icon.
    /// </summary>
    public void RefreshUserName()
    {
        int gloryLadder = ConfigManager.GetInstance().GetGloryLadder(GameData.GetInstance().glory);
        GameObject pvpInfo = base.gameObject.Find("pvpinfo");
        pvpInfo.Find<Image>("icon").sprite = ImageResource.LoadUIGlory(gloryLadder);

        base.gameObject.Find<Text>("gloryNum").text = GameData.GetInstance().glory.ToString();
        base.gameObject.Find<Text>("userName").text = GameData.GetInstance().userName;
    }

    public void SetNotive(string text)
    {
        textNotice.text = text;
    }

    public void SetHonor(string text)
    {
        textNotice.text = text;
    }

    /// <summary>
    /// num 0 shows the free variant. Any other value shows the paid variant, with its price taken
    /// from the value config under the key used in SendName.
    /// </summary>
    private void OnShowUserName(int num = 0)
    {
        if (UIName == null)
        {
            UIName = Tools.createGameObjectTr("UI/UI/UIName", base.gameObject);
        }
        if (num == 0)
        {
            UIName.transform.Find("free").gameObject.SetActive(value: true);
            UIName.transform.Find("info").gameObject.SetActive(value: false);
        }
        else
        {
            UIName.transform.Find("free").gameObject.SetActive(value: false);
            UIName.transform.Find("info").gameObject.SetActive(value: true);
            Tools.GetUGUI_Text(UIName, "info/num").text = ConfigManager.GetInstance().GetValueConfig()["汽车名钻石"];
        }
    }

    private void CloseUIWarn()
    {
        Object.Destroy(UIName);
        UIName = null;
    }

    /// <summary>
    /// The bundle flag closes the store outright. In the unknown state the store opens once
    /// payCount reaches the configured threshold; for example, with a threshold of 3, a payCount of
    /// 2 keeps it shut and 3 opens it. Otherwise it opens only in the opend state.
    /// </summary>
    private bool IsOpendSecretStore()
    {
        if (BundleManager.CheckCtrlBundle("secretstore"))
        {
            return false;
        }
        if (GameData.GetInstance().secretStoreState == SpecialStateType.unknown)
        {
            return GameData.GetInstance().payCount >= ConfigManager.GetInstance().GetValueConfig()["神秘商城开启条件"].AsInt;
        }
        return GameData.GetInstance().secretStoreState == SpecialStateType.opend;
    }

    /// <summary>
    /// Sends the popup's mNewName to edit_userName; the popup's own EditUserNameBack handles the
    /// reply.
    /// </summary>
    private void ChangeName()
    {
        string cmd = "edit_userName";
        JSONNode param = new JSONClass();
        param["userName"] = mChangeName.mNewName;
        NetManager.GetInstance().Send(cmd, param, mChangeName.EditUserNameBack);
    }

    /// <summary>
    /// The gem check applies only when the free panel is hidden, meaning OnShowUserName was called
    /// with a nonzero num. With too few gems the warning appears and nothing is sent.
    /// </summary>
    private void SendName()
    {
        if (!UIName.transform.Find("free").gameObject.activeSelf && GameData.GetInstance().gem < ConfigManager.GetInstance().GetValueConfig()["汽车名钻石"].AsInt)
        {
            UIPopupWarn.Create("钻石不足");
        }
        else
        {
            nameTemp = UIName.transform.Find("input").GetComponent<InputField>().text;
            string cmd = string.Empty;
            JSONNode param = new JSONClass();
            param["name"] = nameTemp;
            NetManager.GetInstance().Send(cmd, param, GetName);
        }
    }

    /// <summary>
    /// Only ret 0 commits nameTemp and closes the popup; any other code leaves the popup open and
    /// the name unchanged.
    /// </summary>
    public void GetName(JSONNode data)
    {
        if (data["ret"].AsInt == 0)
        {
            GameData.GetInstance().userName = nameTemp;
            CloseUIWarn();
        }
        else
        {
        }
    }

    public void ButtonMail()
    {
        UIMail.Create();
    }

    public void Button_Set()
    {
        UISet.Create(gameObject);
    }

    /// <summary>
    /// The story and map arrays are read here, but the screen opened afterwards is always the
    /// chapter list.
    /// </summary>
    public void Button_Game_SOLO(GameObject go, StoryDataManager story)
    {
        int num = 0;
        PlayClickAni(go.GetComponent<Animator>());
        JSONArray asArray = MapManager.GetInstance().GetMaps(GameType.pve_1v4).AsArray;
        JSONArray asArray2 = ConfigManager.GetInstance().GetStoryConfig().AsArray;

        StartCoroutine(DelayExecute(delegate
        {
            UIMapChapterList.Create();
        }));
    }

    public void ButtonADFirstCharge()
    {
        ADFirstRecharge.Create();
    }

    /// <summary>
    /// The configured URL template is filled with the user id, the platform id and GetRealTick
    /// divided by 1000, then opened with Application.OpenURL.
    /// </summary>
    public void ButtonSecretStore()
    {
        string value = ConfigManager.GetInstance().GetValueConfig()["神秘商城网址"].Value;
        Application.OpenURL(string.Format(value, GameData.GetInstance().userId, BJUtility.GetPlatformID(), Tools.GetRealTick() / 1000L));
    }

    public void Button_Friend(GameObject go)
    {
        PlayClickAni(go.GetComponent<Animator>());
        StartCoroutine(DelayExecute(delegate
        {
            UIFriendInvite.Create();
        }));
    }

    public void Button_Game_Team(GameObject go)
    {
        PlayClickAni(go.GetComponent<Animator>());
        StartCoroutine(DelayExecute(delegate
        {
            UICompetition.Create();
        }));
    }

    /// <summary>
    /// With an account the key-scan screen opens. Without one, a warning appears whose button opens
    /// registration.
    /// </summary>
    public void Button_Deblock()
    {
        if (SessionManager.GetInstance().GetAccount() != null)
        {
            UIScanKeyNew.Create(false);
        }
        else
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("buy_car_Tips"), delegate
            {
                UIregister.Create(false);
            }, ConfigManager.GetInstance().GetText("buy_car_button"));
        }
    }

    private void UnLockCar()
    {
        UIShop.CreateShop(ShopType.car);
        Object.Destroy(gameObject);
    }

    /// <summary>
    /// SemifinalManager.code -1 opens the activity list, and 1 or 2 opens the Eightcraft main
    /// screen. Any other code plays the click animation only.
    /// </summary>
    public void Button_Shop(GameObject go)
    {
        PlayClickAni(go.GetComponent<Animator>());
        int code = SemifinalManager.GetInstance().code;
        switch (code)
        {
            case -1:
                StartCoroutine(DelayExecute(delegate
                {
                    UIActivityList.Create();
                }));
                break;
            case 1:
                StartCoroutine(DelayExecute(delegate
                {
                    UIEightcraftMain.Create();
                }));
                break;
            case 2:
                StartCoroutine(DelayExecute(delegate
                {
                    UIEightcraftMain.Create();
                }));
                break;
        }
    }

    /// <summary>
    /// sendData is built before the half-second wait, so the userId sent is the one read when the
    /// coroutine started.
    /// </summary>
    private IEnumerator UpDateActivityList()
    {
        string cmd = "Activity_WebList";
        JSONNode sendData = new JSONClass();
        sendData["userId"] = GameData.GetInstance().userId;
        yield return new WaitForSeconds(0.5f);
        NetManager.GetInstance().Send(cmd, sendData, GetActivityS);
    }

    /// <summary>
    /// On ret 0 the activity configs are stored, and ActivityNewIcon is shown if any ordered
    /// config's id equals pve_activeId. Otherwise the server's info text is shown in a warning.
    /// </summary>
    private void GetActivityS(JSONNode data)
    {
        if (data["ret"].AsInt == 0)
        {
            ActivityManager.GetInstance().SetActConfigDic(data["data"]);
            var list = ActivityManager.GetInstance().GetOrderActConfigs();
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].GetId() == ConfigManager.GetInstance().GetValueConfig()["pve_activeId"].AsInt)
                {
                    gameObject.Find("ActivityNewIcon").SetActive(true);
                }
            }
        }
        else
        {
            UIPopupWarn.Create((string)data["info"]);
        }
    }

    public void Button_Rank(GameObject go)
    {
        PlayClickAni(go.GetComponent<Animator>());
        StartCoroutine(DelayExecute(delegate
        {
            UIRanking.Create(RankType.glory);
        }));
    }

    public void Button_Gril()
    {
        StartCoroutine(DelayExecute(delegate
        {
            UIGirlChoose.CreateGirlChoose();
        }));
    }

    /// <summary>
    /// The chooser receives empty skillName and skillInfo fields together with 0 and false;
    /// Button_Scan passes the same arguments.
    /// </summary>
    public void Button_Car()
    {
        JSONNode json = new JSONClass();
        json["skillName"] = string.Empty;
        json["skillInfo"] = string.Empty;
        StartCoroutine(DelayExecute(delegate
        {
            UICarChoose.Create(json, 0, false);
        }));
    }

    public void Button_Scan(GameObject go)
    {
        JSONNode json = new JSONClass();
        json["skillName"] = string.Empty;
        json["skillInfo"] = string.Empty;
        StartCoroutine(DelayExecute(delegate
        {
            UICarChoose.Create(json, 0, false);
        }));
    }

    /// <summary>
    /// Stores the popup so that ChangeName can reach it when the popup calls back.
    /// </summary>
    public void Button_Name()
    {
        mChangeName = UIUserName.Create(false, new UIUserName.Change(ChangeName));
    }

    public void Button_Cheat()
    {
        if (PlatformMetaData.Instance.isDebugMode)
        {
            UICheat.Create();
        }
    }

    public void Button_Info()
    {
        UIUserLadder.Create();
    }

    public void ButtonGuideGame(GameObject go)
    {
        PlayClickAni(go.GetComponent<Animator>());
        StartCoroutine(DelayExecute(delegate
        {
            UICarTry.Create();
        }));
    }

    public void Refit(GameObject go)
    {
        StartCoroutine(DelayExecute(delegate
        {
            UIGirlChoose.CreateGirlChoose();
        }));
    }

    public void Button_Name_Ok()
    {
        SendName();
    }

    /// <summary>
    /// zhezhao_btn is wired to this in InitUI; it only hides Button_Refit.
    /// </summary>
    private void CloseRefit()
    {
        gameObject.Find("Button_Refit").SetActive(value: false);
    }

    public void Button_Name_Back()
    {
        CloseUIWarn();
    }

    public void ButtonTest()
    {
        string cmd = "save_log";
        JSONNode param = new JSONClass();
        JSONNode name = new JSONClass();
        name["小明"] = "小明";
        JSONNode data = new JSONClass();
        data["红色"] = name;
        param["userName"] = GameData.GetInstance().userId;
        param["fileName"] = "123";
        param["data"] = data;
        NetManager.GetInstance().Send(cmd, param, GetName);
    }

    public void Button_NewGuide()
    {
        UINewGuide.Create(base.gameObject.name);
    }

    public void ButtonSingle()
    {
        UIMapChoose.Create(GameType.pve_1v4);
    }

    /// <summary>
    /// Nothing opens until RefreshVipActInfo has stored a non-negative activity id.
    /// </summary>
    public void ButtonActRankShow()
    {
        if (mShowActId >= 0)
        {
            UIRanking.Create(RankType.activity, mShowActId);
        }
    }

    /// <summary>
    /// actFirst messages rebuild the VIP banner first. For friend_be_invited, tipFriend is forced
    /// on after Refresh, because Refresh sets tipFriend from GetFriendState and would otherwise
    /// overwrite it.
    /// </summary>
    private void GetFirst(MsgInfo msg)
    {
        if (msg.GetMsgType() == MsgType.actFirst)
        {
            RefreshVipActInfo();
        }
        Refresh();
        if (msg.GetMsgType() == MsgType.friend_be_invited)
        {
            gameObject.Find("tipFriend").SetActive(true);
        }
    }

    /// <summary>
    /// The banner is hidden when there is no VIP message, when actId is -1, or when arcName or
    /// userName holds the text "null". mShowActId keeps its previous value in those cases.
    /// Otherwise the banner is shown and filled with the activity id, car sprite, user name and
    /// activity name.
    /// </summary>
    private void RefreshVipActInfo()
    {
        MsgInfo vipMsg = MsgManager.GetInstance().vipMsg;
        GameObject showButton = base.gameObject.Find("Button_Show");
        if (vipMsg == null || vipMsg.GetMsgData()["actId"].AsInt == -1)
        {
            showButton.SetActive(value: false);
        }
        else
        {
            JSONNode msgData = vipMsg.GetMsgData().AsObject;
            if ((string)msgData["arcName"] != "null" && (string)msgData["userName"] != "null")
            {
                showButton.SetActive(value: true);
                mShowActId = msgData["actId"].AsInt;
                Image component = showButton.Find<Image>("carImg");
                ImageResource.LoadCarSprite(component, msgData["carId"].AsInt, _isreal: true, msgData["carMaterial"].AsInt);
                showButton.Find<Text>("userName").text = (string)msgData["userName"];
                showButton.Find<Text>("actName").text = (string)msgData["arcName"];
            }
            else
            {
                showButton.SetActive(value: false);
            }
        }
    }

    private void ButtonGuess()
    {
        UIEightcraftSupport.Create();
    }
}
