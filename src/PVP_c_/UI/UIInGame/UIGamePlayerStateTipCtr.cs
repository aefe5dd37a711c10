/*
 * Shows status tips for the local player's car: speed up, speed down, no jump and slipping.
 * Refresh reads the car's area buffs and buff effects and passes each state to a setter. A setter
 * shows a tip at once but hides it through a coroutine that plays an end animation, waits 0.8
 * seconds and then deactivates the tip. mTipShowTimeMap holds each tip's pending hide coroutine,
 * or null when there is none, so a hide is not queued twice and a pending one can be cancelled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;


public class UIGamePlayerStateTipCtr : MonoBehaviour {

	/// <summary>
	/// Awake adds all four tips with null, so lookups by these keys never throw.
	/// </summary>
	Dictionary<GameObject,IEnumerator> mTipShowTimeMap = new Dictionary<GameObject, IEnumerator>();
	GameObject mSpeedUpStateObj;
	GameObject mSpeedDownStateObj;
	GameObject mNoJumpStateObj;
	GameObject mSlipStateObj;
	public static UIGamePlayerStateTipCtr Create (GameObject parent) {
		
		GameObject temObj = Tools.createGameObjectTr("UI/UIInGame/UIPlayerStateTip",parent);
		UIGamePlayerStateTipCtr scriptTem = temObj.GetComponent<UIGamePlayerStateTipCtr>();
	
		return scriptTem;
	}

	void Awake ()
	{
		GameObject tipObj = Gow.c (gameObject).Find ("Tip");
		mSpeedUpStateObj = Gow.c (tipObj).Find ("UIani_speedup");
		mSpeedDownStateObj = Gow.c (tipObj).Find ("UIani_speeddown");
		mNoJumpStateObj = Gow.c (tipObj).Find ("UIani_nojump");
		mSlipStateObj = Gow.c (tipObj).Find ("UIani_cehua");

		Gow.c (gameObject).Find<Text> ("cehuatext").text = ConfigManager.GetInstance ().GetText ("Snowside_skidding");
		Gow.c (gameObject).Find<Text> ("nojumptext").text = ConfigManager.GetInstance ().GetText ("no_jump");
		Gow.c (gameObject).Find<Text> ("speeddowntext").text = ConfigManager.GetInstance ().GetText ("speed_down");
		Gow.c (gameObject).Find<Text> ("speeduptext").text = ConfigManager.GetInstance ().GetText ("speed_up");


		mSpeedUpStateObj.SetActive (false);
		mSpeedDownStateObj.SetActive (false);
		mNoJumpStateObj.SetActive (false);
		mSlipStateObj.SetActive (false);

		mTipShowTimeMap [mSpeedUpStateObj] = null;
		mTipShowTimeMap [mSpeedDownStateObj] = null;
		mTipShowTimeMap [mNoJumpStateObj] = null;
		mTipShowTimeMap [mSlipStateObj] = null;
	}

	/// <summary>
	/// Slip shows immediately; it hides only when no hide is already pending.
	/// </summary>
	void SetTerrainTip( bool isSnowfieldTerrain){
		if (isSnowfieldTerrain && !mSlipStateObj.activeInHierarchy) {
			mSlipStateObj.SetActive (true);

		} else if(!isSnowfieldTerrain && mSlipStateObj.activeInHierarchy && mTipShowTimeMap [mSlipStateObj] == null){
			DealIEnumerator (mSlipStateObj);
		}
	}

	void SetNoJumpTip(bool isNoJump){
		if (isNoJump && !mNoJumpStateObj.activeInHierarchy) {
			mNoJumpStateObj.SetActive (true);

		}else if(!isNoJump && mNoJumpStateObj.activeInHierarchy  && mTipShowTimeMap [mNoJumpStateObj] == null){
			DealIEnumerator (mNoJumpStateObj);
		}
	}

	/// <summary>
	/// Values within plus or minus 0.1 count as no change. Example: 0.3 shows speed up, cancels its
	/// pending hide and starts hiding speed down; 0.05 hides whichever of the two is shown.
	/// </summary>
	void SetSpeedTip(float speedBuffEffect){
		if (speedBuffEffect > 0.1f && !mSpeedUpStateObj.activeInHierarchy) {
			if (mTipShowTimeMap [mSpeedUpStateObj] != null) {
				DealIEnumerator (mSpeedUpStateObj, true);
			}
			mSpeedUpStateObj.SetActive (true);
			DealIEnumerator (mSpeedDownStateObj);
		} else if(speedBuffEffect < -0.1f && !mSpeedDownStateObj.activeInHierarchy){
			if (mTipShowTimeMap [mSpeedDownStateObj] != null) {
				DealIEnumerator (mSpeedDownStateObj, true);
			}
			mSpeedDownStateObj.SetActive (true);
			DealIEnumerator (mSpeedUpStateObj);
		} else if (speedBuffEffect <= 0.1f && speedBuffEffect >= -0.1f) {
			if (mSpeedUpStateObj.activeInHierarchy && mTipShowTimeMap [mSpeedUpStateObj] == null) {
				DealIEnumerator (mSpeedUpStateObj);
			}
			if (mSpeedDownStateObj.activeInHierarchy && mTipShowTimeMap [mSpeedDownStateObj] == null) {
				DealIEnumerator (mSpeedDownStateObj);
			}
		}
	}


	/// <summary>
	/// Deactivates every tip immediately, with no end animation.
	/// </summary>
	void SetTerrainClear(){
		mSpeedUpStateObj.SetActive (false);
		mSpeedDownStateObj.SetActive (false);
		mNoJumpStateObj.SetActive (false);
		mSlipStateObj.SetActive (false);
	}
		
	public void Refresh()
	{
		CarController  playerCarController = PVPViewManager.GetInstance ().GetMyCarController ();
		// Once past the finish line, every call clears the tips and checks nothing else.
		if (playerCarController.GetCarInfo ().isFinishLine) {
			SetTerrainClear ();
			return;
		}

		// 积雪
		bool isSnow = false;
		SimpleJSON.JSONArray areaArr = playerCarController.GetCarInfo().areaBuff;
		if (areaArr != null) {
			for (int i = 0; i < areaArr.Count; i++) {
				// isSnow is set when any area buff carries the id checked here.
				if (areaArr [i] ["id"].AsInt == 10301) { 
					isSnow = true;
					break;
				}
			}
		}
		SetTerrainTip (isSnow);


		//前进速度比
		var buffEffect = playerCarController.GetCarInfo().allbuffEffectJson;
		SetSpeedTip(buffEffect["前进速度比"].AsFloat);

		//无法跳跃
		SetNoJumpTip(buffEffect["无法跳跃"].AsInt > 0);
	}

	/// <summary>
	/// Any running coroutine for the tip is stopped first, so at most one runs per tip. isStop only
	/// clears the entry; otherwise, a new hide coroutine is stored and started.
	/// </summary>
	void DealIEnumerator(GameObject obj,bool isStop =false){

		if (mTipShowTimeMap [obj] != null) {
			StopCoroutine (mTipShowTimeMap [obj]);
		}

		if (isStop) {
			mTipShowTimeMap [obj] = null;
		} else {
			mTipShowTimeMap [obj] = SetActiveFalse (obj);
			StartCoroutine (mTipShowTimeMap [obj]);
		}
		
	}



	IEnumerator SetActiveFalse (GameObject obj)
	{
		// An inactive tip skips the animation; Unity runs a coroutine up to its first yield inside
		// StartCoroutine, so in that case the entry is cleared at once.
		if (obj.activeInHierarchy) {
			Gow.c (obj).Find<Animator>("UIani_fightwarn").SetTrigger("end");
			yield return new WaitForSeconds (0.8f);
			obj.SetActive (false);
		}

		// Clearing the entry lets the setters queue a new hide later.
		mTipShowTimeMap [obj] = null;

	}
}
