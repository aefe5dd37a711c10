/*
 * Shows the end-of-race ranking. InitUI sorts the rank entries by their rank value and fills the
 * existing rows in order, cloning the last row when there are more entries than rows. It marks the
 * local player's row and ranking text. A missing groupId for the local user in the game result
 * makes the race solo; otherwise each row is tagged as in or out of the user's group. The OK
 * button opens the team account screen for team races or the award screen for solo races.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System.Collections.Generic;

public class UISoloOverRank : MonoBehaviour {

	public enum RankType
	{
		SoloGameType,
		IsUserGroupId,
		NotUserGroupId,
		Other,
	}
	private Text mRankText;
	private UISoloOverRankItem[] mRankItems;
	private JSONNode mJsonNode;
	private JSONNode mJson;
	private bool IsSoloGameType;
	private int mUserGroupId;
	private RankType mRankType; 

	public static UISoloOverRank Creat(JSONNode json, JSONNode gameReusltJson){
		GameObject popObj = UIManager.GetInstance().CreateUI("UI/UIOver/UISoloOverRank");
		UISoloOverRank popup = popObj.GetComponent<UISoloOverRank>();

		popup.InitUI(json, gameReusltJson);
		return popup;
	}

	/// <summary>
	/// A missing groupId marks the game as solo; otherwise the local group id is stored for
	/// IsUserGroupId to compare against.
	/// </summary>
	private void GetGameType(){
		var userResult = mJsonNode [GameData.GetInstance ().userId];
		if (userResult ["groupId"] == null) {
			IsSoloGameType = true;
			mRankType = RankType.SoloGameType;
		} 
		else {
			IsSoloGameType = false;
			mUserGroupId = userResult ["groupId"].AsInt;
		}
	}

	private void InitUI(JSONNode data, JSONNode gameReusltJson)
	{
		Debug.Log(data.ToString());
        mJsonNode = gameReusltJson;
		mJson = data;
		mRankItems = transform.GetComponentsInChildren<UISoloOverRankItem>();
		var rank = gameObject.Find<Transform>("ranking");

		mRankText = rank.gameObject.Find<Text> ("rankingword");
		mRankText.text = "";

		GetGameType ();

		Button okBtn = gameObject.Find<Button> ("Button_Ok");
		okBtn.onClick.AddListener (Button_Ok);
		var results = data["ranks"].AsArray;
		List<JSONNode> usR = new List<JSONNode>();
        for (int i=0;i < results.Count;i++)
        {
            usR.Add(results[i]);
        }

		// Sorts ascending by rank, so ranks 3, 1, 2 become 1, 2, 3; the number shown on each row
		// comes from its position in this order, not from the rank field.
		usR.Sort ((json1, json2) => {
			if (json1["rank"].AsInt >= json2["rank"].AsInt) {
				return 1;
			}
			return -1;
		});

		for (int index = 0; index < usR.Count; ++index)
        {

            UISoloOverRankItem item;
			if (index < mRankItems.Length) {
				item = mRankItems [index];
			} else {
				// Extra entries clone the last row under the same parent; mRankItems is not
				// extended, so the hiding loop below covers only the original rows.
				GameObject obj = mRankItems [mRankItems.Length - 1].gameObject;
				GameObject itemObj = Tools.createGameObjectTr(obj , obj.transform.parent.gameObject);
				item = itemObj.GetComponent<UISoloOverRankItem> ();
			}

			item.gameObject.SetActive(true);

			if (IsSoloGameType) {
				item.Init (usR[index], index + 1, mRankType);
			} else {
				item.Init (usR[index], index + 1, IsUserGroupId(usR[index]));
			}


            // The local row is matched against the player id of PVPViewManager's own car
            // controller, and its position plus one fills the ranking text.
            if (usR[index]["userId"].Value == PVPViewManager.GetInstance().GetMyCarController().GetPlayerId())
            {
				mRankText.text = string.Format(ConfigManager.GetInstance().GetText("over_ranking"), index + 1);
				item.GetComponent <UISoloOverRankItem>().SetRankBgWithMe();
            }
        }
			

		for (int index = usR.Count; index < mRankItems.Length; ++index)
		{
			mRankItems[index].gameObject.SetActive(false);
		}
		gameObject.Find ("continue").GetComponentInChildren<Text> ().text = ConfigManager.GetInstance().GetText ("continue");
	}

	/// <summary>
	/// Compares this player's groupId in the game result with the local user's group.
	/// </summary>
	private RankType IsUserGroupId(JSONNode player){
		string userId = player ["userId"];
		if (mUserGroupId == mJsonNode [userId] ["groupId"].AsInt)
			return RankType.IsUserGroupId;
		else {
			return RankType.NotUserGroupId;
		}
	}


	public void Button_Ok()
	{
		
		// Does nothing if no game result was stored by InitUI.
		if (mJsonNode == null)
			return;

		if (!IsSoloGameType) {
			UITeamAccount.Creat (mJson, mJsonNode);
			Destroy (gameObject);
			return;
			}
		
		JSONNode userResult = mJsonNode [GameData.GetInstance().userId];
		SimpleJSON.JSONNode awardJson = userResult;

		UIOverAward.Creat(awardJson);
		Destroy(gameObject);
    }

	public void Button_upload_log(){
	}
}
