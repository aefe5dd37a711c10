/*
 * Shows a screen where the player types a user name and asks the server for that user. Create
 * builds it through UIManager and must call Init, which finds the buttons and sets the localized
 * labels. Init also hooks the screen so the input field appears only after the open animation.
 * Confirming sends the name under "select_friends"; a zero ret opens UIFriendSelect with the reply
 * and destroys this screen.
 */
using UnityEngine;

using UnityEngine.UI;
using SimpleJSON;


public class UIAddFriend : MonoBehaviour {
    private Button mButtonOk;
    private Button mButtonReturn;

    public static UIAddFriend Create()
    {
        GameObject root = UIManager.GetInstance().CreateUI("UI/UIAddFriend");
        UIAddFriend ui = root.GetComponent<UIAddFriend>();
        ui.Init();
        return ui;       
    }

    void Init()
    {
        mButtonOk = Gow.c(gameObject).Find<Button>("Button_OK");
        mButtonOk.onClick.AddListener(OnButtonDetemine);
        Gow.c(mButtonOk.gameObject).Find<Text>("word").text = ConfigManager.GetInstance().GetText("button_seek");

        mButtonReturn = Gow.c(gameObject).Find<Button>("Button_Back");

        Gow.c(gameObject).Find<Text>("Placeholder").text = ConfigManager.GetInstance().GetText("enter_user_name");
        Gow.c(gameObject).Find<Text>("newfriendword").text = ConfigManager.GetInstance().GetText("new_friend");

        mButtonReturn.onClick.AddListener(OnButtonReturn);

        gameObject.GetComponent<UIComponent>().postAnimDel += ShowInput;
    }
    void ShowInput()
    {
        Gow.c(gameObject).Find("input").SetActive(true);
    }

    // Use this for initialization
    void Start () {


    }

    // Update is called once per frame
    void Update () {
	
	}

    public void AddFriend()
    {
        string name = Gow.c(gameObject).Find<Text>("Name").text;
        // An empty name shows a warning and sends nothing.
        if (name == string.Empty)
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("key_input_null"));
            return;
        }

        string key = "select_friends";
        JSONNode data = new JSONClass();
        data["userName"] = name;
        NetManager.GetInstance().Send(key, data, AddFriendResult);
    }

    public void AddFriendResult(JSONNode data)
    {
        JSONClass obj = data.AsObject;
        // A non-zero ret leaves the screen open with nothing shown.
        if (obj["ret"].AsInt != 0)
        {
        }
        else
        {
           //显示查找的用户界面 
           UIFriendSelect.Create(data);

           Destroy(this.gameObject);
        }

    }

    public void OnButtonReturn()
    {
        Destroy(this.gameObject);
    }


    public void OnButtonDetemine()
    {
        AddFriend();
    }

}
