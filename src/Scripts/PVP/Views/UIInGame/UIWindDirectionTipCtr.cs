/*
 * Shows one wind direction hint out of four, chosen by the areas the car is in. Start maps four
 * area ids to child objects and hides them all. RefreshAreaState picks the first listed area whose
 * id is mapped, and SwitchTip shows only that hint.
 */
using UnityEngine;
using System.Collections.Generic;

using SimpleJSON;

public class UIWindDirectionTipCtr : MonoBehaviour {

	int mCurrentAreaId = 0;
	Dictionary<int, GameObject> mWindTipDic = new Dictionary<int, GameObject>();
	public static UIWindDirectionTipCtr Create(GameObject parent)
	{
		GameObject obj = Tools.createGameObjectTr("UI/UIInGame/UIfengxiang", parent);
		UIWindDirectionTipCtr auto = obj.GetComponent<UIWindDirectionTipCtr>();
		return auto;
	}
	void Start () {
		GameObject obj = Gow.c (gameObject).Find ("UIwindDU");
		mWindTipDic [10321] = obj;
		obj = Gow.c (gameObject).Find ("UIwindUD");
		mWindTipDic [10320] = obj;
		obj = Gow.c (gameObject).Find ("UIwindRL");
		mWindTipDic [10322] = obj;
		obj = Gow.c (gameObject).Find ("UIwindLR");
		mWindTipDic [10323] = obj;
		foreach(GameObject o in mWindTipDic.Values){
			o.SetActive (false);
		}
	}
	public void RefreshAreaState(JSONArray areaJson)
	{
		if (areaJson == null) {
			// A null area list is treated like no wind area, and the id 0 matches no mapped hint.
			SwitchTip (0);
		} else {
			for (int i = 0; i < areaJson.Count; i++) {
				if (mWindTipDic.ContainsKey (areaJson [i] ["id"].AsInt)) {
					SwitchTip (areaJson [i] ["id"].AsInt);
					return;
				}
			}
			SwitchTip (0);
		}
	}
	void SwitchTip(int areaId){
		// A repeated id is ignored, so hints are not toggled every call. mCurrentAreaId starts at
		// 0, so an early SwitchTip(0) returns at once while the hints are already hidden from
		// Start.
		if (areaId == mCurrentAreaId) {
			return;
		}
		mCurrentAreaId = areaId;
		foreach(GameObject o in mWindTipDic.Values){
			o.SetActive (false);
		}
		if (mWindTipDic.ContainsKey (mCurrentAreaId)) {
			mWindTipDic [mCurrentAreaId].SetActive (true);
		}
	}
}
