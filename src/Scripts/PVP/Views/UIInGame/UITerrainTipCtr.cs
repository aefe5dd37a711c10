/*
 * Shows a warning for the next terrain area ahead of the player's car. Create instantiates the
 * prefab, and Init caches the text, icon and warning list and hides the widget. Each Refresh call
 * looks for the first map area just ahead of the car and shows its localized hint, icon and
 * matching warning child, or hides the widget.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UITerrainTipCtr : MonoBehaviour {
	const string mTerrainHintPrefix = "terrain_hint_{0}";
	private Text mText;
	private Image mImage;
	private GameObject mDetWarning;

	public static UITerrainTipCtr Create(GameObject parent)
	{
		GameObject obj = Tools.createGameObjectTr("UI/UIInGame/UITerrainWarn", parent);
		UITerrainTipCtr auto = obj.GetComponent<UITerrainTipCtr>();
		auto.Init();
		return auto;
	}

	void Init()
	{
		GameObject root = Gow.c (gameObject).Find ("UIani_Sectionwarn");
		mText = Gow.c (root).Find<Text> ("text");
		mImage = Gow.c (root).Find<Image> ("Section");
		mDetWarning = Gow.c(root).Find ("warn_del_list");
		gameObject.SetActive (false);
	}
	public void Refresh()
	{
		CarController playerCar = PVPViewManager.GetInstance ().GetMyCarController ();
		// Once the car has crossed the finish line, no hint is shown.
		if (playerCar.GetCarInfo ().isFinishLine) {
			gameObject.SetActive (false);
			return;
		}
		List<MapArea> areaList = PVPMgrProvider.Get().GetMgr().GetMapManager ().GetMapAreas ();
		float posY = playerCar.GetCarInfo ().position.y;
		float minDistance = ConfigManager.GetInstance ().GetValueConfig () ["地形提示距离"].AsFloat;
		bool isFind = false;
		int terrainId = 0;

		foreach (MapArea area in areaList) {
			// Only areas ahead of the car and closer than the configured distance qualify. For
			// example, with the car at y 100, an area at y 150 and a distance of 80 gives a gap of
			// 50, which matches. Areas at or behind the car are ignored, and the first match in
			// list order wins.
			if (area.y - posY > 0 && area.y - posY < minDistance) {
				isFind = true;
				terrainId = area.config ["id"].AsInt;
				break;
			}
		}
		// An area with id 10350 hides the tip just as finding no area does.
		if (isFind && terrainId != 10350) {
			string key = string.Format (mTerrainHintPrefix, terrainId);
			gameObject.SetActive (true);
			mText.text = ConfigManager.GetInstance ().GetText (key);
			mImage.sprite = ImageResource.LoadTerrainIcon (terrainId);

            // Children of the warning list are named by terrain id, and only the child named after
            // this id is left active.
            for (int i = 0; i < mDetWarning.transform.childCount; i++)
            {
                if (mDetWarning.transform.GetChild(i).gameObject.name == terrainId.ToString())
                {
                    mDetWarning.transform.GetChild(i).gameObject.SetActive(true);
                }
                else
                {
                    mDetWarning.transform.GetChild(i).gameObject.SetActive(false);
                }
            }
		} else {
			gameObject.SetActive (false);
		}
	}
}
