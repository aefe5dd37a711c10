/*
 * Runs the matchmaking screen for a race: it sends a match request whose route depends on the game
 * type, polls the server once a second until the room is full, then hands the server address to
 * the connection linker. The linker gets a factory that builds the loading screen and a callback
 * that destroys this view. While the player waits, ItemState cycles placeholder opponents with
 * random names, cars and skills. Semifinal games show a countdown and two configured robots
 * instead. mPoll is shared by the request callback, the poll handler and cancel, and whether it is
 * null decides if cancelling needs a server call.
 */
using EasyAR;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using SimpleJSON;
using System.Collections.Generic;
using System;


public class UISoloBuilding : MonoBehaviour
{
	private const string sPrePvpPath = "InGame/PVPGame";
	private string mGameId;
	private int mMap;
	private Text mMapmNameTex;
	private Button mCancleBtn;
	private GameType mGameType;
	private bool mIsBeginMatch;
	private InGameLinker mGameLinker;
	private int mActId;
	/// <summary>
	/// Handle of the running PollLoop; null means no poll is active, which ReadLoginMsg checks to
	/// avoid a second loop and CancleMatch checks to close without a server call.
	/// </summary>
	private Coroutine mPoll;
	/// <summary>
	/// Slots are taken in hierarchy order, and the code addresses them by index: RefreshItemInfo
	/// fills from index 1 and the semifinal setup uses indices 1 to 3.
	/// </summary>
	private List<UISoloBuildingItem> items = new List<UISoloBuildingItem>();
	public static readonly string sPollingCmd = "ingame_polling";
	public static readonly string sCloseMatchCmd = "cancle_match";

	/// <summary>
	/// Instantiates the prefab through UIManager and initialises it; actId defaults to -1 and is
	/// read only on the activity-game paths.
	/// </summary>
	public static UISoloBuilding Create(int map = 0, GameType gameType = GameType.pvp_1v4,int actId=-1)
	{
		GameObject matchPrefab = UIManager.GetInstance().CreateUI("UI/UISoloBuild/UISoloBuilding");
		UISoloBuilding matchView = matchPrefab.GetComponent<UISoloBuilding>();

		matchView.Init(map, gameType, actId);

		return matchView;
	}

	private void Init(int map, GameType gameType,int actId)
	{
		mMap = map;
		mActId = actId;
		mGameType = gameType;
		mMapmNameTex = gameObject.Find<Text> ("name");
		// The map name is read from the map config entry keyed by the current language followed by
		// "MapName".
		var mapInfo = ConfigManager.GetInstance().GetMapInfo(mMap)[PlatformMetaData.Instance.language.ToString() + "MapName"];

		mMapmNameTex.text = mapInfo;
		mCancleBtn = gameObject.Find<Button> ("Button_OffBuild");
		mCancleBtn.onClick.AddListener (CancleMatch);
		mWaitMatchTimeText = gameObject.Find<Text> ("waitMatchTime");
		items.AddRange (gameObject.Find ("info").transform.GetComponentsInChildren<UISoloBuildingItem> ());

		// Each terrain badge is shown only when the map config flags that terrain with 1.
		gameObject.Find ("snow").SetActive (GetConfigMap("snow") == 1 ? true : false);
		gameObject.Find ("desert").SetActive (GetConfigMap("desert") == 1 ? true : false);
		gameObject.Find ("bog").SetActive (GetConfigMap("bog") == 1 ? true : false);
		gameObject.Find ("wind").SetActive (GetConfigMap("wind") == 1 ? true : false);

		// Only the player's own slot starts visible; the others are revealed later by ItemState or
		// by the semifinal setup.
		foreach (UISoloBuildingItem item in items) {
			if (!item.isSelfPos) {
				item.gameObject.SetActive (false);
			}
		}
		mPoll = null;
		// SendMatch is passed as the linker's success path and destroying this view as its failure
		// path, so the match request is sent from the linker callback rather than directly.
		mGameLinker = InGameLinker.CreateGame(UIManager.GetInstance().gameObject);
		mGameLinker.CheckDelay(
			SendMatch,
			() => { Destroy(gameObject); }
		);

		// Semifinals skip the placeholder cycle: slot 1 shows an empty loading car, slots 2 and 3
		// show robots from config entries 3001 and 3002, and a countdown runs for
		// no_player_time_out seconds.
		if (mGameType == GameType.pvp_semifinals) {
			mWaitMatchTimeText.gameObject.SetActive (true);
			int waitMatchTime = ConfigManager.GetInstance().GetConfigValues("no_player_time_out").AsInt;
			StartCoroutine (WaitMatchTime (waitMatchTime));
			items [1].CarLoading ();
			items [2].InitRobot (ConfigManager.GetInstance ().GetRobot (3001));
			items [3].InitRobot (ConfigManager.GetInstance ().GetRobot (3002));

		} else {
			StartCoroutine(ItemState());
		}
	}

	/// <summary>
	/// Activity games are checked first, then semifinals, otherwise a plain match; all three routes
	/// use ReadLoginMsg as the reply handler.
	/// </summary>
	private void SendMatch(){
		if (BT.IsActivityGame(mGameType)){
			SendActivityMatch ();
		} else if (mGameType == GameType.pvp_semifinals) {
			SendSemifinalsMatch ();
		} else {
			SendSingleMatch();
		}
	}

	/// <summary>
	/// 发起进入4v4半决赛
	/// </summary>
	private void SendSemifinalsMatch(){
		string route = "enter_semifinals_room";
		JSONNode sendJson = new JSONClass ();
		NetManager.GetInstance () .Send (route, sendJson, ReadLoginMsg);
	}

	private void SendSingleMatch()
	{
		// 发送匹配请求
		JSONNode sendJson = new JSONClass();
		sendJson["userId"] = new JSONData(GameData.GetInstance().userId);
		sendJson["map"] = new JSONData(mMap);
		sendJson["game_type"] = new JSONData(0);
		sendJson["token"] = GameData.GetInstance().token;

		string route = "match";
		NetManager.GetInstance().Send(route, sendJson, ReadLoginMsg);
	}

	private void SendActivityMatch()
	{
		string route = "activity_match";
		JSONNode sendJson = new JSONClass ();

		// The actId sent is the id of the activity config looked up by mActId, converted to a
		// string.
		sendJson ["actId"] = ActivityManager.GetInstance ().GetActConfig (mActId).GetId ().ToString ();
		NetManager.GetInstance().Send(route, sendJson, ReadLoginMsg);
	}

	private void ReadLoginMsg(JSONNode netJson)
	{
		// The reply can arrive after the view was destroyed; Unity's overloaded == then compares
		// equal to null, so the handler returns before touching any component.
		if (this == null || gameObject == null) {
			return;
		}
		// 检查错误
		int ret = netJson ["ret"].AsInt;
		// Success starts polling at most once, because a second success reply finds mPoll already
		// set.
		if (ret == 0) {
			if (mPoll == null)
				mPoll = StartCoroutine (PollLoop ());
		}
		else{
			// Any non-zero code shows the localized "net_<code>" text and closes the view.
			ErrorTip(ret);
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Waits 2.5 seconds after the room fills before asking the linker to connect; the first lambda
	/// builds the loading screen for the current mMap, and the second stops every coroutine on this
	/// view and destroys it.
	/// </summary>
	private IEnumerator StartConnectImpl(JSONNode data)
	{
		yield return new WaitForSeconds(2.5f);

		mGameLinker.StartConnect(data,json=>{
			return UISoloLoading.Create(json,mMap).gameObject;
		},json=>{
			StopAllCoroutines();
			Destroy(gameObject);
		});
	}

	private void DoPollResult(JSONNode result)
	{		
		int ret = result ["ret"].AsInt;
		if (ret == (int)ErrorCode.RET_RECONNECT) {
			UIPopupInfo.Create(ConfigManager.GetInstance().GetText("net_"+ret.ToString()));
			StopPoll();
			Destroy(gameObject);
		}

		Debug.LogWarning ("polling result  " + result.ToString ());
		// Only roomState 2 is acted on: it takes the server's map, disables cancel, fills the
		// opponent slots, stores the game server address in PVPNetWorkManager and starts the
		// delayed connect.
		if (result ["roomState"].AsInt == 2) {
			// mMap is overwritten here, so the loading screen created later shows the map from the
			// server reply rather than the one requested.
			mMap = result ["map"].AsInt;

			// Disabling the Button component stops clicks from reaching CancleMatch once the room
			// is full.
			mCancleBtn.enabled =false;
			RefreshItemInfo (result["players"]);
			PVPNetWorkManager.GetInstance ().url = result ["server"]["ip"].Value;
			PVPNetWorkManager.GetInstance ().port = result ["server"]["port"].AsInt;
			StartCoroutine(StartConnectImpl(result));
	
			// This call runs inside PollLoop, so stopping the poll ends the loop that delivered
			// this reply and no further replies are processed.
			StopPoll ();
		}

	}

	/// <summary>
	/// Stops the loop if one is running and always clears the handle, so repeated calls do nothing
	/// further.
	/// </summary>
	private void StopPoll () {
		if (mPoll != null)
			StopCoroutine (mPoll);
		mPoll = null;
	}

	/// <summary>
	/// Copies every other player's entry into slots 1, 2 and so on in reply order, skipping the
	/// local user; for example [me, A, B] sets items[1] to A and items[2] to B, and ItemState then
	/// sees the non-null Json.
	/// </summary>
	private void RefreshItemInfo(JSONNode result)
	{
		var players = result.AsArray;
		int index = 1;

		for (int i = 0; i < players.Count; i++) {
			var json = players [i];

			if (json ["userId"].Value == GameData.GetInstance ().userId)
				continue;
			
			items [index].Json = json;
			++index;
		}

		// In semifinals each other player whose userState is not -1 is shown directly in slot 1;
		// when several qualify, the last one overwrites the rest.
		if (mGameType == GameType.pvp_semifinals) {
			mWaitMatchTimeText.gameObject.SetActive (false);
			for (int i = 0; i < players.Count; i++) {
				var json = players [i];

				if (json ["userId"].Value == GameData.GetInstance ().userId)
					continue;

				if (json ["userState"].AsInt == -1){
					continue;
				}

				items [1].Init (json);
			}
		}
	}

	/// <summary>
	/// Each iteration waits for the reply through SendImpl and then pauses one second, so polls
	/// never overlap; activity games add actId, and both activity and semifinal games use the
	/// activity polling route.
	/// </summary>
	private IEnumerator PollLoop()
	{
		// 发送polling请求
		while (true) {
			JSONNode sendJson = new JSONClass();
			string cmd = sPollingCmd;
			if (BT.IsActivityGame (mGameType)) {
				cmd = "activity_ingame_polling";
				sendJson ["actId"] = ActivityManager.GetInstance ().GetActConfig (mActId).GetId().ToString();
			} else if (mGameType == GameType.pvp_semifinals) {
				cmd = "activity_ingame_polling";
			}

			NetCommand pollCmd = new NetCommand(cmd, sendJson, null);
			pollCmd.isWaitShow = false;
			yield return StartCoroutine(NetManager.GetInstance().SendImpl(pollCmd));
			JSONNode result = pollCmd.result;

			DoPollResult (result);
			yield return new WaitForSeconds(1.0f);
		}
	}

	public enum itemState{
		waite,
		outRoom,
		putRoom,
		inRoom,
		haveCar
	}

	/// <summary>
	/// Ticks every 0.1 s and adds 0.1 to each non-self slot's timer after its checks; for example,
	/// a slot with waiteTime 1.5 appears after about 15 ticks and then stays inRoom until outTime
	/// passes or real Json arrives.
	/// </summary>
	private IEnumerator ItemState(){
		while (true) {
			foreach (UISoloBuildingItem buildingItem in items) {
				if(buildingItem.isSelfPos || buildingItem.itemState == itemState.haveCar)
					continue;
				if (buildingItem.itemState == itemState.inRoom) {
					// Real player data makes the placeholder leave early so the slot can take the
					// real car.
					if (buildingItem.Json != null || buildingItem.outTime <= buildingItem.time) {
						buildingItem.itemState = itemState.outRoom;
						buildingItem.time = 0;
					}
				}

				if (buildingItem.itemState == itemState.outRoom) {
					buildingItem.OutAni ();
					// DesItem hides the slot after 0.7 s, giving the out animation time to play;
					// showing it again later triggers the item's OnEnable, which rolls new
					// timings, car and skill.
					StartCoroutine (DesItem(buildingItem));
					buildingItem.time = 0;
					buildingItem.itemState = itemState.waite;

				}

				if (buildingItem.itemState == itemState.waite && buildingItem.waiteTime <= buildingItem.time) {
					// The name is chosen before SetActive(true) because the item's OnEnable copies
					// playerName into its label.
					GetRandomName (buildingItem);
					buildingItem.gameObject.SetActive (true);
					// A slot with real data moves to haveCar, which the loop skips from then on;
					// Init replaces the random look set by OnEnable.
					if (buildingItem.Json != null) {
						buildingItem.itemState = itemState.haveCar;
						buildingItem.Init (buildingItem.Json);
					} else {
						buildingItem.itemState = itemState.inRoom;
					}
					buildingItem.time = 0;
				}

				buildingItem.time += 0.1f;
			}
			yield return new WaitForSeconds (0.1f);
		}
	}

	/// <summary>
	/// Draws random names and recurses whenever the name equals another slot's playerName.
	/// </summary>
	private void GetRandomName(UISoloBuildingItem buildingItem){
		buildingItem.playerName = LoginManager.GetInstance ().GetRandomName ();
		foreach (UISoloBuildingItem item in items) {
			if (item == buildingItem)
				continue;
			if (item.playerName == buildingItem.playerName) {
				GetRandomName (buildingItem);
				break;
			}
		}
		return;
	}

	private IEnumerator DesItem(UISoloBuildingItem item){
		yield return new WaitForSeconds (0.7f);
		item.gameObject.SetActive (false);
	}

	private Text mWaitMatchTimeText;
	/// <summary>
	/// Decrements before displaying, so a start of 30 shows 29 first and "00" last, one value per
	/// second.
	/// </summary>
	private IEnumerator WaitMatchTime(int waitMatchTime){
		while (waitMatchTime > 0) {
			waitMatchTime--;
			mWaitMatchTimeText.text = String.Format(ConfigManager.GetInstance ().GetText ("match_time"), waitMatchTime.ToString("00"));
			yield return new WaitForSeconds (1f);
		}
	}

	/// <summary>
	/// With no active poll there is nothing to cancel on the server, so the view just closes;
	/// otherwise the route and actId are chosen the same way as in PollLoop.
	/// </summary>
	private void CancleMatch(){
		if (mPoll == null) {
			Destroy (gameObject);
			return;
		}

		JSONNode sendJson = new JSONClass();
		sendJson["userId"] = new JSONData(GameData.GetInstance().userId);
		sendJson["gameId"] = new JSONData(mGameId);

		string cmd = sCloseMatchCmd;
		if (BT.IsActivityGame (mGameType)) {
			cmd = "activity_cancle_match";
			sendJson ["actId"] = ActivityManager.GetInstance ().GetActConfig (mActId).GetId ().ToString ();
		}else if (mGameType == GameType.pvp_semifinals) {
			cmd = "activity_cancle_match";
		}



		NetManager.GetInstance().Send(cmd, sendJson, CancleCallBack);

	}

	private void CancleCallBack(JSONNode netJson)
	{
		if (this == null || gameObject == null) {
			return;
		}
		// 检查错误
		int ret = netJson ["ret"].AsInt;
		if (ret == 0) {
			StopPoll ();
			Destroy(gameObject);
		}else if (ret ==(int) ErrorCode.RET_IS_BEGIN) {
			UIPopupInfo.Create (ConfigManager.GetInstance ().GetText ("game_well_begin"));
		}else{
			ErrorTip(ret);
			StopPoll ();
			Destroy(gameObject);
		}
	}

	private void ErrorTip(int ret){
		// The popup text key is "net_" followed by the code, so code 5 looks up "net_5".
		string netString = "net_" + ret;
		UIPopupInfo.Create(ConfigManager.GetInstance().GetText(netString));
	}

	/// <summary>
	/// Reads the integer flag for the given terrain key from the current map's config.
	/// </summary>
	private int GetConfigMap(string terrain){
		return ConfigManager.GetInstance ().GetMapInfo (mMap) [terrain].AsInt;
	}
}
