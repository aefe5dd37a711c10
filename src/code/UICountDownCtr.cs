/*
 * Waiting panel that shows a countdown in seconds and destroys itself when it reaches zero. Create
 * picks one of three prefabs, with the limit-time flag taking precedence over isMyFinish, and Init
 * fills the texts, adds the girl model when isMyFinish is true and starts CountDownTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BJ.EasyAR;
using UnityEngine.UI;
using UnityEngine.Events;

public class UICountDownCtr : MonoBehaviour
{
    Text mCountDownTex;
    int mTime;

    public static UICountDownCtr Create(bool isMyFinish, int time, bool isLimitTimeModel = false)
    {
        GameObject obj;
        if (isLimitTimeModel) {
            obj = UIManager.GetInstance().CreateUI("UI/UI/UIEndWaitLimitTime");
        } else  if( isMyFinish){
            obj = UIManager.GetInstance().CreateUI("UI/UI/UIEndWaitfirst");
        } else {
            obj = UIManager.GetInstance().CreateUI("UI/UI/UIEndWaitNofirst");
        }
        UICountDownCtr item = obj.GetComponent<UICountDownCtr>();
        item.Init(isMyFinish, time);
        return item;
    }

    void Init(bool isMyFinish, int time)
    {
        mTime = time;
        GameObject time_object = Gow.c(gameObject).Find("time");
        mCountDownTex = Gow.c(time_object).Find<Text>("text2");

        if (Gow.c(gameObject).Find<Text>("waittext") != null)
            Gow.c(gameObject).Find<Text>("waittext").text = ConfigManager.GetInstance().GetText("seettlement"); //        结算中

        mCountDownTex.text = mTime.ToString();

        if (isMyFinish)
        {
            CreateGirl();
        }

        UIManager.GetInstance().ImageChange(Gow.c(gameObject).Find<Image>("finish"));

        StartCoroutine(CountDownTime());
    }

    private void CreateGirl()
    {
        GameObject parent = Gow.c(gameObject).Find("GirlHolder");
        // Old children of GirlHolder are cleared first so only the newly loaded model remains.
        BJUtility.PurgeChildren(parent);
        int girlType  = GirlManager.GetInstance().girlType;
        GameObject girlObject = ImageResource.LoadUIGirl(parent, girlType);
    }

    /// <summary>
    /// Decrements once per second before checking, so a start of 3 shows 3, 2, 1, 0 and the panel
    /// is destroyed three seconds in; a start of 0 or less still waits a second and shows a
    /// negative number before it is destroyed.
    /// </summary>
    IEnumerator CountDownTime()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            mTime--;
            mCountDownTex.text = mTime.ToString();
            if(mTime <= 0)
            {
                break;
            }
        }
        DestroySelf();
    }

    public void DestroySelf()
    {
        GameObject.Destroy(gameObject);
    }
}
