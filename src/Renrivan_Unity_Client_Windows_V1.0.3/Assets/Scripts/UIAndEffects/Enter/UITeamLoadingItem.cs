/*
 * Shows one player on the loading screen with a simulated progress bar. Init fills in the name,
 * car and skill, resets the bar to 0% and starts a coroutine that adds 1 to 8 percent every 0.1
 * seconds, capped at 100. The bar therefore fills in roughly two seconds, and LoadingOver pushes
 * it straight to 100.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class UITeamLoadingItem : MonoBehaviour {

    Image mCarIma;

    Text mPlayerName;

    Image mSkilIcon;

    Text mJinduText;

    Image mJinduTiao;

    int mJindu;


	void Awake () {
        mCarIma = Gow.c(gameObject).Find<Image>("icon");
        mPlayerName = Gow.c(gameObject).Find<Text>("name");
        mSkilIcon = Gow.c(gameObject).Find<Image>("skillicon");

        Transform jindu = Gow.c(gameObject).Find<Transform>("jindu");
        mJinduText = Gow.c(jindu.gameObject).Find<Text>("text");
        mJinduTiao = Gow.c(jindu.gameObject).Find<Image>("jindutiao");
	}
	
    public void Init(JSONNode node, bool isRight = true)
    {
        mPlayerName.text = node["userName"];
		ImageResource.LoadCarSprite (mCarIma, node ["carId"].AsInt, isRight, node["carMaterial"].AsInt);
        mSkilIcon.sprite = ImageResource.LoadSkillSprite(node["skillId"].AsInt);

        mJinduTiao.fillAmount = 0;
        mJinduText.text = "0%";
        StartCoroutine(Loading());
    }

    IEnumerator Loading()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.1f);
            SetJindu(mJindu);
        }
    }

    void SetJindu(int jindu)
    {
        // Range with int bounds excludes the upper bound, so each step adds 1 to 8. From 97, a
        // step of 5 gives 102, which is clamped to 100.
        int su = UnityEngine.Random.Range(1, 9);
        mJindu = jindu + su;
        if (mJindu > 100)
        {
            mJindu = 100;
        }

        mJinduText.text = mJindu.ToString() + "%";
        mJinduTiao.fillAmount = mJindu / 100f;
    }

    public void LoadingOver()
    {
        SetJindu(100);
    }
}
