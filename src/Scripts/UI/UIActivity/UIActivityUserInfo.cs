/*
 * Collects a player's name and phone number after an activity match and submits them with the
 * match score. InitUI keeps the given rank data, takes the score from its allPoint field, and
 * takes the activity id from GameData's current activity. Button_OK validates the inputs and sends
 * them only when every check passes. A successful reply triggers a leave-room request for the room
 * stored in GameData.jsonCurActRoomData and closes the panel.
 */
using UnityEngine.UI;
using UnityEngine;
using SimpleJSON;

public class UIActivityUserInfo : MonoBehaviour
{
    InputField inputName;
    InputField inputTel;
    JSONNode overData;
    int gameGrade = 0;
    int activityId = 0;
    SystemDelegate.VoidDelegate callback;

    void Start(){}
    void Update(){}

    public static UIActivityUserInfo Create(JSONNode data, SystemDelegate.VoidDelegate back = null)
    {
        GameObject goTmp = UIManager.GetInstance().CreateUI("UI/UIActivity/UIActivityUserInfo");
        UIActivityUserInfo pBuildPanel = goTmp.GetComponent<UIActivityUserInfo>();
        pBuildPanel.InitUI(data, back);
        return pBuildPanel;
    }

    public void InitUI(JSONNode data, SystemDelegate.VoidDelegate back = null)
    {
        overData = data;
        callback = back;
        // allPoint is read from the rank entry that UIBuildSoloActivity passes in when a result
        // arrives.
        gameGrade = overData["allPoint"].AsInt;
        activityId = GameData.GetInstance().jsonCurActData["id"].AsInt;
        inputName = Gow.c(gameObject).Find<InputField>("input_name");
        inputTel = Gow.c(gameObject).Find<InputField>("input_tel");
        Gow.c(gameObject).Find<Button>("Button_OK").onClick.AddListener(Button_OK);

    }


    /// <summary>
    /// Checks run in order, and the first failure shows its popup and stops: no symbols, Chinese
    /// characters, a length of 4 to 12 by Tools.GetStringLength, then an 11-character all-digit
    /// phone number.
    /// </summary>
    void JudgeInput()
    {
        if (Tools.IsSymbol(inputName.text))
        {
            UIPopupWarn.Create("名字中含有非法字符。", null, null);
        }
        else if(!Tools.IsChinese(inputName.text))
        {
            UIPopupWarn.Create("请输入中文名字。", null, null);
        }
        else if (Tools.GetStringLength(inputName.text) > 12||Tools.GetStringLength(inputName.text) < 4)
        {
            UIPopupWarn.Create("名字长度为4到12个字节。", null, null);
        }
        else if (!Tools.IsNumber(inputTel.text) || inputTel.text.Length != 11)
        {
            UIPopupWarn.Create("请填写正确手机号。", null, null);
        }
        else
        {
            Send_ActivityUserInfo();
        }
    }

    void Send_ActivityUserInfo()
    {
        string netModel = "Activity_SetUserInfo";
        JSONNode jsonParam = new JSONClass();
        // name, room_id and key come from the current activity data, not from the inputs; the
        // typed name goes in username.
        jsonParam["userID"] = GameData.GetInstance().userId;
        jsonParam["id"] = activityId.ToString();
        jsonParam["name"] = (string)GameData.GetInstance().jsonCurActData["name"];
        jsonParam["room_id"] = (string)GameData.GetInstance().jsonCurActData["room_id"];
        jsonParam["key"] = (string)GameData.GetInstance().jsonCurActData["key"];
        jsonParam["username"] = inputName.text;
        jsonParam["grade"] = gameGrade.ToString();
        jsonParam["tel"] = inputTel.text;
        NetManager.GetInstance().Send(netModel, jsonParam, Get_ActivityUserInfo);
    }

    void Get_ActivityUserInfo(SimpleJSON.JSONNode data)
    {
        if (data["ret"].AsInt == 0)
        {
            // The leave-room request is sent before the panel is destroyed. Its reply handler is
            // empty, so the outcome is not checked.
            Send_OutPlayerToRoom();
            Destroy(gameObject);
        }
        else
        {
            // On failure the panel stays open with its inputs, so the user can correct them and
            // press OK again.
            UIPopupWarn.Create(data["info"], null, null);
        }
    }

    /// <summary>
    /// 大乱斗模式退出房间
    /// </summary>
    void Send_OutPlayerToRoom()
    {
        string activityAdress = "Activity_OutPlayerToRoom";
        SimpleJSON.JSONNode jsonParam = new SimpleJSON.JSONClass();
        jsonParam["userId"] = new JSONData(GameData.GetInstance().userId);
        jsonParam["avtivity_room_id"] = (string)GameData.GetInstance().jsonCurActRoomData["roomId"];
        NetManager.GetInstance().Send(activityAdress, jsonParam, Get_OutPlayerToRoom);
    }

    void Get_OutPlayerToRoom(SimpleJSON.JSONNode data)
    {
    }

    public void Button_OK()
    {
        JudgeInput();
        if (callback != null)
        {
            callback();
        }
        
    }
}
