/*
 * Drives a charge bar that lets the player shoot once. Start looks up the bar image and its two
 * effects and hides the widget. Open shows it with a cooldown length, OnCD and OnRun advance the
 * fill, and Close marks the shot as used and hides the widget after an animation. Every public
 * step first calls IsCanUse, so nothing happens once the car cannot shoot or the shot is used.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class UIStartShootCtr : MonoBehaviour {

	float mCDMax;
	float mRunMax;
	/// <summary>
	/// The cooldown phase fills the bar up to this fraction, and the run phase fills the remainder.
	/// </summary>
	float mLimitMaxRate = 0.86f;
	float mLimitMinRate = 0.74f;
	bool mIsAllowUse{ get ; set ; } //最后使用道具的开关
	bool mIsUsed{ get ; set ; }//最终使用
	Image mProgressIma;
	GameObject mFllowObj;
	GameObject mSuccessObj;
	public bool isUsed{ get { return mIsUsed; } }

	public static UIStartShootCtr Create(GameObject parent)
	{
		GameObject obj = Tools.createGameObjectTr("UI/UIInGame/UIani_qipao", parent);
		UIStartShootCtr auto = obj.GetComponent<UIStartShootCtr>();
		return auto;
	}
	void Start () {
		mIsUsed = false;
		mProgressIma = Gow.c (gameObject).Find<Image> ("chongnengtiao");
		mFllowObj = Gow.c (gameObject).Find ("jintutiao_effect");
		mSuccessObj = Gow.c (gameObject).Find ("jindutiao_baodian");
		mSuccessObj.SetActive (false);
		mFllowObj.SetActive(false);
		gameObject.SetActive (false);
		CarInfo c = PVPViewManager.GetInstance().GetCarController ().GetCarInfo();
		if (PVPViewManager.GetInstance().GetCarController().IsCanShoot())
		{
			mIsAllowUse = true;
		}
	}


	/// <summary>
	/// The shoot permission is read again from the car controller on every call, so it can change
	/// between calls.
	/// </summary>
	bool IsCanUse()
	{
		if (PVPViewManager.GetInstance().GetCarController().IsCanShoot())
		{
			mIsAllowUse = true;
		}
		else
		{
			mIsAllowUse = false;
		}
		if (mIsAllowUse && !mIsUsed) {
			return true;
		}
		return false;
	}
	//积攒完成，则进行后续的可点击
	public void Open(float cdMax)
	{
		if(!IsCanUse())
        {
            return;
        }
		mCDMax = cdMax;
		// For cdMax 10 this gives 10 / 0.86 * 0.14, which is about 1.63.
		mRunMax = mCDMax / mLimitMaxRate * (1 - mLimitMaxRate);
		gameObject.SetActive (true);
	}
	public void OnCD(float cur)
	{
		if(!IsCanUse())
        {
            return;
        }
		// With cdMax 10 and cur 5 the fill is 0.86 * 5 / 10 = 0.43.
		mProgressIma.fillAmount = mLimitMaxRate * cur / mCDMax;
		SetEffectPosition (mProgressIma.fillAmount);
	}
	public void OnRun(float cur)
	{
		if(!IsCanUse())
        {
            return;
        }
		// The fill starts from 0.86 and reaches 1 when cur equals cdMax * 0.14 / 0.86, for example
		// about 1.63 when cdMax is 10.
		mProgressIma.fillAmount = mLimitMaxRate + mLimitMaxRate * cur / mCDMax;
		SetEffectPosition (mProgressIma.fillAmount);
	}
	public bool IsFull()
	{
		return mProgressIma.fillAmount >= 1;
	}
	void SetEffectPosition(float rate)
	{
		float w = mProgressIma.GetComponent<RectTransform> ().sizeDelta.x;
		// The effect sits at the right edge of the fill plus 10 units, assuming a centred pivot.
		// With width 200 at x 0 and fill 0.5, the x position is -100 + 100 + 10 = 10.
		float effectX = mProgressIma.transform.localPosition.x - w / 2 + w * mProgressIma.fillAmount + 10;
		Vector3 v = mFllowObj.transform.localPosition;
		v.x = effectX;
		mFllowObj.transform.localPosition = v;
		mFllowObj.SetActive (true);
	}
	public void Close(bool isShowEffect)
	{
		if(!IsCanUse())
        {
            return;
        }
		// Setting mIsUsed makes every later IsCanUse call fail, so Close takes effect only once.
		mIsUsed = true;
		if (isShowEffect) {
			mSuccessObj.SetActive (true);
		}
		StartCoroutine(DealyClose());
	}
	IEnumerator DealyClose()
	{
		// The Animator is enabled here, and the object is deactivated after 3 seconds.
		gameObject.GetComponent<Animator> ().enabled = true;
		yield return new WaitForSeconds (3f);
		gameObject.SetActive (false);
	}
}
