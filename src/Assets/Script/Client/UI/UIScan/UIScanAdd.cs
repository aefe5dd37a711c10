/*
 * Shows a car's stats before unlocking it with a key. The prefab is chosen per car id, the stats
 * come from config, and the OK button sends the unlock request. The car frame is hidden while the
 * panel exists and shown again on destroy. Callers supply a back callback, which runs on leaving
 * or after an unlock reply, and an open callback stored for reopening the scanner. After a
 * successful unlock the player is offered to select the new car.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class UIScanAdd : MonoBehaviour {
	private SystemDelegate.VoidDelegate CallBack;
    private SystemDelegate.VoidDelegate openScan;
	private string KEY=string.Empty;
	private int CarId;
	private JSONNode tempata;

	// Use this for initialization
	void Start () {
        CarFrame.GetInstance().Show(false);
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnDestroy(){
        CarFrame.GetInstance().Show(true);
    }

    public static UIScanAdd Create(string key, int id,SystemDelegate.VoidDelegate back,SystemDelegate.VoidDelegate open, string state) {
		// The car id is appended to the prefab path, e.g. id 3 loads "UI/UIScan/UIScanAdd3", so
		// each car needs its own prefab.
		GameObject gameObject = UIManager.GetInstance().CreateUI("UI/UIScan/UIScanAdd"+id.ToString());
		UIScanAdd root = gameObject.GetComponent<UIScanAdd>();
		root.InitUI(key, id, back, open, state);
		return root;
	}

    private void InitUI(string key, int id, SystemDelegate.VoidDelegate back, SystemDelegate.VoidDelegate open, string state) {
		CallBack = back;
        openScan = open;
        CarId = id;
		KEY=key;

		CarProp newProp = new CarProp( ConfigManager.GetInstance().GetCarPropConfig(ConfigManager.GetInstance().GetCarTypeById(id),1));

        Text word = Gow.c(gameObject).Find<Text>("textword");
        Text acword = Gow.c(gameObject).Find<Text>("aword");
        Text respword = Gow.c(gameObject).Find<Text>("re_spword");

		Gow.c (gameObject).Find<Text>("v_num").text = newProp.GetMidSpeed().ToString();
		Gow.c (gameObject).Find<Text>("hp_num").text =  newProp.GetHp().ToString();
		Gow.c (gameObject).Find<Text>("a_num").text = newProp.GetAddSpeed().ToString();
		// Gold is scaled to a percentage, e.g. 0.5 is shown as "50%"; energy regeneration gets a
		// "/s" suffix.
		Gow.c (gameObject).Find<Text>("g_num").text = (newProp.GetGold()*100).ToString()+"%";
		Gow.c (gameObject).Find<Text>("sp_num").text =newProp.GetEnergy().ToString();
		Gow.c (gameObject).Find<Text>("re_sp_num").text= newProp.GetReEnergy().ToString()+"/s";

        word.text = ConfigManager.GetInstance().GetText("car_immune_" + id.ToString());
		Gow.c (gameObject).Find<Text>("vword").text = ConfigManager.GetInstance().GetText("car_attribute_v");
		Gow.c (gameObject).Find<Text>("hpword").text = ConfigManager.GetInstance().GetText("car_attribute_hp");
        acword.text = ConfigManager.GetInstance().GetText("car_attribute_a");
        Gow.c (gameObject).Find<Text>("gword").text = ConfigManager.GetInstance().GetText("car_attribute_g");
		Gow.c (gameObject).Find<Text>("spword").text = ConfigManager.GetInstance().GetText("car_attribute_sp");
        respword.text= ConfigManager.GetInstance().GetText("car_attribute_re_sp");
        // Non-Chinese languages get smaller fonts for the immune text and the acceleration label.
        if (PlatformMetaData.Instance.language!=SystemLanguage.Chinese){
            word.fontSize = 30;
            acword.fontSize = 15;
        }

        Button btn = Gow.c (gameObject).Find<Button> ("Button_Ok");
		btn.onClick.AddListener (ButtonAdd);
		btn.GetComponentInChildren<Text>().text=ConfigManager.GetInstance().GetText("activation_car");
		btn = Gow.c (gameObject).Find<Button> ("Button_Back");
		btn.onClick.AddListener (ButtonBack);
	}
	private void OutAdd(){
		Destroy (gameObject);
        openScan.Invoke();
    }

	/// <summary>
	/// Runs after each unlock reply: directly on success, and from either choice of the failure
	/// dialog.
	/// </summary>
	private void OutScan(){
		Destroy (gameObject);
		CallBack ();
	}

	//解锁
	private void SendAddCar(){
		
		string route = "car_unlock";
		JSONNode data = new JSONClass ();
		data ["carId"] = new JSONData(CarId);
		data ["key"] = KEY;
		NetManager.GetInstance ().Send (route, data, GetAddCar);
	}
	public void GetAddCar(JSONNode data){
		if (data["ret"].AsInt == 0) {
            UIPopupInfo.Create(string.Format("{0}{1}",
                ConfigManager.GetInstance().GetText("activate_success"),
                ConfigManager.GetInstance().GetText("car_name_" + (string)data["car"]["carId"])));
            // The panel is destroyed before the select prompt appears. ChooseCar and GetChooseCar
            // read only CarId and global managers, not this panel's objects.
            OutScan();
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("tip_choose_car"), ChooseCar);
            // Local car data is refreshed from the reply's car node after the popups are created,
            // and then BundleManager.BundleCheck runs.
            CarManager.GetInstance().AddOrRefreshCar(data["car"]);
            BundleManager.BundleCheck();
        }else {
            UIPopupIf.Create((string)data["info"], OutScan,OutScan);
        }
		
	}
	
	public void ButtonAdd(){
		SendAddCar ();
	}
	public void ButtonBack(){
		// The back callback runs before the panel is destroyed, and it is skipped when the caller
		// passed null.
		if (CallBack != null ) {
			CallBack ();
		}
		Destroy (gameObject);
		
	}

    private void ChooseCar(){
        string route = "car_select";
        JSONNode data = new JSONClass();
        data["carId"] = CarId.ToString();
        NetManager.GetInstance().Send(route, data, GetChooseCar);
    }

    public void GetChooseCar(JSONNode data){
        // A non-zero ret ends silently; on success the chosen car id is written into the cached
        // build data.
        if (data["ret"].AsInt != 0)
        {
            return;
        }
        GameData.GetInstance().jsonBuildData["carId"] = CarId.ToString();
        UIPopupInfo.Create(ConfigManager.GetInstance().GetText("info_already_up"));
    }
}
