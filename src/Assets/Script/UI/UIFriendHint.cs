/*
 * A two-button prompt that shows a player's name and a message, either for a friend request or for
 * a game invite. Create picks one of two prefabs by isUp and calls Init, which sets the texts and
 * wires the buttons. Accepting passes the target player id to the confirm delegate. Either button
 * marks the prompt finished and destroys it, and IsFinish reports that flag.
 */
using UnityEngine;

using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SimpleJSON;

public class UIFriendHint : MonoBehaviour {

    SystemDelegate.StringDelegate mConfirmDel;
    string mTargetPlayerId;
    bool mIsFinsih = false;
    public static UIFriendHint Create(string name,string targetPlayerId, SystemDelegate.StringDelegate confirmDel = null,bool isUp = false,string content = null)
    {
        GameObject root;
        if (isUp)
        {
            root = UIManager.GetInstance().CreateUI("UI/UIani_FriendAdd");
        }
        else
        {
            root = UIManager.GetInstance().CreateUI("UI/UIFriendHint");
        }
        UIFriendHint ui = root.GetComponent<UIFriendHint>();
        ui.Init(name, targetPlayerId, confirmDel, isUp,content);
        return ui;
    }

    void Init(string name, string targetPlayerId, SystemDelegate.StringDelegate confirmDel,bool isUp, string content = null)
    {
        Gow.c(gameObject).Find<Text>("name").text = name;
        if (content != null)
        {
            Gow.c(gameObject).Find<Text>("txtword").text = content;
        }

        mConfirmDel = confirmDel;
        mTargetPlayerId = targetPlayerId;


        Button buttonOk = Gow.c(gameObject).Find<Button>("Button_OK");
        buttonOk.onClick.AddListener(Button_Ok);
        Button buttonCannel = Gow.c(gameObject).Find<Button>("Button_No");
        buttonCannel.onClick.AddListener(Button_Back);

        Canvas cascas = gameObject.GetComponent<Canvas>();
        GraphicRaycaster gr = gameObject.GetComponent<GraphicRaycaster>();

        // Given content always wins; otherwise isUp chooses the add-friend text and the other
        // layout gets the invite text.
        if (isUp && content == null)
        {
            Gow.c(gameObject).Find<Text>("txtword").text = ConfigManager.GetInstance().GetText("tip_add_friend");
        }
        else if (content == null)
        {
            Gow.c(gameObject).Find<Text>("txtword").text = ConfigManager.GetInstance().GetText("invite_game");
        }

        buttonOk.GetComponentInChildren<Text>().text = ConfigManager.GetInstance().GetText("tip_accept");
        buttonCannel.GetComponentInChildren<Text>().text = ConfigManager.GetInstance().GetText("tip_refuse");
        // Any Canvas and GraphicRaycaster on the root are removed; a GraphicRaycaster requires a
        // Canvas, so the raycaster is destroyed first.
        if (gr != null)
        {
            Destroy(gameObject.GetComponent("GraphicRaycaster"));
        }

        if (cascas != null)
        {
            Destroy(gameObject.GetComponent("Canvas"));
        }


    }

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}



    public void Button_Ok()
    {
        if (mConfirmDel != null)
        {
            mConfirmDel(mTargetPlayerId);
        }

        mIsFinsih = true;
        Destroy(this.gameObject);
    }

    

    public void Button_Back()
    {
        mIsFinsih = true;
        Destroy(this.gameObject);
    }

    public bool IsFinish()
    {
        return mIsFinsih;
    }

}
