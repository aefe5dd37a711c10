/*
 * Fills one selectable map entry in a map list with an image, a name and terrain flags. Create
 * clones a template item under a parent, activates it and calls Init. For pve_1v4 the map info
 * comes from the first story of the chapter, and the lock is set from that chapter's unlock state.
 * Other game types read the id and the display data from the data node passed in. Pressing the
 * select button opens UIBuildChoose with the stored id and game type.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class MapItem : MonoBehaviour {

	private JSONArray mMapArray;
	private int selfId;
	private GameType mGameType;
	private GameObject mFather;
	private StoryConfig mStoryConfig;
	private int mChapterId;
	private int mStoryId;

	public static MapItem Create(int id, JSONArray mapArray, GameObject itemObj, GameObject parentObj, GameType gameType, GameObject father,JSONNode data=null){
		GameObject obj = Tools.createGameObjectTr(itemObj, parentObj);
		obj.SetActive(true);
		MapItem auto = obj.GetComponent<MapItem>();
		auto.Init(id,mapArray,gameType,father,data);
		return auto;
	}

	public void Init(int id, JSONArray mapArray, GameType gameType, GameObject father, JSONNode data){
		mChapterId = id;
		mGameType = gameType;
		mMapArray = mapArray;
		Gow gow = Gow.c(gameObject);
		// The map id comes from story index 0 of chapter id, and it is looked up for every game
		// type even though only pve_1v4 uses it.
		int mapId = StoryManager.GetInstance().GetStoryConfig(id, 0).map;

		JSONClass mapInfo = ConfigManager.GetInstance().GetMapInfo(mapId).AsObject;
		gow.Find<Button>("ButtonSelect").onClick.AddListener (ButtonSelect);
		//普通场是不传mapData的，这里就不做兼容了，直接单独处理普通场
		if (gameType==GameType.pve_1v4) {
			InitMapImg (mapInfo, gow);

			//如果解锁，则隐藏锁住的
			if (StoryManager.GetInstance().CheckStoryIsUnlock(mChapterId*6))
			{
				Gow.c (gameObject).Find ("lock").SetActive (false);
			}
			else
			{
				Gow.c (gameObject).Find ("lock").SetActive (true);
			}
		} else {
			// Non-pve_1v4 types need a non-null data node. selfId is set only here, so on the
			// pve_1v4 path it stays at 0.
			selfId = data ["id"].AsInt;
			InitMapImg (data, gow);
		}
	}

	public void ButtonSelect()
	{
		UIBuildChoose.Create (selfId,mGameType);
	}
	private void InitMapImg(JSONNode data,Gow mapObj)
	{
		string lang = PlatformMetaData.Instance.language.ToString();
		//背景图片
		mapObj.Find< Image>("mapImg").overrideSprite = ImageResource.LoadImgMap((string)data["image"]);
        // The name key is the platform language's ToString followed by "MapName".
        mapObj.Find<Text>("name").text = (string)data[lang + "MapName"];
		// Each terrain marker is shown only when its field equals 1.
		mapObj.Find("snow").SetActive(data["snow"].AsInt == 1);
		mapObj.Find("desert").SetActive(data["desert"].AsInt == 1);
		mapObj.Find("bog").SetActive(data["bog"].AsInt == 1);
		mapObj.Find("wind").SetActive(data["wind"].AsInt == 1);
	}
}
