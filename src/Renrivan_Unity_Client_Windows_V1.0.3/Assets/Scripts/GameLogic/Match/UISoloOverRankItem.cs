/*
 * Fills one row of an end-of-match solo ranking from a JSON entry, showing the rank, score and
 * name, and lets the player send a friend invite to that row's user. Init must run first, because
 * it caches the child widgets and the user id that SetRankBgWithMe, Button_Ok and Result read. The
 * server's reply to an invite only hides the button and shows a popup.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class UISoloOverRankItem: MonoBehaviour {
	Text playerNameText;
	Text scoreText;
	Text rankNum;
	Image RankBg;
	Button mAddFriendBtn;
	string userId;

	/// <summary>
	/// rankType sets the decoration: Other hides the "ui" group, IsUserGroupId shows it without
	/// "red", and any other value shows both.
	/// </summary>
	public void Init(JSONNode node, int rank,UISoloOverRank.RankType rankType){
		Gow g = Gow.c (gameObject);

		playerNameText = g.Find<Text> ("name");
		scoreText = g.Find<Text> ("grade");
		rankNum = g.Find<Text> ("rank");
		RankBg = GetComponent<Image> ();
		mAddFriendBtn = g.Find<Button> ("button");

		mAddFriendBtn.onClick.AddListener (Button_Ok);
		mAddFriendBtn.gameObject.SetActive (false);

		g.Find<Image> ("selfbg").gameObject.SetActive(false);
		
		rankNum.text = GetRank (rank);
		scoreText.text = (string)node ["allPoint"];
		playerNameText.text = node ["userName"].Value;

		userId = (string)node ["userId"];

		scoreText.color = new Color (1, 1, 1, 1);
		playerNameText.color = new Color (1, 1, 1, 1);

		GameObject ui = g.Find ("ui");

		if (rankType == UISoloOverRank.RankType.Other) {
			ui.SetActive (false);
		} else if (rankType == UISoloOverRank.RankType.IsUserGroupId ) {
			ui.SetActive (true);
			g.Find ("red").SetActive (false);
		} else {
			ui.SetActive (true);
			g.Find ("red").SetActive (true);
		}
	}

	/// <summary>
	/// Ranks 1 to 3 become "1st", "2nd" and "3rd". Any other value, such as 11, is shown as the
	/// plain number "11".
	/// </summary>
	string GetRank(int rank){
		string ret = rank.ToString();
		switch (rank) {
		case 1:
			ret = "1st";
			break;
		case 2:
			ret = "2nd";
			break;
		case 3:
			ret = "3rd";
			break;
		default:
			break;
		}
		return ret;
	}

	/// <summary>
	/// Marks the row as the local player's: it shows the self background, turns both texts black
	/// and keeps the invite button hidden. Call it after Init.
	/// </summary>
	public void SetRankBgWithMe(){
		Gow g = Gow.c (gameObject);
		g.Find<Image> ("selfbg").gameObject.SetActive(true);

		scoreText.color = new Color (0, 0, 0, 1);
		playerNameText.color = new Color (0, 0, 0, 1);
		mAddFriendBtn.gameObject.SetActive (false);
	}

	public void Button_Ok(){
		string t = "invite_friend";

		JSONNode node = new JSONClass ();
		node["friendId"] = userId;

		NetManager.GetInstance ().Send (t, node, Result);
	}

	/// <summary>
	/// The button is hidden on every reply. Codes other than the four checked here show no popup.
	/// </summary>
	void Result(JSONNode data){
		mAddFriendBtn.gameObject.SetActive (false);

		if (data ["ret"].AsInt == (int)retCode.FriendIdIs0) {
			UIPopupWarn.Create (ConfigManager.GetInstance ().GetText ("net_friend_1101"), null, null);
		} else if (data ["ret"].AsInt == (int)retCode.ReInvited) {
			UIPopupWarn.Create (ConfigManager.GetInstance().GetText("net_friend_1104"), null, null);
		} else if (data ["ret"].AsInt == (int)retCode.InviteSelf) {
			UIPopupWarn.Create (ConfigManager.GetInstance().GetText("net_friend_1105"), null, null);
		} else if (data ["ret"].AsInt == (int)retCode.Success) {
			UIPopupInfo.Create (ConfigManager.GetInstance().GetText("net_success"));
		}
	}
}
