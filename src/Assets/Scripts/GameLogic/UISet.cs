/*
 * Settings panel opened from another screen: Create builds it, and InitUI wires each button to the
 * screen or action it opens. Which entries appear depends on debug mode, on whether a full account
 * exists, and on two bundle control keys; the carActiveKey check also decides whether one shared
 * button opens the privacy page or the sound settings. A focus delegate refreshes the unread mail
 * marker each time it fires.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UISet : MonoBehaviour
{
    public GameObject buttonAudio;
    private Button mButtonBack;
    private Button mButtonAnnouncement;
    private Button mButtonLogout;
    private Button mButtonComplete;
    private GameObject mGoUIMain = null;

    void Awake()
    {
        // Registers ShowNewOrNo with the UIComponent focus delegate, so the mail marker is
        // rechecked whenever that delegate is invoked.
        gameObject.GetComponent<UIComponent>().focusDel += this.ShowNewOrNo;
    }

    public static UISet Create(GameObject father)
    {
        GameObject go = UIManager.GetInstance().CreateUI("UI/UI/UISet");
        UISet uIJieKuang = go.GetComponent<UISet>();
        uIJieKuang.InitUI(father);
        return uIJieKuang;
    }

    void InitUI(GameObject father)
    {
        // The gate url line is visible only in debug mode.
        Gow.c(this.gameObject).Find("url").SetActive(PlatformMetaData.Instance.isDebugMode);
        Gow.c(this.gameObject).Find<Text>("url").text = NetManager.GetInstance().GetGateUrl();
        // The version label is "V." followed by the numeric version code.
        Gow.c(this.gameObject).Find<Text>("Bundle").text = "V." +PlatformMetaData.Instance.versionCode.ToString();
        mGoUIMain = father;
        //激活
        Gow.c(this.gameObject).Find<Button>("Button_Activate").onClick.AddListener((ButtonActivate));
        //返回
        mButtonBack = Gow.c(this.gameObject).Find<Button>("Button_Back");
        mButtonBack.onClick.AddListener(Button_Back);
        //公告
        mButtonAnnouncement = Gow.c(this.gameObject).Find<Button>("Button_Announcement");
        mButtonAnnouncement.onClick.AddListener(ButtonAnnouncement);
        //Mail
        Gow.c(this.gameObject).Find<Button>("Button_mail").onClick.AddListener((Button_Mail));
        //设定logout
        mButtonLogout = Gow.c(this.gameObject).Find<Button>("BUtton_Logout");
        mButtonLogout.onClick.AddListener(Button_Logout);
        //关于
        Gow.c(this.gameObject).Find<Button>("Button_About").onClick.AddListener((ButtonAbout));
        //绑定账号
        Gow.c(this.gameObject).Find("binding").GetComponentInChildren<Text>().text =ConfigManager.GetInstance().GetText("reregister_binding");
        
        // Binding applies only to guests: with no account and a non-null guest id, the binding
        // button opens registration in complete mode; with an account, the binding section is
        // hidden.
        if (SessionManager.GetInstance().GetAccount() == null ) {
            if (SessionManager.GetInstance().GetGuestAccount().GetAccountId() != null)
            {
                Gow.c(this.gameObject).Find<Button>("BUtton_Binding").onClick.AddListener(() => {
                    UIregister.Create();
                });
            }           
        }
        else
        {
            Gow.c(this.gameObject).Find("binding").SetActive(false);
        }

        // With carActiveKey, the shared Button_Privacy opens the privacy url and the activate
        // entry is hidden; without it, the same button opens the sound settings and its label
        // reads set_sound.
        if (BundleManager.CheckCtrlBundle("carActiveKey"))
        {
            Gow.c(this.gameObject).Find<Button>("Button_Privacy").onClick.AddListener((ButtonPrivacy));
            GameObject goPrivacy = Gow.c(this.gameObject).Find("Button_Privacy");
            Gow.c(this.gameObject).Find<Text>("word").text = ConfigManager.GetInstance().GetText("set_privacy");
            Gow.c(this.gameObject).Find("activate").SetActive(false);
        }
        else
        {
            Gow.c(this.gameObject).Find<Button>("Button_Privacy").onClick.AddListener((ButtonVoice));
            GameObject goPrivacy = Gow.c(this.gameObject).Find("Button_Privacy");
            Gow.c(this.gameObject).Find<Text>("word").text = ConfigManager.GetInstance().GetText("set_sound");
        }
   
        // The activityNotice control key hides the announcement entry.
        if (BundleManager.CheckCtrlBundle("activityNotice"))
        {
            Gow.c(this.gameObject).Find("announcement").SetActive(false);
        }
        GameObject mail = Gow.c(this.gameObject).Find("Button_mail");
        ShowNewOrNo();
    }

   /// <summary>
   /// Shows the new marker exactly when GameData reports mail state true; called at setup and from
   /// the focus delegate.
   /// </summary>
   public void ShowNewOrNo()
    {
        Gow.c(this.gameObject).Find("new").SetActive(GameData.GetInstance().GetMailState());
    }
    //按钮公告
    public void ButtonAnnouncement()
    {
        UIAnnouncement.Create();
    }
    //mail
    public void Button_Mail()
    {
        UIMail.Create();
    }
    //按钮激活
    public void ButtonActivate()
    {
        UIInputSerial.Create();
    }
    //完善账号
    public void ButtonComplete()
    {
        // Hides the CarFrame instance before opening registration in complete mode.
        CarFrame.GetInstance().gameObject.SetActive(false);
        UIregister.Create();
    }
    //按隐私
    public void ButtonPrivacy()
    {
        string url = ConfigManager.GetInstance().GetText("url_privacy");
        Application.OpenURL(url);
    }
    //按钮返回。
    public void Button_Back()
    {
        GameObject.Destroy(this.gameObject);
    }
    //按钮关于
    public void ButtonAbout()
    {
        UIAbout.Create();
    }
    //Logout按钮
    public void Button_Logout()
    {
        // Asks for confirmation first; only the confirm callback, Exit, returns to login.
        UIPopupIf.Create(ConfigManager.GetInstance().GetText("logout_tip"), Exit);
    }

    /// <summary>
    /// 跳转回登录界面。
    /// </summary>
    public void Exit()
    {
        UIManager.GetInstance().TurnBackToLogin();
    }
    /// <summary>
    /// 音效设置
    /// </summary>
    public void ButtonVoice()
    {
        UISoundIf.Create();
    }
}
