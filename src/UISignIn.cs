/*
 * Login dialog. Create instantiates the prefab and Init labels the register button, shows the
 * scan-key button unless the scanLogin flag is set, wires all buttons and prefills fields from any
 * stored account. ButtonOk checks field lengths and sends account_login to the gate server. On ret
 * 0, LoginResult stores the account and continues the login; a positive ret clears the stored
 * account and shows a localised error.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;

public class UISignIn : MonoBehaviour {
	private bool mIsMain;

	void Start () {
      
	}
	void Update () {
      
	}


  // 弹出界面
  public static UISignIn Create(bool inMain=true){
    GameObject go = UIManager.GetInstance().CreateUI("UI/UI/UISignIn");
    UISignIn signin = go.GetComponent<UISignIn>();
	signin.Init(inMain);
    return signin;
  }
 // 返回按钮
  public void Return(){
    GameObject.Destroy(gameObject);
  }
// ok按钮
	public void ButtonOk(){
		JSONClass _node = new JSONClass();
		// Lengths must be 6 to 20 for the userId text and 6 to 16 for the password. Out-of-range
		// input shows a warning and sends nothing.
		if(Gow.c(this.gameObject).Find<Text>("userId").text.Length < 6 ||
		   Gow.c(this.gameObject).Find<Text>("userId").text.Length > 20){
			UIPopupWarn.Create(ConfigManager.GetInstance().GetText("register_error_name"));
			return;
		}

		if(Gow.c(this.gameObject).Find<InputField>("input_num").text.Length < 6 ||
		   Gow.c(this.gameObject).Find<InputField>("input_num").text.Length > 16){
			UIPopupWarn.Create(ConfigManager.GetInstance().GetText("register_error_password"));
			return;
		}
		
		_node["accountName"] = Gow.c(this.gameObject).Find<InputField>("input_name").text;
		_node["password"] = Gow.c(this.gameObject).Find<InputField>("input_num").text;

		NetCommand netCmd = new NetCommand();
		netCmd.serverType = NetCommand.sServerGate;
	    netCmd.node = "account_login";
	    netCmd.data = _node;
	    netCmd.finishCallback = LoginResult;
	    NetManager.GetInstance().Send(netCmd);
	}

	private void LoginResult(JSONNode data){
		// A positive ret maps to the text key "net_" plus the code, for example net_3. Negative
		// values are ignored.
		int ret = data["ret"].AsInt;
		if (ret == 0){
			AccountInfo account = new AccountInfo(data);
			SessionManager.GetInstance().SetAccount(account);
			LoginManager.GetInstance().DratarelLogin(data["accountId"]);
		}
		else if(ret > 0){
			SessionManager.GetInstance().ClearAccount();
			UIPopupWarn.Create(ConfigManager.GetInstance().GetText("net_" + data["ret"]));
		}
	}

	// 注册
	public void Register(){
		// Passes the inverse of mIsMain to the register dialog, then closes this one.
		UIregister.Create(!mIsMain, false);
		GameObject.Destroy(this.gameObject);
	}

	//账户绑定
	private void  Init(bool inMain){
		mIsMain = inMain;
		// inMain selects the binding label instead of the plain register label.
		if(inMain){
			Gow.c(this.gameObject).Find<Text>("registerNow").text = ConfigManager.GetInstance().GetText("reregister_binding");
		}else{
			Gow.c(this.gameObject).Find<Text>("registerNow").text = ConfigManager.GetInstance().GetText("register");
		}
		GameObject go = Gow.c(this.gameObject).Find("scan_key");
		go.SetActive(!BundleManager.CheckCtrlBundle("scanLogin"));
		go.GetComponentInChildren<Text>().text = ConfigManager.GetInstance().GetText("scan_key");


		Gow.c(this.gameObject).Find<Button>("scan_key").onClick.AddListener(ScanLogin);
		Gow.c(this.gameObject).Find<Button>("Button_Back").onClick.AddListener(Return);
		Gow.c(this.gameObject).Find<Button>("Button_OK").onClick.AddListener(ButtonOk);
		Gow.c(this.gameObject).Find<Button>("registerNow").onClick.AddListener(Register);
  	
		// Fields are prefilled only when the session holds an account.
		if(SessionManager.GetInstance().GetAccount() != null){
			Gow.c(this.gameObject).Find<InputField>("input_name").text = SessionManager.GetInstance().GetAccount().GetAccountName();
			Gow.c(this.gameObject).Find<InputField>("input_num").text = SessionManager.GetInstance().GetAccount().GetPassword();
		}
	}

	private void ScanLogin(){
		UIScanKeyNew.Create(true);
	}
}
