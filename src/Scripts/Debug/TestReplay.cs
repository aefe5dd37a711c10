/*
 * Plays a saved battle without a network. Awake puts the PVPVirtualNetManager on the same object
 * into single-player, no-network replay mode and stores playerId as the user. A coroutine then
 * waits for the config download, spawns the game, loads the two log files and starts the match
 * from the replay log. One frame after the start, the battle logger receives the frame log to
 * check against.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestReplay : MonoBehaviour
{
    private const string prePvpPath = "InGame/PVPGameTest";

    public string replayLogPath;
    public string frameLogPath;
    public string playerId;

    private PVPVirtualNetManager mNetworkManager;
    private BattleLogger mBattleLogger;

    void Awake()
    {
        mNetworkManager = this.gameObject.GetComponent<PVPVirtualNetManager>();
        mNetworkManager.isNoNetSingle = true;
        mNetworkManager.isReplay = true;

        SimpleJSON.JSONNode json = new SimpleJSON.JSONClass();
        json["userId"] = playerId;
        GameData.GetInstance().RefreshData(json);

        StartCoroutine(DelayLoginForConfigUpdate());
    }



    IEnumerator DelayLoginForConfigUpdate()
    {
        // Waits two frames before starting the download.
        yield return 1;
        yield return 1;
        DownManager.GetInstance().Init(this);
        DownManager.GetInstance().DownloadMD5(null);
        while (!DownManager.GetInstance().isFinish)
        {
            yield return 1;
        }

        ConfigManager.GetInstance().Init();


        GameObject pvpGame = Tools.createGameObject(prePvpPath);

        // Both files are read through BJUtility.LoadBattleLog; only the logger check below uses
        // the frame log.
        SimpleJSON.JSONNode replayFrameLog = BJUtility.LoadBattleLog(frameLogPath);
        SimpleJSON.JSONNode replayLog = BJUtility.LoadBattleLog(replayLogPath);

        PVPCtrlManager.GetInstance().OnStartGame(mNetworkManager, replayLog);


        // The logger check starts one frame after the match.
        yield return 1;
        //录像情况下，显示战斗培训界面
        BattleLogger battleLogger = BattleLogger.GetInstance();
        battleLogger.StartCheck(replayFrameLog.AsObject);
    }
}
