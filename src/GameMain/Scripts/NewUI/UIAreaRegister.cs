/*
 * Lets the player set a user name. Init fills the input with the given name and wires the OK, back
 * and random buttons. OK reads the input, checks it with JudgeName and sends "edit_userName". The
 * reply stores mUserName in GameData, shows a success popup and closes the panel. RandomName puts
 * a name from LoginManager into both the field and the input.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using SimpleJSON;
using static SystemDelegate;
using BundleFramework;
public class UIAreaRegister : MonoBehaviour 
{
	private string mAccountId;
	private string mUserName;

	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

    public static  UIAreaRegister Create(string  accountId,string userName)
    {
		GameObject uiObj = UIManager.GetInstance().CreateUI ("UI/UI/UIAreaRegister");

		UIAreaRegister uiAreaRegister = uiObj.GetComponent<UIAreaRegister> ();
        uiAreaRegister.Init(accountId, userName);
        return uiAreaRegister;
    }
	//初始化
    public void Init(string  accountId, string userName)
    {
        mUserName = userName;
        mAccountId = accountId;
		Gow.c(gameObject).Find<Button>("Button_OK").onClick.AddListener(AccountRegister);
		Gow.c(gameObject).Find<Button>("Button_Back").onClick.AddListener(Return);
		Gow.c(gameObject).Find<InputField>("input").text = userName;
		Gow.c(gameObject).Find<Button>("Random").onClick.AddListener(RandomName);
		Gow.c(gameObject).Find<Text>("okWord").text = ConfigManager.GetInstance().GetText("sure");
		Gow.c(gameObject).Find<Text>("textword").text = ConfigManager.GetInstance().GetText("key_input_name");
		Gow.c(gameObject).Find<Text>("Placeholder").text = ConfigManager.GetInstance().GetText("key_input_name");
    }
    public void Return()
    {
        GameObject.Destroy(gameObject);

    }
    /// <summary>
    /// 账号注册
    /// </summary>
    void AccountRegister()
    {
        mUserName = Gow.c(gameObject).Find<InputField>("input").text;
		// JudgeName already shows its own warning popup when it rejects the name.
		if (JudgeName(mUserName) == true)
		{
			string netCmd = "edit_userName";
			JSONNode netData = new JSONClass();
			netData["userName"] = mUserName;
			NetManager.GetInstance().Send(netCmd, netData, EditUserNameBack);
		}
		else
		{
			ConfigManager.GetInstance().GetText("net_105");
		}
    }
	public void EditUserNameBack(JSONNode data)
	{
		GameData.GetInstance().userName = mUserName;
		UIPopupInfo.Create (ConfigManager.GetInstance ().GetText ("net_success"));

		GameObject.Destroy(gameObject);
	}

    void DratarelRegisterResult(JSONNode data)
    {
        // ret 1301, 1337 and 1366 each show their own "net_<ret>" text, and any other nonzero ret
        // shows a generic error. Only ret 0 goes on to request activities, cache the login and
        // send bundles.
        int ret = data["ret"].AsInt;
		if (ret == 1301 || ret == 1337 || ret == 1366)
		{
			UIPopupWarn.Create(ConfigManager.GetInstance().GetText("net_"+(string)data["ret"])); 
			return;
		}
        if (ret != 0)
        {
			UIPopupWarn.Create(ConfigManager.GetInstance().GetText("error_unknown")); 
            return;
        }

		ActivityManager.GetInstance().SendActivityList();
        //缓存登陆数据
        GameData.GetInstance().LoginData(data);
		BundleManager.SendBundle ();
        //通知登陆成功
        EventNotificationCenter.GetInstance().Broadcast("on_login", data);
    }

    /// <summary>
    /// 判断设置的名字
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    bool JudgeName(string name)
    {
        // The length check runs first, with bounds 6 and 12, so a name that fails both checks
        // reports only the length error.
        if (!StrJudgeManager.JudgeNameLenth(name, 6, 12))
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("error_name_lenth"));
            return false;
        }
        if (!StrJudgeManager.JudgeUserName(name))
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("error_name_format"));
            return false;
        }
        return true;
    }
	public void RandomName()
	{
		mUserName = LoginManager.GetInstance().GetRandomName();
		Gow.c(gameObject).Find<InputField>("input").text = mUserName;
	}
}
