/*
 * Clones an item template under a parent and fills it in for one story checkpoint. One star marker
 * shows whether the checkpoint is passed, and the text comes from a localized format string.
 */
using Protocol;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static SystemDelegate;

public class UIAdventureItem : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}

	public static UIAdventureItem Create(StoryConfig config, string target, GameObject itemObj, GameObject parentObj, bool isPass, int mapLenth, int startNum)
	{
		GameObject uiObj = Tools.createGameObjectTr (itemObj, parentObj);
		uiObj.SetActive (true);

		UIAdventureItem ui = uiObj.GetComponent<UIAdventureItem>();
		ui.Init(config, target, isPass, mapLenth, startNum);
		
		return ui;
	}

	void Init(StoryConfig config, string target, bool isPass, int mapLenth, int startNum)
	{
		Gow.c (gameObject).Find ("star1").SetActive (isPass);
		Gow.c (gameObject).Find ("star0").SetActive (!isPass);
		// Boss battles add the start number to the key, so startNum 2 gives
		// "tip_adventure_BossBattle2". Both formats get mapLenth as {0}, target as {1} and
		// challengeNum as {2}.
		if (config.checkpointType == checkpointType.BossBattle) 
		{
			Gow.c (gameObject).Find<Text> ("text").text = string.Format (ConfigManager.GetInstance ().GetText ("tip_adventure_" + config.checkpointType.ToString () + startNum.ToString()), mapLenth, target, config.challengeNum);
		}
		else
		{
			Gow.c (gameObject).Find<Text> ("text").text = string.Format (ConfigManager.GetInstance ().GetText ("tip_adventure_" + config.checkpointType.ToString ()), mapLenth, target, config.challengeNum);
		}
	}
}
