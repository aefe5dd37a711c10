/*
 * Shows one player slot on the team waiting screen. The slot flagged isSelfPos shows the local
 * player's car, skill and name from local data in Awake. Every other slot starts as an empty
 * placeholder until Init fills it from a server player entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITeamBuildingItem : MonoBehaviour {

    public bool isSelfPos;

    Image mCarIma;

    Text mPlayerName;

    Image mSkilIcon;

    GameObject mReadyObj;

    GameObject mNullObj;
  

	void Awake () {
        mCarIma = Gow.c(gameObject).Find<Image>("icon");
        mPlayerName = Gow.c(gameObject).Find<Text>("name");
        mSkilIcon = Gow.c(gameObject).Find<Image>("skill");

        if (isSelfPos)
        {
            InitSelf();
        }
        else
        {
            mReadyObj = Gow.c(gameObject).Find("ready");
            mNullObj = Gow.c(gameObject).Find("null");
            mReadyObj.SetActive(false);
            mNullObj.SetActive(true);
        }
	}
	
    /// <summary>
    /// Does nothing on the self slot, so server entries never overwrite the local player's display.
    /// </summary>
    public void Init(SimpleJSON.JSONNode node, bool isRight = true)
    {
        if (isSelfPos)
        {
            return;
        }

        mReadyObj.SetActive(true);
        mNullObj.SetActive(false);

        mPlayerName.text = node["userName"];
		ImageResource.LoadCarSprite (mCarIma, node ["carId"].AsInt, isRight, node["carMaterial"].AsInt);
        mSkilIcon.sprite = ImageResource.LoadSkillSprite(node["skillId"].AsInt);

    }

    void InitSelf()
    {
        SimpleJSON.JSONClass json = GameData.GetInstance().jsonBuildData.AsObject;

        int carId = json["carId"].AsInt;
        int girlId = GirlManager.GetInstance().girlType;

		Car myCarInfo = CarManager.GetInstance ().GetCarInfo(carId);

		// The material falls back to 0 when CarManager has no info for the built car.
		ImageResource.LoadCarSprite (mCarIma, carId, false, myCarInfo == null ? 0 : myCarInfo.materialId);
        mSkilIcon.sprite = ImageResource.LoadSkillSprite(girlId);
        mPlayerName.text = GameData.GetInstance().userName;
    }


}
