/*
 * Panel that sends gem, gold and glory amounts typed by the user to the server with the
 * "set_cheat" command and, on success, copies the totals the server returns into GameData.
 * Button_Ok collects the three fields and calls SendData, whose reply goes to CheatBack, which
 * destroys the panel whatever the result.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using UnityEngine.Events;

public class UICheat : MonoBehaviour
{
    Button mBtnOk;
    Button mBtnBack;
    string mGemNum;
    string mGoldNum;
    string mGloryNum;
    string mEditUserNameCmd = "set_cheat";

    public static UICheat Create()
    {
        var obj = UIManager.GetInstance().CreateUI("UI/UI/UICheat");
        obj.SetActive(true);
        var ui = obj.GetComponent<UICheat>();
        ui.InitUI();
        return ui;
    }

    // Use this for initialization
    void InitUI()
    {
        mBtnOk = Gow.c(gameObject).Find<Button>("Button_OK");
        mBtnOk.onClick.AddListener(Button_Ok);

        mBtnBack = Gow.c(gameObject).Find<Button>("Button_Back");
        mBtnBack.onClick.AddListener(Button_Back);
    }

    void SendData()
    {
        JSONNode writeData = new JSONClass();
        writeData["gem"] = mGemNum;
        writeData["gold"] = mGoldNum;
        writeData["glory"] = mGloryNum;
        NetManager.GetInstance().Send(mEditUserNameCmd, writeData, CheatBack);
    }

    public void CheatBack(JSONNode data)
    {
        // Only ret 0 updates GameData, and it stores the server's returned values rather than the
        // typed ones.
        if (data["ret"].AsInt == 0)
        {
            GameData.GetInstance().gem = data["gem"].AsInt;
            GameData.GetInstance().gold = data["gold"].AsInt;
            GameData.GetInstance().glory = data["glory"].AsInt;

            UIPopupWarn.Create("恭喜您，作弊成功！", null);
        }
        else
        {
            UIPopupWarn.Create(data["ret"]);
        }
        Destroy(gameObject);

    }

    public void Button_Ok()
    {
        mGemNum = Gow.c(gameObject).Find<Text>("gemNum").text;
        // An empty field is sent as "0", so the request always carries all three keys with a
        // value.
        if(mGemNum == null || mGemNum == "") {
            mGemNum = "0";
        }
        mGoldNum = Gow.c(gameObject).Find<Text>("goldNum").text;
        if(mGoldNum == null || mGoldNum == "") {
            mGoldNum = "0";
        }

        mGloryNum = Gow.c(gameObject).Find<Text>("gloryNum").text;
        if(mGloryNum == null || mGloryNum == "") {
            mGloryNum = "0";
        }
        SendData();

    }

    public void Button_Back()
    {
        Destroy(this.gameObject);
    }
}
