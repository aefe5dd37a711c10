/*
 * Fills one player's row on the loading screen with name, car, skill and an optional title badge.
 * A coroutine advances the row's progress bar by a random 1 to 8 percent every 0.1 seconds, capped
 * at 100.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class UISoloLoadingItem : MonoBehaviour
{

	private Image mCarIma;
	private Text mPlayerName;
	private Image mSkilIcon;
	private Text mJinduText;
	private Image mJinduTiao;
	private int mJindu;

	private void Awake(){
		mCarIma = gameObject.Find<Image> ("icon");
		mPlayerName = gameObject.Find<Text> ("name");
		mSkilIcon = gameObject.Find<Image> ("skillicon");
		var jindu = gameObject.Find<Transform> ("jindu");
		mJinduText = jindu.gameObject.Find<Text> ("text");
		mJinduTiao = jindu.gameObject.Find<Image> ("jindutiao");
		gameObject.Find ("NO.1").SetActive (false);
	}

	public void Init(JSONNode node, bool isRight = true)
	{
		mPlayerName.text = node ["userName"];
		ImageResource.LoadCarSprite(mCarIma, node ["carId"].AsInt, isRight, node ["carMaterial"].AsInt);
		mSkilIcon.sprite = ImageResource.LoadSkillSprite (node ["skillId"].AsInt);
		gameObject.Find ("NO.1_bg").SetActive (false);
		// The "first" field is compared against the literal text "null"; any other value is shown
		// as the title badge.
		if ((string)node ["first"] != "null") {
			gameObject.Find ("NO.1").SetActive (true);
			gameObject.Find<Text> ("AcbilityName1").text = node ["first"];
			gameObject.Find ("NO.1_bg").SetActive (true);
		}

		mJinduTiao.fillAmount = 0;
		mJinduText.text = "0%";
		StartCoroutine (Loading());
	}

	private IEnumerator Loading()
	{
		while (true) {
			yield return new WaitForSeconds (.1f);
			SetJindu (mJindu);
		}
	}

	/// <summary>
	/// Adds the random step to the argument rather than to mJindu, then clamps; for example, 95
	/// plus a step of 7 gives 102, which is stored and shown as 100%.
	/// </summary>
	void SetJindu(int jindu)
	{
		int step = UnityEngine.Random.Range (1, 9);
		mJindu = jindu + step;
		if (mJindu > 100) {
			mJindu = 100;
		}
		mJinduText.text = mJindu.ToString() + "%";
		mJinduTiao.fillAmount = mJindu / 100f;
	}

	/// <summary>
	/// Passing 100 means any step exceeds the cap, so the bar jumps straight to 100%.
	/// </summary>
	public void LoadingOver()
	{
		SetJindu (100);
	}

}
