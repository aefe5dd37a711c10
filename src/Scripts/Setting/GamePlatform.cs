/*
 * Acts as the hub between game code and the platform-specific components. It holds delegate fields
 * that those components fill, and public methods that invoke each delegate only when it is set.
 * Awake initialises the managers, then attaches a component for each type named in
 * PlatformMetaData.packNames to the Purchase object. sInstance is assigned before that loop
 * because the added components subscribe to prePayDel and payDel in their own Awake. It also keeps
 * a game clock anchored to the last server time and stores the battle address received on login.
 */
using UnityEngine;
using System;
using SimpleJSON;

public class GamePlatform : MonoBehaviour {
	public delegate void PayDel(JSONNode orderJson);
	public delegate void PrePayDel(GoodInfo goodInfo);

	public SystemDelegate.VoidDelegate onEnterLogin;
	public SystemDelegate.VoidDelegate startupDel;
	public SystemDelegate.LoginDelegate loginDel;
	public SystemDelegate.VoidDelegate loginOutDel;
	public SystemDelegate.VoidDelegate timeUpdateDel;
	public PayDel payDel;
	public PrePayDel prePayDel;
	public SystemDelegate.StringDelegate goToUpdateDel;
	public SystemDelegate.VoidDelegate exitGameRequestDel;
	public SystemDelegate.VoidDelegate restartGameDel;
	public string channelId;
	long mCurTime;
	long mStartTime;
	long mServerTime;
	string mBattleIp;
	int mBattlePort;
	public SystemDelegate.DoubleStrDelegate eventDel;

	static GamePlatform sInstance;

	int mPayState;

	public static GamePlatform GetInstance() {
		return sInstance;
	}
	
	void Awake() {
		Application.targetFrameRate = 60;
		Debug.unityLogger.filterLogType = PlatformMetaData.Instance.logType;
		Screen.sleepTimeout = (int)SleepTimeout.NeverSleep;
		
		ConfigManager.GetInstance().Init();

		SessionManager.GetInstance();
		MsgManager.GetInstance();

		sInstance = this;
		mCurTime = BJUtility.GetRealTick()/1000;
		mStartTime = mCurTime;
		Purchase payInstance = FindObjectOfType<Purchase>();
		foreach(string packName in PlatformMetaData.Instance.packNames) {
			// A Purchase must exist in the scene, and each pack name must resolve to a type
			// through Type.GetType.
			payInstance.gameObject.AddComponent(Type.GetType(packName));
		}
		EventNotificationCenter.GetInstance().AddListener<JSONNode>("on_login", OnLoginedArea);
		NGManager.GetInstance();
		NewGuideManager.GetInstance();
		CarManager.GetInstance();
		SeasonManager.GetInstance();
		PropManager.GetInstance();
	}

	void OnLoginedArea(JSONNode json) {
		mBattleIp = json["battleIp"].Value;
		UnityEngine.Debug.LogWarning("battleIp:" + mBattleIp);
		mBattlePort = json["battlePort"].AsInt;
		FlauntManager.GetInstance();
		if (PVPNetWorkManager.GetInstance() != null) {
			UnityEngine.Debug.LogWarning("set ip now ++=fds=fds+++++" + mBattleIp);
			// Pushes the battle address into the PVP network manager only if it already exists.
			PVPNetWorkManager.GetInstance().url = GamePlatform.GetInstance().GetBattleIp();
			PVPNetWorkManager.GetInstance().port = GamePlatform.GetInstance().GetBattlePort();
		}
	}


	public void OnSDKEvent(string eventName, string data) {
		if(eventDel != null) {
			eventDel(eventName, data);
		}
	}

	public virtual void GoToUpdate(string updateUrl) {
		if(goToUpdateDel != null) {
			goToUpdateDel(updateUrl);
		}
	}

	public void Startup() {
		if(startupDel != null) {
			startupDel();
		}
	}

	public void OnEnterLogin() {
		if(onEnterLogin != null) {
			onEnterLogin();
		}
	}

	public void Login(int accountType, SystemDelegate.VoidDelegate confirmDel) {
		if(loginDel != null) {
			loginDel(accountType, confirmDel);
		}
	}

	public void Logout() {
		if(loginOutDel != null) {
			loginOutDel();
		}
	}

	public void ExitGameRequest() {
		if(exitGameRequestDel != null) {
			exitGameRequestDel();
		}
	}

	public void RestartGameRequest() {
		if(restartGameDel != null) {
			restartGameDel();
		}
	}

	public void PrePay(GoodInfo goodInfo) {
		if(prePayDel != null) {
			prePayDel(goodInfo);
		}
		else {
			// Without a subscriber the player sees a warning instead of nothing happening.
			UIPopupWarn.Create("prePayDel is null,prePay", null);
		}
	}

	/// <summary>
	/// payDel is multicast, so every subscribed channel component receives the order.
	/// </summary>
	public void Pay(JSONNode payJson) {
		if(payDel != null) {
			payDel(payJson);
		}
	}

	public virtual void Pause() {
	}


	public void SetServerTime(long serverTime) {
		long curTime = mCurTime;
		// Times are in seconds, so dividing by 86400 gives a day number, and crossing a day
		// boundary triggers a fresh ym_login. Example: an old time of 172799 is day 1 and a new
		// server time of 172800 is day 2, so ReloginData runs.
		long curDay = mCurTime/86400L;
		mStartTime = BJUtility.GetRealTick()/1000;
		mCurTime = serverTime;
		long toDay = mCurTime/86400L;
		if(toDay != curDay) {
			ReloginData();
		}
	}

	void ReloginData() {
		string nodeStr = "ym_login";
		JSONNode obj = new JSONClass();
		obj["accountId"] = GameData.GetInstance().accountId;
		obj["platform"] = BJUtility.GetPlatformID().ToLower();
		obj["device"] = SystemInfo.deviceModel;
		NetCommand netCmd = new NetCommand(nodeStr, obj, GameData.GetInstance().LoginData);
		NetManager.GetInstance().Send(netCmd);
	}


	public long GetCurTime() {
		// Server time plus the seconds elapsed locally since SetServerTime. Example: server time
		// 1000 set when the local tick read 50 s, with the tick now at 80 s, gives 1030.
		return mCurTime + BJUtility.GetRealTick()/1000 - mStartTime;
	}

	public void Update() {
		if(timeUpdateDel != null) {
			timeUpdateDel();
		}
	}

	public string GetBattleIp() {
		return mBattleIp;
	}

	public int GetBattlePort() {
		return mBattlePort;
	}
}
