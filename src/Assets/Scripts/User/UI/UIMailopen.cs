/*
 * Opens one mail, showing its title, sender, deadline and attachments, and tells the server the
 * mail was opened. It offers claim, delete and close actions, shown according to the mail's
 * status. The body text is filled in only after the open animation finishes. Claiming sends
 * mail_award and closes the panel whatever the reply. Deleting sends del_mail and closes it only
 * on success.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMailopen : MonoBehaviour {
    private const string BASE_IMG_PATH = "UI/img/"+ "prop_icon/mail_";
	private int mMailId;
    private MailInfo minfo;

    /// <summary>
    /// The body stays hidden until AfterAnimator runs from postAnimDel.
    /// </summary>
    void Awake()
    {
        this.gameObject.GetComponent<UIComponent>().postAnimDel += this.AfterAnimator;

        Gow.Get(this.gameObject).Find("word").SetActive(false);
    }


	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{

	}

	public static UIMailopen Create(MailInfo info)
	{
		GameObject go = UIManager.GetInstance().CreateUI("UI/UI/UIMailopen");
		UIMailopen scene = go.GetComponent<UIMailopen>();
		scene.Init(info);
		return scene;
	}

	private void Init(MailInfo info)
	{
        minfo = info;

		Gow gown = Gow.Get(this.gameObject);
        gown.Find<Button>("Button_close").onClick.AddListener(this.ButtonClose);
        gown.Find<Button>("Button_del").onClick.AddListener(this.ButtonDel);
        gown.Find<Button>("Button_lingqu").onClick.AddListener(this.ButtonPick);
		gown.Find<Button> ("Button_Back").onClick.AddListener (this.ButtonClose);

        // Delete appears for status 2 or more and claim for status 1. An unread mail (status 0)
        // then gets the close button if it has no attachments, or the claim button if it has some.
        gown.Find("Button_del").SetActive(info.status >= 2);
        gown.Find("Button_lingqu").SetActive(info.status == 1);

        gown.Find<Text>("deadline").text = ConfigManager.GetInstance().GetText("tip_deadline") +
                    (info.overTime == 0 ? ConfigManager.GetInstance().GetText("forever") : Tools.GetTimeStamp(info.overTime));



        gown.Find("Button_lingqu").GetComponentInChildren<Text>(true).text = ConfigManager.GetInstance().GetText("receive");
        gown.Find("Button_del").GetComponentInChildren<Text>(true).text = ConfigManager.GetInstance().GetText("delete");
        gown.Find("Button_close").GetComponentInChildren<Text>(true).text = ConfigManager.GetInstance().GetText("close");
        GameObject attachmentList = gown.Find("attachmentList");
        GameObject attachmentItem = gown.Find("attachmentItem");
        attachmentItem.SetActive(false);
        SimpleJSON.JSONClass tAttachments = info.attachments.AsObject;

		if (info.status == 0) 
		{
			if (tAttachments.Count == 0) 
			{
				gown.Find ("Button_close").SetActive (true);
			} 
			else 
			{
				gown.Find ("Button_lingqu").SetActive (true);
			}
		}

        gown.Find<Text>("head").text = info.title;
        gown.Find<Text>("sender").text = info.sender;

        // Mail with an empty sender hides the sender label.
        if (info.sender.ToString() == string.Empty)
        {
            Gow.Get(this.gameObject).Find("text_player").SetActive(false);
        }

        ConsumableManager.GetInstance().SetRewardInfoList(tAttachments, attachmentItem, attachmentList, true, 1);
        // The collect and failure marks appear only for status 2 and 3 respectively, and only when
        // the mail has attachments.
        Gow.Get(this.gameObject).Find("collect").SetActive(info.status == 2 && tAttachments.Count > 0);
        Gow.Get(this.gameObject).Find("failure").SetActive(info.status == 3 && tAttachments.Count > 0);
        // mMailId must be set before SetOpenState, which sends it.
        mMailId = info.id;
		SetOpenState ();
	}

    void AfterAnimator()
    {
        Gow.Get(this.gameObject).Find("word").SetActive(true);
        Gow.Get(this.gameObject).Find<Text>("content").text = this.minfo.content;
    }
    
	private void ButtonClose()
	{
		Destroy (this.gameObject);
	}

	private void ButtonDel()
	{
		const string node = "del_mail";
		
		SimpleJSON.JSONNode data = new SimpleJSON.JSONClass();
		data ["mailId"] = new SimpleJSON.JSONData (mMailId);
		NetManager.GetInstance().Send(node, data, this.DelResult);
	}

	private void ButtonPick()
	{
		const string node = "mail_award";
		
		SimpleJSON.JSONNode data = new SimpleJSON.JSONClass();
		data ["mailId"] = new SimpleJSON.JSONData (mMailId);
		NetManager.GetInstance().Send(node, data, this.PickResult);
	}

	/// <summary>
	/// A positive ret shows the net_ message for its code, ret 0 shows the award in UIMailReceive,
	/// and the panel is destroyed in every case.
	/// </summary>
	private void PickResult(SimpleJSON.JSONNode info)
	{
		if (info ["ret"].AsInt > 0) 
		{
			UIPopupWarn.Create (ConfigManager.GetInstance().GetText("net_" + (string)info ["ret"]));
            Destroy(base.gameObject);
		}
		if(info ["ret"].AsInt == 0)
		{
			UIMailReceive.Create (info ["award"]);
		}
        Destroy(base.gameObject);
	}


	/// <summary>
	/// On failure the panel stays open; success shows net_success and closes it.
	/// </summary>
	private void DelResult(SimpleJSON.JSONNode info)
	{
		if (info ["ret"].AsInt != 0) 
		{
			return;
		}

        UIPopupInfo.Create(ConfigManager.GetInstance().GetText("net_success"));
		Destroy (this.gameObject);
	}

	/// <summary>
	/// Marks the mail opened on the server; no callback is passed, so the reply is not read here.
	/// </summary>
	private void SetOpenState()
	{
		const string node = "mail_open";
		
		SimpleJSON.JSONNode data = new SimpleJSON.JSONClass();
        data["mailId"] = new SimpleJSON.JSONData(mMailId);
		NetManager.GetInstance().Send(node, data, null);
	}
}
