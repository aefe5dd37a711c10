/*
 * Drives the login screen: it loads the saved session, may play a logo intro, asks the gate server
 * for version configuration, and then lets the player log in with stored credentials or as a
 * guest. The shared mLock flag is set in Start and cleared only when the version check succeeds.
 * So both login buttons do nothing until then, and they stay blocked when a forced update is
 * required or in stand-alone mode. Login requests go out through NetManager as NetCommand objects.
 * Their callbacks (LoginResult, Result, CheckGuestResult) store the account in SessionManager and
 * hand the account id to LoginManager. In debug mode a server list lets the gate URL be picked and
 * applied.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Events;

public partial class UILogin : MonoBehaviour
{
    private const string GUI_PATH = "UI/UI/UILogin";

    private GameObject mButtonScan;

	private string mUserName;
	private string mPassword;
	/// <summary>
	/// Starts true, so an instance not built through Create plays the logo intro; Create calls
	/// Init, which clears it before Start runs.
	/// </summary>
	private bool mIsPlay = true;
	private bool mIsLogin = false;
    /// <summary>
    /// Gate for Button_Free and Button_SacnKey. Start sets it, CheckVersion clears it on a
    /// successful reply, and it is set again when the installed version is at or below the forced
    /// version.
    /// </summary>
    private bool mLock = false;
    
    /// <summary>
    /// Next visibility to apply to the server list; CreateServerList applies it and then flips it,
    /// so the first click shows the list and the second hides it.
    /// </summary>
    private bool mServerListOpen = true;

    public AudioClip bgMusic;

    /// <summary>
    /// Download address taken from the version reply and opened by OpenUrl.
    /// </summary>
    private string mUrl;

    /// <summary>
    /// Unity runs Awake while CreateUI instantiates the prefab, and Start only runs later, so Init
    /// here lands between them and turns the intro off for screens built this way.
    /// </summary>
    public static UILogin Create()
	{
		GameObject go = UIManager.GetInstance ().CreateUI (GUI_PATH);
		UILogin scene = go.GetComponent<UILogin> ();
		scene.Init ();
		return scene;
	}

	private void Init()
	{
        mIsPlay = false;
	}


	private void Awake ()
    {
        this.mButtonScan = Gow.Get(this.gameObject).Find("Button_SacnKey");

        Gow.Get(this.gameObject).Find<UnityEngine.UI.Button>("Notice").onClick.AddListener(this.ButtonNotice);

        // Shows the local version code, e.g. versionCode 12 displays as V.12.
        Gow.Get(this.gameObject).Find<Text>("Bundle").text = "V." + PlatformMetaData.Instance.versionCode.ToString();

        Gow.Get(this.gameObject).Find("serverList").SetActive(false);
        // The button that toggles the server list exists only in debug mode; the list itself
        // starts hidden.
        Gow.Get(this.gameObject).Find("CreateServerList").SetActive(PlatformMetaData.Instance.isDebugMode);
        Gow.Get(this.gameObject).Find<UnityEngine.UI.Button>("CreateServerList").onClick.AddListener(this.CreateServerList);

        StoryManager.GetInstance();
        Gow.Get(this.gameObject).Find<UnityEngine.UI.Button>("ButtonSelect").onClick.AddListener(this.ButtonSelect);
        FaceToFaceManager.GetInstance();

    }

    /// <summary>
    /// Shows the logo for three seconds. In stand-alone mode it opens the background UI, logs in
    /// locally and stops before the notice and music. Otherwise the notice opens by itself unless
    /// the noticeAuto control flag is set.
    /// </summary>
    private IEnumerator PlayAnimation()
    {
        Gow.Get(this.gameObject).Find("logo_velrilix").SetActive(true);

        yield return new WaitForSeconds(3);

        Gow.Get(this.gameObject).Find("logo_velrilix").SetActive(false);

        if (PlatformMetaData.Instance.isStandAlone)
        {
            UIBG.Create();

            SimpleJSON.JSONNode jsonLogin = new SimpleJSON.JSONClass();

            GameData.GetInstance().StandAloneLogin();
            yield break;
        }

        if (!BundleManager.CheckCtrlBundle("noticeAuto"))
        {
            UINotice.Create();
        }

		AudioManager.GetInstance().PlayBackMusic("Audio/BgMusic/bgm_rock");
    }

    /// <summary>
    /// Shows a wait overlay and repeats the version request, building a new command each pass,
    /// until the server answers with ret 0. It then stores the update text, bundle version, control
    /// flags and download URL, unlocks the buttons and removes the overlay.
    /// </summary>
    private IEnumerator CheckVersion()
    {
        GameObject waitUI = UIWait.Create(true);

        while (true)
        {
            NetCommand checkVersionCmd = this.GetCheckVersionCommand();

            yield return this.StartCoroutine(NetManager.GetInstance().SendImpl(checkVersionCmd));

            int retCode = checkVersionCmd.result["ret"].AsInt;

            if (retCode != 0)
            {
                Debug.LogWarning("ret code is " + retCode);
                continue;
            }

            this.mLock = false;

            SimpleJSON.JSONNode data = checkVersionCmd.result;

            GameData.GetInstance().updateContent = (string)data["updateContent"];

            PlatformMetaData.Instance.SetBundle((string)data["verFored"]);
            PlatformMetaData.Instance.SetBundleControlArry(data["verCtrl"]);

            int verFored = data["verFored"].AsInt;
            this.mUrl = (string)data["addrFored"];
            GameData.GetInstance().mUrl = mUrl;

            // Forces an update when the local code is not newer than verFored: local 12 with
            // verFored 12 shows the popup and relocks the buttons, while local 13 passes. Both
            // popup choices call OpenUrl.
            if (int.Parse(PlatformMetaData.Instance.versionCode) <= verFored)
            {
                UIPopupIf.Create(ConfigManager.GetInstance().GetText("bandle_warnning"),OpenUrl, OpenUrl);
                this.mLock = true;
            }

            //过审核 控制Notice按钮
            Gow.Get(this.gameObject).Find("Notice").SetActive(!BundleManager.CheckCtrlBundle("noticeBtn"));

            Destroy(waitUI);
			yield break;
        }
    }

    /// <summary>
    /// The command goes to the gate server with isWaitShow and errorGlobalHandle cleared;
    /// CheckVersion shows its own UIWait and checks ret itself.
    /// </summary>
    private NetCommand GetCheckVersionCommand()
    {
        const string node = "get_ver_configs";

        SimpleJSON.JSONNode data = new SimpleJSON.JSONClass();

        data["platform"] = BJUtility.GetPlatformID();
		NetCommand cmd = new NetCommand ();
		cmd.serverType = NetCommand.sServerGate;
		cmd.node = node;
		cmd.data = data;
		cmd.isWaitShow = false;
		cmd.errorGlobalHandle = false;

		return cmd;
    }

	/// <summary>
	/// Opens the address received in CheckVersion and then quits the application, so mUrl must
	/// already be set by a version reply.
	/// </summary>
	public void OpenUrl()
	{
		Application.OpenURL (this.mUrl);
		Application.Quit ();
	}
    /// <summary>
    /// The session is loaded before the account lookups below, and mLock is set before CheckVersion
    /// can clear it.
    /// </summary>
    void Start()
    {
        SessionManager.GetInstance().LoadSession();

        this.mLock = true;

        Canvas canvas = base.gameObject.GetComponent<Canvas>();
        GraphicRaycaster grap = base.gameObject.GetComponent<GraphicRaycaster>();

        // GraphicRaycaster depends on Canvas, so it is destroyed first.
        if (grap != null)
        {
            Destroy(base.gameObject.GetComponent("GraphicRaycaster"));
        }

        if (canvas != null)
        {
            Destroy(base.gameObject.GetComponent("Canvas"));
        }

        if (mIsPlay)
        {
            StartCoroutine(PlayAnimation());
        }

        // Stand-alone mode skips the version check, so mLock stays set and the login buttons stay
        // inert; PlayAnimation performs the local login instead.
        if (PlatformMetaData.Instance.isStandAlone)
        {
            return;
        }

        StartCoroutine(CheckVersion());

        //判断正式账号
        if (SessionManager.GetInstance().GetAccount() != null)
        {
            mUserName = SessionManager.GetInstance().GetAccount().GetAccountName();
            mPassword = SessionManager.GetInstance().GetAccount().GetPassword();
            Gow.Get(base.gameObject).Find("account").GetComponentInChildren<Text>().text = ConfigManager.GetInstance().GetText("loginAccountHave") + this.mUserName;
            Gow.Get(this.gameObject).Find<UnityEngine.UI.Button>("switch").onClick.AddListener(() =>
            {
                UISignIn.Create(false);
            });
        }
        else
        {
            Gow.Get(base.gameObject).Find("account").GetComponentInChildren<Text>().text = ConfigManager.GetInstance().GetText("loginAccountNon");
            // With no stored guest, reading its id throws, and the catch wires the switch button
            // as for a registered account. A guest whose id is null leaves the button without a
            // listener.
            try
            {
                if (SessionManager.GetInstance().GetGuestAccount().GetAccountId() != null)
                {
                    Gow.Get(this.gameObject).Find<UnityEngine.UI.Button>("switch").onClick.AddListener(() =>
                    {
                        UISignIn.Create(true);
                    });
                }
            }
            catch
            {
                Gow.Get(this.gameObject).Find<UnityEngine.UI.Button>("switch").onClick.AddListener(() =>
                {
                    UISignIn.Create(false);
                });
            }

        }

        UIManager.GetInstance().ImageChange(Gow.Get(this.gameObject).Find<Image>("Notice"));
        UIManager.GetInstance().ImageChange(Gow.Get(this.gameObject).Find<Image>("logo"));
        UIManager.GetInstance().ImageChange(Gow.Get(this.gameObject).Find<Image>("word"));
        UIManager.GetInstance().ImageChange(Gow.Get(this.gameObject).Find<Image>("switch"));
    }
    /// <summary>
    /// 游客登录按钮
    /// </summary>
    public void Button_Free()
    {
        // Ignored until the version check has unlocked the screen.
        if (this.mLock)
        {
            return;
        }

        // Without a stored guest it registers one with an empty payload, finishing in Result.
        // Otherwise it sends the stored guest id to check_guest_login, finishing in
        // CheckGuestResult.
        if (SessionManager.GetInstance().GetGuestAccount() == null)
        {
            const string node = "account_guest_register";
            
            SimpleJSON.JSONNode data = new SimpleJSON.JSONClass();
            NetCommand cmd = new NetCommand();
            cmd.serverType = NetCommand.sServerGate;
            cmd.node = node;
            cmd.data = data;
            cmd.finishCallback = this.Result;

            NetManager.GetInstance().Send(cmd);
        }
        else
        {
            SimpleJSON.JSONNode data = new SimpleJSON.JSONClass();
            data["accountId"] = SessionManager.GetInstance().GetGuestAccount().GetAccountId();

            NetCommand cmd = new NetCommand();
            cmd.serverType = NetCommand.sServerGate;
            cmd.node = "check_guest_login";
            cmd.data = data;
            cmd.finishCallback = this.CheckGuestResult;
            NetManager.GetInstance().Send(cmd);
        }
    }

    /// <summary>
    /// A positive ret shows the message keyed net_ plus the code (ret 5 looks up net_5) and clears
    /// the stored guest. On ret 0 the stored guest id goes to DratarelLogin whichever binding or
    /// lock branch applies. Negative codes do nothing.
    /// </summary>
    private void CheckGuestResult(SimpleJSON.JSONNode data)
    {
        if (data["ret"].AsInt > 0)
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("net_" + (string)data["ret"]));

            SessionManager.GetInstance().ClearGuestAccount();
        }
        else if (data["ret"].AsInt == 0)
        {
            if (BundleManager.CheckCtrlBundle("binding"))
            {
                LoginManager.GetInstance().DratarelLogin(SessionManager.GetInstance().GetGuestAccount().GetAccountId());

                return;
            }

            //游客没有绑定账号的情况
            if (SessionManager.GetInstance().GetGuestAccount().GetLock())
            {
				LoginManager.GetInstance().DratarelLogin(SessionManager.GetInstance().GetGuestAccount().GetAccountId());
            }
            else
            {

                LoginManager.GetInstance().DratarelLogin(SessionManager.GetInstance().GetGuestAccount().GetAccountId());
            }
        }
    }

	/// <summary>
	/// Handles guest registration. On ret 0 it logs in with the returned accountId and saves the
	/// reply as the session account through SetAccount; any other code is dropped silently.
	/// </summary>
	private void Result(SimpleJSON.JSONNode data)
	{
        if (data["ret"].AsInt != 0)
        {
            return;
        }
        LoginManager.GetInstance().DratarelLogin((string)data["accountId"]);

        AccountInfo account = new AccountInfo(data);
        SessionManager.GetInstance().SetAccount(account);
	}

	/// <summary>
	/// Uses the credentials read from the session in Start; when either one is missing it falls
	/// back to the guest flow.
	/// </summary>
	public void Button_SacnKey()
	{
        if (this.mLock)
        {
            return;
        }

		if(mUserName != null && mPassword != null)
		{
            SimpleJSON.JSONClass login = new SimpleJSON.JSONClass();
            login["accountName"] = mUserName;
            login["password"] = mPassword;

			NetCommand cmd = new NetCommand ();
			cmd.serverType = NetCommand.sServerGate;
			cmd.node = "account_login";
			cmd.data = login;
			cmd.finishCallback = this.LoginResult;
			NetManager.GetInstance().Send (cmd);
		}
		else 
		{
			Button_Free ();
		}
	}

	/// <summary>
	/// ret 0 saves the account before starting DratarelLogin. A positive ret clears the stored
	/// account and shows the net_ message for that code, and a negative ret changes nothing.
	/// </summary>
	private void LoginResult(SimpleJSON.JSONNode data)
	{
        int ret = data["ret"].AsInt;
        if (ret == 0)
        {

            AccountInfo account = new AccountInfo(data);
            SessionManager.GetInstance().SetAccount(account);
            LoginManager.GetInstance().DratarelLogin((string)data["accountId"]);

        }
        else if (ret > 0)
        {
            SessionManager.GetInstance().ClearAccount();
                
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("net_" + (string)data["ret"]));
        }
	}

    public void ButtonNotice()
    {
        UINotice.Create();
    }

    /// <summary>
    /// Toggles the debug server list and rebuilds its rows from ConfigManager's URL list. Destroy
    /// is deferred to the end of the frame, so childCount stays stable while the loop removes every
    /// child after the first. Each new row is cloned from the url template and calls Refresh.
    /// </summary>
    private void CreateServerList()
    {
        GameObject serverList = Gow.Get(this.gameObject).Find("serverList");
        GameObject serverItemList = Gow.Get(this.gameObject).Find("urlList");
        GameObject item = Gow.Get(this.gameObject).Find("url");

        serverList.SetActive(this.mServerListOpen);
        this.mServerListOpen = !this.mServerListOpen;

        for (int i = 1; i < serverItemList.transform.childCount; i++)
        {
            GameObject chilItem = serverItemList.transform.GetChild(i).gameObject;
            GameObject.Destroy(chilItem);
        }

       SimpleJSON.JSONArray tServerList =  ConfigManager.GetInstance().GetUrls();

       for (int i = 0; i < tServerList.Count; i++)
       {
           string content = tServerList[i]["content"];
           string url = tServerList[i]["url"];

           serverItem.Create(item, serverItemList, url, content, this.Refresh);
       }
    }

    /// <summary>
    /// Copies the gate URL NetManager currently uses into the Url field; ButtonSelect writes the
    /// field back to NetManager.
    /// </summary>
    public void Refresh()
    {
        Gow.Get(this.gameObject).Find<InputField>("Url").text = NetManager.GetInstance().GetGateUrl();
    }

    private void ButtonSelect()
    {
        NetManager.GetInstance().SetGateUrl(Gow.Get(this.gameObject).Find<InputField>("Url").text);
    }
}
