/*
 * Shows one activity's detail window with an info tab and a rank tab, each filled by its own
 * server request. Create builds the prefab and calls Init, which caches the tab objects, wires the
 * buttons and runs InitUI, and InitUI opens the info tab. Opening the info tab sends the user-info
 * request, and its reply lets OnShow_Info fill the dates, play hours, remaining count and own
 * rank. The rank tab sends the rank request, and its reply stores the player's entry and the
 * sorted list, then draws the scrolling list and the player's own row. mActNum and mIsOnline are
 * set by OnShow_Info and read later by the start button.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;
using System;
using Assets.UI;

public class UIActivityInfo : MonoBehaviour {
	private GameObject mUIRank;
	private GameObject mUIInfo;
	private GameObject mUITableRank;
	private GameObject mUITableInfo;
	private GameObject mUIButtonRank;
	private GameObject mUIBattleInfo;
	private GameObject mRankUpData;
	/// <summary>
	/// The "user" node of the last successful rank reply. It stays null until then, and while null
	/// ShowSelfRank shows the fail text and a "?" badge.
	/// </summary>
	private JSONNode dataUser = null;
	/// <summary>
	/// Entries from the last successful rank reply, sorted by "rank" ascending. An empty list means
	/// no data yet, and Button_Rank uses that to decide whether to fetch again.
	/// </summary>
	List<JSONClass> mRankList = new List<JSONClass> ();//排行数据
	ActivityConfig mActConfig;
	private int mActivityId;
	/// <summary>
	/// Remaining count, which is the maximum minus the current count, computed in OnShow_Info. It
	/// stays 0 until the first user-info reply arrives.
	/// </summary>
	int mActNum;
	Text mActNumText;
	/// <summary>
	/// Set at the end of InitUI. OnEnable checks it so that re-enabling an already built window
	/// reloads the info tab.
	/// </summary>
	bool mIsCreate;
	public static UIActivityInfo Create(int actId = 0){
		GameObject ga = UIManager.GetInstance().CreateUI("UI/UIActivity/UIActivityInfo");
		UIActivityInfo dialog = ga.GetComponent<UIActivityInfo>();
		dialog.Init(actId);
		return dialog;
	}
	bool mIsOnline;
	public void Init(int actId = 0){
		mActivityId = actId;
		mActConfig = ActivityManager.GetInstance().GetActConfig(actId);
		// Records the open activity id as ActivityManager's current one.
		ActivityManager.GetInstance().ActIdNow = actId;
		mRankUpData = Gow.c (gameObject).Find ("rankUpDate");
		mRankUpData.SetActive (false);
		mUIRank = Gow.c (gameObject).Find<Transform> ("rankUI").gameObject;
		mUIInfo = Gow.c (gameObject).Find<Transform> ("infoUI").gameObject;
		mUITableRank = Gow.c (gameObject).Find<Transform> ("rank_choose").gameObject;
		mUITableInfo = Gow.c (gameObject).Find<Transform> ("info_choose").gameObject;
		mUIButtonRank = Gow.c (gameObject).Find<Transform> ("Button_Rank").gameObject;
		mUIBattleInfo = Gow.c (gameObject).Find<Transform> ("Button_Info").gameObject;
		Gow.c (gameObject).Find<Text> ("WaitText").text = ConfigManager.GetInstance ().GetText ("tip_wait_rank");
		mActNumText = Gow.c (mUIInfo).Find<Text> ("maxNum");
		mActNumText.gameObject.SetActive (false);
		Gow.c (gameObject).Find ("rankList").SetActive (false);
		Gow.c (gameObject).Find<Button> ("Button_Info").onClick.AddListener (() => {
			Button_Info ();
		});
		Gow.c (gameObject).Find<Button> ("Button_Rank").onClick.AddListener (() => {
			Button_Rank ();
		});
		Gow.c (gameObject).Find<Button> ("Button_back").onClick.AddListener (() => {
			Button_Back ();
		});
		Gow.c (gameObject).Find<Button> ("Button_Rule").onClick.AddListener (() => {
			Button_Rule ();
		});
		Gow.c (gameObject).Find<Button> ("Button_BuyCar").onClick.AddListener (() => {
			Button_BuyCar ();
		});
		// InitUI must come after the fields above are found, because it calls Button_Info, which
		// toggles them.
		InitUI ();
	}
	void OnEnable(){
		if (mIsCreate) {
			Button_Info();
		}
	}
	void InitUI(){
		//拆分活动简介
		string[] strTag = mActConfig.GetInfo ().Replace ("\\n", "\n").Split ('|');

		// In state 2 the start button is hidden, No_ready is shown, and no click listener is
		// attached.
		if (mActConfig.GetState () == 2) {
			Gow.c (gameObject).Find<Transform> ("Button_ready").gameObject.SetActive (false);
			Gow.c (gameObject).Find<Transform> ("No_ready").gameObject.SetActive (true);
		} else {
			Gow.c (gameObject).Find<Button> ("Button_ready").onClick.AddListener (() => {
				Button_Rready ();
			});
		}
		Gow.c (mUIBattleInfo).Find<Text> ("name").text = mActConfig.GetName ();
		Gow.c (mUITableInfo).Find<Text> ("name").text = mActConfig.GetName ();
		Gow.c (gameObject).Find<Text> ("timeText").text = ConfigManager.GetInstance ().GetText ("Activity_time");
		Gow.c (gameObject).Find<Text> ("infoText").text = ConfigManager.GetInstance ().GetText ("Activity_info");
		Gow.c (gameObject).Find<Text> ("remainText").text = ConfigManager.GetInstance ().GetText ("remain_time");
		Gow.c (gameObject).Find<Text> ("RankingText").text = ConfigManager.GetInstance ().GetText ("my_ranking");

		Gow.c (gameObject).Find ("Button_Rank").GetComponentInChildren<Text> ().text = ConfigManager.GetInstance ().GetText ("button_rank");
		Gow.c (gameObject).Find ("rank_choose").GetComponentInChildren<Text> ().text = ConfigManager.GetInstance ().GetText ("button_rank");
		Gow.c (gameObject).Find ("Button_ready").GetComponentInChildren<Text> ().text = ConfigManager.GetInstance ().GetText ("button_begin");
		Gow.c (gameObject).Find ("Button_Rule").GetComponentInChildren<Text> ().text = ConfigManager.GetInstance ().GetText ("activity_rule");
		Gow.c (gameObject).Find ("newCar").GetComponentInChildren<Text> ().text = ConfigManager.GetInstance ().GetText ("tip_ranking_fail_tip");
		Gow.c (gameObject).Find ("Button_BuyCar").GetComponentInChildren<Text> ().text = ConfigManager.GetInstance ().GetText ("unlock_car");
		mUIInfo.SetActive (true);
		// On the first InitUI the info tab is opened here, which also sends the user-info request.
		// Later re-enables go through OnEnable instead.
		if (!mIsCreate) {
			Button_Info ();
		}
		mIsCreate = true;
	}
	private void ShowRank () {
		// With no entries, only the rankUpDate placeholder is shown and the list stays hidden.
		if (mRankList.Count <= 0) {
			mRankUpData.SetActive (true);
			return;
		} else {
			mRankUpData.SetActive (false);
			//动态加载列表显示
			GameObject goItem = Gow.c (mUIRank).Find("other_rank_item");
			UIWrapScrollList uiWrapScrollList = Gow.c (gameObject).Find("rankList").GetComponent<UIWrapScrollList>();
			// The row count is set from the list size, then the template and render callback are
			// assigned, and the list is made visible last.
			uiWrapScrollList.SetChildCount(mRankList.Count, true);

			uiWrapScrollList.SetItem(goItem);
			uiWrapScrollList.onItemRender = new UIWrapScrollList.OnItemRender(OnItemRender);
			uiWrapScrollList.gameObject.SetActive (true);
		}
	}
	/// <summary>
	/// Called by UIWrapScrollList for each visible row, with a 0-based index into mRankList. The
	/// badge follows list position, not the entry's "rank" field. For example, index 0 shows badge
	/// num1, and index 5 shows num4 with the text "6".
	/// </summary>
	public void OnItemRender(int index, Transform child){
		child.gameObject.SetActive(true);
		JSONClass data = mRankList [index];
		Gow gow = Gow.c (child.gameObject);
		gow.Find<Text>("name").text = data["userName"];
		int group = index + 1;
		gow.Find("num1").SetActive( group == 1 );
		gow.Find("num2").SetActive( group == 2 );
		gow.Find("num3").SetActive( group == 3 );
		gow.Find("num4").SetActive( group >= 4 );
		gow.Find<Text>("num4").text = (index+1).ToString();		

		// The icon path ends with the game type, so game type 2 loads
		// "UI/img/activity/rank_icon_2".
		Tools.SetImageToImage (gow.Find<Image> ("icon"), "UI/img/activity/rank_icon_" + mActConfig.GetGameType ());
		string strGrade = data ["grade"];
		// For game types 2 and 5 the grade is a number formatted by Tools.FormatTime_MS. Other
		// types show the raw string.
		if (mActConfig.GetGameType () == 2 || mActConfig.GetGameType () == 5) {//时间换算
			int grade = data ["grade"].AsInt;
			strGrade = Tools.FormatTime_MS (grade);
		}
		gow.Find<Text>("grade").text = strGrade;

		ImageResource.LoadCarSprite(gow.Find<Image>("car"), data["carId"].AsInt, true, data["material"].AsInt);
	}

	/// <summary>
	/// Fills the player's own row. Name and car come from local game data, and the material comes
	/// from CarManager, or 0 when the car is unknown. Grade and rank come from dataUser.
	/// </summary>
	private void ShowSelfRank () {
		GameObject goSelf = Gow.c (mUIRank).Find("self");
		Gow subG = Gow.c (goSelf);
		subG.Find<Text> ("name").text = GameData.GetInstance ().userName;
		int carId = GameData.GetInstance ().jsonBuildData ["carId"].AsInt;
		Car carCar = CarManager.GetInstance ().GetCarInfo (carId);
		int material_id = carCar == null ? 0 : carCar.materialId;
		Image image = subG.Find<Image>("car");
		image.gameObject.SetActive(true);
		ImageResource.LoadCarSprite (image, carId, true, material_id);

		Tools.SetImageToImage (mUIRank.transform.Find ("self/icon").GetComponent<Image>(), "UI/img/activity/rank_icon_" + mActConfig.GetGameType ());
		string strGrade = dataUser == null ? ConfigManager.GetInstance().GetText("tip_ranking_fail") : (string)dataUser ["point"];
		if (dataUser != null) {
			if (mActConfig.GetGameType () == 2 || mActConfig.GetGameType () == 5) {//时间换算
				// int.Parse expects "point" to be integer text. A value of 0 for these types shows
				// the fail text instead of a formatted zero time.
				int grade = int.Parse (strGrade);
				strGrade = Tools.FormatTime_MS (grade);
				if (grade == 0) {
					strGrade = ConfigManager.GetInstance().GetText("tip_ranking_fail");
				}
			}
		}

		subG.Find<Text> ("grade").text = strGrade;

		// Defaults the badge to "?" so the row still shows it when dataUser is null and the method
		// returns early.
		subG.Find("4").SetActive( true );
		subG.Find<Text>("4").text = "?";
		// The newCar hint is hidden when getBuyCarId returns a positive id.
		if (CarManager.GetInstance ().getBuyCarId () > 0) {
			mUIRank.transform.Find ("newCar").gameObject.SetActive (false);
		}
		if (dataUser == null) {
			//自己无排名
			return;
		}
		// Ranks 1 to 3 show badges 1 to 3, and 4 or more show badge 4 with the number. For
		// example, rank 150 with a positive point shows "99+", rank 150 with point 0 keeps "150",
		// and rank 0 or 9999 and above shows "?". For rank 0, badge 4 is first hidden below and
		// then shown again with "?".
		int rank = dataUser ["rank"].AsInt;
		subG.Find("1").SetActive( rank == 1 );
		subG.Find("2").SetActive( rank == 2 );
		subG.Find("3").SetActive( rank == 3 );
		subG.Find("4").SetActive( rank >= 4 );
		subG.Find<Text>("4").text = dataUser ["rank"];
		if (rank < 9999 && rank > 99 && dataUser ["point"].AsInt > 0) {
			subG.Find<Text>("4").text = "99+";
			return;
		}

		if (rank == 0 || rank >= 9999) {
			subG.Find("4").SetActive( true );
			subG.Find<Text>("4").text = "?";
			return;
		}
	}

	void OnShowRank () {
		ShowRank ();
		ShowSelfRank ();
	}
	void OnShow_Info(){
		// starts holds the over time and ends holds the start time, so the text reads start --
		// over. Only element [0] of each is used.
		string[] starts = Tools.GetTimeStamp_ch (mActConfig.GetOverTime ());
		string[] ends = Tools.GetTimeStamp_ch (mActConfig.GetStartTime ());
		Gow.c (mUIInfo).Find <Text>("time").text = ends[0] + " -- " + starts[0];
		//游戏时间段
		JSONNode tempData = JSONNode.Parse (mActConfig.GetGameTime ());
		if (tempData.Count > 0) {
			string strTime = "(";
			for (int i = 0; i < tempData.Count; i++) {
				strTime += tempData[i]["start"] + ":00--" + tempData[i]["over"] + ":00 ";
			}
			strTime += ")";
			Gow.c (mUIInfo).Find <Text>("gameTime").text = strTime;
		} 

		Transform parent = Gow.c (mUIInfo).Find<Transform> ("Content");
		Transform child = Gow.c (mUIInfo).Find<Transform> ("activity_info");
		// The first '|' segment of the info text, with literal "\n" turned into line breaks, is
		// the description. Button_Rule shows the second segment.
		Tools.GetUGUI_Text (child).text = mActConfig.GetInfo ().Replace ("\\n", "\n").Split ('|')[0];
		child.SetParent (parent);

		// The single grid cell is 620 wide and as tall as the text's preferred height, so the
		// whole description fits.
		parent.GetComponent<GridLayoutGroup> ().cellSize = new Vector2 (620, Tools.GetUGUI_Text (child).preferredHeight);
		parent.localPosition = Vector3.zero;
		child.localScale = Vector3.one;
		// AddActivityInfo in GetActivityUserInfo updates this entry just before this method runs.
		ActivityInfo currInfo = ActivityManager.GetInstance().GetActivityInfo(mActConfig.GetId());
		mIsOnline = mActConfig.GetGameIsOnLine().AsInt > 0;
		// For example, a maximum of 5 and a current count of 3 gives 2. The counter is shown only
		// when the maximum is above 0.
		mActNum = mActConfig.GetMaxNum() - currInfo.CurNum;
		mActNumText.text = mActNum.ToString ();
		mActNumText.gameObject.SetActive (mActConfig.GetMaxNum () > 0);
		int rank = 0;
		rank = currInfo.Rank;
		Text mUIRankingValue = Gow.c (mUIInfo).Find<Text> ("rank");
		// Rank 0 or 9999 and above shows "?", 1 to 99 shows the number, and anything else shows
		// "99+".
		if (rank == 0 || rank >= 9999) {
			mUIRankingValue.text = "?";
		} else {
			if (rank <= 99 && rank >= 1) {
				mUIRankingValue.text =  rank.ToString();
			} else {
				mUIRankingValue.text = "99+";
			}
		}

	}
	void Send_ActivityGetRank(){
		string cgi = "Activity_WebGetRank";
		JSONNode data = new JSONClass ();
		data ["userId"] = GameData.GetInstance ().userId;
		data ["activity_id"] = mActConfig.GetId ().ToString ();
		NetManager.GetInstance ().Send (cgi, data, GetActivityGetRank);
	}
	/// <summary>
	/// On ret 0 this stores the user entry and copies its rank into ActivityManager's ActivityInfo,
	/// which OnShow_Info reads. It then replaces and sorts the list and redraws both parts. Any
	/// other ret pops up the server's "info" text.
	/// </summary>
	void GetActivityGetRank(JSONNode data){
		int ret = data ["ret"].AsInt;
		if (ret == 0) {
			JSONArray rankJoins = data ["rank"].AsArray;
			dataUser = data ["user"];
			ActivityManager.GetInstance ().GetActivityInfo (mActConfig.GetId ()).Rank = dataUser ["rank"].AsInt;
			mRankList.Clear();
			for (int i = 0; i < rankJoins.Count; i++){
				mRankList.Add (rankJoins[i].AsObject);
			}
			mRankList.Sort ((x, y) => {
				return x["rank"].AsInt >= y["rank"].AsInt ? 1 : -1;
			});
			OnShowRank ();
		} else {
			UIPopupWarn.Create(data["info"]);
		}
	}
	private void SendActivityUserInfo() {
		string cgi = "Activity_WebGetUserInfo";
		JSONNode data = new JSONClass();
		data["userId"] = GameData.GetInstance().userId;
		data["activity_id"] = mActConfig.GetId().ToString();
		NetManager.GetInstance().Send(cgi, data, GetActivityUserInfo);
	}
	/// <summary>
	/// A non-zero ret leaves the info tab as it was.
	/// </summary>
	private void GetActivityUserInfo(JSONNode data) {
		int ret = data["ret"].AsInt;
		if (ret == 0) {
			ActivityManager.GetInstance().AddActivityInfo(data["userData"]);
			OnShow_Info ();
		}
	}
	/// <summary>
	/// A maximum of 0 means unlimited. Otherwise mActNum must be positive, which it is not until a
	/// user-info reply has set it.
	/// </summary>
	bool IsAvailable(){
		if (mActConfig.GetMaxNum () == 0) {
			return true;
		} else {
			return mActNum > 0;
		}
	}
	//Button
	private void Button_Rready(){
		if (!IsAvailable ()) {
			UIPopupWarn.Create (ConfigManager.GetInstance ().GetText ("activity_no_count"));
			return;
		}

		// When play hours exist, the game starts only if the local hour is in some [start, over)
		// window. With 10-12, hour 11 passes and hour 12 does not, and a pass always uses
		// activity_1v4. Without windows, mIsOnline chooses between activity_1v4 and pve_activity.
		JSONNode tempData = JSONNode.Parse (mActConfig.GetGameTime ());
		int time = DateTime.Now.Hour;
		if (tempData.Count > 0) {
			for (int i = 0; i < tempData.Count; i++) {
				Debug.LogWarning (time + "--" + tempData [i] ["start"] + "---" + tempData [i] ["over"]);
				if (time >= tempData [i] ["start"].AsInt && time < tempData [i] ["over"].AsInt) {
					UIBuildChoose.Create (mActConfig.GetMapId (), GameType.activity_1v4, mActConfig.GetId ());
					return;
				}
			}
			UIPopupWarn.Create (ConfigManager.GetInstance ().GetText ("activity_no_begin"));
			return;
		} else {
			if (mIsOnline) {
				UIBuildChoose.Create (mActConfig.GetMapId(), GameType.activity_1v4, mActConfig.GetId ());
			} else {
				UIBuildChoose.Create (mActConfig.GetMapId(), GameType.pve_activity, mActConfig.GetId ());
			}
		}
	}
	private void Button_Back() {
		Destroy (gameObject);
	}
	/// <summary>
	/// The rule text is the second '|' segment, so the info text needs at least one '|'.
	/// </summary>
	private void Button_Rule(){
		Debug.LogWarning ("button_rule+++" + mActConfig.GetInfo().Replace ("\\n", "\n").Split ('|')[1]);
		UIActivityRule.Create (mActConfig.GetInfo().Replace ("\\n", "\n").Split ('|')[1]);
	}
	private void Button_Rank(){
		mUIRank.SetActive (true);
		mUIInfo.SetActive (false);
		// In state 1 the ranking is fetched every time the tab opens. In other states the cached
		// list is reused once it holds entries.
		if (mActConfig.GetState () == 1) {
			Send_ActivityGetRank ();
		} else {
			if (mRankList.Count <= 0) {
				Send_ActivityGetRank ();
			}
		}
		mUITableRank.SetActive (true);
		mUITableInfo.SetActive (false);
		mUIButtonRank.SetActive (false);
		mUIBattleInfo.SetActive (true);
	}
	private void Button_Info(){
		// The info tab refetches user info every time it opens.
		SendActivityUserInfo ();
		mUIRank.SetActive (false);
		mUIInfo.SetActive (true);
		mUITableRank.SetActive (false);
		mUITableInfo.SetActive (true);
		mUIButtonRank.SetActive (true);
		mUIBattleInfo.SetActive (false);
	}
	private void Button_BuyCar(){
		// The "buyCar" bundle check decides between opening UIScanKeyNew and opening the car shop.
		if (BundleManager.CheckCtrlBundle ("buyCar")) {
			UIScanKeyNew.Create (false);
		} else {
			UIShop.CreateShop (ShopType.car);
		}
	}
}
