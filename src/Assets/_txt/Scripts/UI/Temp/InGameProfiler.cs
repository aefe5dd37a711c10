/*
 * In-game debug panel that refreshes turn, delay, gold and time readouts every frame from the PVP
 * manager and shows the latest monitor event JSON. Buttons list or inspect skill schedules and
 * motions, toggle a test panel and flip the no-network flag. The monitor listener is added in
 * Start and removed in OnDestroy, so the two must stay paired.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class InGameProfiler : MonoBehaviour
{
    public Text sampleTurnText;
    public Text netTurnText;
    public Text lsTurnText;
    public Text eventTurnText;
    public Text goldText;
    public Text delayText;
    public Text timeText;
    public Text monitorText;
    public Text skillCreateText;

    public Text skillExistText;
    public Text skillInfoAppointText;
    public InputField skillInfoInputFild;

    /// <summary>
    /// Per-key maxima kept by SetMaxValue, each stored as {v, t, dt}.
    /// </summary>
    private JSONNode mMonitorJson = new JSONClass();
    private JSONNode mDelayJson = new JSONClass();
    private int mMaxDelay = 0;
    private int mCPUCount;

    void Start()
    {
        timeText.text = string.Empty;
        EventNotificationCenter.GetInstance().AddListener<JSONNode>(PVPGameEventType.on_pvp_monitor, OnPVPMonitor);

        TestSaveLogger.Create(false,gameObject);
    }

    void OnDestroy()
    {
        EventNotificationCenter.GetInstance().RemoveListener<JSONNode>(PVPGameEventType.on_pvp_monitor, OnPVPMonitor);
    }

    /// <summary>
    /// 打印存在的技能
    /// </summary>
    public void OnPrintSkillMarks()
    {
        // Ids of schedules, then motions, are joined with a comma after each one.
        var str = "skill exist mark:";
        var handler = PVPMgrProvider.Get().GetMgr().GetFrameHandler();
        foreach (var schedule in handler.GetSchedules())
        {
            str += schedule.GetId() + ",";
        }
        foreach (var motion in handler.GetMotions())
        {
            str += motion.GetId() + ",";
        }

        skillExistText.text = str;
    }

    /// <summary>
    /// 打印请求的技能信息
    /// </summary>
    public void OnPrintSkillInfo()
    {
        var id = skillInfoInputFild.text;
        var info = "skill info mark is " + id;
        var handler = PVPMgrProvider.Get().GetMgr().GetFrameHandler();
        foreach (var schedule in handler.GetSchedules())
        {
            // Ids are compared as strings against the input field text; only the first matching
            // schedule and the first matching motion are reported.
            if (id == schedule.GetId())
            {
                info += " targetTime:" + schedule.GetTargetTime() + "/t";
                break;
            }
        }
        foreach (var motion in handler.GetMotions())
        {
            if (id == motion.GetId())
            {
                info += " position:" + motion.position.ToString();
                break;
            }
        }
        skillInfoAppointText.text = info;
    }

    public void OnOpeTestInfo()
    {
        var profile = Gow.GetBaseGo(gameObject).Find("test");
        profile.SetActive(!profile.activeSelf);
    }

    public void OnOpenNet()
    {
        PVPCtrlManager.GetInstance().isNoNet = !PVPCtrlManager.GetInstance().isNoNet;
    }

    private void OnPVPMonitor(JSONNode dataJson)
    {
        monitorText.text = dataJson.ToString();
    }

    private void SetMaxValue(string key, JSONNode dataJson)
    {
        var jsonNode = dataJson[key];
        if (jsonNode == null)
        {
            // Keys absent from this sample leave the stored maximum untouched.
            return;
        }
        var curValue = jsonNode.AsInt;
        var maxNode = mMonitorJson[key];
        // A key is recorded the first time it appears and replaced only by a strictly larger
        // value; e.g. with 30 stored, 45 replaces it, while another 30 keeps the old entry along
        // with its t and dt.
        if (maxNode == null || maxNode["v"].AsInt < curValue)
        {
            var json = new JSONClass();
            json["v"] = new JSONData(curValue);
            json["t"] = dataJson["t"];
            json["dt"] = dataJson["dt"];

            mMonitorJson[key] = json;
        }
    }

    //test code
    public void Update()
    {
        var player = PVPViewManager.GetInstance().GetCarController();
        // Nothing is shown until a car controller exists.
        if (player == null)
        {
            return;
        }
        var car = player.GetCarInfo();
        var curTime = PVPMgrProvider.Get().GetMgr().GetCurTurnTime();
        var curNetLsTurn = PVPMgrProvider.Get().GetMgr().mCurNetLsTurn;
        var lsTime = ConfigManager.GetInstance().NetFrameTime;
        sampleTurnText.text = player.GetSampleTurn().ToString();
        // The local turn index is the current turn time divided by the net frame time; e.g. 2500
        // over 100 gives turn 25.
        lsTurnText.text = ((int)(curTime / ConfigManager.GetInstance().NetFrameTime)).ToString();
        netTurnText.text = curNetLsTurn.ToString();
        eventTurnText.text = PVPMgrProvider.Get().GetMgr().GetNetEventList().GetNetFetchTurn().ToString();
        goldText.text = car.point.ToString();

        // How many turns the local simulation is ahead of the latest turn received from the
        // network.
        delayText.text = (PVPMgrProvider.Get().GetMgr().mCurLsTurn - PVPMgrProvider.Get().GetMgr().mCurNetLsTurn).ToString();

        timeText.text = curTime / 1000 + "s";

        SetDelayState();
    }

    public void SetDelayState()
    {
        var gameMgr = PVPMgrProvider.Get().GetMgr();
        // In delay state the text shows the game time, the time of the latest network turn and the
        // gap between them; otherwise it is cleared.
        if (gameMgr.IsInDelayState())
        {
            var json = new JSONClass();

            json["gameTime"] = gameMgr.GetCurTurnTime().ToString();
            json["netTurnTime"] = gameMgr.GetFrameTime(gameMgr.mCurNetLsTurn).ToString();
            json["offset"] = new JSONData(gameMgr.GetCurTurnTime() - gameMgr.GetFrameTime(gameMgr.mCurNetLsTurn));

            skillCreateText.text = json.ToString();
        }
        else
        {
            skillCreateText.text = string.Empty;
        }
    }
}
