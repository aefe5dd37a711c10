/*
 * Shows the result panel after a story-mode level and reports the run to the server. Create
 * instantiates the prefab, and Init reads the player's own entry from the ranks list, wires the
 * buttons and keeps the result panels hidden. For non-challenge stories it sends adventure_result.
 * The reply handler AdventureResult fills the panels through Refresh and stores stars and map
 * progress. The buttons destroy the panel and start the same story, the next story, or the chapter
 * list.
 */
using Protocol;
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIOverLevelInfo : MonoBehaviour
{
    int mLimitTime;
    bool mIsChallenge;
    int mStoryId;
    int mLevel;
    StoryConfig mStoryConfigItem;
    bool mIsFinish;
    Text mNextMapWord;
    Text mContinueWord;
    /// <summary>
    /// Stays this empty object when no rank entry matches the local user, which Refresh detects
    /// through its Count.
    /// </summary>
    JSONClass mMyInfo = new JSONClass ();

    Button  mButtonContinue,
            mButtonNextMap;

	UIPopupWarn mWarnForProp;

	int mTime;

	UIPromote mUIPromote;


    public static UIOverLevelInfo Create(JSONNode data, StoryConfig storyConfig)
    {
        GameObject go = UIManager.GetInstance().CreateUI("UI/UIOver/UIOverLevelInfo");

        UIOverLevelInfo ui = go.GetComponent<UIOverLevelInfo>();

        ui.Init(data, storyConfig);

        return ui;
    }

    void Init(JSONNode data, StoryConfig storyConfig)
    {
		mStoryConfigItem = storyConfig;
        // The in-game view is destroyed as soon as the result panel opens.
        if (PVPViewManager.GetInstance().GetInGame() != null)
        {
            Destroy(PVPViewManager.GetInstance().GetInGame().gameObject);
        }

        mStoryId = mStoryConfigItem.storyId;
		mLevel = mStoryConfigItem.level;

		// Times in the data are in milliseconds and are truncated to whole seconds, so 65400
		// becomes 65.
		mTime = data["time"].AsInt / 1000;

        mIsChallenge = StoryManager.GetInstance().CheckStoryIdIsChallenge(mStoryId);

        gameObject.Find<Button>("Button_Back").onClick.AddListener(ButtonBack);


        mButtonNextMap = gameObject.Find<Button>("Button_NextMap");
        mButtonNextMap.onClick.AddListener(ButtonNextMap);

        mButtonContinue = gameObject.Find<Button>("Button_Continue");
        mButtonContinue.onClick.AddListener(ButtonContinue);

        mContinueWord = gameObject.Find<Text>("continueWord");

        mNextMapWord = gameObject.Find<Text>("nextMapWord");

        // Kept hidden until a server reply arrives and Refresh shows them.
        gameObject.Find("All").SetActive(false);
        gameObject.Find("info").SetActive(false);


        JSONArray ranks = data["ranks"].AsArray;

        for (int i = 0; i < ranks.Count; ++i)
        {
            // Only the first entry whose userId equals the local user is used.
            if ((string)ranks[i]["userId"] == GameData.GetInstance().userId)
            {
                mMyInfo = ranks[i].AsObject;
                break;
            }
        }

        if (mMyInfo!=null)
        {
            mIsFinish = mMyInfo["isFinish"].AsInt == 1 ? true : false;
        }

        if (mIsChallenge)
        {
        }
        else
        {
            // Adventure stories report distance, time in seconds, collisions and hp, all taken
            // from the player's own entry.
            SendAdventure(mStoryId, 
                          mIsFinish, 
                          mMyInfo["initGold"].AsInt, 
                          mMyInfo["distance"].AsFloat,
                          mMyInfo["time"].AsInt / 1000, 
                          mStoryConfigItem.checkpointType,
                          mMyInfo["collideObstacleCount"].AsInt,
			              mMyInfo["hp"].AsInt);
        }

		GameObject objPromote = gameObject.Find("UIPromote");
		objPromote.GetComponent<UIPromote>().InitUI(2);
    }

    void Refresh(JSONNode data)
    {
        gameObject.Find("All").SetActive(true);
        gameObject.Find("info").SetActive(true);

        // With no own entry nothing below is filled, although the panels are already shown.
        if (mMyInfo.Count != 0)
        {
            gameObject.Find("voice").SetActive(mMyInfo["isFinish"].AsInt == 1);
            GameObject gold = gameObject.Find("gold");
            gold.Find<Text>("value").text = mMyInfo["gold"];

            SetLanguageToItem(mStoryConfigItem.checkpointType);

            gameObject.Find("challenge").SetActive(mIsChallenge);
            gameObject.Find("adventure").SetActive(!mIsChallenge);

            // In the adventure branch these two settings are overwritten by the star count.
            mButtonContinue.gameObject.SetActive(mIsChallenge);
            mButtonNextMap.gameObject.SetActive(!mIsChallenge);

            if (mIsChallenge)
            {
                gameObject.Find("win").SetActive(data["win"].AsInt == 1);
                gameObject.Find("lose").SetActive(!(data["win"].AsInt == 1));

                mContinueWord.text = (data["win"].AsInt == 1) ? ConfigManager.GetInstance().GetText("game_continue") : ConfigManager.GetInstance().GetText("game_retry");
            }
            else
            {
                int star = data["star"].AsInt;
                // With 0 stars only Continue is offered; with 1 or more, only Next Map. For
                // example, star 2 shows marks 1 and 2 and hides 3.
                mButtonContinue.gameObject.SetActive(star <= 0);
                mButtonNextMap.gameObject.SetActive(star >= 1);

                gameObject.Find("1").SetActive(star >= 1);
                gameObject.Find("2").SetActive(star >= 2);
                gameObject.Find("3").SetActive(star >= 3);

                string language = PlatformMetaData.Instance.language.ToString();

                if (star >= 1)
                {
					// The next story is looked up at level 0. When none exists, Next Map is
					// disabled and the name shows the clearance text; the early return also skips
					// the award display below.
					StoryConfig storyConfig = StoryManager.GetInstance().GetStoryConfig(mStoryId + 1, 0);

					if (storyConfig == null)
                    {
                        mButtonNextMap.interactable = false;
                        gameObject.Find<Text>("mapName").text = ConfigManager.GetInstance().GetText("map_customs_clearance");
                        return;
                    }

					int map = storyConfig.map;

					// Map names are stored per language, under the current language name followed
					// by MapName.
					gameObject.Find<Text>("mapName").text = (string)ConfigManager.GetInstance().GetMapInfo(map)[language + "MapName"];

                }
                else
                {
                    gameObject.Find<Text>("mapName").text = string.Empty;
                }
            }

            JSONNode award = data["award"];

            // Awards are shown only when the reply carries a non-empty award object.
            if (award.AsObject.Count != 0)
            {
                ConsumableManager.GetInstance().SetRewardInfo(award.AsObject, gameObject.Find("challengeAward"), 1);
            }

        }
    }

    /// <summary>
    /// time is expected in seconds. gold comes from the player's own rank entry, not from a
    /// parameter.
    /// </summary>
    void SendAdventure(int storyId, bool isFinish, int initGold, float distance, int time, checkpointType type, int destroyNum, int hp)
    {

        string cmd = "adventure_result";

        JSONClass param = new JSONClass();

        param["mapId"] = new JSONData(storyId);
        param["initGold"] = new JSONData(initGold);
        param["distance"] = new JSONData(distance);
        param["destroyNum"] = new JSONData(destroyNum);
        param["time"] = new JSONData(time);
        param["type"] = new JSONData((int)type);
        param["isFinish"] = new JSONData(isFinish ? 1 : 0);
        param["hp"] = new JSONData(hp);

        param["gold"] = new JSONData(mMyInfo["gold"].AsInt);

        NetManager.GetInstance().Send(cmd, param, AdventureResult);
    }


    void ChallengeResult(JSONNode data)
    {
        if (data["ret"].AsInt == 0)
        {
            Refresh(data);

            int id = mStoryId;
            // Challenge replies carry a level, which is stored as the story's level; adventure
            // replies carry stars instead.
            StoryManager.GetInstance().GetUserStoryInfo(mStoryId).SetStoryLevel(data["level"].AsInt);
        }
    }

    void AdventureResult(JSONNode data)
    {
        if (data["ret"].AsInt == 0)
        {
            Refresh(data);

            // Stars are saved after the panel is filled. Map progress is refreshed only when the
            // reply includes a non-empty map object.
            StoryManager.GetInstance().GetUserStoryInfo(mStoryId).SetStoryStar(data["stars"].AsInt);

            if (data["map"].AsObject.Count != 0)
            {
                StoryManager.GetInstance().RefreshUserStoryMap(data["map"]);
            }
        }
    }

    void ButtonAgain()
    {
        ReMove();

        PVEManager.GetInstance().StartPVE(mStoryId, false, string.Empty, false);
    }

    void ButtonNextMap()
    {
        ReMove();

        PVEManager.GetInstance().StartPVE(mStoryId + 1, false, string.Empty, false);
    }

    void ButtonContinue()
    {
        ReMove();

        PVEManager.GetInstance().StartPVE(mStoryId, false, string.Empty, false);
    }


    void ButtonBack()
    {
        ReMove();

		JSONArray mapInfoList = MapManager.GetInstance().GetMaps(GameType.pve_1v4).AsArray;

        UIMapChapterList.Create();
    }

    void GotoProp()
    {
        ReMove();

        UIPropSelect.Create();
    }


    /// <summary>
    /// Unity defers Destroy to the end of the frame, so each button handler can still start the
    /// next scene after calling this.
    /// </summary>
    void ReMove()
    {
        Destroy(gameObject);
    }

    void SetLanguageToItem(checkpointType type)
    {
        GameObject selfCondiiton = gameObject.Find("selfCondiiton");
        GameObject target = gameObject.Find("target");

        Text title1 = selfCondiiton.Find<Text>("title");
        Text value1 = selfCondiiton.Find<Text>("value");

        Text title2 = target.Find<Text>("title");
        Text value2 = target.Find<Text>("value");

        // Text keys are built from the enum name; checkpointType.dead gives game_challenge_dead
        // and tip_self_challenge_dead.
        title2.text = ConfigManager.GetInstance().GetText("game_challenge_" + type);

        title1.text = ConfigManager.GetInstance().GetText("tip_self_challenge_" + type);

		int challengeNum = mStoryConfigItem.challengeNum;
        int timeCost = mMyInfo["time"].AsInt / 1000;

        // Each type pairs a target in value2 with the player's own result in value1. Types not
        // listed leave both values as the prefab set them.
        switch (type)
        {
            case checkpointType.dead:
                // Shows collisions against the allowed count, such as 2/5.
                value1.text = mMyInfo["collideObstacleCount"] + "/" + challengeNum;
                value2.text = string.Format(ConfigManager.GetInstance().GetText("challenge_dead_tip"), challengeNum);

                break; 
            case checkpointType.limit:
                // For limit, challengeNum is formatted as a time, the same way the player's time
                // cost is, and the player's distance is shown as the result.
                value2.text = Tools.GetTimeFormat(challengeNum);
                value1.text = mMyInfo["distance"].AsInt + "m";
                break;
            case checkpointType.distance:
				// The distance target is the map's finishLine, and the player's result is the time
				// taken.
				value2.text = (string)ConfigManager.GetInstance().GetMapInfo(mStoryConfigItem.map)["finishLine"] + "m";
                value1.text = Tools.GetTimeFormat(timeCost);
                break;
            case checkpointType.gold:
                value2.text = challengeNum.ToString();
                value1.text = mMyInfo["initGold"];
                break;
            case checkpointType.BossBattle:
                value1.text = mMyInfo["hp"] + "%";
                // When the player's own entry has no time, the panel falls back to the top-level
                // time from the result data.
                if(timeCost == 0) {
                    value2.text = Tools.GetTimeFormat(mTime);
                } else {
                    value2.text = Tools.GetTimeFormat(timeCost);
                }
                break;
        }
    }
}
