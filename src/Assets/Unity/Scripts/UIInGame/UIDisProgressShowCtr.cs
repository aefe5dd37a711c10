/*
 * Draws a straight-track progress bar: one marker per car slides along the bar, and a fill image
 * tracks the local player's car. Init gives the first marker child to the local player and the
 * following ones, in order, to the other players, then hides the unused markers. Refresh, run
 * repeatedly by its caller, places each marker from its car's position.y relative to the
 * start-to-finish length, and hides the whole bar in loop mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;


using SimpleJSON;

public class UIDisProgressShowCtr : MonoBehaviour
{
	Dictionary<string,GameObject> mCarProgressDic = new Dictionary<string,GameObject>();

	GameObject mCarProgress;
	CarController mMyCar;
	RectTransform mTargetRect;
	Image mTargetImage;

	public static UIDisProgressShowCtr Create (GameObject parent)
	{

		GameObject temObj = Tools.createGameObjectTr ("UI/UIInGame/UIDisProgress", parent);
		UIDisProgressShowCtr scriptTem = temObj.GetComponent<UIDisProgressShowCtr> ();
		scriptTem.Init ();

		return scriptTem;
	}
 
	void Init ()
	{
		mMyCar = PVPViewManager.GetInstance ().GetMyCarController ();
		CarInfo myInfo = mMyCar.GetCarInfo ();
		ICollection<CarInfo>  infos = PVPMgrProvider.Get ().GetMgr ().GetFrameHandler ().GetCarInfos ();

		mCarProgress = Gow.c (gameObject).Find ("path");


		int index = 0;
		// The local player always takes child 0; the ContainsKey check below skips that id when it
		// comes up again in the car list, so each player gets one marker.
		mCarProgressDic [myInfo.GetPlayerId()] = Gow.c (mCarProgress).Find ("rank").transform.GetChild (index).gameObject;
		index++;
		foreach (CarInfo info in infos) {
			if(!mCarProgressDic.ContainsKey(info.GetPlayerId()))
			{
				mCarProgressDic [info.GetPlayerId()] = Gow.c (mCarProgress).Find ("rank").transform.GetChild (index).gameObject;
				index++;
			}

		}

		// Markers beyond the number of players stay hidden.
		for(;index<Gow.c (mCarProgress).Find ("rank").transform.childCount;index++)
		{
			Gow.c (mCarProgress).Find ("rank").transform.GetChild (index).gameObject.SetActive (false);
		}


		mTargetRect = Gow.c (mCarProgress).Find ("jindu").GetComponent<RectTransform> ();
		mTargetImage = Gow.c (mCarProgress).Find ("jindu").GetComponent<Image> ();

	}


	public void Refresh(){


		if (PVPMgrProvider.Get ().GetMgr ().GetPvpRule ().IsLoopModel ()) {
			mCarProgress.SetActive (false);
			return;
		} 

		float width = mTargetRect.sizeDelta.x;
		CreateMap map = PVPMgrProvider.Get ().GetMgr ().GetMapManager ();
		float startLineZ = map.GetStartLine ();
		float endLineZ = map.GetFinishLine ();
		ICollection<CarInfo>  infos = PVPMgrProvider.Get ().GetMgr ().GetFrameHandler ().GetCarInfos ();
		float totoalDinstance = endLineZ - startLineZ;

		foreach (CarInfo info in infos) {
			float disTance = info.position.y;
			Vector3 pos = mCarProgressDic [info.GetPlayerId()].transform.localPosition;

			if (totoalDinstance > 0) {

				// Marker x scales position.y by the bar width: start 0, finish 1000, width 500 and
				// y 400 give x 200.
				float posX = disTance / totoalDinstance * width;
				pos.x = posX;

			} else {
				
				Debug.LogError ("not have startLine or endLine");

			}

			mCarProgressDic [info.GetPlayerId()].transform.localPosition = pos;

		}

		// The fill uses the same ratio without the width, so y 400 of a 1000 length fills 0.4.
		mTargetImage.fillAmount = mMyCar.GetCarInfo ().position.y / totoalDinstance;
	}
		
}
