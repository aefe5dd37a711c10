/*
 * Runs the camera scan screen. It removes the car frame while open, spawns a separate scan object
 * whose EasyArBuilder reports each decoded text to CallBack, and rebuilds the car frame when
 * destroyed. Short numeric texts are treated as car ids and open the demo directly, while
 * 14-character texts are checked with the server as car keys. Leaving the screen goes through
 * OutScan, and failed checks restart scanning after a delay via OpenScan.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using SimpleJSON;

public class UIScan : MonoBehaviour
{
	private GameObject cameraScan;//相机扫描
	private EasyArBuilder easy;
	
	private int scanState;//扫描状态
	private int Car_ID;
	private string KEY = string.Empty;

    GameObject UIHelpAndroid;  
    GameObject UIHelpIos;  
    public UIScan(){
    }

    /// <summary>
    /// The try swallows any exception, so a missing car frame instance does not stop the scan
    /// screen from opening.
    /// </summary>
    void Start(){
        try{
            Destroy(CarFrame.GetInstance().gameObject);
        }catch (System.Exception){
        }
    }

    /// <summary>
    /// Pairs with Start: the car frame prefab is created again whenever this panel is destroyed.
    /// </summary>
    void OnDestroy(){
        UIManager.GetInstance().CreateUI("UI/CarFrame");
    }
    // Update is called once per frame
    void Update(){

    }

    public static UIScan Create(string state=""){
		string GUI_PATH = "UI/UIScan/UIScan";
		
		GameObject gameObject = UIManager.GetInstance().CreateUI (GUI_PATH);
		UIScan root = gameObject.GetComponent<UIScan> ();
		
		root.InitUI ();
		return root;
	}

    public void InitUI(){       
        Gow.c(gameObject).Find<Button>("Button_Back").onClick.AddListener(Button_Back);
        Gow.c(gameObject).Find<Button>("Button_Buy").onClick.AddListener(Button_Buy);
        Gow.c(gameObject).Find<Button>("Button_Help").onClick.AddListener(Button_Help);
        Gow.c(gameObject).Find<Button>("Button_Ios_Back").onClick.AddListener(Button_Help_Back);
        Gow.c(gameObject).Find<Button>("Button_Ios_OK").onClick.AddListener(Button_Help_Back);
        Gow.c(gameObject).Find<Button>("Button_Android_Back").onClick.AddListener(Button_Help_Back);
        Gow.c(gameObject).Find<Button>("Button_Android_OK").onClick.AddListener(Button_Help_Back);

        UIHelpAndroid = Gow.c(gameObject).Find<Transform>("helpAndroid").gameObject;
        UIHelpIos = Gow.c(gameObject).Find<Transform>("helpIos").gameObject;

        cameraScan = Tools.createGameObject ("UI/UIScan/gameScan");
		easy = cameraScan.GetComponent<EasyArBuilder>();
		easy.callBack = CallBack;
        // Children are looked up by name, not index, starting from "1". With five children under
        // "car", the objects named 1 to 4 are activated and their renderers enabled.
        for (int i=1;i< cameraScan.transform.Find("car").childCount; i++) {
            cameraScan.transform.Find("car/"+ i).gameObject.SetActive(true);
            cameraScan.transform.Find("car/" + i).GetComponent<MeshRenderer>().enabled=true;
        }
    }

    //二维码扫描回调结果
    public void CallBack(string text){
        Debug.LogError("过来了！～" + text);
		// Texts under 10 characters that parse as integers become car ids, e.g. "42" gives Car_ID
		// 42. A failed parse sets Car_ID to 0 and falls through to the key path.
		if (text.Length<10 && int.TryParse(text, out Car_ID)) {
			CarControl ();
		} else {
			KEY = text;
			KeyTypeJudge();
		}
	}
    // 解析二维码
	private void KeyTypeJudge(){
		if(KEY.Length==10){
		}else if(KEY.Length==14){
			// Only 14-character keys reach the server here; lengths other than 10, 14 and 16 get a
			// popup that restarts scanning on OK.
			Send_JudgeKey();			
		}else if(KEY.Length==16){
		}else{
            UIPopupWarn.Create("无效二维码", OpenScan);
		}
	}
	
	private void KeyControl(){
	}
	
	private void CarControl(){
        OutScan();
        UIShowDemo.Create(Car_ID);

    }

    /// <summary>
    /// Restarts scanning only when the builder reports it closed, and first waits four seconds via
    /// DelayTime.
    /// </summary>
    private void OpenScan(){
        if (!easy.openScan){
            StartCoroutine(DelayTime(4f));
        }
    }

    private IEnumerator DelayTime(float time) {

        yield return new WaitForSeconds(time);

        easy.OpenScan();

    }

    private void OutScan(){
        // The scan object is created separately in InitUI, so it is destroyed explicitly alongside
        // the panel.
        Destroy (cameraScan);
		Destroy (gameObject);
	}
	
	//老钥匙验证
	private void Send_OldKeyJudge(string key){
		JSONNode data = new JSONClass ();
		data ["key"] = key;
		NetManager.GetInstance ().Send ("judgekey", data, Get_OldKeyJudge);
	}
	public void Get_OldKeyJudge(JSONNode data){
		if (data["info"].AsInt==0) {
		} else if(data["info"].AsInt==1){
		}
	}
	
	//使用老钥匙兑换车
	private void Send_KKGetOldKey(int id){
		JSONNode data = new JSONClass ();
		data ["key"] = KEY;
		data ["car_id"]=id.ToString();
		NetManager.GetInstance ().Send ("kkgetkey", data, Get_KKGetOldKey);
	}
	public void Get_KKGetOldKey(JSONNode data){
		if (data["info"].AsInt==0) {
		}else{
            UIPopupWarn.Create((string)data["info"]);
		}
	}
	
	//判断车的ID是否存在
	private void Send_JudgeCar(){
		string route = "car_check";
		JSONNode data = new JSONClass ();
		data ["carId"] = Car_ID.ToString();
		NetManager.GetInstance ().Send (route, data, Get_JudgeCar);
	}
	public void Get_JudgeCar(JSONNode data){
		if (data["ret"].AsInt==0) {
			OutScan();
            UIShowDemo.Create(Car_ID);
		} else {
            UIPopupWarn.Create("没有这个车", OpenScan);
		}
	}
	
	//判断key是否存在
	private void Send_JudgeKey(){
		string route = "carkey_check";
		JSONNode data = new JSONClass ();
		data ["key"] = KEY;
		NetManager.GetInstance ().Send (route, data, Get_JudgeKey);
	}
	public void Get_JudgeKey(JSONNode data){
		if (data ["ret"].AsInt== 0) {
			 
			// OutScan becomes the unlock panel's back action and OpenScan its reopen action, so
			// this screen is not destroyed while that panel is open.
			UIScanAdd.Create(KEY,data["carId"].AsInt, OutScan, OpenScan, "addCar");
		} else if (data["ret"].AsInt == 3) {
			UIScanAward.Create (KEY);
			OutScan ();
		} else {
            UIPopupWarn.Create((string)data["info"],OpenScan);
		}
	}

	public void Button_Back(){
		OutScan ();
	}
    //购买按钮
	public void Button_Buy(){
		Application.OpenURL (ConfigManager.GetInstance ().GetText ("url_shop"));
	}

    /// <summary>
    /// Only the Android help overlay is toggled. It clears openScan while the overlay is shown, and
    /// Button_Help_Back sets openScan again when the overlay is hidden.
    /// </summary>
    public void Button_Help(){
        UIHelpAndroid.SetActive(true);
        easy.openScan = false;
    }

    public void Button_Help_Back(){
        UIHelpAndroid.SetActive(false);
        easy.openScan = true;
    }

}
