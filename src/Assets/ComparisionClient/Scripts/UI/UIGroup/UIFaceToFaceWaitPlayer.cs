/*
 * One player slot in the waiting room. The first Init reveals the mask and name background and
 * shows not-ready. Later calls return early when name, car, material and skill are unchanged, so
 * the once-a-second polling does not reload sprites.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class UIFaceToFaceWaitPlayer : MonoBehaviour 
{
	Text mName;
	Image mCar;
	Image mSkill;
	GameObject mReadyNoObj;
	GameObject mReadyOkObj;
	GameObject mMask;
	GameObject mNameBg; 

	JSONNode mJson;

	private void Awake() 
	{
		mName = gameObject.c().Find<Text>("name");
		mCar = gameObject.c().Find<Image>("car");
		
		mSkill = gameObject.c().Find<Image>("skill");
		mReadyNoObj = gameObject.c().Find("ready");
		mReadyOkObj = gameObject.c().Find("readyok");
		mMask = gameObject.c().Find("mask");
		mNameBg = gameObject.c().Find("namebg");
		mMask.SetActive(false);
		mNameBg.SetActive(false);

		// Kept null until the first Init; GetJson returning null marks an empty slot.
		mJson = null;
	}

	public void Init(SimpleJSON.JSONNode data)
	{
		if (mJson == null)
		{
			IsReady(false);
			mMask.SetActive(true);
			mNameBg.SetActive(true);
		}
		else
		{
			if(mJson["userName"].Value == data["userName"].Value && 
			mJson["carId"].AsInt == data["carId"].AsInt && 
			mJson["carMaterial"].AsInt == data["carMaterial"].AsInt &&
			mJson["skillId"].AsInt == data["skillId"].AsInt)
				return;
		}
		mName.text = (string)data["userName"];
		ImageResource.LoadCarSprite(mCar, data["carId"].AsInt, true, data["carMaterial"].AsInt);
		mSkill.overrideSprite = ImageResource.LoadSkillSprite(data["skillId"].AsInt);
		mJson = data;
	}

	void IsReady(bool isReady)
	{
		if (isReady)
		{
			mReadyNoObj.SetActive(false);
			mReadyOkObj.SetActive(true);
		}
		else
		{
			mReadyNoObj.SetActive(true);
			mReadyOkObj.SetActive(false);
		}
	}

	/// <summary>
	/// Only shows the ready indicator; nothing here resets it to not-ready after the first Init.
	/// </summary>
	public void Ready()
	{
		IsReady(true);
	}

	public SimpleJSON.JSONNode GetJson()
	{
		return mJson;
	}
}
