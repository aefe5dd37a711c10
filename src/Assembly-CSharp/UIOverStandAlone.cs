/*
 * Shows the result of a standalone game and starts the next one, either when OK is pressed or
 * after a countdown. Init finds the local player's entry, falling back to the data itself when
 * there is no ranks list, and fills in time, distance and points. Update ticks the countdown and
 * refreshes the button label until the count reaches zero.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIOverStandAlone : MonoBehaviour
{
    JSONClass mMyInfo = new JSONClass();

    Text mButtonContinue;

    public float countDown = 10f;
    void Start()
    {

    }

    void Awake()
    {
        GameObject buttonOk = gameObject.Find("Button_Ok");

        // Cached in Awake because Update rewrites this label every frame.
        mButtonContinue = buttonOk.Find<Text>("word");
    }

    void Update()
    {
        countDown -= Time.deltaTime;

        // Shows the countdown rounded up, so 9.3 seconds left displays (10) and 0.5 displays (1).
        mButtonContinue.text = ConfigManager.GetInstance().GetText("tip_continue") + string.Format("({0})", (int)countDown + 1);

        if (countDown <= 0f)
        {
            ButtonOK();
        }
    }

    public static UIOverStandAlone Create(SimpleJSON.JSONNode data)
    {
        GameObject go = UIManager.GetInstance().CreateUI("UI/UIOver/UIOverStandAlone");

        UIOverStandAlone ui = go.GetComponent<UIOverStandAlone>();

        ui.Init(data);

        return ui;
    }

    void Init(JSONNode data)
    {
        gameObject.Find<Button>("Button_Ok").onClick.AddListener(ButtonOK);

		JSONArray ranks = data["ranks"].AsArray;

        if (ranks.Count > 0)
        {
			for (int i = 0; i < ranks.Count; ++i)
			{
				if ((string)ranks[i]["userId"] == GameData.GetInstance().userId)
				{
					mMyInfo = ranks[i].AsObject;
					break;
				}
			}
        }
        else
        {
            // With no ranks, the whole data node is used only if its own userId is the local user;
            // otherwise the empty default stays.
            if ((string)data["userId"] == GameData.GetInstance().userId)
            {
                mMyInfo = data.AsObject;
            }
        }

        int timeCost = mMyInfo["time"].AsInt / 1000;

        GameObject time = gameObject.Find("time");
		GameObject dis = gameObject.Find("dis");
        GameObject grade = gameObject.Find("grade");
        time.Find<Text>("num").text = Tools.GetTimeFormat(timeCost);
        dis.Find<Text>("num").text = mMyInfo["distance"].AsInt + "m";
		grade.Find<Text>("num").text = mMyInfo["allPoint"];
    }

    /// <summary>
    /// Reached from both the button and the countdown. Destroy takes effect at frame end, after
    /// which the object no longer receives Update.
    /// </summary>
    void ButtonOK()
    {
        PVEGuideGameManager.GetInstance().StartStandAloneGame();
        Destroy(gameObject);
    }
}
