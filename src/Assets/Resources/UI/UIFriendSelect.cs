/*
 * Opens the friend search result panel. Init stores the server data and finds the list and the
 * item template. After the open animation finishes, SetSelectIten creates one UIFriItem per entry
 * in friends, or shows the none-found marker when the list is empty.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class UIFriendSelect : MonoBehaviour {
    GameObject mFriendList;
    GameObject mPreSelectItem;
    JSONNode mJsData;

    void Awake()
    {
        // Items are built only after the panel animation, from the data Create passes to Init.
        gameObject.GetComponent<UIComponent>().postAnimDel += new SystemDelegate.VoidDelegate(this.SetSelectIten);
    }
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

        
	}

    public static UIFriendSelect Create(JSONNode data)
    {
        GameObject go = UIManager.GetInstance().CreateUI("UI/UIFriendSelect");
        UIFriendSelect FriendSelect = go.GetComponent<UIFriendSelect>();
        FriendSelect.Init(data);
        return FriendSelect;
    }


    public void OnButtonReturn()
    {
        Destroy(gameObject);
    }
    void Init(JSONNode data)
    {
        mJsData = data;
        mFriendList = Gow.c(gameObject).Find("ItemList");
        mPreSelectItem = Gow.c(gameObject).Find("Item");
        Gow.c(gameObject).Find<Text>("NoFindText").text = ConfigManager.GetInstance().GetText("net_search_none");
    }
    void SetSelectIten()
    {
        JSONArray items = mJsData["friends"].AsArray;
        for (int i = 0; i < items.Count;i++ )
        {
            UIFriItem.Create(mPreSelectItem, items[i], mFriendList, gameObject);
        }
        if(items.Count == 0)
        {
            Gow.c(gameObject).Find("Nofind").SetActive(true);
        }
    } 
}
