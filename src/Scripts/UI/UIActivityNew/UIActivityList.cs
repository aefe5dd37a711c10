/*
 * Shows the list of activities. Awake hooks the window's post-animation callback so the list
 * request goes out only after the opening animation. The reply stores the configs in
 * ActivityManager and, while the window is active, builds one UIActivityListItem per ordered
 * config under Content from the item_activity template. Refresh destroys those rows and requests
 * again, and rows call it when their countdown ends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class UIActivityList : MonoBehaviour {
    GameObject preActItem;
	GameObject preListItem;
    private JSONNode activityData;
    private bool mIsCreate = false;
    int mNewId;

    UIActivityList mUIActivityList;
    /// <summary>
    /// Rows keyed by activity id. InitList writes them and Refresh clears them.
    /// </summary>
    Dictionary<int, UIActivityListItem> mUIActivityListItemDic = new Dictionary<int, UIActivityListItem>();

	void Awake() {
		GetComponent<UIComponent>().postAnimDel += InitAfterAnimor;
		Gow.c(gameObject).Find("item_activity").SetActive(false);
	}
    public static UIActivityList Create(){
        GameObject ga = UIManager.GetInstance().CreateUI("UI/UIActivity/UIActivityList");
		UIActivityList dialog = ga.GetComponent<UIActivityList>();
		dialog.InitUI(dialog);
		return dialog;
	}
	//动画结束后请求数据
	private void InitAfterAnimor(){
		SendActivityList ();
	}
    void OnEnable() {
        if (mIsCreate) {
            Refresh();
        }
    }
    //Init
	void InitUI(UIActivityList uIActivityList){
		mUIActivityList = uIActivityList;
		preListItem = Gow.c (gameObject).Find ("Content");
		preActItem = Gow.c (gameObject).Find<Transform> ("item_activity").gameObject;
		
		//Button Event
		Gow.c (gameObject).Find<Button> ("Button_Back").onClick.AddListener (() => {
			Button_Back ();
		});
		Gow.c (gameObject).Find<Image> ("Image").overrideSprite = ImageResource.LoadActSprite ((string)ConfigManager.GetInstance ().GetConfigValues ("actImage") + "_" + PlatformMetaData.Instance.language);
		Gow.c (gameObject).Find<Button> ("Button_Aactivity").onClick.AddListener (()=> {
			Button_Aactivity ();
		});
	}
	/// <summary>
	/// 重新刷新列表
	/// </summary>
	public void Refresh(){
        // Child 0 of Content is left in place and every later child is destroyed. Destroy takes
        // effect at the end of the frame.
        for(int i = 1; i < preListItem.transform.childCount; i++) {
            GameObject go = preListItem.transform.GetChild(i).gameObject;
            Destroy(go);
        }
        mUIActivityListItemDic.Clear();
		SendActivityList ();
	}

	private void InitList(){
        // Set even when there are no configs, so a later OnEnable still refreshes.
        mIsCreate = true;
		List<ActivityConfig> sortActConfigs = ActivityManager.GetInstance().GetOrderActConfigs ();
		if (sortActConfigs.Count == 0) {
			return;
		}
		for (int i = 0; i < sortActConfigs.Count; i++) {
			mUIActivityListItemDic[sortActConfigs[i].GetId()] = UIActivityListItem.Create (preActItem, preListItem, sortActConfigs [i], mUIActivityList);
        }
	}
	//请求活动列表
	public void SendActivityList(){
		string cgi = "Activity_WebList";
		JSONNode data = new JSONClass ();
		data ["userId"] = GameData.GetInstance ().userId;
		NetManager.GetInstance ().Send (cgi, data, GetActivityList);
	}
	private void GetActivityList(JSONNode data){
		int ret = data ["ret"].AsInt;
		if (ret == NetManager.Result_Succeed) {
            activityData = data["data"];
            ActivityManager.GetInstance().SetActConfigDic(data["data"]);
            // The configs are stored even while the window is inactive, but rows are built only
            // while it is active.
            if (!gameObject.activeInHierarchy) return;
			InitList ();
		} else {
			// The error text key is "net_" plus the code, so ret 3 looks up "net_3". The window
			// then closes.
			UIPopupWarn.Create(ConfigManager.GetInstance().GetText("net_" + data["ret"]));
			Button_Back ();
		}
	}
	public void Button_Back() {
		Destroy (gameObject);
	}
	public void Button_Aactivity(){
		string strUrl = ConfigManager.GetInstance().GetText ("url_activity");
		Application.OpenURL(strUrl);
	}
}
