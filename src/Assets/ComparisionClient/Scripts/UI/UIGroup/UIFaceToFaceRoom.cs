/*
 * Pre-match waiting room. It fills player slots from the room JSON and shows the map and a
 * 20-second countdown. It then keeps polling the room, one request in flight at a time, until the
 * server reports roomState 2, at which point it hands the server address and result to
 * InGameLinker to connect and swap to the loading screen.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class UIFaceToFaceRoom : MonoBehaviour {
	Text mWaiteText;
	List<UIFaceToFaceWaitPlayer> mPlayers = new List<UIFaceToFaceWaitPlayer>();
	int mWaitTime;
	int mRoomId;
	/// <summary>
	/// Set only at the end of InitUI, so OnEnable restarts polling only on re-enables after setup.
	/// </summary>
	bool mIsCreate;

	InGameLinker mGameLinker;

	public static UIFaceToFaceRoom Create(SimpleJSON.JSONNode roomJson)
	{
		GameObject obj = UIManager.GetInstance().CreateUI("UI/UIFaceToFace/UIWaitRoom");
		UIFaceToFaceRoom uiFaceToFaceRoom = obj.GetComponent<UIFaceToFaceRoom>();

		uiFaceToFaceRoom.InitUI(roomJson);
		return uiFaceToFaceRoom;
	}

	public void InitUI(SimpleJSON.JSONNode roomJson)
	{
		Debug.LogWarning("---roomJson----" + roomJson.ToString());
		mPlayers.AddRange(gameObject.c().Find("Player").transform.GetComponentsInChildren<UIFaceToFaceWaitPlayer>());
		gameObject.c().Find<Button>("Button_Back").onClick.AddListener(ButtonBack);
		gameObject.c().Find<Button>("Button_Intensify").onClick.AddListener(ButtonIntensify);
		gameObject.c().Find<Button>("Button_Change").onClick.AddListener(ButtonChange);
		mWaiteText = gameObject.c().Find<Text>("time");

		GameObject gameModelBuilderObj = gameObject.c().Find("Model");
		SetGameType(gameModelBuilderObj, roomJson);

		mRoomId = roomJson["room"]["roomId"].AsInt;
		SetPlayers(roomJson["room"]["players"]);
		mWaitTime = 20;
		StartCoroutine(WaiteTimeChange());
		mIsCreate = true;
		mGameLinker = InGameLinker.CreateGame(UIManager.GetInstance().gameObject);
		// SendFTFPolling is passed as the first callback and destroying this screen as the second.
		mGameLinker.CheckDelay(SendFTFPolling, () =>
		{
			Destroy(gameObject);
		});
	}

	private void OnEnable()
	{
		if (mIsCreate)
		{
			SendFTFPolling();
		}
	}

	/// <summary>
	/// Player i goes into slot i, so the server list must be no longer than the slot list.
	/// </summary>
	void SetPlayers(JSONNode data)
	{
		JSONArray players = data.AsArray;
		for (int i = 0; i < players.Count; i++)
		{
			mPlayers[i].Init(players[i]);
		}
	}

	void SetGameType(GameObject obj, SimpleJSON.JSONNode roomJson)
	{
		GameObject mapObj = gameObject.c().Find("map");
		GameObject gameObj = gameObject.c().Find("mode");
		SimpleJSON.JSONNode json = ConfigManager.GetInstance().GetMapInfo(roomJson["mapId"].AsInt);
		mapObj.c().Find<Image>("map0").overrideSprite = ImageResource.LoadImgMap((string)json["image"]);
		mapObj.c().Find<Text>("name").text = (string)json["mapName"];

		gameObj.c().Find<Text>("name").text = "模式";
	}

	/// <summary>
	/// Starts from mWaitTime (20) and decrements before display, showing 19 down to 0 once per
	/// second.
	/// </summary>
	IEnumerator WaiteTimeChange()
	{
		while (mWaitTime > 0)
		{
			mWaitTime--;
			mWaiteText.text = mWaitTime.ToString();
			yield return new WaitForSeconds(1);
		}
	}

	public void SendFTFPolling()
	{
		string cmd = "face_room_polling";
		SimpleJSON.JSONNode data = new SimpleJSON.JSONClass();
		data["roomId"] = new SimpleJSON.JSONData(mRoomId);
		// Each reply schedules the next request from PollingSendPolling, so requests form a chain
		// rather than running on a timer.
		NetManager.GetInstance().Send(cmd, data, json =>
		{
			StartCoroutine(PollingSendPolling(json));
		});
	}

	IEnumerator PollingSendPolling(SimpleJSON.JSONNode result)
	{
		// roomState 2 sets the PVP server address, then connects; the failure callback stops
		// polling and closes the room.
		if (result["roomState"].AsInt == 2)
		{
			Debug.LogWarning("======result===" + result.ToString());
			PVPNetWorkManager.GetInstance().url = result["server"]["ip"].Value;
			PVPNetWorkManager.GetInstance().port = result["server"]["port"].AsInt;
			mGameLinker.StartConnect(result, (json) =>
			{
				return UISoloLoading.Create(json).gameObject;
			},
			(json) =>
			{
				StopAllCoroutines();
				Destroy(gameObject);
			}, null);
			yield break;
		}
		else
		{
			SetPlayers(result["room"]["players"]);

			yield return new WaitForSeconds(1);
			SendFTFPolling();
		}
	}

	#region 按钮
	void ButtonBack()
	{
		UIPopupInfo.Create("比赛即将开始，请勿退出。");
	}

	void ButtonChange()
	{
		UIBuildChoose.Create(0, GameType.friendly, -1, 0, 1);
	}

	/// <summary>
	/// Marks the local user's slot as ready on screen only; no request is sent.
	/// </summary>
	void ButtonIntensify()
	{
		foreach (UIFaceToFaceWaitPlayer item in mPlayers)
		{
			if (item.GetJson() == null)
			{
				continue;
			}
			if (item.GetJson()["userId"].AsInt == int.Parse(GameData.GetInstance().userId))
			{
				item.Ready();
			}
		}
	}
	#endregion
}
