/*
 * Shows the loading screen that follows a full match room: one row per player from the room data,
 * each with a progress bar, plus the map name and terrain badges. The car frame is hidden in Awake
 * and shown again in OnDestroy. The "PVP.countdown" event closes the screen, and OnDestroy removes
 * that listener so the pair stays balanced.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System.Collections.Generic;
public class UISoloLoading : MonoBehaviour
{
	private Text mMapmNameTex;
	private bool isLoadOver;
	private int mMapId;
	private List<UISoloLoadingItem> items = new List<UISoloLoadingItem>();

	private void Awake(){
		CarFrame.GetInstance ().Show (false);
	}

	/// <summary>
	/// Called from UISoloBuilding's connect step with the poll reply and the map taken from it.
	/// </summary>
	public static UISoloLoading Create(JSONNode node,int map = 0)
	{
		GameObject matchPrefab = UIManager.GetInstance().CreateUI("UI/UISoloBuild/UISoloBuildingload");
		UISoloLoading matchView = matchPrefab.GetComponent<UISoloLoading>();

		matchView.Init(node,map);

		return matchView;
	}

	private void Init(JSONNode node,int map)
	{
		mMapId = map;
		gameObject.Find<Text> ("mapName").text = ConfigManager.GetInstance ().GetMapInfo (map) [PlatformMetaData.Instance.language.ToString() + "MapName"];
		gameObject.Find ("snow").SetActive (GetConfigMap("snow") == 1 ? true : false);
		gameObject.Find ("desert").SetActive (GetConfigMap("desert") == 1 ? true : false);
		gameObject.Find ("bog").SetActive (GetConfigMap("bog") == 1 ? true : false);
		gameObject.Find ("wind").SetActive (GetConfigMap("wind") == 1 ? true : false);

		EventNotificationCenter.GetInstance().AddListener<JSONNode>("PVP.countdown", OnLoadingOver);
		gameObject.Find<Text> ("loadingword").text =
			ConfigManager.GetInstance ().GetText ("loading_map");
		items.AddRange (gameObject.Find ("info").transform.GetComponentsInChildren<UISoloLoadingItem> ());

		// Players fill slots from index 0 in reply order without skipping the local user, and
		// leftover slots are hidden; for example, 3 players and 5 slots hides slots 3 and 4.
		var players = node ["players"].AsArray;
		isLoadOver = false;
		int start = 0;

		for (int i = 0; i < players.Count; i++) {
			var json = players [i];
			items [start].Init (json,false);
			++start;
		}

		for (int i = start; i < items.Count; i++) {
			items [i].gameObject.SetActive (false);
		}


	}

	private void OnDestroy(){
		EventNotificationCenter.GetInstance().RemoveListener<JSONNode>("PVP.countdown", OnLoadingOver);
		CarFrame.GetInstance ().Show (true);
	}

	/// <summary>
	/// The first countdown event destroys the screen and sets isLoadOver; the item loop below runs
	/// only if another event reaches this instance before it is gone.
	/// </summary>
	private void OnLoadingOver(JSONNode data)
	{
		if (!isLoadOver) {
			Destroy (gameObject);
			isLoadOver = true;
			return;
		}

		foreach (UISoloLoadingItem item in items) {
			item.LoadingOver ();
		}
	}

	private int GetConfigMap(string terrain){
		return ConfigManager.GetInstance ().GetMapInfo (mMapId) [terrain].AsInt;
	}
}
