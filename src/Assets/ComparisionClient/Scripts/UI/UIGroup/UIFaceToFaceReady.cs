/*
 * Runs the face-to-face lobby screen for the local player. It either creates a room or joins one
 * by id, then polls the server once a second and copies the room's player list and ready states
 * onto a fixed set of slot widgets. Create instantiates the prefab and calls InitUI, which clears
 * every slot and sends the create or join request. GetFTFRoom stores the room id and starts the
 * FTFPolling loop, and each successful poll goes through RefreshMember. When everyone is ready or
 * the server reports a start state, all coroutines stop and CountDown hands the last poll result
 * to UIFaceToFaceRandom.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class UIFaceToFaceReady : MonoBehaviour
{
	FTFState mFTFState;
	Text mPlayerNumText;
	/// <summary>
	/// Slot widgets found under "Others", in hierarchy order; a slot whose json is null counts as
	/// empty.
	/// </summary>
	List<UIFaceToFacePlayer> mPlayers = new List<UIFaceToFacePlayer>();
	int mPlayerNum;

	/// <summary>
	/// Room id taken from the create or join reply and sent with ready and cancel requests, so
	/// those requests need GetFTFRoom to have succeeded first.
	/// </summary>
	int mftfId;
	Text mftfIdText;

	bool mIsLeader;
	/// <summary>
	/// Local ready flag: SendReady toggles it, ReadyBack and RefreshMember correct it, and
	/// IsAllReady and ButtonBack read it.
	/// </summary>
	bool mIsReady;

	GameObject mCountDownObj;
	Text mCountDownText;
	Text mReadyText;
	Button mReadyBtn;

	/// <summary>
	/// fTFId is read only when fTFState is member; the owner path ignores it.
	/// </summary>
	public static UIFaceToFaceReady Create(FTFState fTFState, int fTFId = -1)
	{
		GameObject obj = UIManager.GetInstance().CreateUI("UI/UIFaceToFace/UIFTFscan");
		UIFaceToFaceReady uiFaceToFaceReady = obj.GetComponent<UIFaceToFaceReady>();

		uiFaceToFaceReady.InitUI(fTFState, fTFId);
		return uiFaceToFaceReady;
	}

	void InitUI(FTFState fTFState, int fTFId)
	{
		gameObject.c().Find<Text>("Progress").text = FaceToFaceManager.GetInstance().GetFTFStrightStr();
		mFTFState = fTFState;
		mIsReady = false;

		GameObject selObj = gameObject.c().Find("Self");
		Image carImg = selObj.c().Find<Image>("car");
		SimpleJSON.JSONNode buildData = GameData.GetInstance().jsonBuildData;
		Car car = CarManager.GetInstance().GetCarInfo(buildData["carId"].AsInt);
		ImageResource.LoadCarSprite(carImg, car.carId, true, car.materialId);
		selObj.c().Find<Text>("name").text = GameData.GetInstance().userName;

		GameObject playerObj = gameObject.c().Find("member");
		GameObject playersObj = playerObj.c().Find("bg2");
		mPlayerNumText = playersObj.c().Find<Text>("num");
		mPlayerNum = 0;

		GameObject roomObj = gameObject.c().Find("RoomID");
		mftfIdText = roomObj.c().Find<Text>("num");

		mCountDownObj = gameObject.c().Find("countdown");
		mCountDownText = mCountDownObj.c().Find<Text>("text");

		gameObject.c().Find<Button>("Button_Back").onClick.AddListener(ButtonBack);
		gameObject.c().Find<Button>("Button_Over").onClick.AddListener(ButtonBack);
		mReadyBtn = gameObject.c().Find<Button>("Button_Ready");
		mReadyBtn.onClick.AddListener(ButtonReady);
		mReadyText = mReadyBtn.gameObject.c().Find<Text>("word");
		mReadyText.text = ConfigManager.GetInstance().GetText("button_ready");

		gameObject.c().Find<Text>("joinNumWord").text = ConfigManager.GetInstance().GetText("join_num");
        gameObject.c().Find<Text>("idText").text = ConfigManager.GetInstance().GetText("room_id");

		mPlayers.AddRange(gameObject.c().Find("Others").transform.GetComponentsInChildren<UIFaceToFacePlayer>());
		gameObject.c().Find<Button>("Button_In_Room1").onClick.AddListener(ButtonInRoom);
        gameObject.c().Find<Button>("Button_In_Room2").onClick.AddListener(ButtonInRoom);

		gameObject.c().Find("Reward").GetComponentInChildren<Text>().text = ConfigManager.GetInstance().GetText("winning_streak");
		
		string time = (string)ConfigManager.GetInstance().GetConfigValues("groupReadyTime");
        gameObject.c().Find<Text>("readyText").text = string.Format(ConfigManager.GetInstance().GetText("ready_time"),time);

		// Every slot is cleared before the room request goes out, so the first RefreshMember
		// starts from empty slots.
		foreach (UIFaceToFacePlayer player in mPlayers)
		{
			player.Remove();
		}
		if (fTFState == FTFState.owenr)
		{
			mIsLeader = true;
			CreateFTFRoom();
		}
		else if (fTFState == FTFState.member)
		{
			mIsLeader = false;
			JoinFTFRoom(fTFId);
		}
	}

	/// <summary>
	/// True only when the local player is ready, at least one slot is occupied and every occupied
	/// slot is ready. With three slots holding one ready guest and two empty slots, noPlayer is 2
	/// and 2 &lt; 3, so the result is true if mIsReady is set. Any occupied slot that is not ready
	/// returns false at once.
	/// </summary>
	bool IsAllReady()
	{
		int noPlayer = 0;
		for (int i = 0; i < mPlayers.Count; i++)
		{
			//是否有玩家
			if (mPlayers[i].json == null)
			{
				noPlayer++;
				continue;
			}

			//是否准备
			if (!mPlayers[i].IsReady())
			{
				return false;
			}
		}
		if (mIsReady && noPlayer < mPlayers.Count)
		{
			return true;
		}
		return false;
	}

	void RefreshMember(SimpleJSON.JSONNode json)
	{
		SimpleJSON.JSONArray data = json["players"].AsArray;

		// The label is rewritten only when the server's player count changes.
		if (mPlayerNum != data.Count)
		{
			mPlayerNum = data.Count;
			mPlayerNumText.text = (data.Count).ToString();
		}

		// First pass: each occupied slot is matched by userId against the server list. It is
		// re-initialised when its shown ready state differs from playerState or the entry's
		// userState is not 2, and it is emptied when no entry matches.
		bool removeCheck = true;
		for (int i = 0; i < mPlayers.Count; i++)
		{
			removeCheck = true;
			if (mPlayers[i].json == null)
			{
				continue;
			}
			foreach (SimpleJSON.JSONNode item in data)
			{
				if (item["userId"].AsInt == mPlayers[i].GetUserId())
				{
					int playerState = mPlayers[i].IsReady() ? 1 : 0;
					// playerState is keyed by the userId as a string and holds 1 for ready.
					int ready = json["playerState"][mPlayers[i].GetUserId().ToString()]["state"].AsInt;
					if (ready != playerState || item["userState"].AsInt != 2)
					{
						SetPlayer(mPlayers[i], ready, item);
					}
					removeCheck = true;
					break;
				}
				else
				{
					removeCheck = false;
				}
			}
			if (!removeCheck)
			{
				mPlayers[i].Remove();
			}
		}

		// Second pass: the local user only syncs mIsReady. For every other user the slots are
		// scanned and redyIndex keeps the last empty slot seen, so a user found in no slot is
		// placed in that empty slot.
		int redyIndex = -1;
		foreach (SimpleJSON.JSONNode item in data)
		{
			removeCheck = true;
			if (item["userId"].AsInt == int.Parse(GameData.GetInstance().userId))
			{
				// This only switches the local flag on when the server reports 1; it never
				// switches it off here.
				if (json["playerState"][item["userId"]]["state"].AsInt == 1 && !mIsReady)
				{
					mIsReady = true;
					mReadyText.text = ConfigManager.GetInstance().GetText("button_offready");
				}
				continue;
			}
			int player = -1;
            foreach (UIFaceToFacePlayer mplayer in mPlayers)
			{
				player++;
				if (!mplayer.HavePlayer())
				{
					redyIndex = player;
					removeCheck = false;
					continue;
				}
				if (item["userId"].AsInt == mplayer.json["userId"].AsInt)
				{
					removeCheck = true;
					break;
				}
				else
				{
					removeCheck = false;
				}
			}
			if (!removeCheck)
			{
				int ready = json["playerState"][item["userId"]]["state"].AsInt;
				SetPlayer( mPlayers[redyIndex], ready, item);
			}
		}

		// StopAllCoroutines also ends the FTFPolling loop that called this method, so no further
		// polls run and only one countdown is active.
		if (IsAllReady()|| data[0]["userState"].AsInt == 4 || data[0]["userState"].AsInt == 3)
		{
			StopAllCoroutines();
			StartCoroutine(CountDown(json));
		}
	}

	IEnumerator CountDown(SimpleJSON.JSONNode json)
	{
		mCountDownObj.SetActive(true);
		// time is decremented before it is displayed, so the screen shows 3, 2, 1, 0 for one
		// second each, about four seconds in total, before the swap.
		int time = 4;
		while (time > 0)
		{
			time--;
			mCountDownText.text = time.ToString();
			yield return new WaitForSeconds(1);
		}
		UIFaceToFaceRandom.Create(json);
		Destroy(gameObject);
	}

	void SetPlayer(UIFaceToFacePlayer player, int ready, SimpleJSON.JSONNode json)
	{
		bool isReady = ready == 1 ? true : false;
		player.Init(json, isReady);
	}

	public void SendFTFPolling()
	{
		StartCoroutine(FTFPolling());
	}

	/// <summary>
	/// A ret of 0 refreshes the slots. A positive ret shows the text under "net_" plus the code
	/// (ret 7 gives "net_7") and destroys the screen, which also ends this loop. A negative ret
	/// only waits and polls again.
	/// </summary>
	IEnumerator FTFPolling()
	{
		while (true)
		{
			NetCommand netCmd = new NetCommand("face_room_polling");
			SimpleJSON.JSONNode polllingJson = new SimpleJSON.JSONClass();
			netCmd.data = polllingJson;
			yield return StartCoroutine(NetManager.GetInstance().SendImpl(netCmd));
			SimpleJSON.JSONNode json = netCmd.result;
			int ret = json["ret"].AsInt;
			if (ret == 0) RefreshMember(json);

			if (ret > 0)
			{
				string key = "net_" + (string)json["ret"];
				UIPopupWarn.Create(ConfigManager.GetInstance().GetText(key));
				Destroy(gameObject);
			}
			yield return new WaitForSeconds(1);
		}
	}

	void CreateFTFRoom()
	{
		string cmd = "create_face_room";
		SimpleJSON.JSONNode data = new SimpleJSON.JSONClass();
		NetManager.GetInstance().Send(cmd, data, GetFTFRoom);
	}
	/// <summary>
	/// Shared reply handler for both create and join; on success it stores the room id and starts
	/// polling.
	/// </summary>
	void GetFTFRoom(SimpleJSON.JSONNode data)
	{
		if (data["ret"].AsInt == 0)
		{
			mftfId = data["room"]["ftfId"].AsInt;
			mftfIdText.text = (string)data["room"]["ftfId"];
			SendFTFPolling();
		}
		else if (data["ret"].AsInt > 0)
		{
			string key = "net_" + (string)data["ret"];
			UIPopupWarn.Create(ConfigManager.GetInstance().GetText(key));
			Destroy(gameObject);
		}
	}

	void JoinFTFRoom(int fTFId)
	{
		string cmd = "join_face_room";
		SimpleJSON.JSONNode data = new SimpleJSON.JSONClass();
		data["ftfId"] = new SimpleJSON.JSONData(fTFId);
		NetManager.GetInstance().Send(cmd, data, GetFTFRoom);
	}

	void SendKick()
	{
		string cmd = "cancel_face_room";
		SimpleJSON.JSONNode data = new SimpleJSON.JSONClass();
		data["playerId"] = new SimpleJSON.JSONData(GameData.GetInstance().userId);
		data["ftfId"] = new SimpleJSON.JSONData(mftfId);
		NetManager.GetInstance().Send(cmd, data, GetKick);
	}

	/// <summary>
	/// mIsReady is flipped before sending, so the request carries the new value; ReadyBack flips it
	/// back when ret is non-zero.
	/// </summary>
	void SendReady()
	{
		mIsReady = !mIsReady;
		string cmd = "ready_face_room";
		SimpleJSON.JSONNode data = new SimpleJSON.JSONClass();
		data["ftfId"] = new SimpleJSON.JSONData(mftfId);
		int ready = mIsReady ? 1 : 0;
		data["isReady"] = new SimpleJSON.JSONData(ready);
		NetManager.GetInstance().Send(cmd, data, ReadyBack);
	}

	#region 事件方法
	void ReadyBack(SimpleJSON.JSONNode json)
	{
		int ret = json["ret"].AsInt;
		if (ret == 0)
		{
			if (mIsReady)
			{
				mReadyText.text = ConfigManager.GetInstance().GetText("button_offready");
			}
			else
			{
				mReadyText.text = ConfigManager.GetInstance().GetText("button_ready");
			}
		}
		else
		{
			mIsReady = !mIsReady;
		}
	}

	void GetKick(SimpleJSON.JSONNode json)
	{
		int ret = json["ret"].AsInt;
		if (ret == 0)
		{
			Destroy(gameObject);
		}
		else if (ret > 0)
		{

		}
	}
	#endregion
	#region 按钮事件
	/// <summary>
	/// A ready player must unready first. Otherwise a cancel request is sent, and the screen closes
	/// only when GetKick receives ret 0.
	/// </summary>
	void ButtonBack()
	{
		if (mIsReady)
		{
			UIPopupInfo.Create(ConfigManager.GetInstance().GetText("group_ready_now"));
			return;
		}
		SendKick();
	}

	void ButtonReady()
	{
		SendReady();
	}
	void ButtonInRoom()
	{
		UIPopupInfo.Create(ConfigManager.GetInstance().GetText("ftf_in_room_pop"));
	}
	#endregion
}
