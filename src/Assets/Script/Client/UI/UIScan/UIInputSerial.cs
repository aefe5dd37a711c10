/*
 * Reads a typed code and routes it by length: 14 or 15 characters go to the server's car key
 * check, 8 characters go to gift exchange, and anything else gets a localized error popup. Server
 * replies then open the car unlock panel, the award panel, the mail receive panel or a warning.
 * The entered code is kept in mKey so the reply handlers can pass it on.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class UIInputSerial : MonoBehaviour
{
	//编码输入
	private bool mIsLogin;
	private int mCarId;
	private string mKey;

	public UIInputSerial(){

	}
	public static UIInputSerial Create(){
		GameObject go = UIManager.GetInstance ().CreateUI ("UI/UIScan/UIInputSerial");
		go.SetActive (true);
		UIInputSerial root = go.GetComponent<UIInputSerial> ();
		root.Init ();

		return root;
	}

	private void Init(){
		Gow.c (gameObject).Find<Button> ("Button_Back").onClick.AddListener (Button_Back);
		Button btn=Gow.c (gameObject).Find<Button> ("Button_OK");
		btn.onClick.AddListener (Button_OK);
		btn.GetComponentInChildren<Text> ().text = ConfigManager.GetInstance ().GetText ("sure");
		Gow.c (gameObject).Find<Text> ("Placeholder").text = ConfigManager.GetInstance ().GetText ("input_cdkey");
	}
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	private void Button_Back(){
		Destroy (gameObject);
	}
	private void Button_OK(){
		// The field is cleared right after it is read, so a rejected code has to be typed again.
		mKey =  Gow.c (gameObject).Find<InputField>("input").text;
		Gow.c (gameObject).Find<InputField>("input").text = string.Empty;
		if (mKey.Length == 14 || mKey.Length == 15) {
			string route = "carkey_check";
			JSONNode data = new JSONClass ();
			data ["key"] = mKey;
			NetManager.GetInstance ().Send (route, data, GetJudgeKey);
		} else if (mKey.Length == 8) {
			CheckGiftKey ();
		} else {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("error_key"));
		}
	}

	/*
	 * 解析一代卡
	 * */
	public void GetJudgeKey(JSONNode data){
		int tem = data ["ret"].AsInt;
		if (tem == 0) {
			// Button_Back is passed as the unlock panel's back callback, so leaving that panel
			// also closes this one; no reopen callback is given.
			UIScanAdd.Create (mKey, data ["carId"].AsInt, Button_Back, null, "addCar");
		} else if (tem == 1005|| tem==1000) {
            // The text key is built from the code, e.g. ret 1005 looks up "net_1005".
            UIPopupWarn.Create (ConfigManager.GetInstance ().GetText ("net_"+(string)data ["ret"]));
		} else if (tem == 1007) {
			UIScanAward.Create (mKey);
			Destroy (gameObject);
		} else {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("error_key"));
		}
	}

	/*
	 * 解析礼品卡
	 * */  
	public void CheckGiftKey(){
		string route = "exchange_gift";
		JSONNode data = new JSONClass ();
		data ["key"] = mKey;
		NetManager.GetInstance().Send(route, data, GetGiftResult);
	}
	public void GetGiftResult(JSONNode data){
		int tem = data ["ret"].AsInt;
		if (tem == 0) {
			UIMailReceive.Create (data["award"]);
			Destroy (gameObject);
		}else if(tem >= 0) {
            UIPopupWarn.Create (ConfigManager.GetInstance ().GetText ("net_"+(string)data ["ret"]));
		}
	}
}
