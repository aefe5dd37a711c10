/*
 * Animates an HP bar with a front bar, a lagging background bar and a number. Init caches the
 * children and draws the starting value. Each SetHpState call spawns a floating +/- number and
 * runs a 60-frame coroutine; the front and back bars move at different rates, so the gap between
 * them shows the change.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// hp染色条显示
/// </summary>
public class UIHPChangeViewCtr : MonoBehaviour
{
    private GameObject mHpAddObj;
    private GameObject mHpReduceObj;

    private Animator mHpViewAni;
    private Image mHpBarBgIma;
    private Image mHpBarIma;
    private Text mHpText;
    

    private int mHp;
    private int mHpMax;

    /// <summary>
    /// 初始化染色条
    /// </summary>
    /// <param name="hpNow">当前hp</param>
    /// <param name="hpMax">最大hp</param>
    public void Init(int hpNow, int hpMax)
    {
        mHpAddObj = Gow.Get(this.gameObject).Find("hpadd");
        mHpReduceObj = Gow.Get(this.gameObject).Find("hphit");
        mHpAddObj.SetActive(false);
        mHpReduceObj.SetActive(false);

        
        mHpViewAni = this.gameObject.GetComponent<Animator>();
        mHpBarBgIma = Gow.Get(this.gameObject).Find<Image>("bar2");
        mHpBarIma = Gow.Get(this.gameObject).Find<Image>("bar");
        mHpText = Gow.Get(this.gameObject).Find<Text>("num");
        

        mHp = hpNow;
        mHpMax = hpMax;
        Set(mHp);
    }

    /// <summary>
    /// 按照当前个数显示
    /// </summary>
    public void SetHpState(int hp)
    {
        // An unchanged value does nothing, so repeated calls with the same hp leave a running
        // animation alone.
        if (mHp == hp)
        {
            return;
        }
        // Any running animation is dropped. The next one starts from the logical mHp, not from
        // where the bars were drawn.
        StopAllCoroutines();
        // Refilling from 0 to full, or dropping to 0, snaps at once with no popup or animation.
        if ((mHpMax == hp && mHp == 0) || (hp == 0))
        {
            mHp = hp;
            Set(mHp);
            return;
        }

        GameObject add;
        // A loss plays "shock" and clones the "hphit" template, a gain clones "hpadd". The clone
        // shows hp - mHp, e.g. 80 to 50 shows "-30", and is destroyed after 2 seconds.
        if (mHp > hp)
        {
            mHpViewAni.SetTrigger("shock");
            add = Tools.createGameObjectTr(mHpReduceObj, mHpViewAni.gameObject);
        }
        else
        {
            add = Tools.createGameObjectTr(mHpAddObj, mHpViewAni.gameObject);
        }

        add.SetActive(true);
        Gow.Get(add).Find<Text>("num").text = (hp - mHp).ToString();
        GameObject.Destroy(add, 2);

        StartCoroutine(HpChangeAni(mHp, hp));

        mHp = hp;
    }

    /// <summary>
    /// Each yield waits one frame. With mHpMax 100 and 50 to 80: detal is 0.3 and firstBar is bar2,
    /// rising 0.005 per frame over 60 frames; bar then rises 0.01 per frame on frames 31 to 60, so
    /// both reach 0.8. On a loss the front bar falls first and bar2 lags.
    /// </summary>
    IEnumerator HpChangeAni(int nowShowInter, int targetShowInter)
    {
        Set(nowShowInter);

        int allFSTime = 60;
        int preFSTime = 30;

        float hpDetal = targetShowInter - nowShowInter;
        float hpFSAddition = hpDetal / allFSTime;

        float detal = hpDetal / mHpMax;
        float progressFSAddition = detal / (allFSTime - preFSTime);
        float preProgressFSAddition = detal / (allFSTime);

        Image firstBar = detal > 0 ? mHpBarBgIma : mHpBarIma;
        Image lastBar = (firstBar == mHpBarIma) ? mHpBarBgIma : mHpBarIma;

        for (int FS = 1; FS <= allFSTime; FS++)
        {
            yield return 1;

            firstBar.fillAmount += preProgressFSAddition;
            if (FS > preFSTime)
            {
                lastBar.fillAmount += progressFSAddition;
            }
            // The number counts toward the target each frame, truncated to an int.
            mHpText.text = (nowShowInter + (int)(hpFSAddition * FS)).ToString();
        }

        // Snaps to the exact value, removing float drift left by the per-frame additions.
        Set(targetShowInter);
    }

    private void Set(int hp)
    {
        float persent = (float)hp / mHpMax;
        mHpBarBgIma.fillAmount = persent;
        mHpBarIma.fillAmount = persent;
        mHpText.text = hp.ToString();
    }
}
