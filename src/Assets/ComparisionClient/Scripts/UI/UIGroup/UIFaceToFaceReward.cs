/*
 * Reward panel: it subscribes to "game_data_change" in Start and unsubscribes in OnDestroy, so a
 * destroyed panel is never called back. Each refresh shows "-".
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFaceToFaceReward : MonoBehaviour
{
	Text mNumText;

	private void Start()
	{
		gameObject.c().Find<Button>("Button_Reward").onClick.AddListener(ButtonReward);
		mNumText = gameObject.c().Find<Text>("num");
		EventNotificationCenter.GetInstance().AddListener("game_data_change", Refresh);
	}

	private void OnDestroy()
	{
		EventNotificationCenter.GetInstance().RemoveListener("game_data_change", Refresh);
	}

	void Refresh()
	{
		mNumText.text = "-";
	}
	
	void Reward()
	{
	}

	#region 按键事件

	void ButtonReward()
	{
	}
	#endregion
}
