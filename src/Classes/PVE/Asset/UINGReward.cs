// The game's own UINGReward, written from its callers: the screen after the new-player guide race, showing its reward; a new player then names himself.
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class UINGReward : MonoBehaviour {
	private const string GUI_PATH = "UI/UIOver/UINGReward";

	private bool mIsRename;

	public static UINGReward Create(JSONNode data, StoryConfig storyConfig, bool isRename){
		// Opens through UIManager, so the screen joins its stack like any other.
		GameObject gameObject = UIManager.GetInstance ().CreateUI (GUI_PATH);
		UINGReward root = gameObject.GetComponent<UINGReward> ();
		root.Init (data, storyConfig, isRename);
		return root;
	}

	private void Init(JSONNode data, StoryConfig storyConfig, bool isRename){
		mIsRename = isRename;
		// Removes the race view still on screen before the reward is shown.
		if (PVPViewManager.GetInstance ().GetInGame () != null) {
			Destroy (PVPViewManager.GetInstance ().GetInGame ().gameObject);
		}
		JSONClass awards = storyConfig.awards.AsObject;
		GameObject award = Gow.c (gameObject).Find ("award");
		// The award block shows only when the story's awards object has entries.
		award.SetActive (awards != null && awards.Count > 0);
		if (award.activeSelf) {
			ConsumableManager.GetInstance ().SetRewardInfo (awards, award, 1);
		}
		JSONArray ranks = data["ranks"].AsArray;
		string rankText = string.Empty;
		for (int i = 0; i < ranks.Count; i++) {
			// Builds one line per entry, e.g. rank 1 for a user named Sam gives "1. Sam".
			rankText += ranks[i]["rank"].Value + ". " + ranks[i]["userName"].Value + "\n";
		}
		Gow.c (gameObject).Find<Text> ("ranks").text = rankText;
		Gow.c (gameObject).Find<Button> ("Button_Ok").onClick.AddListener (Button_Ok);
	}

	public void Button_Ok(){
		// The reward screen closes first; the naming screen opens after it only when Init was told
		// to rename.
		Destroy (gameObject);
		if (mIsRename) {
			UIUserName.Create (false);
		}
	}
}
