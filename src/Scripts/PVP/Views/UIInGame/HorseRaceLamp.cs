/*
 * Shows a scrolling announcement banner built from an HRMsgInfo. Create picks a prefab by the
 * message's size type and calls InitUI at once, which fills the text, records the content width
 * and start time, and sets the existence time and runner animation speed from the message. Start
 * runs later and may shift the banner when a particular screen is the current UI.
 */
using UnityEngine;
using UnityEngine.UI;

public class HorseRaceLamp : MonoBehaviour
{
    private HRMsgInfo mHRMsgInfo;
    private float mStartTime;
    private float mWide;
    public double existTime = 100000;

    // Use this for initialization
    void Start()
    {
        // The current UI is read when Start runs, which is after Create and InitUI have already
        // returned.
        UIComponent curUI = UIManager.GetInstance().GetCurUI();
        if (curUI != null)
        {
            if (curUI.GetComponent<UIShowDemo>() != null)
            {
                // The banner is raised to y 240 only when the current UI carries a UIShowDemo
                // component.
                this.transform.localPosition = new Vector3(0, 240, 0);
            }
            Debug.LogWarning("last ui name is " + curUI.gameObject.name);
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    public static HorseRaceLamp Create(HRMsgInfo hrMsgInfo)
    {
        GameObject uiObj;
        // A Middle size type loads the HorseRaceLamp prefab, and any other size type loads
        // HorseRaceLampDown.
        if (hrMsgInfo.GetSizeType() == MsgBoardShowType.Middle)
        {
            uiObj = UIManager.GetInstance().CreateUI("UI/HorseRaceLamp");
        }
        else
        {
            uiObj = UIManager.GetInstance().CreateUI("UI/HorseRaceLampDown");
        }
        HorseRaceLamp horseRaceLamp = uiObj.GetComponent<HorseRaceLamp>();
        horseRaceLamp.InitUI(hrMsgInfo);
        return horseRaceLamp;
    }
   
    private void InitUI(HRMsgInfo hrMsgInfo)
    {
        mHRMsgInfo = hrMsgInfo;
        Gow gow = Gow.c(this.gameObject);
        gow.Find<Text>("content").text = hrMsgInfo.GetContent();
        // The width is read from the content RectTransform's sizeDelta and kept in mWide.
        float w = gow.Find<RectTransform>("content").sizeDelta.x;
        mWide = w;
        mStartTime = Time.time;
        // The message's roll time replaces the default existTime of 100000.
        existTime = hrMsgInfo.GetTimeRoll();
        gow.Find<Animator>("RunRole").speed = (float)hrMsgInfo.GetRollSpeed();
    }

    public HRMsgInfo GetMsgData()
    {
        return mHRMsgInfo;
    }

    public float GetStartTime()
    {
        return mStartTime;
    }
}
