/*
 * Hosts a web view that loads an announcement page. Create returns null when the "activityNotice"
 * bundle check passes; otherwise it builds the prefab, and Init passes margins, the page address
 * and a message callback to the web view. Messages from the page can close this screen or open the
 * activity list or UIEightcraftMain. Start hides the car frame; OnDestroy shows it again and
 * destroys the web view.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SimpleJSON;
using System.IO;

public class UIAnnouncement : MonoBehaviour
{
    
    public UIAnnouncement()
    {
    }

    YMUniWebView mWebView;
    


    void Start() {
        if (CarFrame.GetInstance() != null)
        {
            CarFrame.GetInstance().Show(false);
        }
        
    }

    void OnDestroy() {
        if (CarFrame.GetInstance() != null) {
            CarFrame.GetInstance().Show(true);
        }
        mWebView.Destroy();
    }

    void Update() {
    }

    public static UIAnnouncement Create()
    {
        // No prefab is created in this case, so callers must handle a null result.
        if (BundleManager.CheckCtrlBundle("activityNotice"))
        {
            return null;
        }
        
        GameObject go = UIManager.GetInstance().CreateUI("UI/AD");
        UIAnnouncement script = go.GetComponent<UIAnnouncement>();

        script.Init();

        return script;
    }

    void Init() {
        new Gow(gameObject).Find<Button>("Button_Back").onClick.AddListener(ButtonBack);

        JSONClass param = new JSONClass();
        // Each margin defaults to 20 when the config has no value, and all values go to the web
        // view as strings.
        param["up"] = ConfigManager.GetInstance().GetValue("notice_up",20) .ToString();
        param["down"] = ConfigManager.GetInstance().GetValue("notice_down", 20).ToString();
        param["left_right"] = ConfigManager.GetInstance().GetValue("notice_left_right", 20).ToString();
        param["url"] = ConfigManager.GetInstance().GetText("url_activity_notice");
        GameObject Uniweb = new Gow(gameObject).Find("UniWebView");

        mWebView = YMUniWebView.Create(Uniweb, param, OnReceivedMessage);
    }

    void ButtonBack() {
        Destroy(gameObject);
    }

    void ButtonEnter() {
    }

    void OnReceivedMessage(JSONNode msgJson) {
        if ((string)msgJson["path"] == "close")
        {
            Destroy(gameObject);
        }else if ((string)msgJson["path"] == "activity")
        {
            // A code of -1 selects the activity list; any other code opens UIEightcraftMain
            // directly.
            if(SemifinalManager.GetInstance().code==-1){
                UIActivityList.Create();
            }
            else {
                UIEightcraftMain.Create();
            }
            Destroy(gameObject);
        }else if((string)msgJson["path"] == "semi"){
            UIEightcraftMain.Create();
        }
    }
}
