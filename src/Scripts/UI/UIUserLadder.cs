/*
 * Shows the glory ladder with one scroll page per rank, a reward preview per rank, and a progress
 * bar placing the player's glory between the score bounds of their rank. InitUI reads season
 * rewards, glory and the ladder config, then calls SetScrollPage, which builds the pages, finds
 * the player's rank and sets min and max. InitUI then positions the fill and the pointer. Page
 * changes from the arrows or from scrolling arrive at OnPageChange, which updates the rewards and
 * arrows and shows the bar only on the player's own page.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SimpleJSON;

public class UIUserLadder : MonoBehaviour
{
    Image mLevel;
    /// <summary>
    /// Score bounds of the player's rank. SetScrollPage sets them, so it must run before InitUI
    /// computes the bar.
    /// </summary>
    float min = 0;
    float max = 0;
    Text mLevelScoreText;
    int mGlory = 0;

    /// <summary>
    /// -1 means the player's rank has not been found yet during the SetScrollPage scan; afterwards
    /// it holds the page currently shown.
    /// </summary>
    int mSelectIndex = -1;
    /// <summary>
    /// Page of the player's own rank; the progress bar is visible only on this page.
    /// </summary>
    int mSelfIndex;
    int mMaxIndex;

    ScrollPage mScrollPage;
    GameObject mPreLadderItem, mLadderContainer, mPrizeObj, mJindu;
    /// <summary>
    /// Keys are ladder positions from 0. Each entry carries a "score" threshold and a per-language
    /// "&lt;language&gt;_ladder" label.
    /// </summary>
    Dictionary<int, JSONNode> mGloryDic = new Dictionary<int, JSONNode>();
    JSONArray mRewardList = new JSONArray();
    Button mLeftBtn, mRightBtn;

    const string BASE_IMG_PATH = "UI/img/prop_icon/mail_";

    public static UIUserLadder Create()
    {
        GameObject go = UIManager.GetInstance().CreateUI("UI/UI/UITiantixinxi");
        UIUserLadder script = go.GetComponent<UIUserLadder>();

        script.InitUI();

        return script;
    }

    void InitUI()
    {
        mRewardList = SeasonManager.GetInstance().rewards;
        mGlory = GameData.GetInstance().glory;
        mGloryDic = ConfigManager.GetInstance().GloryLadder;

        GameObject Info = new Gow(gameObject).Find("info");
        mJindu = new Gow(gameObject).Find("jindu");
        Text num1 = new Gow(mJindu).Find<Text>("num1");
        Text num2 = new Gow(mJindu).Find<Text>("num2");
        Image zhizhen = new Gow(mJindu).Find<Image>("zhizhen");
        new Gow(zhizhen.gameObject).Find<Text>("num").text = mGlory.ToString();
        Image bg = new Gow(mJindu).Find<Image>("bg");
        Image jindutiao = new Gow(mJindu).Find<Image>("jindutiao");
        mLevelScoreText = new Gow(Info).Find<Text>("font");
        mLevel = new Gow(Info).Find<Image>("UI");

        GameObject reward = new Gow(gameObject).Find("Reward");
        mPrizeObj = new Gow(reward).Find("Prize");
        mPrizeObj.SetActive(false);

        mLeftBtn = new Gow(gameObject).Find<Button>("left");
        mRightBtn = new Gow(gameObject).Find<Button>("right");
        mLeftBtn.onClick.AddListener(LeftOne);
        mRightBtn.onClick.AddListener(RightOne);

        new Gow(reward).Find<Button>("Prize_Button").onClick.AddListener(Prize_Button);
        new Gow(reward).Find<Button>("Close_Button").onClick.AddListener(Close_Button);
        new Gow(gameObject).Find<Button>("Button_Back").onClick.AddListener(Button_Ok);
        new Gow(gameObject).Find<Button>("Button_OK").onClick.AddListener(Button_Ok);


        new Gow(gameObject).Find<Button>("Button_OK").GetComponentInChildren<Text>().text =
            ConfigManager.GetInstance().GetText("sure");

        new Gow(gameObject).Find("Prize_Button").GetComponentInChildren<Text>().text =
            ConfigManager.GetInstance().GetText("season_award");

        new Gow(gameObject).Find<Text>("xinxi").text =
    ConfigManager.GetInstance().GetText("Paragraph_information");

        mLadderContainer = new Gow(gameObject).Find("LadderContainer");
        SetScrollPage();

        num1.text = min.ToString();
        num2.text = max.ToString();
        // Fraction of the way from min to max. Example: min 100, max 300 and glory 150 give w =
        // 0.25.
        float w = (float)(mGlory - min) / (max - min);

        // A w of 0.5 puts the pointer at bg's x, and 0 or 1 shift it half of bg's width to the
        // left or right. For w = 0.25 and a width of 400, the shift is -100.
        float localX = bg.rectTransform.localPosition.x + (w - 0.5f) * bg.rectTransform.sizeDelta.x;

        jindutiao.fillAmount = w;
        zhizhen.rectTransform.localPosition = new Vector3(localX, zhizhen.rectTransform.localPosition.y, zhizhen.rectTransform.localPosition.z);

    }

    void SetScrollPage()
    {
        Gow getgow = new Gow(gameObject);
        mScrollPage = getgow.Find<ScrollPage>("ladder_scroll_list");
        mLadderContainer = getgow.Find("LadderContainer");

        mPreLadderItem = getgow.Find("ladder_page");
        getgow.PostPrefab(mPreLadderItem);
        int index = 0;

        // Only Count - 1 pages are built. The last entry gets no page, but its score is still read
        // as the upper bound below.
        for (int i = 0; i < mGloryDic.Count - 1; i++)
        {
            GameObject item = Tools.createGameObjectTr(mPreLadderItem, mLadderContainer);
            item.SetActive(true);

            Image ladder = new Gow(item).Find<Image>("ImageLadder");
            Text num = new Gow(ladder.gameObject).Find<Text>("font");
            num.text = mGloryDic[i][PlatformMetaData.Instance.language.ToString() + "_ladder"];
            ladder.sprite = ImageResource.LoadUILevel(i + 1);

            // The first threshold above the player's glory marks the rank after the player's.
            // Index equals i here, so the player's page is i - 1. Example: thresholds 0, 100, 300
            // and glory 150 stop at i = 2, giving min 100, max 300 and page 1.
            if (mGlory < (mGloryDic[i]["score"]).AsInt && mSelectIndex < 0)
            {
                Debug.LogWarning("--i--"+i);
                min = (mGloryDic[i - 1]["score"]).AsFloat;
                max = (mGloryDic[i]["score"]).AsFloat;

                mSelectIndex = index - 1;
                mSelfIndex = index -1;
            }
            index++;
        }

        mMaxIndex = index - 1;

        // No built rank's threshold exceeded glory, so the player is on the last page. Max takes
        // the larger of the next threshold and glory, which keeps w at 1 or below.
        if (mSelectIndex < 0)
        {
            mSelectIndex = index - 1;
            mSelfIndex = index - 1;
            min = (mGloryDic[index - 1]["score"]).AsFloat;
            max = Mathf.Max((mGloryDic[index]["score"]).AsFloat, mGlory);
        }

        mScrollPage.SetPageIndex(mSelectIndex);
        // mRewardList is indexed by page, so it needs an entry for every built page.
        SetReward(mRewardList[mSelectIndex]);
        SetLeftRightBtn(mSelectIndex);
        mScrollPage.OnPageChanged += OnPageChange;
    }

    void OnPageChange(int selectPage)
    {
        SetReward(mRewardList[selectPage]);
        SetLeftRightBtn(selectPage);
        // Kept in sync here so LeftOne and RightOne step from the page actually shown, including
        // pages reached by scrolling.
        mSelectIndex = selectPage;

        if(mSelfIndex==mSelectIndex)
        {
            mJindu.SetActive(true);
        }
        else
        {
            mJindu.SetActive(false);
        }
    }

    void SetLeftRightBtn(int selectPage)
    {
        mLeftBtn.gameObject.SetActive(true);
        mRightBtn.gameObject.SetActive(true);
        // The else-if means that with a single page (mMaxIndex 0), only the right arrow is hidden.
        if (mMaxIndex == selectPage)
        {
            mRightBtn.gameObject.SetActive(false);
        }
        else if (selectPage == 0)
        {
            mLeftBtn.gameObject.SetActive(false);
        }
    }

    void SetReward(JSONNode data)
    {
        int index = 0;
        // Both slots are reset first so a rank with fewer rewards shows no leftovers from the
        // previous page.
        for (int i = 0; i < 2; i++) new Gow(mPrizeObj).Find(i.ToString()).SetActive(false); // gold, gem
        if (data != null)
        {
            // Slots fill in order gold, then gem, so a reward with only gem uses slot 0.
            if (data["gold"].AsInt != 0 && data["gold"] != null)
            {
                SetRewardItem((index), data["gold"], BASE_IMG_PATH + "gold");
                index++;
            }
            if (data["gem"].AsInt != 0 && data["gem"] != null)
            {
                SetRewardItem((index), data["gem"], BASE_IMG_PATH + "gem");
                index++;
            }
        }
    }

    void SetRewardItem(int index, string num, string path)
    {
        GameObject obj = new Gow(mPrizeObj).Find(index.ToString());
        obj.SetActive(true);
        Tools.SetImageToImage(new Gow(obj).Find<Image>("prizeui"), path);
        Text text = new Gow(obj).Find<Text>("num");
        text.text = num;
    }


    
    void LeftOne()
    {
        // Relies on SetLeftRightBtn hiding the arrow at either end to keep the index in range.
        mSelectIndex--;
        mScrollPage.SetPageIndex(mSelectIndex);
    }

    void RightOne()
    {
        mSelectIndex++;
        mScrollPage.SetPageIndex(mSelectIndex);
    }

    public void Button_Ok()
    {
        Destroy(gameObject);
    }

    void Prize_Button()
    {
        mPrizeObj.SetActive(!mPrizeObj.activeSelf);
    }
    void Close_Button()
    {
        mPrizeObj.SetActive(false);
    }
}
