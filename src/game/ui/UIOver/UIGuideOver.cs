/*
 * Shows the end-of-run summary for the local player and closes on OK. Create instantiates the
 * prefab and calls Init, which picks the player's record: from the ranks array by matching userId,
 * or, when ranks is empty, the data itself if its userId matches. If neither matches, the empty
 * object created with the field is used. Time, distance, gold and points are then written into the
 * panel's text fields.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class UIGuideOver : MonoBehaviour
{
    SystemDelegate.VoidDelegate confirmDel;
    JSONClass mMyInfo = new JSONClass();

    public static UIGuideOver Create(JSONNode data, SystemDelegate.VoidDelegate del = null)
    {
        GameObject obj = UIManager.GetInstance().CreateUI("UI/UIOver/UIGuideOver");
        UIGuideOver uiGuideOver = obj.GetComponent<UIGuideOver>();
        uiGuideOver.Init(data, del);
        return uiGuideOver;
    }

    void Init(JSONNode data, SystemDelegate.VoidDelegate del)
    {
        Gow.c(gameObject).Find<Button>("Button_Ok").onClick.AddListener(ButtonOK);
        if (del != null)
        {
            confirmDel = del;
        }

        JSONArray ranks = data["ranks"].AsArray;
        if (ranks.Count > 0)
        {
            for (int i = 0; i < ranks.Count; i++)
            {
                if ((string)ranks[i]["userId"] == GameData.GetInstance().userId)
                {
                    mMyInfo = ranks[i].AsObject;
                    break;
                }
            }
        }
        else if ((string)data["userId"] == GameData.GetInstance().userId)
        {
            mMyInfo = data.AsObject;
        }

        // time is in milliseconds, so 125400 becomes 125 seconds before formatting.
        int time = mMyInfo["time"].AsInt / 1000;
        GameObject go_time = Gow.c(gameObject).Find("time");
        GameObject go_dis = Gow.c(gameObject).Find("dis");
        GameObject go_gold = Gow.c(gameObject).Find("gold");
        GameObject go_grade = Gow.c(gameObject).Find("grade");
        Gow.c(go_time).Find<Text>("num").text = Tools.GetTimeFormat(time);
        Gow.c(go_dis).Find<Text>("num").text = mMyInfo["distance"].AsInt + "m";
        Gow.c(go_gold).Find<Text>("num").text = mMyInfo["gold"];
        Gow.c(go_grade).Find<Text>("num").text = mMyInfo["allPoint"];
    }

    void Start()
    {

    }

    void Update()
    {

    }

    void ButtonOK()
    {
        // The popup is shown and the callback run before the panel destroys itself.
        UIPopupInfo.Create(ConfigManager.GetInstance().GetText("tip_car_try"));
        if (confirmDel != null)
        {
            confirmDel();
        }
        UnityEngine.Object.Destroy(gameObject);
    }
}
