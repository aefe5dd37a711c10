/*
 * Activity hub panel. Create spawns the prefab and wires its four buttons. Only the QGLS button
 * contacts the server: it asks for the activity list and, on success, hands the list to
 * ActivityManager before opening UIActivityList. The XSHD and RCHD buttons show a fixed warning
 * popup, and the back button destroys the panel.
 */
using UnityEngine.UI;
using UnityEngine;

public class UIActivityMain : MonoBehaviour
{

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Spawns the prefab through UIManager and runs InitUI before returning, so the caller gets a
    /// panel whose buttons are already wired.
    /// </summary>
    public static UIActivityMain Create()
    {
        GameObject goTmp = UIManager.GetInstance().CreateUI("UI/UIActivity/UIActivityMain");
        UIActivityMain pBuildPanel = goTmp.GetComponent<UIActivityMain>();
        pBuildPanel.InitUI();
        return pBuildPanel;
    }

    void InitUI()
    {
        Gow.c(gameObject).Find<Button>("Button_Activity_XSHD").onClick.AddListener(() => { Button_Activity_XSHD(); });
        Gow.c(gameObject).Find<Button>("Button_Activity_RCHD").onClick.AddListener(() => { Button_Activity_RCHD(); });
        Gow.c(gameObject).Find<Button>("Button_Activity_QGLS").onClick.AddListener(() => { Button_Activity_QGLS(); });
        Gow.c(gameObject).Find<Button>("Button_back").onClick.AddListener(() => { Button_Back(); });
    }

    private void UpDate_ActivityList()
    {
        string activityAdress = "Activity_WebList";
        SimpleJSON.JSONNode jsonParam = new SimpleJSON.JSONClass();
        jsonParam["userId"] = GameData.GetInstance().userId;
        // The reply arrives later in GetActivityList, and nothing is shown until then.
        NetManager.GetInstance().Send(activityAdress, jsonParam, GetActivityList);
    }

    private void GetActivityList(SimpleJSON.JSONNode data)
    {
        // ret 0 means success. The config has to be stored in ActivityManager before
        // UIActivityList.Create so the list can read it. Any other code shows the server's info
        // text.
        if (data["ret"].AsInt == 0)
        {
                ActivityManager.GetInstance().SetActConfigDic(data["data"]);
            UIActivityList.Create();
        }
        else
        {
            UIPopupWarn.Create(data["info"], null, null);
        }
    }

    public void Button_Back()
    {
        Destroy(gameObject);
    }

    public void Button_Activity_XSHD()
    {
        UIPopupWarn.Create("暂时没有限时活动", null, null);
    }

    public void Button_Activity_QGLS()
    {
        UpDate_ActivityList();
    }

    public void Button_Activity_RCHD()
    {
        UIPopupWarn.Create("暂时没有日常活动", null, null);
    }
}
