/*
 * Drives the login sequence. DratarelLogin asks the gate server for the area server, and
 * GetServetList then sets the area URL and starts downloads behind a loading view. The Down
 * coroutine waits for DownManager, loads config and sends ym_login. Login either registers an
 * unknown account, shows an error popup, or stores login data and opens the main UI. A successful
 * registration follows a similar path and also starts a PVE session.
 */
using System;
using System.Collections;
using UnityEngine;
using SimpleJSON;

public class LoginManager : MonoBehaviour
{
    
    const string sPrePvpPath = "InGame/PVPGame";

    /// <summary>
    /// Assigned in Awake, so GetInstance returns null before this component has awoken.
    /// </summary>
    private static LoginManager sInstance;
    
    private string appId = "YOUR_APP_ID";

    UILoadingView mLoadingView;

    /// <summary>
    /// Saved by DratarelLogin and reused by both the login and register requests.
    /// </summary>
    string mAccountId;

    string mRandomName ;

    System.Random mRandom;
    
    #region 登录相关流程
    void Awake()
    {
        sInstance = this;
        mRandom = new System.Random();
    }

    void Start ()
    {

    }
    
    public static LoginManager GetInstance()
    {
        return sInstance;
    }

    public void DratarelLogin(string accountId)
    {
        mAccountId = accountId;
        string api = "get_server_list";
        JSONNode data = new JSONClass();

        NetCommand cmd = new NetCommand(
                             api,
                             data,
                             GetServetList);
        // Only this request sets serverType; the later login and register commands leave it at its
        // default.
        cmd.serverType = NetCommand.sServerGate;
        NetManager.GetInstance().Send(cmd);
    }

    void GetServetList(JSONNode data)
    {
        // Any nonzero result stops the flow here without feedback.
        if(data["ret"].AsInt != 0)
        {
            return ;
        }
        NetManager.GetInstance().SetAreaUrl((string)data["server"]);
        DownManager.GetInstance().Init(this);
        // An existing loading view is reused rather than created twice.
        if(null == mLoadingView)
        {
            mLoadingView = UILoadingView.Create();
        }
        DownManager.GetInstance().DownloadMD5(mLoadingView);
            
        StartCoroutine(Down());
        // Runs right after the download coroutine starts, not after downloads finish.
        InitInstance();
    }

    void LoginAreaServer()
    {
        string api = "ym_login";
        JSONNode data = new JSONClass();
        data["accountId"] = mAccountId;
        data["platform"] = BJUtility.GetPlatformID().ToLower();    //操作系统，ios,android
        data["device"] = SystemInfo.deviceModel;
            
        NetCommand cmd = new NetCommand(
                             api,
                             data,
                             Login);
        NetManager.GetInstance().Send(cmd);
    }

    private void Login(JSONNode data)
    {

        // The loading view is removed whatever the response code is.
        if (null != mLoadingView)
        {
            Destroy(mLoadingView.gameObject);
            mLoadingView = null;
        }
        // Code 101 triggers registration with the same account fields plus the language.
        if (data["ret"].AsInt == 101)
        {
            string api = "ym_register";
            JSONNode Data = new JSONClass();

            Data["accountId"] = mAccountId;
            Data["platform"] = BJUtility.GetPlatformID().ToLower();
            Data["device"] = SystemInfo.deviceModel;
            Data["lang"] = new JSONData(PlatformMetaData.Instance.language.ToString());
            NetCommand cmd = new NetCommand();
            cmd.node = api;
            cmd.data = Data;
            cmd.finishCallback = DratarelRegisterResult;

            NetManager.GetInstance().Send(cmd);
        }
        else if (data["ret"].AsInt == 107)
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("net_" + (string)data["ret"]));
        }
        else if (data["ret"].AsInt > 0)
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("net_" + (string)data["ret"]));
        }
        else if (data["ret"].AsInt == 0)
        {
            GameData.GetInstance().LoginData(data);
            BundleManager.SendBundle();
            ActivityManager.GetInstance().SendActivityList();
            // Closes the sign-in UI, and opens the main UI only when no car chooser is present.
            if (null != GameObject.Find("UISignIn"))
                GameObject.Destroy(GameObject.Find("UISignIn"));
            if (null == GameObject.Find("UICarChoose"))
                UIMain.Create(data);
        }
    }

    void DratarelRegisterResult(JSONNode data)
    {
        int ret = data["ret"].AsInt;
        // These three codes get their own "net_" text; any other nonzero code shows the generic
        // error.
        if (ret == 1301 ||
                ret == 1337 ||
                ret == 1366)
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("net_" + (string)data["ret"]));
            return;
        }
        else if (ret != 0)
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("error_unknown"));
            return;
        }
        // Unlike Login, the activity list is requested before the login data is stored, and an
        // on_login event is broadcast.
        ActivityManager.GetInstance().SendActivityList();
        GameData.GetInstance().LoginData(data);
        BundleManager.SendBundle();
        EventNotificationCenter.GetInstance().Broadcast("on_login",data);

        UIMain.Create(null, false);
        // After registration the main UI is created and a PVE session is started immediately.
        PVEManager.GetInstance().StartPVE(-1, false, string.Empty, true);
    }

    IEnumerator Down()
    {
        // Polls once per frame, then waits one extra frame before loading config and logging in.
        while(!DownManager.GetInstance().isFinish)
        {
            yield return 1;
        }
        yield return 1;
        ConfigManager.GetInstance().Init();
        LoginAreaServer();
    }

    #endregion
    
    #region 各种初始化
	
    public string GetRandomName()
    {
        // Next(n) returns 0 to n-1, and the two indexes are drawn independently; for example, 3
        // and 7 combine the surname of entry 3 with the name of entry 7.
        int random = mRandom.Next(ConfigManager.GetInstance().GetNameCount());
        int random2 = mRandom.Next(ConfigManager.GetInstance().GetNameCount());
        mRandomName = (string)ConfigManager.GetInstance().GetNameConfig(random)["surname"] +
                      (string)ConfigManager.GetInstance().GetNameConfig(random2)["name"];
        return mRandomName;
    }

   private void InitInstance()
    {
        // Calling GetInstance is enough to create the vote manager.
        VoteManger.GetInstance();
    }
	#endregion 
}
