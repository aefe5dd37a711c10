/*
 * Builds the challenge-goal panel for one story chapter and lets the player claim a reward for
 * each earned star. Create loads the prefab under a parent and runs Init. Init locks the parent
 * ScrollRect, fills three goal rows from the story config and the unlock-condition JSON, then
 * calls starNum to light earned stars. A claim click runs Receive, and the reply in
 * AdventureResult refreshes StoryDataManager, rebuilds the star rows and tells the parent
 * UIMapChapter to update. Back or disabling the object destroys the panel, and only Back unlocks
 * scrolling again.
 */
using Protocol;
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIMapChapterCondition : MonoBehaviour
{
    private int mMapId;
    private StoryConfig mStoryConfig;
    private StoryInfo mStoryInfo;
    private JSONClass mMapJson;
    private GameObject mCondition;
    private StoryDataManager mStoryData;
    private int mChapterId;
    /// <summary>
    /// Holds 1-based star numbers. starNum shows the "Receive" label instead of the claim button
    /// for these stars. The list is replaced in Init and after each reward reply, and it may be
    /// null, which starNum checks.
    /// </summary>
    private List<int> mNoHaveReceive = new List<int>();

    /// <summary>
    /// The parent needs a ScrollRect ancestor for Init, plus UIMapChapterList and UIMapChapter
    /// ancestors for Back and AdventureResult.
    /// </summary>
    public static UIMapChapterCondition Create(GameObject parent, StoryConfig storyConfig, StoryInfo storyInfo, StoryDataManager storyData, int chapterId)
    {
        GameObject condition = Tools.createGameObjectTr("UI/UIMapChapterCondition", parent);
        UIMapChapterCondition ui = condition.GetComponent<UIMapChapterCondition>();
        ui.Init(storyConfig, storyInfo, storyData, chapterId);
        return ui;
    }
    private void Init(StoryConfig storyConfig, StoryInfo storyInfo, StoryDataManager storyData, int chapterId)
    {
        // Stops the chapter list from scrolling while the panel is open; Back turns it back on.
        GetComponentInParent<ScrollRect>().enabled = false;
        string _language = PlatformMetaData.Instance.language.ToString();
        mCondition = Gow.c(gameObject).Find("Condition");
        mStoryConfig = storyConfig;
        mStoryInfo = storyInfo;
        mStoryData = storyData;
        mChapterId = chapterId;
        mNoHaveReceive = mStoryData.GetNoHaveReceiveList(mStoryConfig.storyId);

        transform.localPosition = new Vector3(-20, -620, 0);
        Button button_back = Gow.c(gameObject).Find<Button>("Button_Back");
        button_back.onClick.AddListener(Back);
        mMapId = mStoryConfig.map;
        mMapJson = ConfigManager.GetInstance().GetMapInfo(mMapId).AsObject;

        Gow.c(gameObject).Find<Text>("Tittle").text = ConfigManager.GetInstance().GetText("challenging_goals");
        Gow.c(gameObject).Find<Text>("Tittle2").text = ConfigManager.GetInstance().GetText("must_reach");
        Gow.c(gameObject).Find<Text>("Tittle3").text = ConfigManager.GetInstance().GetText("other_reach");
        Gow.c(gameObject).Find<Text>("tipword").text = ConfigManager.GetInstance().GetText("single_award");
        // The map-name field is the language name plus "MapName". For example, the language value
        // X reads "XMapName".
        Gow.c(gameObject).Find<Text>("nameword").text = ConfigManager.GetInstance().GetText("game_challenge_model") + (string)mMapJson[PlatformMetaData.Instance.language.ToString() + "MapName"];

        // The unlock conditions are unescaped and parsed, then read by position: entry 0 for goal
        // 1 through entry 2 for goal 3.
        JSONClass  json = JSONNode.Parse(JsonUtility.UnEscapeJavascriptString(mStoryConfig.unlockConditions)) as JSONClass;
        
        // i is the 1-based goal and star number. It picks the row name, the condition entry i-1
        // and the starAward key i.
        for (int i = 1; i <= 3; i++)
        {
            GameObject condition = Gow.c(mCondition).Find("condition" + i);
            // For BossBattle, a positive condition value picks the key ending in "3", otherwise
            // the one ending in "1". For example, a value of 5 gives "tip_adventure_BossBattle3",
            // formatted with 5.
            if(mStoryConfig.checkpointType==checkpointType.BossBattle)
            {
                string _key; 
                if (json[i-1].AsInt > 0)
                {
                    _key = ConfigManager.GetInstance().GetText("tip_adventure_" + mStoryConfig.checkpointType.ToString() + "3");
                }
                else
                {
                    _key = ConfigManager.GetInstance().GetText("tip_adventure_" + mStoryConfig.checkpointType.ToString() + "1");
                }
                Gow.c(condition).Find<Text>("content").text = string.Format(_key, json[i-1].AsInt);
            }
            else
            {
                // For other types, the key is "tip_adventure_" plus the type name, formatted with
                // {0} finishLine, {1} the condition value and {2} challengeNum.
                Gow.c(condition).Find<Text>("content").text = string.Format(ConfigManager.GetInstance().GetText("tip_adventure_" + mStoryConfig.checkpointType.ToString()), mMapJson["finishLine"].AsInt, json[i - 1].AsInt, mStoryConfig.challengeNum);
            }

            Gow.c(condition).Find<Text>("Num").text = mStoryConfig.starAward[i.ToString()]["gold"].Value.ToString();
            // Guide chapters show only the first goal row.
            if(mStoryConfig.checkpointType == checkpointType.guide && i > 1)
            {
                condition.SetActive(false);
            }
        }
        starNum();
    }
    private void Back()
    {
        GetComponentInParent<UIMapChapterList>().isCanChangePage = true;
        GetComponentInParent<ScrollRect>().enabled = true;
        Destroy(gameObject);
    }
    /// <summary>
    /// Lights rows 1 through mStoryInfo.Star and sets each one to either the received label or a
    /// claim button. Rows above Star keep their current state, so calling this again after a
    /// refresh only updates earned rows.
    /// </summary>
    private void starNum()
    {
        for (int i = 1; i <= mStoryInfo.Star; i++)
        {
            GameObject condition = Gow.c(mCondition).Find("condition" + i);
            Gow.c(condition).Find("StarLight").SetActive(true);
            Gow.c(condition).Find("btn_Receive").GetComponentInChildren<Text>(true).text = ConfigManager.GetInstance().GetText("receive");
            Gow.c(condition).Find("Receive").GetComponentInChildren<Text>().text = ConfigManager.GetInstance().GetText("pass_state_pass");

            if (mNoHaveReceive!=null&&mNoHaveReceive.Contains(i))
            {
                Gow.c(condition).Find("Receive").SetActive(true);
                Gow.c(condition).Find("btn_Receive").SetActive(false);
            }
            else
            {
                Gow.c(condition).Find("btn_Receive").SetActive(true);
                Button btn_receive = Gow.c(condition).Find<Button>("btn_Receive");
                // Copies the loop value so each button's closure claims its own star instead of
                // the final value of the shared loop variable.
                int star = i;
                // starNum runs again after every claim, so clearing old listeners keeps one click
                // from sending several requests.
                btn_receive.onClick.RemoveAllListeners();
                btn_receive.onClick.AddListener(delegate () { Receive(star); });
            }

        }

    }
    /// <summary>
    /// Sends the star number with storyId under "mapId"; the reply goes to AdventureResult.
    /// </summary>
    private void Receive(int star)
    {
        string _path = "receive_pve_award";
        JSONClass _json = new JSONClass();
        _json["star"] = new JSONData(star);
        _json["mapId"] = new JSONData(mStoryConfig.storyId);
        NetManager.GetInstance().Send(_path, _json, AdventureResult);
    }
    private void AdventureResult(JSONNode data)
    {
        // A ret of 1802 or 1803 leaves the panel unchanged; any other ret is treated as a
        // successful claim.
        if (data["ret"].AsInt != 1802 && data["ret"].AsInt != 1803)
        {
            if (mStoryData == null)
            {
                mStoryData = GetComponentInParent<StoryDataManager>();
            }
            mStoryData.Refresh(data["story"]);
            mNoHaveReceive = mStoryData.GetNoHaveReceiveList(mStoryConfig.storyId);
            starNum();
            GetComponentInParent<UIMapChapter>().FreshStarState();
        }




    }

    /// <summary>
    /// Hiding the panel, for example along with its parent, destroys it too.
    /// </summary>
    private void OnDisable()
    {
        Destroy(gameObject);
    }
}
