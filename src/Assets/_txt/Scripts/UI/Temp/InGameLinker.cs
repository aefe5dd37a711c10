/*
 * Attached to a holder object, this component drives a client into a networked PVP game through
 * coroutines on the PVPNetWorkManager singleton. An optional clock sync first connects, exchanges
 * a configurable number of delay probes, averages the returned server times into a server start
 * time, then disconnects before the caller's callback runs. The main connect flow shows a loading
 * view, applies the server address from the JSON, reconnects, keeps requesting game data until it
 * succeeds, hands that data to PVPCtrlManager and waits for loading to finish. Both the main
 * flow's finishing path and its no-game branch destroy the component, and OnDestroy closes the
 * connection only if the main flow never began.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class InGameLinker : MonoBehaviour
{
    /// <summary>
    /// Prefab path passed to Tools.createGameObject when the game object is built.
    /// </summary>
    private const string sPrePvpPath = "InGame/PVPGame";

    /// <summary>
    /// Set as soon as StartConnectImpl runs; once true, OnDestroy leaves the connection open for
    /// the game instead of stopping and disconnecting it.
    /// </summary>
    private bool mIsBeginConnect;
    //any loadingview
    private GameObject mLoadingGo;

    /// <summary>
    /// holder 挂载实例节点
    /// </summary>
    public static InGameLinker CreateGame(GameObject holder)
    {
        // Init is called right after the component is added, so callers get a ready linker.
        InGameLinker linker = holder.AddComponent<InGameLinker>();
        linker.Init();
        return linker;
    }

    private void Init()
    {
    }

    public void CheckDelay(SystemDelegate.VoidDelegate finishDel,SystemDelegate.VoidDelegate overDel = null)
    {
        // Runs on this component, so destroying the linker also stops the sync.
        StartCoroutine(CheckServerDelay(finishDel,overDel));
    }

    public IEnumerator CheckServerDelay(SystemDelegate.VoidDelegate finishDel,SystemDelegate.VoidDelegate overDel = null)
    {
        yield return StartCoroutine(DoCheckTime());
        var isConnect = PVPNetWorkManager.GetInstance().IsConnect();
        // The sync connection is closed in every case, so a later StartConnectImpl reconnects with
        // its own address; finishDel runs even if the sync aborted.
        PVPNetWorkManager.GetInstance().DisConnect();

        if(finishDel != null)
        {
            finishDel();
        }
    }

    private IEnumerator DoCheckTime()
    {
        // Connects with a null callback, so PVP.init is not sent during the sync.
        yield return StartCoroutine(PVPNetWorkManager.GetInstance().Connect(null));
        if (PVPNetWorkManager.GetInstance().IsConnect())
        {
            var timeList = new List<long>();
            var arriveCstList = new List<long>();
            var rstime = 0L;

            // Defaults to 10 probes when the config has no value.
            var checkFrameCount = ConfigManager.GetInstance().GetValue("bt_check_time_frame",10);
            Debug.LogWarning("check time for " + checkFrameCount);
            for (var i = 0; i < checkFrameCount; i++)
            {
                var json = new JSONClass();

                // rst echoes the server time "t" from the previous reply; it is 0 on the first
                // probe.
                json["rst"] = new JSONData(rstime);
                json["cst"] = new JSONData(Tools.GetRealTick());

                var netCommand = new NetCommand();
                netCommand.data = json;
                netCommand.node = "PVP.checkDelay";
                yield return StartCoroutine(PVPNetWorkManager.GetInstance().SendImpl(netCommand));
                var retCode = netCommand.result["ret"].AsInt;
                // A non-zero reply ends the sync at once, leaving the server start time unchanged.
                if (retCode != 0)
                {
                    PVPNetWorkManager.GetInstance().DisConnect();
                    yield break;
                }

                var cst = netCommand.result["cst"].AsLong;
                rstime = netCommand.result["t"].AsLong;
                var arrTime = netCommand.result["arrTime"].AsLong;
                var clientDelay = netCommand.result["clientDelay"].AsLong;

                timeList.Add(netCommand.result["sTime"].AsLong);
                arriveCstList.Add(arrTime);
            }

            // Each sample's server time is shifted by how much later the last reply arrived,
            // projecting it onto the last arrival moment. With two probes, sTime 1000 and 1100,
            // arrTime 500 and 620: the first becomes 1120, which is 20 above lastTime, and the
            // second adds 0, so count is 20.
            var lastArrTime = arriveCstList[checkFrameCount - 1];
            var lastTime = timeList[checkFrameCount - 1];
            var count = 0L;
            for (var i = 0; i < checkFrameCount; i++)
            {
                var arrTimeOffset = lastArrTime - arriveCstList[i];
                var time = timeList[i] + arrTimeOffset;

                count += time - lastTime;
            }

            // Integer division: in the example 20 / 2 gives 10, so curTime is 1110.
            var average = count / checkFrameCount;
            var curTime = lastTime + average;

            PVPNetWorkManager.GetInstance().SetServerStartTime(curTime);
        }
    }

    /// <summary>
    /// 处理资源加载
    /// 处理进度条
    /// 处理网络协议
    /// loadDel 传入最新数据了
    /// </summary>
    public void StartConnectWithCheckTime(
        JSONNode json, SystemDelegate.GoNetDelegate loadingDel,
        SystemDelegate.NetDelegate preStartConnectDel = null,
        SystemDelegate.NetDelegate finishConnectDel = null)
    {
        // StartConnectImpl starts only after the sync has finished and disconnected.
        StartCoroutine(CheckServerDelay(() =>
        {
            StartCoroutine(StartConnectImpl(json, loadingDel, preStartConnectDel, finishConnectDel));
        }));
    }

    public void StartConnect(
        JSONNode json, SystemDelegate.GoNetDelegate loadingDel,
        SystemDelegate.NetDelegate preStartConnectDel = null,
        SystemDelegate.NetDelegate finishConnectDel = null)
    {
        StartCoroutine(StartConnectImpl(json, loadingDel, preStartConnectDel, finishConnectDel));
    }

    //创建 
    private IEnumerator StartConnectImpl(
        JSONNode json, SystemDelegate.GoNetDelegate loadingDel,
        SystemDelegate.NetDelegate preStartConnectDel = null,
        SystemDelegate.NetDelegate finishConnectDel = null)
    {
        // Set before any yield, so a destroy during loading no longer triggers the disconnect in
        // OnDestroy.
        mIsBeginConnect = true;
        mLoadingGo = null;
        if (loadingDel != null)
        {
            mLoadingGo = loadingDel(json);
        }

        // Without a "server" node the manager keeps its previous url and port.
        if (json["server"] != null)
        {
            PVPNetWorkManager.GetInstance().url = json["server"]["ip"].Value;
            PVPNetWorkManager.GetInstance().port = json["server"]["port"].AsInt;
        }

        // ConnectCallback sends PVP.init once the connection succeeds.
        yield return StartCoroutine(PVPNetWorkManager.GetInstance().Connect(ConnectCallback));
        if (PVPNetWorkManager.GetInstance().IsConnect())
        {
            if (preStartConnectDel != null)
            {
                preStartConnectDel(json);
            }

            var initJson = new JSONClass();
            initJson["userId"] = GameData.GetInstance().userId;
            var cmdData = new NetCommand("PVP.GetGameData", initJson);
            var retCode = 0;
            //失败自动重试
            do
            {
                // Retries while the connection stays up; if it drops, the loop ends with the last
                // failed result.
                yield return StartCoroutine(PVPNetWorkManager.GetInstance().SendImpl(cmdData));
                retCode = cmdData.result["ret"].AsInt;
            } while (retCode != (int)PVPCode.Success && PVPNetWorkManager.GetInstance().IsConnect());

            var gameState = cmdData.result["state"].AsInt;
            Debug.LogWarning("state is " + gameState + " delay time is " + PVPNetWorkManager.GetInstance().delayTime);
            // A state that cannot be joined, any finished state, or missing game data shows a
            // warning, removes the loading view and ends the flow.
            if (gameState == (int)PVPState.GameCanNotJoin || gameState >= (int)PVPState.GameInFinish
                || cmdData.result["gameData"] == null)
            {
                UIPopupWarn.Create(ConfigManager.GetInstance().GetText("pvp_state_no_game"));
                if (mLoadingGo != null)
                {
                    Destroy(mLoadingGo);
                }
                Destroy(this);
                yield break;
            }

            var gameData = cmdData.result["gameData"];
            var gameType = (GameType)gameData["game_type"].AsInt;
            // A single-player result view is chosen when gameData has isArcade or lifeCount above
            // zero.
            var resultDel = InGameUIManager.GetInstance().GetResultDel(gameType, IsJustShowSingleWhenResult(gameData));

            //创建游戏
            var pvpGame = Tools.createGameObject(sPrePvpPath);
            // Games already starting or in preparation also get the syncState snapshot so they can
            // catch up.
            if (gameState == (int)PVPState.GameInStart || gameState == (int)PVPState.GameInPrepare)
            {
                PVPCtrlManager.GetInstance().OnStartGame(PVPNetWorkManager.GetInstance(), gameData, cmdData.result["syncState"]);
            }
            else
            {
                PVPCtrlManager.GetInstance().OnStartGame(PVPNetWorkManager.GetInstance(), gameData);
            }

            


            PVPCtrlManager.GetInstance().onResultDel += resultDel;
            // Load progress from the game is forwarded to the loading view.
            PVPCtrlManager.GetInstance().onLoadDel = LinkerHaveView;
            // Polled once per frame until the game reports it has loaded.
            while (!PVPCtrlManager.GetInstance().IsLoadFinish())
            {
                yield return 1;
            }
            Debug.LogWarning("load finish " + PVPCtrlManager.GetInstance().IsLoadFinish());

            if (finishConnectDel != null)
            {
                finishConnectDel(json);
            }

            if (mLoadingGo != null)
            {
                // The loading view is removed one frame after finishConnectDel runs.
                yield return 1;
                Destroy(mLoadingGo);
            }
        }
        else
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("net_dconnection_fail"));
            if (mLoadingGo != null)
            {
                yield return 1;
                Destroy(mLoadingGo);
            }
        }
        Debug.LogWarning("destroy now game linker");
        Destroy(this);
    }

    /// <summary>
    /// Any exception is swallowed, for example when no loading view exists or it has already been
    /// destroyed.
    /// </summary>
    private void LinkerHaveView(float rate, string text)
    {
        try
        {
            var view = mLoadingGo.GetComponent<UILoadingView>();
            if (view != null)
            {
                view.LoadingRate(rate, text);
            }
        }
        catch (System.Exception e)
        {

        }
    }

    

    private void ConnectCallback(string retCode, string info)
    {
        // Only the return code "0" counts as success; anything else sends nothing.
        if (retCode != "0")
        {
            return;
        }
        var json = new JSONClass();
        json["userId"] = GameData.GetInstance().userId;
        PVPNetWorkManager.GetInstance().SendMessage("PVP.init", json);
    }

    private bool IsJustShowSingleWhenResult(JSONNode gameData)
    {
        if (gameData["isArcade"].AsInt > 0 || gameData["lifeCount"].AsInt > 0)
        {
            return true;
        }
        return false;
    }

    public void OnDestroy()
    {
        // Only a linker that never entered StartConnectImpl, such as one destroyed after a sync,
        // sends PVP.stopDelay and disconnects here.
        if (PVPNetWorkManager.GetInstance().IsConnect() && !mIsBeginConnect)
        {
            PVPNetWorkManager.GetInstance().SendMessage("PVP.stopDelay", new JSONClass());
            PVPNetWorkManager.GetInstance().DisConnect();
        }
    }
}
