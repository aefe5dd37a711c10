/*
 * Builds the face-to-face results screen from a server result. It removes the in-game view, orders
 * the players by rank and fills up to four row slots with name and score, highlighting the local
 * player. Which score field is shown depends on the rule type, decoded from gameType by
 * subtracting 500, and time scores are formatted as minutes and seconds. The local player's row,
 * matched by user name, supplies the rank shown in the heading and passed to the promotion panel.
 * Closing runs the shared FinishUI callback before destroying the screen.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using SimpleJSON;

public class UIFaceToFaceOver : MonoBehaviour
{

    JSONNode mSelfData;
    public static UIFaceToFaceOver Create(JSONNode json, SystemDelegate.VoidDelegate finishDel = null)
    {
        AudioManager.GetInstance().PlayBackMusic("Audio/BgMusic/bgm_rock");//UI背景音效
        GameObject go = UIManager.GetInstance().CreateUI("UI/UIFaceToFace/UIFTFOver");
        UIFaceToFaceOver pvpOver = go.GetComponent<UIFaceToFaceOver>();
        pvpOver.InitUI(json);
        return pvpOver;
    }

    void InitUI(JSONNode josnData)
    {
        JSONNode result = josnData["result"];
        if (null != PVPViewManager.GetInstance().GetInGame())
        {
            Destroy(PVPViewManager.GetInstance().GetInGame().gameObject);
        }
        Gow.c(gameObject).Find<Button>("Button_Ok").onClick.AddListener(()=> { Button_Ok(); });
        // For example a gameType of 501 gives rule type 1; values outside the four cases leave
        // tabName empty.
        int gameType = result["gameType"].AsInt - 500;
        string tabName = string.Empty;
        switch ((FTFRuleType)gameType)
        {
            case FTFRuleType.arcade:
                tabName = "time";
                break;
            case FTFRuleType.circle:
                tabName = "time";
                break;
            case FTFRuleType.gold:
                tabName = "initGold";
                break;
            case FTFRuleType.loop:
                tabName = "distance";
                break;
        }
        List<JSONClass> ranklist = new List<JSONClass>();
        for (int rankCount = 0; rankCount < result["ranks"].Count; rankCount++)
        {
            ranklist.Add(result["ranks"][rankCount].AsObject);
        }
        // Orders rows by ascending rank so that list position i fills the slot named i+1.
        ranklist.Sort(delegate (JSONClass item1, JSONClass item2)
          {
              if ((item1)["rank"].AsInt >= (item2)["rank"].AsInt)
              {
                  return 1;
              }
              return -1;
          });
        for (int i = 0; i < ranklist.Count; i++)
        {
            GameObject resultItem = Gow.c(gameObject).Find<Transform>((i + 1).ToString()).gameObject;
            Gow.c(resultItem).Find<Text>("name").text = (string)(ranklist[i])["userName"];
            string recordText = (ranklist[i])[tabName].AsInt.ToString();
            if (tabName == "time")
            {
                int acrTime = (ranklist[i])[tabName].AsInt;
                recordText = Tools.FormatTime_MS((int)acrTime);
            }
            Gow.c(resultItem).Find<Text>("grade").text = recordText;
            // In rule type 1 a player who did not finish shows the unfinished text instead of a
            // score.
            if (gameType == 1 && (ranklist[i])["isFinish"].AsInt == 0)
            {
                Gow.c(resultItem).Find<Text>("grade").text = ConfigManager.GetInstance().GetText("key_Hang_in_the_air");
            }
            if ((string)(ranklist[i])["userName"] == GameData.GetInstance().userName)
            {
                mSelfData = ranklist[i];
                // Overwrites the server rank with the display position, as a string, which the
                // heading and UIPromote then read.
                mSelfData["rank"] = (i + 1).ToString();
                Gow.c(resultItem).Find<Transform>("selfbg").gameObject.SetActive(true);
                Gow.c(resultItem).Find<Text>("name").color = Color.black;
                Gow.c(resultItem).Find<Text>("grade").color = Color.black;
            }
        }
        // Slots past the row count are hidden; with three ranks, slot "4" is switched off.
        if (ranklist.Count != 4)
        {
            for (int i = ranklist.Count; i < 4; i++)
            {
                Gow.c(gameObject).Find<Transform>((i + 1).ToString()).gameObject.SetActive(false);
            }
        }
        Gow.c(gameObject).Find<Text>("rankNum").text = string.Format(ConfigManager.GetInstance().GetText("over_ranking"), (string)mSelfData["rank"]);
        GameObject UIPromote = Gow.c(gameObject).Find("UIPromote");
        UIPromote.GetComponent<UIPromote>().InitUI(mSelfData["rank"].AsInt);
    }

    public void Button_Ok()
    {
        DestroyUI();
    }
    void DestroyUI()
    {
        // FinishUI is invoked only when it is set, and before the screen is destroyed.
        if (UIButtonManager.GetInstance().FinishUI != null)
        {
            UIButtonManager.GetInstance().FinishUI();
        }
        Destroy(gameObject);
    }
}
