/*
 * Builds the end-of-activity results screen from a server result JSON. Create starts the
 * background music, spawns the prefab and calls InitUI. InitUI removes any in-game PVP view, works
 * out the activity type, picks the rank-entry field that holds each player's score for that type,
 * and fills the rows in rank order. The local player's row is found by user name and highlighted,
 * and its position feeds rankNum and the UIPromote child. Closing runs UIButtonManager's FinishUI
 * hook, if one is set, before destroying the panel.
 */
using UnityEngine.UI;
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

public class UIActivityOver : MonoBehaviour
{
    /// <summary>
    /// Rank entry of the local player. It is filled during the row loop and read afterwards for
    /// rankNum and UIPromote.
    /// </summary>
    private JSONNode selfData;

    private ActivityConfig mActConfig;
    private ActivityType mGameOverType;

    UIPromote mUIPromote;

    public static UIActivityOver Create(JSONNode json, GameType gameType, SystemDelegate.VoidDelegate finishDel = null)
    {
        AudioManager.GetInstance().PlayBackMusic("Audio/BgMusic/bgm_rock");
        GameObject goTmp = UIManager.GetInstance().CreateUI("UI/UIActivity/UIActivityOver");
        UIActivityOver pPanel = goTmp.GetComponent<UIActivityOver>();
        pPanel.InitUI(json, gameType);
        return pPanel;
    }

    void InitUI(JSONNode jsonData, GameType gameType)
    {
		Debug.LogWarning("gameType is " + gameType);
        Debug.LogWarning(jsonData.ToString());
        JSONNode result = jsonData["result"];

        if (PVPViewManager.GetInstance().GetInGame() != null)
        {
            Destroy(PVPViewManager.GetInstance().GetInGame().gameObject);
        }

        // Semifinal games take the type from the semifinal info's ruleType. Other games derive the
        // activity id from the result's gameType minus 100, so gameType 103 looks up activity
        // config 3.
        if (gameType == GameType.pvp_semifinals)
        {
            mGameOverType = (ActivityType)SemifinalManager.GetInstance().GetSemifinalInfo().ruleType;
        }
        else
        {
            int actId = result["gameType"].AsInt - 100;
            mActConfig = ActivityManager.GetInstance().GetActConfig(actId);
            mGameOverType = (ActivityType)mActConfig.GetGameType();
        }
        Gow.c(gameObject).Find<Button>("Button_Ok").onClick.AddListener(() => { Button_Ok(); });
        string gameTypeString=string.Empty;
		Debug.LogWarning ("mGameOverType == " + mGameOverType.ToString ());
        // Maps the activity type to the rank-entry field that holds the score; arcadeAct and
        // disAct both use distance. A type not listed leaves the key empty.
        switch (mGameOverType)
        {
            case ActivityType.goldAct:
                gameTypeString = "initGold";
                break;
            case ActivityType.arcadeAct:            
                gameTypeString = "distance";
                break;
            case ActivityType.disAct:            
                gameTypeString = "distance";
                break;
            case ActivityType.timeAct:
                gameTypeString = "time";
                break;
            case ActivityType.pointAct:
                gameTypeString = "actScore";
                break;
            case ActivityType.circleAct:
                gameTypeString = "singleCircleTime";
                break;

        }


        List<JSONClass> ranks = new List<JSONClass>();
        for (int i=0;i< result["ranks"].Count;i++)
        {
            ranks.Add(result["ranks"][i].AsObject);
        }
        // Orders entries by ascending rank, so index i lands in the child object named i+1 ("1",
        // "2", ...).
        ranks.Sort((item1, item2) => {
            if (item1["rank"].AsInt >= item2["rank"].AsInt)
            {
                return 1;
            }
            return -1;
        });
        for (int i = 0; i < ranks.Count; i++)
        {
            GameObject player = Gow.c(gameObject).Find<Transform>((i + 1).ToString()).gameObject;
            Gow.c(player).Find<Text>("name").text = (string)ranks[i]["userName"];
            string grade = ranks[i][gameTypeString].AsInt.ToString();
            // Time-based fields are in milliseconds and are formatted with Tools.FormatTime_MS
            // instead of being printed as integers.
            if (gameTypeString == "time"||gameTypeString == "singleCircleTime")
            {                
                int mills = ranks[i][gameTypeString].AsInt;              
                grade =Tools.FormatTime_MS(mills);
            }
            Gow.c(player).Find<Text>("grade").text = grade;
            // For time and circle activities, an isFinish of 0 replaces the grade with the
            // localized unfinished text.
            if (mGameOverType == ActivityType.timeAct || mGameOverType == ActivityType.circleAct)
            {
                if (ranks[i]["isFinish"].AsInt==0)
                {
                    Gow.c(player).Find<Text>("grade").text = ConfigManager.GetInstance().GetText("key_Hang_in_the_air");
                }
            }
            // The local player is matched by userName. Its rank is overwritten with its 1-based
            // row position, stored as a string and read back with AsInt further down.
            if ((string)ranks[i]["userName"] == GameData.GetInstance().userName)
            {
                selfData = ranks[i];
                selfData["rank"] = (i + 1).ToString();
                Gow.c(player).Find<Transform>("selfbg").gameObject.SetActive(true);
                Gow.c(player).Find<Text>("name").color = Color.black;
                Gow.c(player).Find<Text>("grade").color = Color.black;
            }
        }
        Gow.c(gameObject).Find<Text>("rankNum").text = selfData["rank"];
        // The icon path is built from the enum name, so each ActivityType needs a matching
        // icon_<name> image.
        Tools.SetImageToImage(Gow.c(gameObject).Find<Image>("icon"), "UI/img/activity/icon_" + mGameOverType.ToString());
		GameObject goPromote = Gow.c (gameObject).Find ("UIPromote");
        goPromote.GetComponent<UIPromote>().InitUI(selfData["rank"].AsInt);
    }

    int SortCompare(JSONClass a, JSONClass b)
    {
        if (a["status"].AsInt.CompareTo(b["status"].AsInt) != 0)
            return a["status"].AsInt.CompareTo(b["status"].AsInt);
        else
            return 1;
    }

    public void Button_Ok()
    {
        DestroyUI();
    }   

    /// <summary>
    /// FinishUI is read from UIButtonManager at close time, so whoever set it is notified before
    /// the panel is destroyed.
    /// </summary>
    void DestroyUI()
    {
        if (UIButtonManager.GetInstance().FinishUI != null)
        {
            var finish = UIButtonManager.GetInstance().FinishUI;
            finish();
        }
        Destroy(gameObject);
    }
}
