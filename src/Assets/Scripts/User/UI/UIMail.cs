/*
 * Lists the player's mail. Whenever the panel's UIComponent raises its post-animation or focus
 * delegate, it requests get_mail_list, clears the old rows, sorts the mails and clones one
 * UIMailItem per mail from a hidden template. A claim-all button sends mail_all_awards and shows
 * either the received awards or a notice that there was nothing to claim.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIMail : MonoBehaviour {
	private GameObject mMailList;//邮件列表
	private GameObject mMailItem;//邮件条目

	/// <summary>
	/// Hooking both delegates fetches the list once the open animation ends and again each time
	/// focus is reported.
	/// </summary>
	void Awake()
	{
		gameObject.GetComponent<UIComponent> ().postAnimDel += GetMails;
		gameObject.GetComponent<UIComponent> ().focusDel += GetMails;
	}

	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public static UIMail Create()
	{
		GameObject go = UIManager.GetInstance().CreateUI("UI/UI/UIMail");
		UIMail scene = go.GetComponent<UIMail>();
        scene.Init();
		return scene;
	}

	/// <summary>
	/// Runs from Create after Awake; the row template is found and hidden here so that clones are
	/// made from it.
	/// </summary>
	private void Init()
	{
		Gow.Get(this.gameObject).Find<Button>("Button_Back").onClick.AddListener(this.OnReturn);

		mMailList = Gow.Get(this.gameObject).Find("mailList");
		mMailItem = Gow.Get(this.gameObject).Find ("mailItem");
		mMailItem.SetActive (false);
		Gow.Get(this.gameObject).Find<Button>("Button_lingqu").onClick.AddListener(this.GetAwards);

        Gow.Get(this.gameObject).Find<Text>("mailWord").text = ConfigManager.GetInstance().GetText("key_have_no_email");
        Gow.Get(this.gameObject).Find<Text>("fromtext").text = ConfigManager.GetInstance().GetText("mail_from");

		ConsumableManager.GetInstance ();
	}

	private void GetMails()
	{
		const string node = "get_mail_list";
		
		SimpleJSON.JSONNode data = new SimpleJSON.JSONClass();

		NetManager.GetInstance().Send(node, data, this.GetMailList);
	}

	/// <summary>
	/// Failed replies leave the old rows in place. Rows after the first child are destroyed before
	/// rebuilding, keeping index 0. An empty mails object shows the no-mail text and clears the
	/// mail state in GameData. Each mail is read by its key in the object, not by array position.
	/// </summary>
	private void GetMailList(SimpleJSON.JSONNode data)
	{
		if (data ["ret"].AsInt != 0)
		{
			return;
		}

		for (int i = 1; i < mMailList.transform.childCount; i++)
		{
			GameObject item = mMailList.transform.GetChild(i).gameObject;
			Destroy(item);
		}

		List<MailInfo> mailList = new List<MailInfo> ();
		SimpleJSON.JSONClass mailObj = data ["mails"].AsObject;
		if (mailObj.Count == 0)
		{
			Gow.Get(this.gameObject).Find("mailWord").SetActive(true);

            string word = ConfigManager.GetInstance().GetText("key_have_no_email");
			GameData.GetInstance().SetMailState(false);
		}
		else
		{
			Gow.Get(this.gameObject).Find("mailWord").SetActive(false);
		} 
		for (int i = 0; i < mailObj.Count; i++)
		{
			MailInfo mInfo = new MailInfo (mailObj[mailObj.GetKey(i)].AsObject);
			mailList.Add (mInfo);
		}
		mailList.Sort (SortByState);
		Gow.Get(this.gameObject).Find<Text>("mailNum").text = mailList.Count.ToString();
		for (int i = 0; i < mailList.Count; i++) 
		{
			UIMailItem.Create (mMailItem, mMailList, mailList [i]);
		}
	}

	private void OnReturn()
	{
		Destroy(gameObject);
	}

	private void GetAwards()
	{
		const string node = "mail_all_awards";
		
		SimpleJSON.JSONNode data = new SimpleJSON.JSONClass();

		NetManager.GetInstance().Send(node, data, this.AwardsResult);
	}

	/// <summary>
	/// Failed replies are ignored. A successful reply with an empty award object shows
	/// tip_awards_null; otherwise UIMailReceive lists the awards.
	/// </summary>
	private void AwardsResult(SimpleJSON.JSONNode data)
	{
		if (data ["ret"].AsInt != 0)
		{
			return;
		}

		SimpleJSON.JSONClass awards = data ["award"].AsObject;
		if (awards.Count == 0) 
		{
            UIPopupInfo.Create(ConfigManager.GetInstance().GetText("tip_awards_null"));
		} 
		else 
		{
			UIMailReceive.Create (awards);
		}
	}

	/// <summary>
	/// Orders by status ascending, so status 0 comes before 1 and 2. Within one status the larger
	/// opTime comes first, e.g. 200 before 100.
	/// </summary>
	private int SortByState(MailInfo a,MailInfo b)
	{
		if (a.status.CompareTo (b.status) != 0) 
		{
			return a.status.CompareTo (b.status);
		}
		else 
		{
			if (a.opTime.CompareTo (b.opTime) != 0) 
			{
				return b.opTime.CompareTo (a.opTime);
			}
			else 
			{
				return 1;
			}
		}
	}
}
