/*
 * Clones one challenge row from a template and fills it from a StoryConfig: status mark, level
 * title, goal text and rewards.
 */
using Protocol;
using UnityEngine;
using UnityEngine.UI;

public class UIChallengeItem : MonoBehaviour
{
	// Use this for initialization
	void Start () 
	{
		
	}

    // Update is called once per frame
    void Update()
    {

    }

    public static UIChallengeItem Create(StoryConfig config, GameObject itemObj, GameObject parentObj, int passState, int mapLenth)
    {
        GameObject obj = Tools.createGameObjectTr(itemObj, parentObj);
        obj.SetActive(true);
        UIChallengeItem rt = obj.GetComponent<UIChallengeItem>();
        rt.Init(config, passState, mapLenth);
        return rt;
    }
	private void Init(StoryConfig config, int passState, int mapLenth)
	{
        // passState 0 shows the lock, 1 the fail mark and 2 the pass mark; any other value shows
        // none of them.
        Gow.c(gameObject).Find("pass").SetActive(passState == 2);
        Gow.c(gameObject).Find("fail").SetActive(passState == 1);
        Gow.c(gameObject).Find("lock").SetActive(passState == 0);

        int challengeNum = config.challengeNum;

        Gow.c(gameObject).Find<Text>("text1").text = ConfigManager.GetInstance().GetText("challenge") + config.level.ToString();
        // The localized text for the checkpointType receives mapLenth as {0} and challengeNum as
        // {1}.
        Gow.c(gameObject).Find<Text>("text2").text = string.Format(ConfigManager.GetInstance().GetText("tip_challenge_" + config.checkpointType.ToString()),
            mapLenth, config.challengeNum);
        GameObject rewardObj = Gow.c(gameObject).Find("reward");
        // Rewards come from the config's awards object and are drawn onto the "reward" child.
        ConsumableManager.GetInstance().SetRewardInfo(config.awards.AsObject, rewardObj, 1);

    }
}
