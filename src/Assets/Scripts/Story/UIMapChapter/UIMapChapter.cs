/*
 * Fills one chapter page of the story map, which has six checkpoints: chapter n owns story ids n*6
 * to n*6+5, shown on children point1 to point6 and joined by line1 to line5. Init sets the labels,
 * and FreshState and FreshStarState then show unlock progress and star rewards. OnEnable repeats
 * both refreshes. Clicking an unlocked point runs MapChose, which moves the "chose" highlight and
 * reports the story id and 1-based position to the parent UIMapChapterList.
 */
using Protocol;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;


public class UIMapChapter : MonoBehaviour
{
    /// <summary>
    /// Stored by Init but not read anywhere in this class.
    /// </summary>
    private JSONArray mMapArray;
    private int mChapterId;
    private GameObject mPointList;
    /// <summary>
    /// Holds the user info of the story last visited by FreshState or chosen by MapChose.
    /// </summary>
    private StoryInfo mStoryInfo;
    private GameObject mLineList;
    /// <summary>
    /// Holds the last config that FreshState or MapChose looked up; StarNum reads its checkpoint
    /// type.
    /// </summary>
    private StoryConfig mStoryConfig;
    private UIMapChapterCondition mCondition;
    private StoryDataManager mStoryData;
    /// <summary>
    /// Number of checkpoints per chapter; every id range here is mChapterId * 6 up to but not
    /// including the next multiple of 6.
    /// </summary>
    private const int mChapterNum = 6;
    /// <summary>
    /// 1-based point position of the current story: the last unlocked one after FreshState, or the
    /// clicked one after MapChose.
    /// </summary>
    private int mNowMapChapter;

    /// <summary>
    /// mapArray is only stored, and the title shows chapterId + 1, so chapter 0 reads as chapter 1.
    /// </summary>
    public void Init(int chapterId, JSONArray mapArray)
    {
        mMapArray = mapArray;
        mStoryData = GetComponentInParent<StoryDataManager>();
        mPointList = Gow.Get(this.gameObject).Find("PointList");
        mLineList = Gow.Get(this.gameObject).Find("Line");
        Gow.Get(this.gameObject).Find("Tittle").GetComponentInChildren<Text>().text = string.Format(ConfigManager.GetInstance().GetText("chapter"), chapterId + 1);

        mChapterId = chapterId;
        int chapterList = 1;
        // For chapter 2 this walks ids 12 to 17 while chapterList walks point1 to point6; a point
        // whose config is missing keeps its prefab label.
        for (int id = mChapterId * mChapterNum; id < mChapterId * mChapterNum + mChapterNum; id++)
        {
            StoryConfig nowStoryConfig = StoryManager.GetInstance().GetStoryConfig(id, mChapterId);
            GameObject nowObj = Gow.Get(mPointList).Find("point" + chapterList);
            if (nowStoryConfig != null)
            {
                Gow.Get(nowObj).Find<Text>("Word").text = nowStoryConfig.label;
            }
            chapterList++;
        }

        // Refreshes only when the chapter's first story has a config; otherwise the page keeps its
        // prefab state.
        if (StoryManager.GetInstance().GetStoryConfig(mChapterId * mChapterNum, mChapterId) != null)
        {
            FreshState();
            FreshStarState();
        }
    }

    /// <summary>
    /// Runs whenever the page is re-enabled, so progress made while it was hidden shows up.
    /// </summary>
    private void OnEnable()
    {
        // Any exception, such as one from fields Init has not set yet, is swallowed so enabling
        // never fails; Init does its own refresh.
        try
        {
            FreshState();
            FreshStarState();
        }
        catch
        {
            return;
        }
    }

    /// <summary>
    /// Lights stars only on unlocked stories; locked points keep their prefab stars and reward dot.
    /// </summary>
    public void FreshStarState()
    {
        int chapterList = 1;
        for (int id = mChapterId * mChapterNum; id < mChapterId * mChapterNum + mChapterNum; id++)
        {
            if (StoryManager.GetInstance().CheckStoryIsUnlock(id))
            {
                GameObject nowObj = Gow.Get(mPointList).Find("point" + chapterList);
                StoryInfo nowStoryInfo = StoryManager.GetInstance().GetUserStoryInfo(id);
                StarNum(nowObj, nowStoryInfo.Star, id);
            }
            chapterList++;
        }
    }

    /// <summary>
    /// Walks the chapter's stories in order and stops at the first locked one. Unlocked points are
    /// shown as boss or finished nodes with a click handler, and the highlight lands on the last
    /// unlocked point.
    /// </summary>
    public void FreshState()
    {
        int chapterList = 1;
        for (int id = mChapterId * mChapterNum; id < mChapterId * mChapterNum + mChapterNum; id++)
        {
            int mapId = id;
            mStoryInfo = StoryManager.GetInstance().GetUserStoryInfo(id);
            mStoryConfig = StoryManager.GetInstance().GetStoryConfig(id, mChapterId);

            if (StoryManager.GetInstance().CheckStoryIsUnlock(id))
            {
                // The chapter's first story has no line leading into it; story k > 1 lights
                // line(k-1), the line that joins it to the previous point.
                if (id > mChapterId * mChapterNum)
                {
                    GameObject light = Gow.Get(mLineList).Find("line" + (chapterList - 1));
                    Gow.Get(light).Find("lineLight").SetActive(true);
                }

                // A copy per iteration, so each click lambda keeps its own position instead of the
                // loop counter's final value.
                int tempNum = chapterList;
                mNowMapChapter = tempNum;
                GameObject point = Gow.Get(mPointList).Find("point" + chapterList);
                // Boss checkpoints use the "boss" child and its "Circle" button; all other types
                // use the "finish" child's button.
                if (mStoryConfig.checkpointType == checkpointType.BossBattle)
                {
                    Gow.Get(point).Find("unfinish").SetActive(false);
                    Button lockButton = Gow.Get(point).Find<Button>("Circle");
                    GameObject temp = Gow.Get(point).Find("boss");
                    temp.SetActive(true);
                    Gow.Get(temp).Find("lock").SetActive(false);
                    lockButton.onClick.AddListener(() => MapChose(temp, mapId, tempNum));
                }
                else
                {
                    GameObject objTrue = Gow.Get(point).Find("finish");
                    objTrue.SetActive(true);
                    Gow.Get(point).Find("unfinish").SetActive(false);

                    Button finishButton = objTrue.GetComponentInChildren<Button>();
                    finishButton.onClick.AddListener(() => MapChose(objTrue, mapId, tempNum));

                }

                // If all six stories are unlocked, the loop never reaches the locked branch, so
                // the sixth point is highlighted here.
                if (id == mChapterId * mChapterNum + mChapterNum - 1)
                {
                    if (mStoryConfig.checkpointType == checkpointType.BossBattle)
                    {
                        Gow.Get(point).Find("boss").GetComponentInChildren<Animator>().SetBool("chose", true);
                    }
                    else
                    {
                        Gow.Get(mPointList).Find("point" + chapterList).GetComponentInChildren<Animator>().SetBool("chose", true);
                    }
                }

            }
            else
            {
                // Highlights the last unlocked point. If the chapter's first story is locked,
                // nothing is highlighted.
                if (chapterList != 1)
                {
                    Gow.Get(mPointList).Find("point" + (chapterList - 1)).GetComponentInChildren<Animator>().SetBool("chose", true);
                }
                break;
            }
            chapterList++;
        }
    }
    



    /// <summary>
    /// Lights star children "1" up to star and decides whether to show the reward dot. With zero
    /// stars the loop does not run and the dot is hidden.
    /// </summary>
    private void StarNum(GameObject obj, int star, int storyId)
    {
        bool IsFresh = false;
        // Guide checkpoints are judged only by whether entry 1 is in the list, not by the star
        // number.
        bool specialLevel = mStoryConfig.checkpointType == checkpointType.guide;
        for (int i = 1; i <= star; i++)
        {
            GameObject starObj = Gow.Get(obj).Find(i.ToString());
            Gow.Get(starObj).Find("StarLight").SetActive(true);
            if (mStoryData == null)
            {
                mStoryData = GetComponentInParent<StoryDataManager>();
            }

            // The dot shows if, for any lit star i, the list is null, or a non-guide level's list
            // lacks i, or a guide level's list lacks 1. E.g. non-guide, 2 stars, list {1}: star 2
            // is missing, so the dot shows; with list {1,2} it stays hidden.
            if (mStoryData.GetNoHaveReceiveList(storyId) != null && !mStoryData.GetNoHaveReceiveList(storyId).Contains(i) && !specialLevel)
            {
                IsFresh = true;
            }
            else if (mStoryData.GetNoHaveReceiveList(storyId) == null)
            {
                IsFresh = true;
            }
            else if (mStoryData.GetNoHaveReceiveList(storyId) != null && !mStoryData.GetNoHaveReceiveList(storyId).Contains(1) && specialLevel) //特殊章节没有领取过，显示红点
            {
                IsFresh = true;
            }
        }

        if (IsFresh)
        {
            Gow.Get(obj.transform.gameObject).Find("UIani_rewardtip").SetActive(true);
        }
        else
        {
            Gow.Get(obj.transform.gameObject).Find("UIani_rewardtip").SetActive(false);
        }
    }

    /// <summary>
    /// Clears "chose" on the other points, loads the picked story's info and config, highlights the
    /// clicked node and reports the pick to the parent list.
    /// </summary>
    private void MapChose(GameObject obj, int mapId, int nowMapChapter)
    {
        int chapterList = 1;
        mNowMapChapter = nowMapChapter;
        for (int id = mChapterId * mChapterNum; id < mChapterId * mChapterNum + mChapterNum; id++)
        {
            GameObject nowObj = Gow.Get(mPointList).Find("point" + chapterList);
            chapterList++;
            // Skips the point named point(mapId+1), e.g. story 3 skips point4; every other point
            // has its finish, unfinish and boss animators reset, inactive ones included.
            if (nowObj.name == "point" + (mapId + 1))
            {
                continue;
            }
            Gow.Get(nowObj).Find("finish").GetComponentInChildren<Animator>(true).SetBool("chose", false);
            Gow.Get(nowObj).Find("unfinish").GetComponentInChildren<Animator>(true).SetBool("chose", false);
            Gow.Get(nowObj).Find("boss").GetComponentInChildren<Animator>(true).SetBool("chose", false);
        }

        mStoryInfo = StoryManager.GetInstance().GetUserStoryInfo(mapId);
        mStoryConfig = StoryManager.GetInstance().GetStoryConfig(mapId, mChapterId);

        obj.GetComponentInChildren<Animator>().SetBool("chose", true);
        // The parent list uses this id and position when the start button is pressed.
        GetComponentInParent<UIMapChapterList>().SetChoseStoryId(mapId, nowMapChapter);
    }

}
