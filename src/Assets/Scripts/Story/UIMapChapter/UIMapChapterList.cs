/*
 * Runs the scrollable story map screen, one UIMapChapter page per chapter. Fresh finds the
 * furthest unlocked chapter and builds the pages up to one beyond it. ScrollPage events keep
 * mNowChapterId and the button states in step with the visible page. StoryAutoChose and clicks on
 * a chapter page (through SetChoseStoryId) set which story the start button launches and which one
 * the reward button opens.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class UIMapChapterList : MonoBehaviour
{
    private ScrollRect mRect;
    private ScrollPage mScrollPage;
    private int mMaxPage;
    /// <summary>
    /// Global story id that the start and reward buttons act on.
    /// </summary>
    private int mNowChoseStoryId;
    private int mNowChapterId;
    /// <summary>
    /// 1-based position (1 to 6) of the chosen story inside its chapter.
    /// </summary>
    private int mNowChapterLevel;
    private UIMapChapterCondition mCondition;
    private Button mLeft;
    private Button mRight;
    /// <summary>
    /// Cleared while the reward panel is open, so the arrow buttons cannot change page.
    /// </summary>
    public bool isCanChangePage = true;
    private const int mChapterNum = 6;

    public static UIMapChapterList Create()
    {
        GameObject obj = UIManager.GetInstance().CreateUI("UI/UIMapChapterList");
        UIMapChapterList ctr = obj.GetComponent<UIMapChapterList>();
        ctr.Init();

        return ctr;
    }

    private void Init()
    {
        mLeft = Gow.Get(this.gameObject).Find<Button>("btn_left");
        mRight = Gow.Get(this.gameObject).Find<Button>("btn_right");
        mScrollPage = GetComponent<ScrollPage>();
        mRect = transform.GetComponent<ScrollRect>();
        // Puts one screen width between chapter pages, so neighbouring pages stay off screen.
        GetComponentInChildren<HorizontalLayoutGroup>().spacing = Screen.width;

        Button btn = Gow.Get(this.gameObject).Find<Button>("Button_Back");
        btn.onClick.AddListener(Back);
        Button ok = Gow.Get(this.gameObject).Find<Button>("Button_Ok");
        ok.onClick.AddListener(()=> 
        {
            GameSellect();
        });

        Button reward = Gow.Get(this.gameObject).Find<Button>("Button_reward");
        reward.onClick.AddListener(ReWard);

        // Pages are built before the page events are subscribed.
        Fresh();
        mScrollPage.OnPageChanged += OnPageChange;
        mScrollPage.OnPageStart += OnPageStart;
        // Chooses again whenever the UI regains focus, so a story unlocked meanwhile becomes the
        // default.
        GetComponent<UIComponent>().focusDel += StoryAutoChose;

        Gow.Get(this.gameObject).Find<Text>("ChapterText").text = ConfigManager.GetInstance().GetText("chapter_text");
        Gow.Get(this.gameObject).Find("Button_reward").GetComponentInChildren<Text>().text = ConfigManager.GetInstance().GetText("game_award");
        Gow.Get(this.gameObject).Find("Button_Ok").GetComponentInChildren<Text>().text = ConfigManager.GetInstance().GetText("button_begin");
        mLeft.onClick.AddListener(() => 
        {
            if(isCanChangePage)
            {
                mScrollPage.SetPageIndex(mScrollPage.GetSelectIndex() - 1);
            }
            
        });

        mRight.onClick.AddListener(() => 
        {
            if (isCanChangePage)
            {
                mScrollPage.SetPageIndex(mScrollPage.GetSelectIndex() + 1);
            }
        });
    }

    /// <summary>
    /// Records the page count, then refreshes the buttons for mNowChapterId rather than for the
    /// page number passed in.
    /// </summary>
    private void OnPageStart(int page)
    {
        mMaxPage = mScrollPage.GetPageCount();
        OnPageChange(mNowChapterId);
    }

    /// <summary>
    /// Toggles the condition panel of the chosen story. The first press builds it inside the
    /// current page's "All" child and locks paging; the next press destroys it and unlocks paging.
    /// </summary>
    private void ReWard()
    {
        StoryConfig chapterConfig = StoryManager.GetInstance().GetStoryConfig(mNowChoseStoryId, mNowChapterId);
        StoryInfo info = StoryManager.GetInstance().GetUserStoryInfo(mNowChoseStoryId);
        StoryDataManager data = GetComponentInParent<StoryDataManager>();
        // After Destroy, Unity's overloaded == makes the field compare equal to null, so a press
        // after closing opens a new panel even though the field is never reset.
        if (mCondition == null)
        {
            isCanChangePage = false;
            GameObject curObj = Gow.Get(this.gameObject).Find("Content").transform.GetChild(mNowChapterId).gameObject;
            mCondition = UIMapChapterCondition.Create(Gow.Get(curObj).Find("All"), chapterConfig, info, data, mNowChapterId); ;
        }
        else
        {
            isCanChangePage = true;
            GetComponent<ScrollRect>().enabled = true;
            GameObject.Destroy(mCondition.gameObject);
        } 
    }
    
	

    private void Fresh()
    {
        int maxChapterList = 0;
        GameObject contentObj = Gow.Get(this.gameObject).Find("Content");
        JSONArray maxMaplist = MapManager.GetInstance().GetMaps(GameType.pve_1v4).AsArray;
        JSONArray chapterList = (JSONNode.Parse((string)ConfigManager.GetInstance().GetConfigValues("Chapter"))) as JSONArray;
        JSONArray configAllStory = ConfigManager.GetInstance().GetStoryConfig().AsArray;

        // Keeps the last unlocked index, so the result is the furthest chapter reached: if story
        // 14 is the last unlocked, 14 / 6 = chapter 2, clamped to the last map index.
        for (int i = 0; i < configAllStory.Count; i++)
        {
            if (StoryManager.GetInstance().CheckStoryIsUnlock(i))
            {
                maxChapterList = i / mChapterNum;
                mNowChapterId = maxChapterList;
                if (mNowChapterId > maxMaplist.Count - 1)
                {
                    mNowChapterId = maxMaplist.Count - 1;
                }
            }
        }

        // Builds pages 0 to mNowChapterId + 1, one more than reached, so the next chapter is
        // visible. i must be below the Chapter config count minus one: with 5 entries and chapter
        // 2, pages 0 to 3 are built.
        for (int i = 0; i <= mNowChapterId + 1; i++)
        {
            if(i < chapterList.Count - 1)
            {
                GameObject normalData = Tools.createGameObjectTr("UI/UIMapChapter", contentObj);
                normalData.GetComponent<UIMapChapter>().Init(i, maxMaplist);
            }
        }

        StoryAutoChose();
        GetComponent<ScrollPage>().SetPageIndex(mNowChapterId);
    }

    /// <summary>
    /// Called by UIMapChapter.MapChose when a point is clicked.
    /// </summary>
    public void SetChoseStoryId(int storyId, int level)
    {
        mNowChoseStoryId = storyId;
        mNowChapterLevel = level;
    }

    /// <summary>
    /// Picks the last unlocked story of the current chapter; if none is unlocked, the previous
    /// choice stays.
    /// </summary>
    private void StoryAutoChose()
    {
        int index = 1;
        for (int i = mNowChapterId * 6; i < mNowChapterId * 6 + 6; i++)
        {
            if (StoryManager.GetInstance().CheckStoryIsUnlock(i))
            {
                mNowChoseStoryId = i;
                mNowChapterLevel = index;
            }

            index++;
        }
    }
    
    private void Back()
    {
        Destroy(this.gameObject);
    }

    /// <summary>
    /// The config is looked up with chapter argument 0, while the chapter passed on is
    /// mNowChapterId + 1 (1-based).
    /// </summary>
    private void GameSellect()
    {
        StoryConfig config = StoryManager.GetInstance().GetStoryConfig(mNowChoseStoryId, 0);

        UIBuildChoose.Create(config.storyId, GameType.pve_1v4, -1,  mNowChapterId + 1, mNowChapterLevel, gameObject);
    }

    /// <summary>
    /// Page 0 hides the left arrow. The page at mMaxPage - 1 hides the start and reward buttons and
    /// the right arrow and shows the chapter text; every other page shows the buttons and the
    /// arrow. Finally the page becomes the current chapter and a story is chosen in it.
    /// </summary>
    private void OnPageChange(int page)
    {
        JSONArray configAllStory = ConfigManager.GetInstance().GetStoryConfig().AsArray;
        GameObject left = Gow.Get(this.gameObject).Find("btn_left");
        GameObject right = Gow.Get(this.gameObject).Find("btn_right");
        if (page == 0)
        {

            left.SetActive(false);
        }
        else
        {

            left.SetActive(true);
        }

        if (page < mMaxPage - 1 || page == mMaxPage)
        {

            Gow.Get(this.gameObject).Find("Button_Ok").SetActive(true);
            Gow.Get(this.gameObject).Find("Button_reward").SetActive(true);
            Gow.Get(this.gameObject).Find("ChapterText").SetActive(false);
            right.SetActive(true);
        }
        else
        {
            // The text is set again only when this page's number equals the chapter index of the
            // last configured story.
            if (page == (configAllStory.Count - 1) / 6)
            {
                Gow.Get(this.gameObject).Find<Text>("ChapterText").text = ConfigManager.GetInstance().GetText("chapter_text");
            }
            Gow.Get(this.gameObject).Find("Button_Ok").SetActive(false);
            Gow.Get(this.gameObject).Find("Button_reward").SetActive(false);
            Gow.Get(this.gameObject).Find("ChapterText").SetActive(true);
            right.SetActive(false);
        }

        mNowChapterId = page;
        StoryAutoChose();
    }

    void Update()
    {

    }
}
