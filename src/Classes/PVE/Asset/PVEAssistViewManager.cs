/*
 * Singleton that adds in-game overlays to a PVE run, driven by events. "on_pve_start" stores the
 * story config and subscribes to turn updates and "PVP.run". The first "PVP.run" message that
 * finds an in-game view adds a pause control; for non-guide stories it also adds star conditions
 * and the record console. "on_pvp_end" and "on_logout" unsubscribe and drop the config.
 */
using Protocol;
using UnityEngine;
using SimpleJSON;

public class PVEAssistViewManager
{
	private static PVEAssistViewManager sInstance = null;
	private SystemDelegate.VoidDelegate s;
	private StoryConfig mStoryConfig;
	private GameObject mInGameUI;
	/// <summary>
	/// Set once the overlays are built, so later "PVP.run" messages do nothing until the next start
	/// clears it.
	/// </summary>
	private bool mStop = false;

	private PVEAssistViewManager()
	{
		EventNotificationCenter.GetInstance().AddListener<StoryConfig>("on_pve_start",OnStart);
		EventNotificationCenter.GetInstance().AddListener("on_pvp_end",OnResult);
		EventNotificationCenter.GetInstance().AddListener("on_logout", OnResult);
	}

	public static PVEAssistViewManager GetInstance()
	{
		if(sInstance == null)
		{
			sInstance = new PVEAssistViewManager();
		}
		return sInstance;
	}
		
	void OnStart(StoryConfig info)
	{
		mStoryConfig = info;
		PVPMgrProvider.Get().GetMgr().turnRunDel += DoUpdate;
		EventNotificationCenter.GetInstance().AddListener<JSONNode>("PVP.run",OnNetRun);
		mStop = false;
	}

	void OnResult()
	{
		PVPMgrProvider.Get().GetMgr().turnRunDel -= DoUpdate;
		EventNotificationCenter.GetInstance().RemoveListener<JSONNode>("PVP.run",OnNetRun);
		mStoryConfig = null;
	}

	private void DoUpdate(){
	}

	void OnNetRun(JSONNode data)
	{
		if (mStop) {
			return;
		}
		Debug.LogWarning (mStoryConfig);
		// A guide game broadcasts a null config, so it gets only the pause control.
		if (mStoryConfig == null) {
			// No in-game view yet means this message is skipped and a later one tries again,
			// because mStop stays false.
			if (PVPViewManager.GetInstance ().GetInGame () == null) {
				return;
			}
			mInGameUI = PVPViewManager.GetInstance().GetInGame().gameObject;
			UIPause.Create (mInGameUI);
			mStop = true;
			return;
		}
		if (mStoryConfig.checkpointType != checkpointType.guide) {
			if (PVPViewManager.GetInstance ().GetInGame () == null) {
				return;
			}
			mInGameUI = PVPViewManager.GetInstance ().GetInGame ().gameObject;
			CheckIngameView (mStoryConfig);
			mStop = true;
		}else{
			if (PVPViewManager.GetInstance ().GetInGame () == null) {
				return;
			}
			mInGameUI = PVPViewManager.GetInstance().GetInGame().gameObject;
			UIPause.Create (mInGameUI);
			mStop = true;
		}
	}

	private void CheckIngameView(StoryConfig info){
		if (info.checkpointType == checkpointType.guide) {
			return;
		}
		UIPause.Create (mInGameUI);
		// The star-condition panel is shown only for stories whose level is below 1.
		if (info.level < 1) {
			UIStarCondition.Create (mInGameUI, info);
		}
		switch (info.checkpointType) {
		case checkpointType.dead:
			DeadIngameView ();
			break;
		case checkpointType.limit:
			LimitIngameView ();
			break;
		case checkpointType.distance:
			DistanceIngameView ();
			break;
		case checkpointType.gold:
			GoldIngameView ();
			break;
		}
	}

	private void ConsoleGameView(){
		// Needs an active object named "UIRecord" that has a UIGameDataRecordCtr component, or
		// this call throws.
		GameObject.Find ("UIRecord").GetComponent<UIGameDataRecordCtr>().ConsoleGame ();
	}
	private void DeadIngameView(){
		ConsoleGameView ();
	}

	private void LimitIngameView(){
		ConsoleGameView ();
	}

	private void DistanceIngameView(){
		ConsoleGameView ();
	}

	private void GoldIngameView(){
		ConsoleGameView ();
	}
}
