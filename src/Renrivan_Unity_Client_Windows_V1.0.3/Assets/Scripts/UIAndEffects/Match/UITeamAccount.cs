/*
 * Shows the 2v2 end-of-match result. It splits the ranked players into the local team and the
 * other team, animates each player's and each team's score, and plays a win or lose animation. The
 * game result JSON is keyed by userId and supplies each player's groupId. It is also kept for
 * Button_Ok, which opens the award screen for the local player and closes this one.
 */
using System.Collections;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class UITeamAccount : MonoBehaviour
{
	private SimpleJSON.JSONNode mJsonNode;
	private int mGroupId;
	private GameObject mSelf;
	private GameObject mOther;
	
	public static UITeamAccount Creat(JSONNode rankJson, JSONNode gameReusltJson)
	{
		GameObject ob = UIManager.GetInstance().CreateUI("UI/UIOver/UITeamAccount2v2");
		UITeamAccount ui = ob.GetComponent<UITeamAccount>();
		ui.InitUI(rankJson, gameReusltJson);
		return ui;
	}

	void InitUI(JSONNode rankJson, JSONNode gameReusltJson)
	{
		mSelf = Gow.c(gameObject).Find("self");
		mOther = Gow.c(gameObject).Find("other");

		Button ok = Gow.c(gameObject).Find<Button>("Button_Ok");
		ok.GetComponentInChildren<Text>().text = ConfigManager.GetInstance().GetText("continue");
		ok.onClick.AddListener(Button_Ok);
		
		mJsonNode = gameReusltJson;
        SetTeam(rankJson, gameReusltJson);
    }

	void SetTeam(JSONNode rankJson, JSONNode gameReusltJson)
	{
		JSONArray rank = rankJson["ranks"].AsArray;
		JSONNode recivedata = gameReusltJson;
		mGroupId = recivedata[GameData.GetInstance().userId]["groupId"].AsInt;

		int teamOne = 0;
		int teamTwo = 0;
		int teamOneScore = 0;
		int teamTwoScore = 0;
		for (int i = 0; i < rank.Count; i++)
		{
			// A player goes to the "self" side when their groupId matches the local player's.
			// Slots under each side are named by index: "0", "1" and so on.
			string id = rank[i]["userId"];

			if(mGroupId == recivedata[id]["groupId"].AsInt)
			{
				SetResult(mSelf, rank[i], teamOne);
                teamOne++;
				teamOneScore += rank[i]["allPoint"].AsInt;
			}
			else
			{
				SetResult(mOther, rank[i], teamTwo);
				teamTwo++;
				teamTwoScore += rank[i]["allPoint"].AsInt;
			}
		}

		UIManager.GetInstance().ImageChange(Gow.c(gameObject).Find<Image>("winicon"));
		UIManager.GetInstance().ImageChange(Gow.c(gameObject).Find<Image>("loseicon"));
		StartCoroutine(SetWinOrFail(teamOneScore, teamTwoScore));

		StartCoroutine(ScoreAni(Gow.c(mSelf).Find<Text>("num"), teamOneScore));
		StartCoroutine(ScoreAni(Gow.c(mOther).Find<Text>("num"), teamTwoScore));
	}

	IEnumerator SetWinOrFail(int teamOneScore, int teamTwoScore)
	{
		yield return new WaitForSeconds(1f);
		Animator ator = gameObject.GetComponent<Animator>();
		// A tie counts as a win for the local team.
		if(teamOneScore >= teamTwoScore)
		{
			ator.SetInteger("isWin", 1);
		}
		else
		{
			ator.SetInteger("isWin", -1);
		}
	}

	IEnumerator ScoreAni(Text text, int score)
	{
		int i = 0;
		// Counts up in 21 steps of 0.05 seconds. For a score of 47, mod is 7 and num is 2, so the
		// text shows 7, 9, and so on up to 20*2+7 = 47.
		int mod = score % 20;
		int num = (score - mod) / 20;
		while (i <= 20)
		{
			text.text = (i*num+mod).ToString();
			i++;
			yield return new WaitForSeconds(0.05f);
		}
	}

	void SetResult(GameObject obj, JSONNode json, int teammate)
	{
		GameObject ro = Gow.c(obj).Find(teammate.ToString());
		Text numText = Gow.c(ro).Find<Text>("grade");
		Text nameText = Gow.c(ro).Find<Text>("name");
		
		Text defenText = Gow.c(ro).Find<Text>("defen");
		defenText.text = ConfigManager.GetInstance().GetText("score");
		nameText.text = json["userName"];
		StartCoroutine(ScoreAni(numText, json["allPoint"].AsInt));
	}

	public void Button_Ok()
	{
		// Without a stored result, nothing happens and the screen stays open.
		if (mJsonNode == null)
		{
			return;
		}
		JSONNode json = mJsonNode[GameData.GetInstance().userId];

		UIOverAward.Creat(json);
		
		GameObject.Destroy(this.gameObject);
	}
}
