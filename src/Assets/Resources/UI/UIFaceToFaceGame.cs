/*
 * Tracks the player's face-to-face winning streak in a lazily created singleton and shows it on
 * the face-to-face lobby screen. FaceToFaceManager caches the count in one field. Login data seeds
 * it and logout clears it. A match result or exit event, a lobby refresh or a claimed award asks
 * the server again through get_straight_count, and the reply overwrites the field.
 * UIFaceToFaceGame builds the lobby, wires its buttons to ticket screens for creating or seeking a
 * room, and writes the count/target text each time the screen gains focus.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class FaceToFaceManager
{
    int mStrightCount;
    static FaceToFaceManager sInstance;
    /// <summary>
    /// Listeners are registered only here, so events raised before the first GetInstance call never
    /// reach the manager.
    /// </summary>
    FaceToFaceManager()
    {
        EventNotificationCenter.GetInstance().AddListener<JSONNode>("on_login", InitStrightCount);
        EventNotificationCenter.GetInstance().AddListener("on_logout", ReturnToZero);
        EventNotificationCenter.GetInstance().AddListener<JSONNode>("PVP.result", Init);
        EventNotificationCenter.GetInstance().AddListener<JSONNode>("PVP.exitEvent", Init);
    }
    public static FaceToFaceManager GetInstance()
    {
        if (null == sInstance)
        {
            sInstance = new FaceToFaceManager();
        }
        return sInstance;
    }

    public void InitStrightCount(JSONNode data)
    {
        mStrightCount = data["strightCount"].AsInt;

    }

    public void Init(JSONNode data)
    {
        SearchStrightCount();
    }

    //发送消息获取最新轮次
    public void SearchStrightCount()
    {
        string command = "get_straight_count";
        JSONNode data = new JSONClass();
        NetManager.GetInstance().Send(command, data, FetchReply);
    }

    void FetchReply(JSONNode data)
    {
        // A nonzero ret leaves the cached count unchanged.
        if (data["ret"].AsInt == 0)
        {
            mStrightCount= data["ftfstraight"].AsInt;
        }
    }

    //设置轮次
    public void SetStrightCount(int ftfstraight)
    {
        mStrightCount= ftfstraight;
    }

    public int GetStrightCount()
    {
        // Returns the count held now; the query sent here only changes mStrightCount when
        // FetchReply runs, so the caller may get the value from before the reply.
        SearchStrightCount();
        return mStrightCount;
    }

    public void ReturnToZero()
    {
        mStrightCount = 0;
    }

    public string GetFTFStrightStr()
    {
        // With a count of 2 and a straightNum config value of 5 this yields "2/5".
        return GetStrightCount().ToString() + "/" + (string)ConfigManager.GetInstance().GetConfigValues("straightNum");
    }
}

public class UIFaceToFaceGame : MonoBehaviour
{
    void Awake()
    {
        // Refreshes the progress text each time the lobby's UIComponent reports focus, which also
        // sends a new streak query.
        gameObject.GetComponent<UIComponent>().focusDel += SetStraightNum;
    }
    public static UIFaceToFaceGame Create()
    {
        GameObject go = UIManager.GetInstance().CreateUI("UI/UIFaceToFace/UIFTFRoom");
        UIFaceToFaceGame friendGame = go.GetComponent<UIFaceToFaceGame>();
        friendGame.InitUI();
        return friendGame;
    }

    void InitUI()
    {
        GameObject creatRoom = Gow.c(gameObject).Find("CreatRoom");
        GameObject searchRoom = Gow.c(gameObject).Find("SearchRoom");
        Gow.c(creatRoom).Find<Button>("Button").onClick.AddListener(ButtonCreateGame);
        Gow.c(searchRoom).Find<Button>("Button").onClick.AddListener(ButtonJoinGame);
        Gow.c(gameObject).Find<Button>("Button_Back").onClick.AddListener(ButtonBack);
        Gow.c(gameObject).Find<Button>("ButtonAward").onClick.AddListener(ButtonAward);
        Gow.c(gameObject).Find("SearchRoom").GetComponentInChildren<Text>().text = ConfigManager.GetInstance().GetText("Button_FindRoom");
        Gow.c(gameObject).Find("CreatRoom").GetComponentInChildren<Text>().text = ConfigManager.GetInstance().GetText("Button_CreateRoom");
        Gow.c(gameObject).Find("Reward").GetComponentInChildren<Text>().text = ConfigManager.GetInstance().GetText("winning_streak");

    }
    void SetStraightNum()
    {
        Gow.c(gameObject).Find<Text>("Progress").text = FaceToFaceManager.GetInstance().GetFTFStrightStr();
    }
    void ButtonCreateGame()
    {
        UITicket.Create(FTFState.owenr);
    }

    void ButtonJoinGame()
    {
        UITicket.Create(FTFState.seek);
    }

    void ButtonBack()
    {
        Destroy(gameObject);
    }

    void ButtonAward()
    {
        string command = "award_straight_award";
        JSONNode data = new JSONClass();
        NetManager.GetInstance().Send(command, data, AwardResult);
    }
    void AwardResult(JSONNode data)
    {
        int ret = data["ret"].AsInt;
        // Positive codes show the matching net_ text, 0 shows the award mail and queries the
        // streak again, and negative codes do nothing.
        if (ret > 0)
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("net_" + ret), null, null);
        }
        else if (ret == 0)
        {
            UIMailReceive.Create(data["award"]);
            FaceToFaceManager.GetInstance().SearchStrightCount();
        }
    }
}
