/*
 * Lists the friend requests the player has received and lets them accept or refuse all at once.
 * Awake hooks the focus delegate and hides the row template; Create then calls InitUI, which wires
 * the buttons and asks the server for the list. Each reply rebuilds the rows. mItemCount, the
 * number of requests last received, drives both the empty check before the bulk calls and the
 * friend state flag stored in GameData.
 */
using UnityEngine;

using UnityEngine.UI;
using SimpleJSON;

public class UIAddFriendOpen : MonoBehaviour {
    private GameObject mInviteItem;
    private GameObject mInviteList;
    private int mItemCount;

	// Use this for initialization
	void Start () {
	}

    void Awake()
    {
        GetComponent<UIComponent>().focusDel += CheckFriendState;
        mInviteList = Gow.c(gameObject).Find("InviteList");
        mInviteItem = Gow.c(gameObject).Find("Item");
        mInviteItem.SetActive(false);
    }
    // Update is called once per frame
    void Update () {
	
	}

    public static UIAddFriendOpen Create()
    {
        GameObject root = UIManager.GetInstance().CreateUI("UI/UIAddFriendOpen");
        UIAddFriendOpen ui = root.GetComponent<UIAddFriendOpen>();

        ui.InitUI();
        return ui;
    }

    void InitUI()
    {
        Gow.c(gameObject).Find<Button>("Button_AllYes").onClick.AddListener(ButtonAllYes);
        Gow.c(gameObject).Find<Button>("Button_AllNo").onClick.AddListener(ButtonAllNo);
        Gow.c(gameObject).Find<Button>("Button_Back").onClick.AddListener(ButtonBack);

        GetAllInviter();
    }

    void GetAllInviter()
    {
        string key = "get_application_list";
        JSONClass data = new JSONClass();
        NetManager.GetInstance().Send(key, data, GetAllInviterResult);
    }

    void GetAllInviterResult(JSONNode data)
    {
        if (data["ret"].AsInt != 0)
        {
        }
        else
        {

            mItemCount = 0;
            // The index starts at 1, so the first child survives while every later row is removed
            // before the new ones are made.
            for (int i = 1; i < mInviteList.transform.childCount; i++)
            {
                GameObject g = mInviteList.transform.GetChild(i).gameObject;
                Destroy(g);
            }
            JSONArray nDatas = data["invitedList"].AsArray;
            mItemCount = nDatas.Count;
            CheckFriendState();
            for (int i = 0; i < nDatas.Count; i++)
            {
                // Each row gets GetAllInviter as its refresh callback, so answering one request
                // reloads the whole list.
                UIAddFriendOpenItem.Create(mInviteItem, mInviteList, nDatas[i], GetAllInviter);
            }
        }
    }

    void ButtonAllYes()
    {
        if(CheckFItemIsNone())
        {
            return;
        }

        string key = "add_all_friend";
        JSONClass data = new JSONClass();
        NetManager.GetInstance().Send(key, data, Result);
    }

    void ButtonAllNo()
    {
        if (CheckFItemIsNone())
        {
            return;
        }

        string key = "refuse_all_friend";
        JSONClass data = new JSONClass();
        NetManager.GetInstance().Send(key, data, Result);
    }
    /// <summary>
    /// A successful bulk reply reloads the list; a failed one shows nothing.
    /// </summary>
    void Result(JSONNode data)
    {
        if (data["ret"].AsInt == 0)
        {
            UIPopupInfo.Create(ConfigManager.GetInstance().GetText("net_success"));
            GetAllInviter();
        }
    }

    /// <summary>
    /// Also refreshes the friend state flag; it shows a tip and returns true when the last list was
    /// empty.
    /// </summary>
    bool CheckFItemIsNone()
    {
        if (mItemCount == 0)
        {
            UIPopupInfo.Create(ConfigManager.GetInstance().GetText("tip_no_inviter"));
        }
        CheckFriendState();
        return mItemCount == 0;
    }

    void CheckFriendState()
    {
        if (mItemCount == 0)
        {
            GameData.GetInstance().SetFriendState(false);
        }
        else
        {
            GameData.GetInstance().SetFriendState(true);

        }
    }

    void ButtonBack()
    {
        Destroy(this.gameObject);
    }
}
