/*
 * Shows the player's friend list, with buttons to search for a new friend, open received requests
 * or close. Awake hooks the open animation so the list is requested only after it finishes. Create
 * calls Init, which stores whether rows are for inviting, sets focus to reload, hides the row
 * template and shows a wait indicator. Each "get_friends" reply removes the indicator, loads
 * FriendManager, and creates one row per friend while clearing that friend's new flag.
 */
using UnityEngine;

using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SimpleJSON;
using System.Collections.Generic;


public class UIFriendInvite : MonoBehaviour {
    private GameObject friendItem;
    private GameObject friendList;
    private Button mButtonReturn;
    private Button mButtonAddFriend;
    private GameObject mWait;
    private bool mIsInvite;
    List<GameObject> inviteItemList;

    void Awake()
    {
        GetComponent<UIComponent>().postAnimDel += InitAfterAnimor;
    }

    // Use this for initialization
    void Start () {

    }

    // Update is called once per frame
    void Update () {
	
	}

    void Init(bool isInvite)
    {
        mIsInvite = isInvite;
        // Assigned with = rather than +=, so any earlier focus handler on this UIComponent is
        // replaced.
        GetComponent<UIComponent>().focusDel = Reflash;
        friendList = Gow.c(gameObject).Find("List");//定位列表位置
        friendItem = Gow.c(gameObject).Find("UIcar_item");//item模板
        friendItem.SetActive(false);


        mButtonAddFriend = Gow.c(gameObject).Find<Button>("addFriend");
        mButtonAddFriend.onClick.AddListener(ButtonAddFriend);

        mButtonReturn = Gow.c(gameObject).Find<Button>("return");
        mButtonReturn.onClick.AddListener(OnButtonReturn);
        Gow.c(mButtonReturn.gameObject).Find<Text>("word").text = ConfigManager.GetInstance().GetText("button_return");
        Gow.c(mButtonAddFriend.gameObject).Find<Text>("word").text = ConfigManager.GetInstance().GetText("button_add"); ;

        Gow.c(gameObject).Find<Text>("nofriendtxt").text = ConfigManager.GetInstance().GetText("no_friend");

        // The wait indicator stays up until the first friend-list reply destroys it.
        mWait = UIWait.Create(true);



        Gow.c(gameObject).Find<Button>("Button_Friend").onClick.AddListener(ButtonFriend);
    }
    public static UIFriendInvite Create(bool isInvite = true)
    {
        GameObject root = UIManager.GetInstance().CreateUI("UI/UIFriendInvite");
        UIFriendInvite ui = root.GetComponent<UIFriendInvite>();
        ui.Init(isInvite);
        return ui;
    }

    int SortByState(JSONClass a1, JSONClass a2)
    {
        if (a2["state"].AsInt.CompareTo(a1["state"].AsInt) != 0)
        {
            return a2["state"].AsInt.CompareTo(a1["state"].AsInt);
        }
        if (a2["glory"].AsInt.CompareTo(a1["glory"].AsInt) != 0)
        {
            return a2["glory"].AsInt.CompareTo(a1["glory"].AsInt);
        }
        return 1;
    }


    void InitAfterAnimor()
    {
        string key = "get_friends";
        JSONNode data = new JSONClass();
        NetManager.GetInstance().Send(key, data, GetFriendList);
    }

    public void GetFriendList(JSONNode data)
    {
        // The request tip follows the flag that UIAddFriendOpen sets from its last request count.
        Gow.c(gameObject).Find("tip_friend").SetActive(GameData.GetInstance().GetFriendState());

        if (mWait != null)
        {
            Destroy(mWait);
        }
        if (data["ret"].AsInt != 0)
        {
           
        }
        else
        {

             JSONArray nDatas = data["friends"].AsArray;
            FriendManager.GetInstance().InitFriendList(nDatas);
            List<FriendInfo> outDatas = FriendManager.GetInstance().GetFriendList();
            if (outDatas.Count == 0)
            {
                Gow.c(gameObject).Find("nofriendtxt").SetActive(true); ;
                ConfigManager.GetInstance().GetText("key_have_no_friend");
            }
            else
            {
                Gow.c(gameObject).Find("nofriendtxt").SetActive(false); ;
            }

            for (int i = 0; i < outDatas.Count; i++)
            {
                // Rows are only added here; Reflash clears the old ones before asking again, while
                // the first request after the animation fills an empty list.
                UIFriendInviteItem.Create(friendItem, outDatas[i], friendList,mIsInvite);

                outDatas[i].isNew = false;
            }
        }
    }

    void Reflash()
    {

        // The index starts at 1, so the first child is kept and every later row is destroyed
        // before the list is requested again.
        for (int i = 1; i < friendList.transform.childCount; i++)
        {
            GameObject g = friendList.transform.GetChild(i).gameObject;

            Destroy(g);
        }
        string key = "get_friends";
        JSONNode data = new JSONClass();
        NetManager.GetInstance().Send(key, data, GetFriendList);
    }

    public void OnButtonReturn()
    {
        Destroy(this.gameObject);
    }

    public void ButtonAddFriend()
    {
        UIAddFriend.Create();
    }
    public void ButtonFriend()
    {
        UIAddFriendOpen.Create();
    }


    public void CloseUIFriendInvite()
    {
        Destroy(this.gameObject);
    }
}
