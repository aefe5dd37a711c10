/*
 * Builds an account screen from the "UI/UI/UIAccountInformation" prefab with three buttons. Create
 * instantiates the prefab and calls Init to wire the buttons. The back button closes the screen.
 * Button_jxyx logs in with the guest account's id and then closes the screen. Button_zhxx sends a
 * "polling_msg" request, and only when that reply arrives is the register screen opened and this
 * screen closed.
 */
using UnityEngine;
using static SystemDelegate;
using SimpleJSON;
using BundleFramework;
using UnityEngine.UI;
using UnityEngine.Events;
using Valtero.Utility;

public class UIAccountInformation : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
		
	public static UIAccountInformation Create(bool isLock = false)
    {
		GameObject uiObj = UIManager.GetInstance().CreateUI ("UI/UI/UIAccountInformation");

        UIAccountInformation uiUmTeamInfo = uiObj.GetComponent<UIAccountInformation>();
        // Init must run before the screen is returned, so that every button already has its
        // listener.
        uiUmTeamInfo.Init(isLock);
        return uiUmTeamInfo;
    }

	private void Init(bool isLock)
    {
		Gow.c(gameObject).Find<Button>("Button_Back").onClick.AddListener(Return);
		Gow.c(gameObject).Find<Button>("Button_jxyx").onClick.AddListener(Button_jxyx);
		Gow.c(gameObject).Find<Button>("Button_zhxx").onClick.AddListener(Button_zhxx);
        // A lock only makes Button_jxyx non-interactable; its listener stays attached.
        if (isLock)
        {
			Gow.c(gameObject).Find<Button>("Button_jxyx").interactable = false;
        }
    }

    void Return()
    {
        GameObject.Destroy(gameObject);

    }

	private void Button_zhxx()
	{
		NetCommand netCmd = new NetCommand("polling_msg");
		netCmd.finishCallback = FinishPoll;
		netCmd.errorGlobalHandle = false;
		// The screen stays open until the reply reaches FinishPoll.
		netCmd.isWaitShow = false;
		NetManager.GetInstance().Send(netCmd);
	}

	private void FinishPoll(JSONNode pollJson)
	{
        // The reply's content is ignored; only its arrival matters.
        UIregister.Create(false,false);
        GameObject.Destroy(gameObject);
    }

	private void Button_jxyx()
	{
		LoginManager.GetInstance().DratarelLogin (SessionManager.GetInstance().GetGuestAccount().GetAccountId());
		GameObject.Destroy(gameObject);
	}
}
