/*
 * One room search result. Init shows the first player's name and car and the player count. Its
 * join button opens the lobby as a member with the stored ftfId and destroys the search screen, so
 * Init must run before the button is used.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class UIFaceToFaceSearchItem : MonoBehaviour 
{	
	Text mName;
	Image mCar;
	Text mNum;

	JSONNode mJson;
	UIFaceToFaceSearch mUIFaceToFaceSearch;
	private void Awake() 
	{
		mName = gameObject.c().Find<Text>("name");
		mNum = gameObject.c().Find<Text>("num");
		mCar = gameObject.c().Find<Image>("car");
		gameObject.c().Find<Button>("Button_Join").onClick.AddListener(ButtonJison);
	}

	public void Init(SimpleJSON.JSONNode roomData, UIFaceToFaceSearch uiFaceToFaceSearch)
	{
		mUIFaceToFaceSearch = uiFaceToFaceSearch;
		mJson = roomData;
		SimpleJSON.JSONArray players = roomData["players"].AsArray;
		gameObject.SetActive(true);
		// players[0] supplies the name and car shown for the room.
		mName.text = (string)players[0]["userName"];
		mNum.text = players.Count.ToString();
		ImageResource.LoadCarSprite(mCar, players[0]["carId"].AsInt, true, players[0]["carMaterial"].AsInt);
	}

	public void SetFalse()
	{
		gameObject.SetActive(false);
	}

	private void ButtonJison()
	{	
		UIFaceToFaceReady.Create(FTFState.member, mJson["ftfId"].AsInt);
		Destroy(mUIFaceToFaceSearch.gameObject);
	}
}
