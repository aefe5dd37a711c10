/*
 * Spawns the elimination notice and puts the eliminated player's name into the localized
 * "eliminate" text through string.Format, so that text's placeholder receives the name.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEliminateCtr : MonoBehaviour
{
	public static UIEliminateCtr Create (GameObject parentObj,string playerName)
	{
		GameObject temObj = Tools.createGameObjectTr ("UI/UIInGame/UIEliminate", parentObj);
		UIEliminateCtr scriptTem = temObj.GetComponent<UIEliminateCtr> ();
		scriptTem.Init (playerName);
		return scriptTem;
	}

	void Init (string playerName)
	{
		Gow.c (gameObject).Find<Text> ("name").text = string.Format (ConfigManager.GetInstance ().GetText ("eliminate"), playerName);
	}
}
