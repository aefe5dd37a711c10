/*
 * Builds the in-race record panel, a set of stat items such as gold, distance, times, collisions
 * and deaths, of which only those suited to the current mode are shown and kept updated. Start
 * registers every item hidden with its refresh delegate and loads the countdown tip seconds from
 * config. It then activates items for a console game, an activity or an FTF rule, and applies the
 * rule-wide checks in InitCommont. Refresh calls the delegate of each shown item. mLimitTime and
 * mLastTime are shared by InitPve, InitCommont and RefreshCountDown.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using SimpleJSON;
using Protocol;


public class UIGameDataRecordCtr : MonoBehaviour
{
	enum UIRecordItemType  {
		Gold,
		Distance,
		Time,
		CountDownTime,
		CollideCount,
		AllCirCle,
		SingleCircle,
		DeadCount,
		BestGrade,
		BestSingleGrade,
	}


	/// <summary>
	/// Countdown limit in milliseconds; while the car's own limitTime is positive, it replaces this
	/// value.
	/// </summary>
	long mLimitTime;
	/// <summary>
	/// Last whole second the countdown saw, so a tip for a given second is spawned only once.
	/// </summary>
	long mLastTime;
	PlayerCarController mMyCarController;
	/// <summary>
	/// Whole-second values at which a seconds-left tip pops up, filled from config in Start.
	/// </summary>
	List<int> mCountDownTips = new List<int>();

	/// <summary>
	/// One entry per item type; entries are structs, so any change must be written back into the
	/// dictionary, as ActiveRefreshObj does.
	/// </summary>
	Dictionary<UIRecordItemType,UIRecordStruct > mRefreshActionDic = new Dictionary<UIRecordItemType, UIRecordStruct>();

	delegate void  RefreshRecordDel (UIRecordStruct  recordStruct );

	/// <summary>
	/// Wraps one stat item: its GameObject, its text, an optional suffix appended after every value
	/// and the delegate that refreshes it. The object's active state serves as the shown flag,
	/// which stays right across struct copies because GameObject is a reference.
	/// </summary>
	struct UIRecordStruct
	{
		GameObject mShowObj;
		Text mShowtext;
		string mSuffixStr;
		public RefreshRecordDel del ;

		public bool isOpend {
			get{ return mShowObj.activeSelf;}
		}

		public void ActiveFalse(){
			mShowObj.SetActive (false);
		}

		/// <summary>
		/// A null suffix writes the value alone; "25" with suffix "/100" shows "25/100".
		/// </summary>
		public void RefreShowText(string initTxt){
			if (mSuffixStr != null) {
				mShowtext.text = initTxt + mSuffixStr;
			} else {
				mShowtext.text = initTxt;
			}
		}

		public void Active (string initText, string suffix)
		{
			mShowObj.SetActive (true);
			mSuffixStr = suffix;
			RefreShowText (initText);
		}

		/// <summary>
		/// Items start hidden; only Active shows them.
		/// </summary>
		public void Init ( GameObject obj, Text textObj,RefreshRecordDel recordDel = null){
			mShowObj = obj;
			mShowObj.SetActive (false);
			mShowtext = textObj;
			del = recordDel;
		}
	}

	/// <summary>
	/// No init call here: Unity runs Start before the component's first update, and Start builds
	/// the items.
	/// </summary>
	public static UIGameDataRecordCtr Create (GameObject parent)
	{
		
		GameObject temObj = Tools.createGameObjectTr ("UI/UIInGame/UIRecord", parent);
		UIGameDataRecordCtr scriptTem = temObj.GetComponent<UIGameDataRecordCtr> ();
		return scriptTem;
	}

	void Start ()
	{
		mMyCarController = PVPViewManager.GetInstance ().GetCarController ();

		InitObj (UIRecordItemType.Gold, "Gold", "num1", RefreshGold);
		InitObj(UIRecordItemType.Distance,"Distance","num1",RefreshDis);
		InitObj(UIRecordItemType.Time,"Time","num1",RefreshTime);
		InitObj(UIRecordItemType.CountDownTime,"DaoJiShi","num1",RefreshCountDown);
		InitObj(UIRecordItemType.CollideCount,"Collide","num1",RefreshCollide);

		InitObj(UIRecordItemType.AllCirCle,"MatchTime","num1",RefreshAllCircleTime);
		InitObj(UIRecordItemType.SingleCircle,"SingleCircleFast","num1",RefreshSingleCircleGrade);
		InitObj(UIRecordItemType.DeadCount,"DeathTimes","num1",RefreshDeadCount);
		// BestGrade and BestSingleGrade get no delegate, so once shown they keep their initial
		// text.
		InitObj(UIRecordItemType.BestGrade, "Best", "num1");
		InitObj(UIRecordItemType.BestSingleGrade,"BestSingleCircle","num1");

		UIManager.GetInstance().ImageChange(Gow.c(gameObject).Find<Image>("BestTimeBg"));
		UIManager.GetInstance().ImageChange(Gow.c(gameObject).Find<Image>("CircleFastBg"));
		UIManager.GetInstance().ImageChange(Gow.c(gameObject).Find<Image>("daojishibg"));
		UIManager.GetInstance().ImageChange(Gow.c(gameObject).Find<Image>("DistanceBg"));
		UIManager.GetInstance().ImageChange(Gow.c(gameObject).Find<Image>("TimeBg"));
		UIManager.GetInstance().ImageChange(Gow.c(gameObject).Find<Image>("collideBg"));
		UIManager.GetInstance().ImageChange(Gow.c(gameObject).Find<Image>("GoldBg"));
		UIManager.GetInstance().ImageChange(Gow.c(gameObject).Find<Image>("DeadTimeBg"));
		UIManager.GetInstance().ImageChange(Gow.c(gameObject).Find<Image>("SingleCircleFastBg"));
		UIManager.GetInstance().ImageChange(Gow.c(gameObject).Find<Image>("MatchTimeBg"));


		// A config array of ints; each becomes a countdown tip second.
		var tipArray = JsonUtility.GetArray((string)ConfigManager.GetInstance().GetValueConfig()["倒计时提示"]);
		for (int i = 0; i < tipArray.Count; i++)
		{
			mCountDownTips.Add(tipArray[i].AsInt);
		}

		// At most one of the three mode setups runs, checked in this order. InitCommont runs
		// afterwards either way, so its timer and lap checks can replace or add to what the mode
		// set.
		if (PVPMgrProvider.Get ().GetMgr ().isConsoleGame) {
			InitPve ();
		} else if (PVPMgrProvider.Get ().GetMgr ().activityType != ActivityType.none) {
			InitAct ();
		} else if (PVPMgrProvider.Get ().GetMgr ().ftfType != FTFRuleType.none) {
			InitFTF ();
		}

		InitCommont ();
	}

	void InitObj( UIRecordItemType itemType,string objName, string textName,RefreshRecordDel action = null){
		GameObject itemObj = Gow.c (gameObject).Find (objName);
		Text itemText = Gow.c (itemObj).Find<Text> (textName);
		UIRecordStruct itemTextStruct = new UIRecordStruct ();
		itemTextStruct.Init (itemObj, itemText, action);
		mRefreshActionDic [itemType] = itemTextStruct;
	}

	/// <summary>
	/// Unregistered types are ignored. The struct is copied out, activated and stored back; without
	/// the store, the object would show but its suffix would be lost.
	/// </summary>
	void ActiveRefreshObj( UIRecordItemType itemType,string initText,string suffix = null){
		if (mRefreshActionDic.ContainsKey (itemType)) {
			UIRecordStruct itemTextStruct = mRefreshActionDic [itemType];
			itemTextStruct.Active (initText, suffix);
			mRefreshActionDic [itemType] = itemTextStruct;
			
		}
	}

	/// <summary>
	/// Hidden items and items without a delegate are skipped. The delegate gets a copy, which is
	/// enough because it only writes text through the shared Text reference.
	/// </summary>
	public void Refresh(){
		foreach(var recordStruct in mRefreshActionDic.Values){
			if (recordStruct.isOpend) {
				if (recordStruct.del != null) {
					recordStruct.del (recordStruct);
				}
			}
		}
	}

	/// <summary>
	/// Public entry that runs the console-game setup again after Start.
	/// </summary>
	public void ConsoleGame(){
		InitPve ();
	}

	void InitPve(){
		var checkpointType = PVEManager.GetInstance().storyConfig.checkpointType;
		var unLockCondition = JSONNode.Parse(JsonUtility.UnEscapeJavascriptString(PVEManager.GetInstance().storyConfig.unlockConditions)) as JSONClass;
		// Boss battles get no mode-specific item.
		if (checkpointType == checkpointType.BossBattle) {
			return;
		} else if (checkpointType == Protocol.checkpointType.gold) {
			ActiveRefreshObj (UIRecordItemType.Gold, "0","/" + PVPMgrProvider.Get ().GetMgr ().GetPvpRule ().GetLimitGold ());
		} else if (checkpointType == checkpointType.distance) {
			
			// The first unlock condition is scaled by 1000: 90 becomes a 90000 limit and mLastTime
			// 90.
			mLimitTime = unLockCondition [0].AsInt * 1000;
			mLastTime = mLimitTime / 1000;
			ActiveRefreshObj (UIRecordItemType.CountDownTime, CalTimeString (mLimitTime));
			string totalDis = null;
			// Distance gets the "/finish" suffix only on a non-loop track; in loop mode, the
			// suffix stays null and the value stands alone.
			if (!PVPMgrProvider.Get ().GetMgr ().GetPvpRule ().IsLoopModel ()) {
				totalDis = "/" + PVPMgrProvider.Get ().GetMgr ().GetMapManager ().GetFinishLine ().ToString ("0");
			} 
			ActiveRefreshObj (UIRecordItemType.Distance, "0", totalDis);
		} else if (checkpointType == checkpointType.time) {
			mLimitTime = PVPMgrProvider.Get ().GetMgr ().GetPvpRule ().GetLimitTime ();
			mLastTime = mLimitTime / 1000;
			ActiveRefreshObj (UIRecordItemType.Distance, "0");
			ActiveRefreshObj (UIRecordItemType.CountDownTime, CalTimeString (mLimitTime));
		} else if (checkpointType == checkpointType.dead) {
			ActiveRefreshObj (UIRecordItemType.CollideCount, "0","/"+PVPMgrProvider.Get ().GetMgr ().GetPvpRule ().LimitCollidetObstacleCount ());
		}

	}

	void InitFTF(){
		FTFRuleType ftfType = PVPMgrProvider.Get ().GetMgr ().ftfType;

		if (ftfType == FTFRuleType.gold) {
			ActiveRefreshObj (UIRecordItemType.Gold, "0");
		} else if (ftfType == FTFRuleType.circle) {

		} else if (ftfType == FTFRuleType.arcade) {
			ActiveRefreshObj (UIRecordItemType.Distance, "0");
		} else if (ftfType == FTFRuleType.loop) {

		}
	}

	void InitAct(){

		ActivityType activeType = PVPMgrProvider.Get ().GetMgr ().activityType;
		// The best grade for this player, looked up in bestGradeJson by player id and shown as a
		// time.
		long gradeTime = PVPMgrProvider.Get ().GetMgr ().bestGradeJson [mMyCarController.GetPlayerId ()].AsInt;

		if (activeType == ActivityType.goldAct) {
			ActiveRefreshObj (UIRecordItemType.Gold, "0");
		} else if (activeType == ActivityType.disAct) {
			ActiveRefreshObj (UIRecordItemType.Distance, "0");
		} else if (activeType == ActivityType.timeAct) {
			ActiveRefreshObj (UIRecordItemType.BestGrade, CalTimeString (gradeTime));
			ActiveRefreshObj (UIRecordItemType.Time, CalTimeString (0));
		} else if (activeType == ActivityType.arcadeAct) {
			ActiveRefreshObj (UIRecordItemType.Distance, "0");
		} else if (activeType == ActivityType.circleAct) {
			ActiveRefreshObj (UIRecordItemType.BestSingleGrade, CalTimeString (gradeTime));
		}
	}


	void InitCommont(){
		// A rule time limit wins over the initial car time. Either one sets the countdown and
		// replaces any limit the mode setup set.
		if (PVPMgrProvider.Get ().GetMgr ().GetPvpRule ().GetLimitTime () > 0) {
			mLimitTime = PVPMgrProvider.Get ().GetMgr ().GetPvpRule ().GetLimitTime ();
			mLastTime = mLimitTime / 1000;
			ActiveRefreshObj (UIRecordItemType.CountDownTime, CalTimeString (mLimitTime));
		} else if(PVPMgrProvider.Get ().GetMgr ().GetPvpRule ().GetInitCarTime () > 0){
			mLimitTime = PVPMgrProvider.Get ().GetMgr ().GetPvpRule ().GetInitCarTime ();
			mLastTime = mLimitTime / 1000;
			ActiveRefreshObj (UIRecordItemType.CountDownTime, CalTimeString (mLimitTime));
		}


		// Multi-lap races show the total time and, unless InitAct already showed the best single
		// lap, the current lap time; the plain Time item is hidden.
		if (PVPMgrProvider.Get ().GetMgr ().GetPvpRule ().GetLimitCircle () > 1) {
			if (!mRefreshActionDic [UIRecordItemType.BestSingleGrade].isOpend) {
				ActiveRefreshObj (UIRecordItemType.SingleCircle, CalTimeString (0));
			}
			ActiveRefreshObj (UIRecordItemType.AllCirCle, CalTimeString (0));
			mRefreshActionDic[UIRecordItemType.Time].ActiveFalse();
		}

		if (PVPMgrProvider.Get ().GetMgr ().GetPvpRule ().LimitLifeCount () > 0) {
			// The suffix is the life limit minus one: 3 lives show "0/2".
			ActiveRefreshObj (UIRecordItemType.DeadCount, "0","/" + (PVPMgrProvider.Get ().GetMgr ().GetPvpRule ().LimitLifeCount () - 1));
		}
	}

	void RefreshDis (UIRecordStruct recordStruct)
	{
		recordStruct.RefreShowText(((int)mMyCarController.GetCarInfo ().runningDistance).ToString("0"));
	}

	void RefreshGold (UIRecordStruct recordStruct)
	{
		recordStruct.RefreShowText(mMyCarController.GetCarInfo ().gold.ToString());
	}

	void RefreshTime(UIRecordStruct recordStruct){
		recordStruct.RefreShowText(CalTimeString (PVPMgrProvider.Get ().GetMgr ().GetCurTurnTime ()));
	}

	/// <summary>
	/// The car's positive limitTime replaces the limit on every call, so the shown countdown
	/// follows the car's value.
	/// </summary>
	void RefreshCountDown (UIRecordStruct recordStruct)
	{
		//同步时间
		if (mMyCarController.GetCarInfo ().limitTime > 0) {
			mLimitTime = mMyCarController.GetCarInfo ().limitTime;
		}
		if (mLimitTime > 0) {

			long curTime = PVPMgrProvider.Get ().GetMgr ().GetCurTurnTime ();
			// Example: limit 60000 and turn time 50500 show 9500, then 9 whole seconds below; a
			// negative remainder is held at 0.
			long countDown = mLimitTime - curTime;

			if (countDown < 0) {
				countDown = 0;
			}
			recordStruct.RefreShowText( CalTimeString(countDown));
			countDown /= 1000;
			// A tip spawns only when the whole second has just changed to a configured value, e.g.
			// from 11 to 10 with 10 in the list. Later frames still at 10 match mLastTime and
			// spawn nothing, and 0 never spawns a tip.
			if (countDown > 0 && countDown != mLastTime && mCountDownTips.Contains((int)countDown)) {              
				GameObject countDownTip = Tools.createGameObjectTr("UI/runCountDownUI", CarFrame.GetInstance().gameObject);
				Gow.c(countDownTip).Find<Text>("text1").text = ConfigManager.GetInstance().GetText("left");
				Gow.c(countDownTip).Find<Text>("text2").text = countDown + ConfigManager.GetInstance().GetText("second");
			}

			mLastTime = countDown;
		}
	}


	void RefreshCollide (UIRecordStruct recordStruct)
	{
		recordStruct.RefreShowText ( mMyCarController.GetCarInfo ().collideObstacleCount.ToString ());
	}

	void RefreshSingleCircleGrade (UIRecordStruct recordStruct)
	{
		// Until the car records a lap time, the running turn time is shown instead.
		if (mMyCarController.GetCarInfo ().singleCircleTime <= 0) {
			recordStruct.RefreShowText (CalTimeString( PVPMgrProvider.Get ().GetMgr ().GetCurTurnTime ()));

		} else {
			recordStruct.RefreShowText (CalTimeString( mMyCarController.GetCarInfo ().singleCircleTime));
		}
	}

	void RefreshAllCircleTime (UIRecordStruct recordStruct)
	{
		recordStruct.RefreShowText ( CalTimeString(PVPMgrProvider.Get ().GetMgr ().GetCurTurnTime ()));
	}

	void RefreshDeadCount (UIRecordStruct recordStruct)
	{
		recordStruct.RefreShowText ( mMyCarController.GetCarInfo ().deadCount.ToString ());
	}

	/// <summary>
	/// Narrows the long to int before formatting.
	/// </summary>
	string CalTimeString (long curTime)
	{
		return Tools.FormatTime_MS((int)curTime) ;

	}

}
