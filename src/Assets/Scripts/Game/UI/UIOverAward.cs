/*
 * Shows the match reward screen. It adds the glory award to the bag and draws the glory ladder bar
 * for the current tier. Then it counts glory from the old value to the new one, one point per
 * frame. min and max hold the bounds of the shown tier: GetMinAndMax and LadderShow set them, and
 * SetAddGlory and AwardAni read them. When the count leaves the tier, a new tier is chosen with a
 * promote or demote animation. Button_Ok runs the FinishUI delegate set by UIOverInfo.Creat and
 * destroys the screen.
 */
using DG.Tweening;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIOverAward : MonoBehaviour
{
    public Transform levelTr;
    public Transform awardTr;

    /// <summary>
    /// These are the score bounds of the tier on screen. The bar fills from min to max, and
    /// AwardAni changes tier when the count reaches max or drops below min.
    /// </summary>
    private float min = 0;
    private float max = 0;

    private Image mLevelImage;
    private Image mBar;
    private Text mLevelScoreText;
    private Image mScoreUi;
    private Image mBarBg;
    private Text mLevelMinText;
    private Text mLevelMaxText;
    private UIPromote mUIPromote;

    /// <summary>
    /// Ladder tiers keyed from 0 to Count-1; GetMinAndMax scans them in key order.
    /// </summary>
    private Dictionary<int, JSONNode> mGloryDic = new Dictionary<int, JSONNode>();



    public static UIOverAward Creat(JSONNode json)
    {
        GameObject _ui = UIManager.GetInstance().CreateUI("UI/UIOver/UIOverAward");
        UIOverAward _ui_script = _ui.GetComponent<UIOverAward>();
        _ui_script.InitUI(json);
        return _ui_script;
    }

    /// <summary>
    /// 需要json的数据完整，
    /// award:{
    /// glory:100,
    /// weekgold:100
    /// },
    /// rank:1；
    /// </summary>
    private void InitUI(JSONNode data)
    {
        Debug.LogWarning(data.ToString());
        //获取奖励
        JSONClass award = data["award"].AsObject;
        JSONNode addBag = new JSONClass();
        // Only glory goes into the bag here; weekGold is only displayed.
        addBag["glory"] = award["glory"];
        //加背包
        GameData.GetInstance().AwardBag(addBag.AsObject);

        StopAllCoroutines();
        Gow _outGow = Gow.c(awardTr.gameObject);
        mBar = _outGow.Find<Image>("bar");
        // Read after AwardBag and treated as the total after the award, so glory - addGlory below
        // is the value before the match.
        int glory = GameData.GetInstance().glory;
        mBarBg = _outGow.Find<Image>("barBg");
        mScoreUi = _outGow.Find<Image>("ui");
        mLevelMinText = _outGow.Find<Text>("num");
        mLevelMaxText = _outGow.Find<Text>("num (1)");
        mLevelScoreText = _outGow.Find<Text>("num (2)");
        Text mLevelAddText = _outGow.Find<Text>("num (3)");


        Image gold = Gow.c(gameObject).Find<Image>("gold");
        Text goldText = Gow.c(gold.gameObject).Find<Text>("num");
        Image ui2 = Gow.c(gameObject).Find<Image>("ui (2)");
        Text ui2Text = Gow.c(ui2.gameObject).Find<Text>("num");
        mLevelImage = Gow.c(gameObject).Find<Image>("level");

        Button buttonOk = Gow.c(gameObject).Find<Button>("Button_Ok");
        Gow.c(gameObject).Find<Text>("awardword").text = ConfigManager.GetInstance().GetText("game_award");
        Gow.c(gameObject).Find<Text>("weekword").text = ConfigManager.GetInstance().GetText("week_surplus");
        Gow.c(gameObject).Find<Text>("okword").text = ConfigManager.GetInstance().GetText("button_ok");
        buttonOk.onClick.AddListener(Button_Ok);


        int addGlory = award["glory"].AsInt;
        //设置阶梯展示
        GetMinAndMax(glory - addGlory, addGlory,false);
        //展示新的获得分数
        SetAddGlory(glory, addGlory);
        //展示局内获得的金币数
        goldText.text = "+" + award[BagType.weekGold.ToString()].Value;
        //展示加减多少分
        AddGloryNumber(mLevelAddText, addGlory);
        //设置每周金币数
        int maxweekgold = ConfigManager.GetInstance().GetValueConfig()["weekGoldLimit"].AsInt;
        ui2Text.text = GameData.GetInstance().weekGold + "/" + maxweekgold;
        //实现句内分数变化展示
        StartCoroutine(AwardAni(glory, addGlory));

        //修改段位描述
        GameObject shangsheng = Gow.c(gameObject).Find("UIPromote");
        shangsheng.GetComponent<UIPromote>().InitUI(data["rank"].AsInt);
    }
    private void AddGloryNumber(Text text, int addGlory)
    {
        // Only positive amounts get a plus sign, so zero shows as "(0)" in red.
        if (addGlory > 0)
        {
            text.text = "(＋" + addGlory + ")";
        }
        else
        {
            text.color = Color.red;
            text.text = "(" + addGlory + ")";
        }
    }



    /// <summary>
    /// Values at or above the last tier's score show the last tier. Otherwise the first tier whose
    /// score is greater than glory is shown. For example, with scores 0, 100 and 300, glory 150
    /// picks tier 2, so min is 100 and max is 300.
    /// </summary>
    private void GetMinAndMax(int glory, int addGlory,bool isChangeLadder=false)
    {
        mGloryDic = ConfigManager.GetInstance().GloryLadder;
        if (isChangeLadder)
        {
            // Only AwardAni passes true, so the tier-change animation plays only during the count.
            ChangeLadder(addGlory);
        }
        if (glory >= mGloryDic[mGloryDic.Count - 1]["score"].AsInt)
        {
            LadderShow(mGloryDic.Count - 1);
            mLevelMaxText.text = max.ToString();
            return ;
        }
        for (int i = 0; i < mGloryDic.Count; i++)
        {
            if (glory < mGloryDic[i]["score"].AsInt)
            {
                LadderShow(i);
                return ;
            }
        }
    }

   
    /// <summary>
    /// 段位升降级动画
    /// </summary>
    private void ChangeLadder(int addGlory)
    {
        if (addGlory > 0)
        {
            Gow.c(this.gameObject).Find("UIani_jinjie").SetActive(true);
        }
        else if(addGlory<0)
        {
            Animator animator = gameObject.GetComponent<Animator>();//获取Animator组件  

            animator.SetBool("IsDiaoJie", true);
        }

    }
    /// <summary>
    /// Tier i-1 gives min and the tier label, while tier i gives max and the level icon.
    /// </summary>
    private void LadderShow(int i)
    {
        min = mGloryDic[i - 1]["score"].AsFloat;
        max = mGloryDic[i]["score"].AsFloat;
        Gow.c(mLevelImage.gameObject).Find<Text>("num").text = mGloryDic[i - 1][PlatformMetaData.Instance.language.ToString() + "_ladder"];
        mLevelImage.sprite=ImageResource.LoadUILevel(i);
        mLevelMinText.text = min.ToString();
        mLevelMaxText.text = max.ToString();


    }


    /// <summary>
    /// Waits 0.35 s, then moves one point per frame toward the new total and checks the tier after
    /// each step. For example, old 95, +10 and max 100: at 100 the tier is recomputed and the
    /// promote effect plays. With addGlory 0 the loop never runs.
    /// </summary>
    private IEnumerator AwardAni(int glory, int addGlory)
    {

        yield return new WaitForSeconds(0.35f);
        int oldGlroy = glory - addGlory;
        while (oldGlroy != glory)
        {
            oldGlroy =addGlory>0? oldGlroy +1:oldGlroy-1;
            SetAddGlory(oldGlroy, addGlory);
            yield return 1;

            if (oldGlroy >= max||oldGlroy<min)
            {
                GetMinAndMax(oldGlroy, addGlory, true);
            }
        }
    }


    //设置div,伴随进度条
    private void SetAddGlory(int glory, int addGlory)
    {
        mLevelScoreText.text = glory.ToString();
        // The bar fill is (glory - min) / (max - min); for min 100, max 300 and glory 150 that is
        // 0.25. The marker then sits at the background x plus (0.25 - 0.5) times the background
        // width, which is a quarter width left of it.
        float ads =(float) (glory - min) / (max - min);
        mBar.fillAmount = ads;
        float m = mBarBg.rectTransform.localPosition.x+ (ads - 0.5f) * mBarBg.rectTransform.sizeDelta.x;
        mScoreUi.rectTransform.localPosition = new Vector3(m, mScoreUi.rectTransform.localPosition.y, mScoreUi.rectTransform.localPosition.z);
    }

    //退出界面
    public void Button_Ok()
    {
        // FinishUI is the delegate stored by UIOverInfo.Creat.
        if (UIButtonManager.GetInstance().FinishUI != null)
        {
            UIButtonManager.GetInstance().FinishUI();
        }


        Destroy(gameObject);
    }



}
