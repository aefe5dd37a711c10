/*
 * One row of the received-request list: it clones a template under a parent, shows the requester's
 * name and keeps their user id. Accepting or refusing sends that id to the server. Every reply
 * first calls the refresh delegate given at creation. It then shows a warning keyed by a positive
 * ret or, on zero, destroys the row and shows success.
 */
using UnityEngine;

using UnityEngine.UI;
using SimpleJSON;

public class UIAddFriendOpenItem : MonoBehaviour {
    string mUserId;
    SystemDelegate.VoidDelegate mRefreshdel;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public static UIAddFriendOpenItem Create(GameObject preItem, GameObject parent, JSONNode data, SystemDelegate.VoidDelegate del)
    {
        // UIAddFriendOpen hides the template, so the clone must be activated before use.
        GameObject ob = Tools.createGameObjectTr(preItem, parent);
        ob.SetActive(true);
        UIAddFriendOpenItem ui = ob.GetComponent<UIAddFriendOpenItem>();
        ui.Init(data, del);
        return ui;
    }
    void Init(JSONNode data, SystemDelegate.VoidDelegate del)
    {
        mRefreshdel = del;
        Gow.c(gameObject).Find<Text>("name").text = (string)data["userName"];
        mUserId = (string)data["userId"];
        Gow.c(gameObject).Find<Button>("Button_OK").onClick.AddListener(ButtonAccept);
        Gow.c(gameObject).Find<Button>("Button_No").onClick.AddListener(ButtonRefuse);
        Gow.c(gameObject).Find<Text>("word").text = ConfigManager.GetInstance().GetText("tip_add_friend");
    }

    void ButtonAccept()
    {
        string key = "add_friend";
        JSONClass data = new JSONClass();
        data["friendId"] = mUserId;
        NetManager.GetInstance().Send(key, data, Result);
    }
    void ButtonRefuse()
    {
        string key = "refuse_friend";
        JSONClass data = new JSONClass();
        data["friendId"] = mUserId;
        NetManager.GetInstance().Send(key, data, Result);
    }
    void Result(JSONNode data)
    {
        if (mRefreshdel != null)
        {
            mRefreshdel();
        }
        int ret = data["ret"].AsInt;
        // A negative ret falls through with no message.
        if (ret > 0)
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("net_friend_" + ret.ToString()));
        }
        else if (ret == 0)
        {
            Destroy(this.gameObject);
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("net_success"));
        }
    }
}
