/*
 * Ticket dialog shown before entering a face-to-face room. Create builds the prefab, then InitUI
 * shows the create or join panel depending on the FTFState. If the bag holds no ticket it shows a
 * buy button, otherwise a use button. Buying checks the bag against the configured ticket price
 * and sends "buy_ticket"; a successful reply carries on as if use had been pressed. Using opens
 * the ready screen either as owner with room id -1 or as a member with the typed room id.
 */
using static SystemDelegate;
using UnityEngine;
using UnityEngine.UI;

public class UITicket : MonoBehaviour
{
    private FTFState mFTFState;
    private InputField mFTFIdField;

    /// <summary>
    /// 入口函数
    /// </summary>
    public static UITicket Create(FTFState fTFState)
    {
        // InitUI runs right after the prefab is made, so the fields are set before any button can
        // be clicked.
        GameObject ticket = UIManager.GetInstance().CreateUI("UI/UIFaceToFace/UIFTFTicket");
        UITicket uIFTFTicket = ticket.GetComponent<UITicket>();
        uIFTFTicket.InitUI(fTFState);
        return uIFTFTicket;
    }

    /// <summary>
    /// 初始化UI
    /// </summary>
    private void InitUI(FTFState fTFState)
    {
        // The number of tickets in the bag. It decides below whether buy or use is shown, and it
        // is displayed on the use button.
        int stock = GameData.GetInstance().GetBagNum(BagType.ticket.ToString());
        mFTFState = fTFState;
        Button back = gameObject.Find<Button>("Button_Back");
        back.onClick.AddListener(ButtonBack);
        Button buy = gameObject.Find<Button>("Button_Buy");
        Button use = gameObject.Find<Button>("Button_Use");
        GameObject ownerUI = gameObject.Find("create");
        GameObject playerUI = gameObject.Find("join");
        playerUI.SetActive(false);
        ownerUI.SetActive(true);
        // The room id field belongs to the join panel and is read later by SearchFTFRoom.
        mFTFIdField = playerUI.Find<InputField>("input_num");
        use.gameObject.Find<Text>("cost").text = stock.ToString();

        use.gameObject.Find<Text>("word").text = ConfigManager.GetInstance().GetText("join");
        gameObject.Find("create").GetComponentInChildren<Text>().text = ConfigManager.GetInstance().GetText("need_ticket");
        playerUI.gameObject.Find("ifText").GetComponentInChildren<Text>(true).text = ConfigManager.GetInstance().GetText("need_ticket");
        // The seek state shows the join panel; any other state keeps the create panel.
        if (fTFState == FTFState.seek)
        {
            playerUI.SetActive(true);
            ownerUI.SetActive(false);
        }
        // With no tickets only buy is shown, with its cost drawn from the "ticketPrice" config
        // JSON; otherwise only use is shown. Each listener is attached only to the button that is
        // visible.
        if (stock < 1)
        {
            buy.gameObject.SetActive(true);
            use.gameObject.SetActive(false);
            
            SimpleJSON.JSONClass sellPrice = (SimpleJSON.JSONNode.Parse(ConfigManager.GetInstance().GetConfigValues("ticketPrice")) as SimpleJSON.JSONClass);
            GameObject goShow = buy.gameObject.Find("ui");
            ConsumableManager.GetInstance().SetRewardInfo(sellPrice, goShow, 1);
            buy.onClick.AddListener(ButtonBuy);
        }
        else
        {
            buy.gameObject.SetActive(false);
            use.gameObject.SetActive(true);
            use.onClick.AddListener(ButtonJoin);
        }
    }

    /// <summary>
    /// 请求发起房间
    /// </summary>
    private void SearchFTFRoom()
    {
        // An empty room id shows a warning and opens nothing.
        if (mFTFIdField.text == string.Empty)
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("warn_fill_room"));
            return;
        }
        UIFaceToFaceReady.Create(FTFState.member, int.Parse(mFTFIdField.text));
    }

    /// <summary>
    /// 搜索房间
    /// </summary>
    private void SearchFTFId()
    {
        // The room id is sent as text, and the reply goes to FTFRoomBack.
        string methodName = "join_face_room";
        SimpleJSON.JSONNode data = new SimpleJSON.JSONClass();
        data["ftfId"] = mFTFIdField.text;
        NetManager.GetInstance().Send(methodName, data, FTFRoomBack);
    }


    /// <summary>
    /// 请求成功回调 搜索房间
    /// </summary>
    private void FTFRoomBack(SimpleJSON.JSONNode data)
    {
        // On 0 the ready screen opens with the room id returned by the server and this dialog
        // closes. On -1 nothing happens. A positive code shows a localized message looked up from
        // a "net_" key built from the code. Any other negative code does nothing.
        switch (data["ret"].AsInt)
        {
            case 0:
                UIFaceToFaceReady.Create(FTFState.member, data["ftfId"].AsInt);
                ButtonBack();
                break;
            case -1:
                break;
            default:
                if (data["ret"].AsInt > 0)
                {
                    string retText = "net_" + data["ret"];
                    UIPopupWarn.Create(ConfigManager.GetInstance().GetText(retText));
                }
                break;
        }
    }

    /// <summary>
    /// 请求购买
    /// </summary>
    private void SendBuyTicket(int number)
    {
        string methodName = "buy_ticket";
        SimpleJSON.JSONNode data = new SimpleJSON.JSONClass();
        data["number"] = number.ToString();
        NetManager.GetInstance().Send(methodName, data, GetTicket);
    }

    /// <summary>
    /// 请求回调 购买
    /// </summary>
    private void GetTicket(SimpleJSON.JSONNode data)
    {
        // On success the purchase goes straight into ButtonJoin; on a positive code the server's
        // info text is shown.
        if (data["ret"].AsInt == 0)
        {
            UIPopupInfo.Create(ConfigManager.GetInstance().GetText("buy_success"));
            ButtonJoin();
        }
        else if (data["ret"].AsInt > 0)
        {
            UIPopupWarn.Create(data["info"]);
        }
        // Runs for every reply code, including negative ones that show no message.
        Destroy(gameObject);
    }

    /// <summary>
    /// 购买按钮
    /// </summary>
    private void ButtonBuy()
    {
        // The price is parsed again from config. If the bag cannot cover it, no request is sent
        // and the dialog stays open.
        SimpleJSON.JSONClass priceObj = SimpleJSON.JSONNode.Parse(ConfigManager.GetInstance().GetConfigValues("ticketPrice")) as SimpleJSON.JSONClass;
        if (!GameData.GetInstance().CheckBag(priceObj))
        {
            UIPopupInfo.Create(ConfigManager.GetInstance().GetText("warn_money_deficit"));
            return;
        }
        SendBuyTicket(1);
    }

    private void ButtonJoin()
    {
        // The owner creates a room, so no id is needed and -1 is passed. Any other state goes
        // through SearchFTFRoom with the typed id.
        if(mFTFState == FTFState.owenr)
        {
            UIFaceToFaceReady.Create(mFTFState, -1);
            Destroy(gameObject);
            return;
        }
        SearchFTFRoom();
        // The dialog closes here even when SearchFTFRoom only showed the empty-id warning.
        Destroy(gameObject);
    }

    private void ButtonBack()
    {
        Destroy(gameObject);
    }
}
