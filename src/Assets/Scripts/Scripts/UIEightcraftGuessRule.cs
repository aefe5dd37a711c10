/*
 * Popup listing the vote award tiers from the current SemifinalInfo's voteAward object, with one
 * cloned row per key showing a title and the rewards.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class UIEightcraftGuessRule : MonoBehaviour {

    
	void Start () {
	}
	
	void Update () {
	}

    public static UIEightcraftGuessRule Create()
    {
        GameObject o = UIManager.GetInstance().CreateUI("UI/Eightcraft/EightcraftGuessRule");
        UIEightcraftGuessRule script = o.GetComponent<UIEightcraftGuessRule>();
        script.Init();

        return script;
    }

    void Init() {
        GameObject list = Gow.c(this.gameObject).Find("awardList");
        GameObject item = Gow.c(this.gameObject).Find("awardItem");
        item.SetActive(false);
        Gow.c(this.gameObject).Find<Button>("Button_OK").onClick.AddListener(ButtonBack);
        // Needs SemifinalManager to already hold a SemifinalInfo, since its voteAward is read
        // directly.
        JSONClass awardDetail = SemifinalManager.GetInstance().GetSemifinalInfo().voteAward.AsObject;
        for(int i = 0; i < awardDetail.Count; i ++)
        {
            Debug.LogWarning(awardDetail.ToString());
            // Each key must be an integer string or int.Parse throws. The number fills the title
            // and, turned back into a string, looks up that tier, so key "3" gives a title with 3
            // and rewards from awardDetail["3"].
            int awardName = int.Parse(awardDetail.GetKey(i));
            Debug.LogWarning(awardName);
            GameObject go = Tools.createGameObjectTr(item, list);
            go.SetActive(true);
            Gow.c(go).Find<Text>("title").text = string.Format(ConfigManager.GetInstance().GetText("tip_vote_result_title"),  awardName);
            ConsumableManager.GetInstance().SetRewardInfo(awardDetail[awardName.ToString()].AsObject, go,1);
        }
    }

	private void ButtonBack()
	{
		Destroy(this.gameObject);
	}
}
