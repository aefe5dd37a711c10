/*
 * MonoBehaviour singleton that builds a "room.startGame" message for a PVE race and starts it
 * through PVPCtrlManager over PVENetWorkManager. StartGuideGame builds the message from a guide
 * entry and StartPVE from a story config. Both add the player car and then the robot cars, stamp
 * the time, set the map and copy battle settings over the message. They then create the race
 * object and a loading view, register callbacks, broadcast "on_pve_start" and wait for loading to
 * finish. Each result handler broadcasts "on_pvp_end", shows an outcome view and disconnects.
 */
using Protocol;
using UnityEngine;
using System.Collections;
using SimpleJSON;
using System;

public class PVEManager : MonoBehaviour {

	private const string prePvpPath = "InGame/PVPGameTest";
	private StoryConfig mStoryConfig;
	private StoryInfo mStoryInfo;

	private UILoadingView mLoading;
	private bool mIsChallenge;
	public static PVEManager sInstance;
	private AIEventManager mAIManager;

	string mRoomId;
	bool mIsRename = false;
	private bool mIsActivity = false;

	public AIEventManager GetAiManager(){
		return mAIManager;
	}
	public static PVEManager GetInstance(){
		return sInstance;
	}

	public StoryConfig storyConfig {
		get {
			return mStoryConfig;
		}
	}

	// Use this for initialization
	void Awake () {
		// GetInstance returns null until this component has woken in the scene.
		sInstance = this;

	}

	void Start () {

	}

	void OnDstroyLoadView(){
		if (mLoading != null) {
			Destroy (mLoading.gameObject);
		}
	}

	public void StartGuideGame(PVEGuideGameInfo info){
		// A null story config marks a guide game for the listeners of "on_pve_start".
		mStoryConfig = null;
		JSONClass message = new JSONClass();
		message ["userId"] = GameData.GetInstance ().userId;
		string cmdtype = "room.startGame";
		message["cmd"] = new JSONData(cmdtype);
		// The seed is milliseconds since the Unix epoch, taken from GetRealTick.
		message ["seed"] = new JSONData (GetRealTick ());
		message ["players"] = new JSONArray();
		JSONNode selfRobot = ConfigManager.GetInstance ().GetRobot (info.selfRobotId);
		JSONArray skill = JSONNode.Parse (selfRobot ["props"]) as JSONArray;
		// The player takes slot 0 and is the only car flagged as entity and real; robots take
		// slots 1 and up.
		message ["players"].Add (BuildNewCar (
			selfRobot ["girlType"].AsInt, 
			GameData.GetInstance().userId, 
			selfRobot ["carId"].AsInt, 
			0,
			selfRobot ["a"].AsInt, 
			selfRobot ["sp"].AsInt, 
			selfRobot ["hp"].AsInt, 
			selfRobot ["g"].AsInt, 
			selfRobot ["re_sp"].AsInt, 
			selfRobot ["v"].AsInt, 
			GameData.GetInstance().userName, 
			skill,
			true,
			true
		));
		WrapTime (message);
		message ["map"] = new JSONData(info.GetMapId());
		if (info.robots != null) {
			JSONArray robotArr = info.robots.AsArray;
			for (int i = 0; i < robotArr.Count; i++) {
				JSONNode robot = ConfigManager.GetInstance ().GetRobot (robotArr [i].AsInt);
				skill = JSONNode.Parse (robot ["props"]) as JSONArray;

				Debug.LogWarning ("i:" + i + "robotJson:"+robotArr.ToString());
				message ["players"].Add (BuildNewCar (
					robot ["girlType"].AsInt, 
					robotArr [i], 
					robot ["carId"].AsInt, 
					i+1,
					robot ["a"].AsInt, 
					robot ["sp"].AsInt, 
					robot ["hp"].AsInt, 
					robot ["g"].AsInt, 
					robot ["re_sp"].AsInt, 
					robot ["v"].AsInt, 
					string.Format (ConfigManager.GetInstance ().GetText ("name_ai"), i+1), 
					skill,
					false,
					false
				));
				Debug.LogWarning ("i:" + i + "robotJson:"+robotArr.ToString());
			}
		}
		// Battle settings are copied last, so each of their keys replaces any same-named field set
		// above, such as map or t.
		if (info.battleConfig != null) {
			JSONClass config = info.battleConfig.AsObject;
			for (int i = 0; i < config.Count; i++) {
				message [config.GetKey (i)] = config [config.GetKey (i)];
			}
		}

		GameObject obj = Tools.createGameObject (prePvpPath);
		mLoading = UILoadingView.Create ();

		if (PlatformMetaData.Instance.isStandAlone) {
			PVPCtrlManager.GetInstance().onResultDel = OnStandAloneResult;
		} else {
			PVPCtrlManager.GetInstance().onResultDel = OnGuideGameResult;
			// Created before the broadcast below so that its "on_pve_start" listener is already
			// registered.
			PVEAssistViewManager.GetInstance();
		}
		// The loading handler is added with += on every start.
		PVPCtrlManager.GetInstance().onLoadDel += OnLoadingRate;
		PVPCtrlManager.GetInstance().OnStartGame(PVENetWorkManager.GetInstance(), message);
		EventNotificationCenter.GetInstance().Broadcast<StoryConfig>("on_pve_start",mStoryConfig);
		StartCoroutine (WaitForFinish ());
	}

	public void StartPVE(int storyId, bool isActivity = false, string roomId="", bool isRename=false){
		mIsRename = isRename;
		mIsActivity = isActivity;
		mRoomId = roomId;
		// The story config must exist; its robots, map and checkpoint type are read without
		// checks.
		mStoryConfig = StoryManager.GetInstance().GetStoryConfig(storyId);
		PVEAssistViewManager.GetInstance();
		mIsChallenge = StoryManager.GetInstance ().CheckStoryIdIsChallenge (storyId);

		JSONArray robotArr = mStoryConfig.robots.AsArray;
		// The message starts from the challenge fields for this checkpoint type and count.
		JSONClass message = GetChallengeContent (mStoryConfig.checkpointType, mStoryConfig.challengeNum).AsObject;
		message ["userId"] = GameData.GetInstance ().userId;
		string cmdtype = "room.startGame";
		message["cmd"] = new JSONData(cmdtype);
		message ["seed"] = new JSONData (GetRealTick ());
		message ["players"] = new JSONArray();
		message ["players"].Add (GetUsr (0, storyId));
		message ["ruleType"] = new JSONData (2);

		Debug.LogWarning (robotArr.Count);
		for (int i = 0; i < robotArr.Count; i++) {
			JSONNode robot = ConfigManager.GetInstance ().GetRobot (robotArr [i].AsInt);
			JSONArray skill = JSONNode.Parse (robot ["props"]) as JSONArray;
			message ["players"].Add (BuildNewCar (
				robot ["girlType"].AsInt, 
				robotArr [i], 
				robot ["carId"].AsInt, 
				i+1,
				robot ["a"].AsInt, 
				robot ["sp"].AsInt, 
				robot ["hp"].AsInt, 
				robot ["g"].AsInt, 
				robot ["re_sp"].AsInt, 
				robot ["v"].AsInt, 
				string.Format (ConfigManager.GetInstance ().GetText ("name_ai"), i+1), 
				skill,
				false,
				false
			));
		}
		WrapTime (message);
		message ["map"] = new JSONData(mStoryConfig.map);
		if (mStoryConfig.battleConfig != null) {
			JSONClass config = mStoryConfig.battleConfig.AsObject;
			for (int i = 0; i < config.Count; i++) {
				message [config.GetKey (i)] = config [config.GetKey (i)];
			}
		}

		GameObject obj = Tools.createGameObject (prePvpPath);
		mLoading = UILoadingView.Create ();
		PVPCtrlManager.GetInstance().onLoadDel += OnLoadingRate;
		PVPCtrlManager.GetInstance().OnStartGame(PVENetWorkManager.GetInstance(), message);
		PVPCtrlManager.GetInstance().onResultDel = OnResult;
		EventNotificationCenter.GetInstance().Broadcast<StoryConfig>("on_pve_start",mStoryConfig);
		StartCoroutine (WaitForFinish ());
	}
	IEnumerator WaitForFinish(){
		// Polls once per frame; once loading is done the loading view is removed and a new AI
		// manager is initialised.
		while(!PVPCtrlManager.GetInstance().IsLoadFinish()){
			yield return 1;
		}
		OnDstroyLoadView ();
		mAIManager = new AIEventManager ();
		mAIManager.Init ();
	}
	void WrapTime(JSONClass json)
	{
		// t is milliseconds since the game began, from Time.time; d is always 0.
		json ["t"] = new JSONData(GetCurTick());
		json ["d"] = new JSONData (0);
	}

	private void OnLoadingRate(float rate, string text){
		if (mLoading != null) {
			mLoading.LoadingRate (rate,text);
		}
	}

	public JSONNode BuildNewCar(int girlType, string id, int carId, int num, int a, int sp, int hp, int g, int re_sp, int v, string name, JSONArray skill, bool isEntity = false, bool isReal = false){
		// Lateral start offsets that alternate sides. Slot 3 gives -2 × 10 = -20 on x. Only slots
		// 0 to 10 exist, so a slot of 11 or more is out of range and throws.
		float[] posX = new float[]{0f, -1f, 1f, -2f, 2f, -3f, 3f, -4f, 4f, -5f, 5f};
		JSONNode carLevel = new JSONClass ();
		carLevel ["hp"] = new JSONData (hp);
		carLevel ["sp"] = new JSONData (sp);
		carLevel ["re_sp"] = new JSONData (re_sp);
		carLevel ["g"] = new JSONData (g);
		carLevel ["v"] = new JSONData (v);
		carLevel ["a"] = new JSONData (a);
		JSONNode carInfo = new JSONClass ();
		Debug.LogWarning (num);
		carInfo ["pos"] = JsonUtility.GetVecJson (new Vector3 (posX [num] * 10f, 0f, 0f));
		carInfo ["carId"] = new JSONData (carId);
		carInfo ["carLevel"] = carLevel;
		carInfo ["userName"] = name;
		carInfo ["userId"] = id;
		// The skill id carries the girl type.
		carInfo ["skillId"] = new JSONData (girlType);
		carInfo ["real"] = isReal ? new JSONData(1) : new JSONData(0);
		carInfo ["isEntity"] = isEntity ? new JSONData(1) : new JSONData(0);
		// The group id equals the slot, so each car is in its own group.
		carInfo ["groupId"] = new JSONData(num);
		JSONArray props = skill;
		carInfo ["propSkills"] = props;
		return carInfo;
	}

	/// <summary>
	/// Builds the local player's car from the saved build's car id, the CarManager entry and the
	/// props of the story config fetched with a second argument of 0. The group id is always 0.
	/// </summary>
	public static JSONNode GetUsr(int num, int storyId){
		StoryConfig storyConfig = StoryManager.GetInstance().GetStoryConfig(storyId, 0);
		float[] posX = new float[]{0f, -1f, 1f, -2f, 2f, -3f, 3f, -4f, 4f, -5f, 5f};
		JSONNode json = new JSONClass ();
		JSONNode carInfo = new JSONClass ();
		int carId = GameData.GetInstance ().jsonBuildData ["carId"].AsInt;
		json ["userId"] = GameData.GetInstance().userId;
		json ["userName"] = GameData.GetInstance ().userName;
		json ["carId"] = new JSONData(carId);
		json ["carMaterial"] = new JSONData(CarManager.GetInstance().GetCarInfo(carId).materialId);
		json ["skillId"] = GirlManager.GetInstance ().girlType.ToString ();
		json ["propSkills"] = storyConfig.propArray;
		json ["isEntity"] = new JSONData(CarManager.GetInstance().GetCarInfo(carId).isEntity? 1 : 0);
		json ["pos"] = JsonUtility.GetVecJson (new Vector3 (posX [num] * 10f, 0f, 0f));
		json ["carLevel"] = CarManager.GetInstance().GetCarInfo(carId).attriLevelsJson;
		json ["groupId"] = new JSONData(0);
		return json;
	}
	public long GetCurTick(){
		return (long)(Time.time * 1000);
	}

	/// <summary>
	/// File-time ticks are 100 ns each, so dividing the difference from 1970 by 10000 gives
	/// milliseconds.
	/// </summary>
	public long GetRealTick()
	{
		long lngTickNow = DateTime.UtcNow.ToFileTimeUtc();
		DateTime dt2 = new DateTime(1970,1,1,0,0,0);
		long lngTickEnd = lngTickNow - dt2.ToFileTimeUtc();
		return lngTickEnd/(10000);
	}

	public void OnStandAloneResult(JSONNode data){
		EventNotificationCenter.GetInstance ().Broadcast ("on_pvp_end");
		UIOverStandAlone.Create (data);
		PVENetWorkManager.GetInstance ().DisConnect ();
	}

	public void OnGuideGameResult(JSONNode data){
		EventNotificationCenter.GetInstance ().Broadcast ("on_pvp_end");
		UIGuideOver.Create (data, null);
		PVENetWorkManager.GetInstance ().DisConnect ();
	}
	/// <summary>
	/// Reads mStoryConfig, which only StartPVE sets. A guide-type story shows the reward view, an
	/// activity shows UIOverInfo with the room id, and any other story shows the level result.
	/// </summary>
	public void OnResult(JSONNode data){
		EventNotificationCenter.GetInstance ().Broadcast ("on_pvp_end");
		if (mStoryConfig.checkpointType == checkpointType.guide) {
			UINGReward.Create (data, mStoryConfig, mIsRename);
		} else if (mIsActivity) {
			UIOverInfo.Creat (data,false,null,mStoryConfig.storyId, mRoomId);
		} else {
			UIOverLevelInfo.Create (data, mStoryConfig);
		}
		PVENetWorkManager.GetInstance ().DisConnect ();
	}

	/// <summary>
	/// Always sets endWhenTargetFinish and forbidCountDown to 1. For the dead, gold, limit and
	/// BossBattle types it also stores num under a key matching the type: limit with 90 gives
	/// limitTime 90. Other types, such as distance, get only the two flags.
	/// </summary>
	public JSONNode GetChallengeContent(checkpointType type, int num){
		JSONClass jsonClass = new JSONClass ();
		jsonClass ["endWhenTargetFinish"] = new JSONData (1);
		switch (type) {
		case checkpointType.dead:
			jsonClass ["collideObstacleCount"] = new JSONData (num);
			break;
		case checkpointType.gold:
			jsonClass ["limitGold"] = new JSONData (num);
			break;
		case checkpointType.limit:
			jsonClass ["limitTime"] = new JSONData (num);
			break;
		case checkpointType.BossBattle:
			jsonClass ["BossBattle"] = new JSONData (num);
			break;
		}
		jsonClass ["forbidCountDown"] = new JSONData (1);
		return jsonClass;
	}
}
