/*
 * Lazily created singleton that holds the guide-game entries read from config and reloads them on
 * each "on_login" event. It also picks one entry for the stand-alone game: first the stand-alone
 * config, otherwise the first guide entry. StartStandAloneGame hands that entry to PVEManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class PVEGuideGameManager
{
	private static PVEGuideGameManager Instance;
	private PVEGuideGameInfo mStandInfo;
	public List<PVEGuideGameInfo> guideInfoList = new List<PVEGuideGameInfo>();
	private PVEGuideGameManager()
	{
		EventNotificationCenter.GetInstance().AddListener<JSONNode>("on_login",InitPVEGuideGame);
		// The list is filled before the first login so that the next call can fall back on it.
		InitPVEGuideGame (null);
		InitStandAloneInfo ();
	}

	public static PVEGuideGameManager GetInstance()
	{
		if (Instance == null) {
			Instance = new PVEGuideGameManager ();
		}
		return Instance;
	}

	private void InitPVEGuideGame(JSONNode json){
		guideInfoList.Clear ();
		if (ConfigManager.GetInstance ().GetPVEGuideGameConfig () != null) {
			JSONArray arr = ConfigManager.GetInstance ().GetPVEGuideGameConfig ().AsArray;
			for (int i = 0; i < arr.Count; i++) {
				guideInfoList.Add (new PVEGuideGameInfo (arr [i]));
			}
		}
	}

	private void InitStandAloneInfo(){
		if (ConfigManager.GetInstance ().GetStandAloneJson () != null) {
			JSONArray arr = ConfigManager.GetInstance ().GetStandAloneJson ().AsArray;
			// Only the first element of the stand-alone array is used.
			mStandInfo = new PVEGuideGameInfo (arr [0]);
		} else if(guideInfoList.Count > 0){
			mStandInfo = guideInfoList [0];
		}
	}

	public void StartStandAloneGame(){
		if (mStandInfo != null) {
			PVEManager.GetInstance ().StartGuideGame (mStandInfo);
		}
	}
}
