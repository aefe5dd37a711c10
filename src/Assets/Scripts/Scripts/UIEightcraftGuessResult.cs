/*
 * Popup listing the entries the player voted for and the competition results, built once from the
 * data passed to Create. A hidden template item is cloned into its list for each array element,
 * and the "noVote" marker shows only when the vote list is empty.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class UIEightcraftGuessResult : MonoBehaviour {

    GameObject mHasVoteItem;
    GameObject mHasVoteList;
    GameObject mResultItem;
    GameObject mResultList;

	void Start () {
	}
	
	void Update () {
	}

    public static UIEightcraftGuessResult Create(JSONNode data)
    {
        GameObject o = UIManager.GetInstance().CreateUI("UI/Eightcraft/EightcraftGuessResult");
        UIEightcraftGuessResult script = o.GetComponent<UIEightcraftGuessResult>();
        script.Init(data);

        return script;
    }

    void Init(JSONNode data)
    {
		Gow.c(this.gameObject).Find<Button>("btn_close").onClick.AddListener(ButtonBack);
        mHasVoteItem = Gow.c(this.gameObject).Find("voteItem");
        Gow.c(this.gameObject).Find<Text>("voteTitle").text = string.Format(ConfigManager.GetInstance().GetText("tip_vote_result"),  data["name"].Value);
        mHasVoteList = Gow.c(this.gameObject).Find("voteList");
        mResultItem = Gow.c(this.gameObject).Find("resultItem");
        mResultList = Gow.c(this.gameObject).Find("resultList");

        // The templates are hidden before cloning so that only the copies appear; each clone is
        // re-activated after it is created.
        mHasVoteItem.SetActive(false);
        mResultItem.SetActive(false);
        JSONArray voteList = data["voteList"].AsArray;
        JSONArray resultList = data["resultList"].AsArray;
        
        for (int i = 0; i < voteList.Count; i ++ ) {
            GameObject go = Tools.createGameObjectTr(mHasVoteItem,mHasVoteList);
            go.SetActive(true);
            // Each array element is assigned straight to the label text, so the elements are
            // expected to be plain strings.
            Gow.c(go).Find<Text>("name").text = voteList[i];
        }
        for (int i = 0; i < resultList.Count; i++) {
            GameObject go = Tools.createGameObjectTr(mResultItem, mResultList);
            go.SetActive(true);
            Gow.c(go).Find<Text>("name").text = resultList[i];
        }
		Gow.c(this.gameObject).Find("noVote").SetActive(voteList.Count == 0);
    }

	private void ButtonBack()
	{
		// Closing destroys the whole popup; nothing is kept for the next Create.
		Destroy(this.gameObject);
	}
}
