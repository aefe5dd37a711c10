/*
 * Room search screen. It hides every result item, sends the typed room id as a string with
 * "search_face_room", and shows a successful result in the first item only. Error codes become
 * warning popups looked up under "net_" plus the code. Joining happens from the item, which opens
 * the lobby screen and closes this one.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class UIFaceToFaceSearch : MonoBehaviour
{
	InputField mFTFIdField;
	List<UIFaceToFaceSearchItem> mRooms = new List<UIFaceToFaceSearchItem>();

	public static UIFaceToFaceSearch Create()
	{
		GameObject obj = UIManager.GetInstance().CreateUI("UI/UIFaceToFace/UIFTFscanRoom");
		UIFaceToFaceSearch uiFaceToFaceScan = obj.GetComponent<UIFaceToFaceSearch>();

		uiFaceToFaceScan.InitUI();
		return uiFaceToFaceScan;
	}

	void InitUI()
	{
		GameObject selObj = gameObject.c().Find("Self");
		Image carImg = selObj.c().Find<Image>("car");
		SimpleJSON.JSONNode buildData = GameData.GetInstance().jsonBuildData;
		Car car = CarManager.GetInstance().GetCarInfo(buildData["carId"].AsInt);
		ImageResource.LoadCarSprite(carImg, car.carId, true, car.materialId);
		selObj.c().Find<Text>("name").text = GameData.GetInstance().userName;


		mFTFIdField = gameObject.c().Find<InputField>("regionRoomId");
		gameObject.c().Find<Button>("Button_OK").onClick.AddListener(ButtonSearch);
		gameObject.c().Find<Button>("Button_Back").onClick.AddListener(ButtonBack);
		mRooms.AddRange(gameObject.c().Find("OtherRooms").transform.GetComponentsInChildren<UIFaceToFaceSearchItem>());
		gameObject.c().Find<Text>("Progress").text = FaceToFaceManager.GetInstance().GetFTFStrightStr();
		foreach (UIFaceToFaceSearchItem item in mRooms)
		{
			item.SetFalse();
		}
	}

	void SetRoomInfo(SimpleJSON.JSONNode roomData, UIFaceToFaceSearchItem room)
	{
		room.Init(roomData, this);
	}

	void SearchFTFRoom()
	{
		// An empty field gets a warning and sends no request.
		if (mFTFIdField.text == string.Empty)
		{
			UIPopupWarn.Create(ConfigManager.GetInstance().GetText("warn_fill_room"));
			return;
		}
		SearchFTFId();
	}

	void SearchFTFId()
	{
		string cmd = "search_face_room";
		SimpleJSON.JSONNode data = new SimpleJSON.JSONClass();
		data["ftfId"] = mFTFIdField.text;
		NetManager.GetInstance().Send(cmd, data, GetFTFRoom);
	}

	void GetFTFRoom(SimpleJSON.JSONNode data)
	{
		if (data["ret"].AsInt == 0)
		{
			// Only mRooms[0] ever shows a result; the other items stay hidden.
			SetRoomInfo(data["room"], mRooms[0]);
		}
		else if (data["ret"].AsInt > 0)
		{
			string key = "net_" + (string)data["ret"];
			UIPopupWarn.Create(ConfigManager.GetInstance().GetText(key));
		}
	}

	#region 按键方法
	void ButtonSearch()
	{
		SearchFTFRoom();

	}

	void ButtonBack()
	{
		Destroy(gameObject);
	}
	#endregion
}
