/*
 * Registration form with two modes: a fresh registration that sends account_register, or
 * completion of a guest account that sends account_setting with the guest id. Create passes the
 * mode and a lock flag to Init, which wires the buttons and, in complete mode, sends a polling
 * message and keeps OK blocked until its reply arrives. ButtonOk validates the three input fields
 * through Judgement and then sends the matching request to the gate server. Result and
 * CompleteResult turn the reply into warning popups, or into a new session and a login.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static SystemDelegate;
using SimpleJSON;

public class UIregister : MonoBehaviour {
    /// <summary>
    /// Agreement toggle; Init sets it true and ProtocolOrNo flips it.
    /// </summary>
    public bool mIsAgree ;
    private bool mIsRegister;
    /// <summary>
    /// While true, ButtonOk does nothing; it is set by Create's flag or while the polling reply is
    /// pending.
    /// </summary>
    private bool mIsLock;
    private string accountName = string.Empty;
    private string password1 = string.Empty;
    private string password2 = string.Empty;
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}
    /// <summary>
    /// isRegister表示是否是从账号登陆界面直接过来的。
    /// </summary>
    public static UIregister Create(bool isRegister = false,bool isLock = false)
    {
        // isRegister true picks account_register and the register title, false picks
        // account_setting and the complete title; isLock hides the back button.
        GameObject go = UIManager.GetInstance().CreateUI("UI/UI/UIregister");
        UIregister ui = go.GetComponent<UIregister>();
        ui.Init(isRegister, isLock);
        return ui;
    }
    public void Return()
    {
        GameObject.Destroy(this.gameObject);
    }

    private void Init(bool isRegister,bool isLock)
    {
        mIsRegister = isRegister;
        mIsLock = isLock;
        mIsAgree = true;
        // The agree marker mirrors mIsAgree from the start.
        Gow.c(this.gameObject).Find("agree").SetActive(mIsAgree);
        Gow.c(this.gameObject).Find<Button>("protocol").onClick.AddListener(ProtocolOrNo);
        Gow.c(this.gameObject).Find<Button>("Button_Back").onClick.AddListener((Return));

        // A locked form cannot be closed with the back button.
        if (isLock)
        {//失联状态不能关闭返回
            Gow.c(this.gameObject).Find("Button_Back").SetActive(false);
        }
        Gow.c(this.gameObject).Find<Text>("title").text = isRegister ? ConfigManager.GetInstance().GetText("tip_register") : ConfigManager.GetInstance().GetText("tip_complete");
        //确认
        Gow.c(this.gameObject).Find<Button>("Button_OK").onClick.AddListener((ButtonOk));
        Gow.c(this.gameObject).Find("Button_OK").GetComponentInChildren<Text>().text = ConfigManager.GetInstance().GetText("register_affirm");
        //用户协议
        Gow.c(this.gameObject).Find<Button>("Button_register").onClick.AddListener((RegisterProtocol));
        //是否失联给服务器发送一个消息。
        if (isRegister == false)
        {
            // In complete mode, polling_msg is sent without global error handling or a wait
            // indicator, and only its reply clears mIsLock. mIsLock is set before Send so the
            // reply's clearing is not overwritten; with no reply, OK stays inert.
            JSONNode jsonClass = new JSONClass();
            NetCommand netCom = new NetCommand("polling_msg", jsonClass, (json) => {
                mIsLock = false;
            });
            netCom.errorGlobalHandle = false;
            netCom.isWaitShow = false;
            this.mIsLock = true;
            NetManager.GetInstance().Send(netCom);
        }
        
    }

    private void ProtocolOrNo()
    {
        mIsAgree = !mIsAgree;
        Gow.c(this.gameObject).Find("agree").SetActive(mIsAgree);
    }

    public void RegisterProtocol()//注册协议
    {
        Application.OpenURL(ConfigManager.GetInstance().GetText("protocol"));
    }

    //激活账号网络通讯
    public void ButtonOk()
    {
        // Blocked while the form is locked or the polling reply is still pending.
        if (this.mIsLock)
        {
            return;
        }
        if (Judgement() == true && mIsAgree == true)
        {           
            string node = string.Empty;
            if (this.mIsRegister)
            {
                // A new account sends the name and password to the gate server, and Result handles
                // the reply.
                node = "account_register";
                JSONClass jsonClass = new JSONClass();
                jsonClass["accountName"] = accountName;
                jsonClass["password"] = password1;
                NetCommand netCommand = new NetCommand();
                netCommand.serverType = NetCommand.sServerGate;
                netCommand.node = node;
                netCommand.data = jsonClass;
                netCommand.finishCallback = Result;
                NetManager.GetInstance().Send(netCommand);
            }
            else {
                // Guest completion also sends the current guest account id, and CompleteResult
                // handles the reply.
                node = "account_setting";
                JSONClass jsonClass = new JSONClass();
                jsonClass["accountId"] = SessionManager.GetInstance().GetGuestAccount().GetAccountId();
                jsonClass["accountName"] = accountName;
                jsonClass["password"] = password1;
                NetCommand netCommand = new NetCommand();
                netCommand.serverType = NetCommand.sServerGate;
                netCommand.node = node;
                netCommand.data = jsonClass;
                netCommand.finishCallback = CompleteResult;
                NetManager.GetInstance().Send(netCommand);
            }
        }
    }

    private void CompleteResult(JSONNode data)
    {
        // The listed codes show their own net_ text; 104 drops the guest account, returns to login
        // and warns; any other nonzero code shows a generic error.
        int ret = data["ret"].AsInt;
        if (ret == 102
            || ret == 105
            || ret == 1337
            || ret == 1366)
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("net_" + (string)data["ret"]));
        }
        else if(ret == 104)
        {
            SessionManager.GetInstance().ClearGuestAccount();
            UIManager.GetInstance().TurnBackToLogin();
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("net_104"));
        }
        else if( ret != 0)
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("error_unknown"));
        }
        else
        {
            // On success the visitor flag is cleared, stored accounts are replaced by one built
            // from the reply, the UI returns to login and a login starts with the new id, and then
            // the form is destroyed.
            UIPopupInfo.Create(ConfigManager.GetInstance().GetText("net_success"));
            GameData.GetInstance().mIsVisitor = false;
            AccountInfo accountInfo = new AccountInfo(data);
            SessionManager.GetInstance().ClearupAccounts();
            SessionManager.GetInstance().SetAccount(accountInfo);
            UIManager.GetInstance().TurnBackToLogin();
            UIPopupInfo.Create(ConfigManager.GetInstance().GetText("account_login_please"));
            LoginManager.GetInstance().DratarelLogin(SessionManager.GetInstance().GetAccount().GetAccountId());
            GameObject.Destroy(gameObject);
        }
    }

    private void Result(JSONNode data)
    {
        // Works like CompleteResult but without the 104 branch; success stores the account without
        // clearing the others and logs in with the reply's accountId.
        int ret = data["ret"].AsInt;
        if (ret == 102
            || ret == 105
            || ret == 1337
            || ret == 1366)
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("net_" + (string)data["ret"]));
        }
        else if (ret != 0)
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("error_unknown"));            
        }
        else
        {
            AccountInfo accountInfo = new AccountInfo(data);
            SessionManager.GetInstance().SetAccount(accountInfo);
            LoginManager.GetInstance().DratarelLogin((string)data["accountId"]);
            GameObject.Destroy(gameObject);
        }
    }

    public static bool IsNameLegal(string input)
    {
        // Accepts one or more ASCII letters, digits or underscores; an empty string fails. E.g.
        // "abc_12" passes and "abc-12" fails.
        Regex legalNameRex = new Regex("^[0-9a-zA-Z_]+$");
        return legalNameRex.IsMatch(input);
    }
    /// <summary>
    /// 如果只有账号，首先进行账号的判断，账号判断通过了才进行密码的判断。
    /// 账号通过的话，对账号和密码长度进行判断。
    /// 否则弹出提示框，提示用户输入账号密码，需要提示用户不合法。
    /// </summary>
    bool Judgement()
    {
        // Reads the three input fields into the fields, so the request sent afterwards uses
        // exactly these values.
        this.accountName = Gow.c(this.gameObject).Find<InputField>("input_name").text;
        this.password1 = Gow.c(this.gameObject).Find<InputField>("input_num").text;
        this.password2 = Gow.c(this.gameObject).Find<InputField>("input_num2").text;

        // The checks run in order and stop at the first failure, so each press shows at most one
        // warning.
        if (!IsNameLegal(accountName))
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("register_error_name"));
            return false;
        }
        // Names need 6 to 20 characters, e.g. "abc12" has 5 and is rejected.
        if (accountName.Length > 20 || accountName.Length <= 5)
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("register_error_name"));
            return false;
        }
        // Passwords need 6 to 16 characters.
        if (password1.Length > 16 || password1.Length <= 5)
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("register_error_password"));
            return false;
        }
        if (password1 != password2)
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("register_error_verify"));
            return false;
        }
        if (this.mIsAgree == false)
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("register_error_protocol"));
            return false;
        }
        return true;
    }


    private void NameJudgeResult(JSONNode data)
    {
        // Shows the duplicate-name warning only for ret 102; other codes show nothing.
        if (data["ret"].AsInt == 102)
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("register_error_repetition"));
        }
    }

    /// <summary>
    /// 密码输入完毕或监听密码变化即时判断密码长度是否合法，算长度不算内容
    /// 弹出对应警告
    /// </summary>
    public void PasswordValuation1()
    {
        // Reads a Text named password1, not the input field Judgement uses; a length outside 6 to
        // 16 warns, and the chained assignment clears both the text and the field.
        password1 = Gow.c(this.gameObject).Find<Text>("password1").text;
        if (password1.Length > 16 || password1.Length <= 5)
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("register_error_password"));
            password1 = Gow.c(this.gameObject).Find<Text>("password1").text = string.Empty;
        }
    }
    /// <summary>
    /// 第二次输入密码输入完毕或监听密码变化即时判断密码是否一致
    /// 弹出对应警告
    /// </summary>
    public void PasswordValuation2()
    {
        password2 = Gow.c(this.gameObject).Find<Text>("password2s").text;
        // Compares against password1 from its last read; a mismatch disables Button_OK and a match
        // enables it again.
        if (password1 != password2)
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("register_error_verify"));
            Gow.c(this.gameObject).Find<Button>("Button_OK").interactable = false;
        }
        else
        {
            Gow.c(this.gameObject).Find<Button>("Button_OK").interactable = true;
        }
    }
}
