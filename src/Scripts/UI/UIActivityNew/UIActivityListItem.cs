/*
 * Draws one row of the activity list and opens the activity on click. SetItem picks which of the
 * child groups "0", "1" and "2" to show from the activity state, and shows "3" only when there is
 * a first name. For a started activity, a coroutine updates the remaining time once a second. When
 * the countdown ends it asks the owning list to rebuild, which destroys and recreates the rows.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System;

public class UIActivityListItem : MonoBehaviour {
	UIActivityList mUIActivityList;
    ActivityConfig mActConfig;
	public static UIActivityListItem Create(GameObject preItem, GameObject parent, ActivityConfig actConfig, UIActivityList uIActivityList){
		GameObject ga = Tools.createGameObjectTr (preItem, parent);
		ga.SetActive (true);
		UIActivityListItem dialog = ga.GetComponent<UIActivityListItem>();
		dialog.Init (actConfig, uIActivityList);
		return dialog;
	}
    public void Init(ActivityConfig actConfig, UIActivityList uIActivityList) {
        mActConfig = actConfig;
        mUIActivityList = uIActivityList;
        SetItem(actConfig);
        // The id and state are captured when Init runs.
        gameObject.GetComponent<Button>().onClick.AddListener(() => {
            Button_Item(actConfig.GetId(), actConfig.GetState());
        });
    }

    private void SetItem(ActivityConfig actConfig) {
        GameObject go0 = Gow.c(gameObject).Find("0");
        GameObject go1 = Gow.c(gameObject).Find("1");
        GameObject go2 = Gow.c(gameObject).Find("2");
        GameObject go3 = Gow.c(gameObject).Find("3");
        go0.SetActive(false);
        go1.SetActive(false);
        go2.SetActive(false);
        go3.SetActive(true);
        if (actConfig.GetFirstName() != null) {
            Gow.c(go3).Find<Text>("name").text = actConfig.GetFirstName();
        } else {
            go3.SetActive(false);
        }
        // An order of 5 or more shows the "new" marker in group 1.
        if (actConfig.GetOrder() >= 5) {
			Gow.c(go1).Find<Transform> ("new").gameObject.SetActive (true);
		} else {
			Gow.c(go1).Find<Transform> ("new").gameObject.SetActive (false);
		}
        
        // ACT_OVER is the state Button_Item treats as not yet begun. Group 0 shows the start date
        // followed by the button_begin text.
        if (actConfig.GetState() == ActivityManager.ACT_OVER) {
            go0.SetActive(true);
            Gow.c(go0).Find<Text>("time").text = Tools.GetTimeStamp_ch(actConfig.GetStartTime())[0] + ConfigManager.GetInstance().GetText("button_begin");
            Gow.c(go0).Find<Text>("name").text = actConfig.GetName();
        } else if (actConfig.GetState() == ActivityManager.ACT_START) {
            go1.SetActive(true);
            Gow.c(go1).Find<Text>("name").text = actConfig.GetName();
			StartCoroutine(CountDownTime(actConfig.GetOverTime(), Gow.c(go1).Find<Text>("time")));
        } else if (actConfig.GetState() == ActivityManager.ACT_END) {
            go2.SetActive(true);
            Gow.c(go2).Find<Text>("name").text = actConfig.GetName();
        }
    }
    IEnumerator CountDownTime(long overtime, Text text) {
        // This is the current UTC time in milliseconds since 1970. The over time is read on the
        // same scale, and timestamp is the remaining seconds.
        long nowTime = Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds);
        long timestamp = (overtime - nowTime) / 1000;
		string[] time = new string[4];
        while (timestamp >= 0) {
            // Days come from integer division by 86400, so 90061 s shows "1" plus the day text.
            // Under a day, 3725 s gives 1 h, 2 min and 5 s, shown as "1:2:5" without zero padding.
            long temp = long.Parse(Math.Floor((float)(timestamp / (24 * 60 * 60))).ToString());
            if (temp<=0) {
				temp = timestamp;
				time [1] = Math.Floor ((float)(temp / 3600)).ToString ();
				temp -= int.Parse(time [1]) * 3600;
				time [2] = Math.Floor ((float)(temp / 60)).ToString ();
				temp -= int.Parse(time [2]) * 60;
				time [3] = temp.ToString();
                try {
					text.text = time [1] + ":" + time [2] + ":" + time[3];
                } catch {
                    // If setting the text throws, timestamp becomes 0 and the decrement below ends
                    // the loop.
                    timestamp = 0;
                }
            } else {
                try {
					text.text = temp.ToString() + ConfigManager.GetInstance().GetText("day");
                } catch {
                    timestamp = 0;
                }
            }
            // One tick per second. If the over time has already passed, the loop is skipped and
            // the refresh runs at once.
            timestamp--;
            yield return new WaitForSeconds(1);
        }
        GetRefresh();
    }

    private void GetRefresh() {
        // Stops this row's coroutines, then lets the list rebuild, which destroys this row as
        // well.
        StopAllCoroutines();
        mUIActivityList.Refresh();

    }

    public void Refresh(int newActId) {
		//重置活动状态，显示最新的状态等
        if (ActivityManager.GetInstance().GetActConfig(mActConfig.GetId()) == null) {
            // Destroy takes effect at the end of the frame, so SetItem below still runs with the
            // previous config.
            Destroy(gameObject);
        } else {
            mActConfig = ActivityManager.GetInstance().GetActConfig(mActConfig.GetId());
        }
        SetItem(mActConfig);
    }

	public void Delete(){
		Destroy(gameObject);
	}
    //Button
	public void Button_Item(int id, int state) {
		//活动未开始
		if (state == ActivityManager.ACT_OVER) {
			UIPopupWarn.Create (ConfigManager.GetInstance ().GetText ("activity_no_begin"));
			return;
		}
		UIActivityInfo.Create (id);
	}
}
