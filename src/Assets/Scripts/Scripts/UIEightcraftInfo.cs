/*
 * Screen shown on entering the final. It displays the remaining matches and rank from the server
 * reply and, on Ready, decides whether to open car selection. Entry needs the current local hour
 * to fall inside a "gameTime" window and the real tick over 1000 to be no later than "overTime".
 * While alive it listens for "SetSurplusMatchCount" to refresh the displayed count.
 */
using System;
using Assets.UI;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class UIEightcraftInfo : MonoBehaviour 
{
	int mMap;
	bool mIsOverTime;
	private int mMatchCount;
	private long mFinishTime;

	private void Awake()
	{
		// Subscribed in Awake and removed in OnDestroy, so a destroyed screen gets no further
		// count broadcasts.
		EventNotificationCenter.GetInstance().AddListener<int>("SetSurplusMatchCount", SetSurplusMatchCount);
	}

	private void OnDestroy()
	{
		EventNotificationCenter.GetInstance().RemoveListener<int>("SetSurplusMatchCount", SetSurplusMatchCount);
	}

	void Start () 
	{
	}

	void Update () 
	{
	}

    public static UIEightcraftInfo Create(JSONNode data)
    {
        GameObject o = UIManager.GetInstance().CreateUI("UI/Eightcraft/EightcraftInfo");
        UIEightcraftInfo script = o.GetComponent<UIEightcraftInfo>();
        script.Init(data);

        return script;
    }

	void Init(JSONNode data)
	{
		mIsOverTime = true;
		mMatchCount = data["surplusMatchCount"].AsInt;
		string str = data["semi_info"]["gameTime"];
		// "gameTime" is a semicolon-separated list of "begin,end" hour pairs, each covering begin
		// up to but not including end. For example, "10,12;20,22" matches at 11:30 and matches
		// nothing at 12:00. Empty segments, such as one after a trailing ";", are skipped.
		string[] items = str.Split(';');
		DateTime now = System.DateTime.Now;
		int curHour = now.Hour;
        for (int i = 0; i < items.Length; i++) 
		{
			if (items[i].Length <= 0)
			{
				continue;
			}
			string[] cur = items[i].Split(',');
			int begin = int.Parse(cur[0]);
			int end = int.Parse(cur[1]);
			if(curHour >= begin && curHour < end)
			{
				mIsOverTime = false;
				break;
			}
		}
		mFinishTime = data["semi_info"]["overTime"].AsLong;
        Gow.c(this.gameObject).Find<Text>("maxNum").text = mMatchCount.ToString();
        Gow.c(this.gameObject).Find<Text>("rank").text = data["rank"];
        Gow.c(this.gameObject).Find<Button>("Button_back").onClick.AddListener(ButtonBack);
        Gow.c(this.gameObject).Find<Button>("Button_Rank").onClick.AddListener(ButtonRank);
        Gow.c(this.gameObject).Find<Button>("Button_Reward").onClick.AddListener(ButtonAwardInfo);
        Gow.c(this.gameObject).Find<Button>("Button_ready").onClick.AddListener(ButtonOk);
	}

	void ButtonOk()
	{
		Debug.LogWarning("now time:" + Tools.GetRealTick() / 1000 + "  finish time:" + mFinishTime);
		if (mIsOverTime)
		{
			UIPopupWarn.Create(ConfigManager.GetInstance().GetText("activity_finish"));
			return;
		}
		if (mMatchCount <= 0)
		{ 
			UIPopupWarn.Create(ConfigManager.GetInstance().GetText("activity_no_count"));
		}
		else if (Tools.GetRealTick() / 1000 > mFinishTime)
		{
			UIPopupWarn.Create(ConfigManager.GetInstance().GetText("activity_finish"));
		}
		else
		{
			UIBuildChoose.Create(mMap, GameType.pvp_semifinals);
			Destroy(this.gameObject);
		}
	}

    void ButtonRank() {
        UIEightcraftRank.Create();
    }
    void ButtonAwardInfo() {
        UIEightcraftReward.Create();
    }
    private void ButtonBack()
	{
		Destroy(this.gameObject);
	}

    private void SetSurplusMatchCount(int surplusMatchCount)
    {
        Gow.c(this.gameObject).Find<Text>("maxNum").text = surplusMatchCount.ToString();
    }
}
