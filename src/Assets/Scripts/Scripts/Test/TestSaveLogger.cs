/*
 * Debug panel that saves the current PVP battle log and, when a BattleLogger exists, its frame
 * log. Saves go either to local files or to the server through "save_log". Network saves are
 * chained: the frame log is sent from the callback of the battle log request.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;

public class TestSaveLogger : MonoBehaviour 
{
    public const string sSavePath = "InGame/UISaveLogger";

    int mSaveCount = 0;
    public bool isSaveLocal = true;

    public static TestSaveLogger Create(bool isSaveLocal, GameObject parent)
    {
        GameObject o = Tools.createGameObjectTr(sSavePath, parent);
        TestSaveLogger script = o.GetComponent<TestSaveLogger>();
        script.isSaveLocal = isSaveLocal;

        return script;
    }

    void Start()
    {
        Gow.c(this.gameObject).Find("Button_Replay_upload").GetComponentInChildren<Text>().text = ConfigManager.GetInstance().GetText("Button_Replay_upload");
    }

	public void Button_OnSave()
    {
        if (isSaveLocal)
        {
            SaveLocal();
        }
        else
        {
            mSaveCount++;
            // In network mode only every third press uploads. For example, presses 1 and 2 do
            // nothing, and press 3 sends because mSaveCount reaches 3.
            if (mSaveCount % 3 == 0)
            {
                SaveNet();
            }
        }
	}

    private string GetBattleLogName()
    {
        // The timestamp is local time to the second; M and d are not zero-padded and hh is the
        // 12-hour hour.
        string format = "yyyyMdhhmmss";
        return "battle_log_" + System.DateTime.Now.ToString(format);
    }

    private string GetBattleFrameLogName()
    {
        string format = "yyyyMdhhmmss";
        return "battle_frame_log_" + System.DateTime.Now.ToString(format);
    }

    private void SaveLocal()
    {
        JSONNode jsonBattleLog = PVPMgrProvider.Get().GetMgr().CreateBattleLog();
        BJUtility.SaveBattleLog(GetBattleLogName(), jsonBattleLog);
		
		if (BattleLogger.GetInstance() != null)
		{
			JSONNode jsonBattleFrameLog = BattleLogger.GetInstance().GetLogger();
	        BJUtility.SaveBattleLog(GetBattleFrameLogName(), jsonBattleFrameLog);
		}
    }

    private void SaveNet()
    {
       JSONNode jsonBattleLog = PVPMgrProvider.Get().GetMgr().CreateBattleLog();
        JSONNode sendJson = new JSONClass();
        sendJson["userName"] = GameData.GetInstance().userId;
        sendJson["fileName"] = GetBattleLogName();
        sendJson["data"] = jsonBattleLog;
        NetManager.GetInstance().Send("save_log", sendJson, FinishDel);
    }

    /// <summary>
    /// Runs when the battle log upload returns and ignores the reply. It then uploads the frame log
    /// under its own name with no further callback.
    /// </summary>
    private void FinishDel(JSONNode json)
    {
		JSONNode newJson = new JSONClass();
        newJson["userName"] = GameData.GetInstance().userId;
		
        if (BattleLogger.GetInstance() != null)
        {
            JSONNode jsonBattleFrameLog = BattleLogger.GetInstance().GetLogger();
            newJson["fileName"] = GetBattleFrameLogName();
            newJson["data"] = jsonBattleFrameLog;
            NetManager.GetInstance().Send("save_log", newJson, null);
        }
    }
}
