/*
 * Represents one searched user in the friend-select list, with a button that sends an
 * invite_friend request for that user. The item keeps its list parent and the whole panel. When
 * the reply arrives it removes itself, closes the panel if the list is nearly empty, and then
 * reports the result.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class UIFriItem : MonoBehaviour {
    JSONNode mJSONFriend;
    SystemDelegate.VoidDelegate mConfirmDel;

    Button mAdd;
    SystemDelegate.VoidDelegate mCancleDel;

    GameObject mFather;
    GameObject mGrandpa;
    void Start () {
	}
	
	void Update () {
	
	}

    public static UIFriItem Create(GameObject preItem, JSONNode data,GameObject parent, GameObject grandpa)
    {
        GameObject item = Tools.createGameObjectTr(preItem, parent);
        UIFriItem UIItem = item.GetComponent<UIFriItem>();
        UIItem.Init(data , parent, grandpa);
        return UIItem;
    }

    void Init(JSONNode data,GameObject parent,GameObject grandpa)
    {
        
        mGrandpa = grandpa;
        mFather = parent;
        mAdd = Gow.c(gameObject).Find<Button>("Button_Add");
        mAdd.onClick.AddListener(BottonAdd);
        mJSONFriend = data;
        JSONClass friendJson = data.AsObject;
        gameObject.name = data["userName"];
        gameObject.SetActive(true);
        // isFriend 0 shows the invite label and its icon; any other value shows the friend label
        // with the icon hidden.
        Gow.c(mAdd.gameObject).Find<Text>("word").text = (data["isFriend"].AsInt == 0) ? 
            ConfigManager.GetInstance().GetText("button_invite")
            : ConfigManager.GetInstance().GetText("button_friend");
        Gow.c(mAdd.gameObject).Find("icon").SetActive(data["isFriend"].AsInt == 0);
        Gow.c(gameObject).Find<Text>("name").text = data["userName"];
    }

    public void BottonAdd()
    {
        string userId = mJSONFriend["userId"];

        string command = "invite_friend";
        JSONNode data = new JSONClass();
        data["friendId"] = userId;
        NetManager.GetInstance().Send(command, data, Result);
     }

    int ShowChildCount(GameObject go)
    {
        int num = 0;
        foreach(Transform child in go.transform)
        {
            num += 1;
        }
        return num;
    }

    void Result(JSONNode data)
    {
        Destroy(gameObject);
        // Unity's Destroy takes effect after the current frame, so this item is still counted;
        // with two children left the whole panel is closed.
        if(ShowChildCount(mFather) < 3)
        {
            Destroy(mGrandpa);
        }
        int ret = data["ret"].AsInt;
        // Only codes 1101 and 1106 show a warning; every other ret shows the success popup.
        if (ret == 1101 || ret == 1106)
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("net_friend_" + (string)data["ret"]), null, null);
            return;
        }
        UIPopupInfo.Create(ConfigManager.GetInstance().GetText("net_success"));
    }
}
