/*
 * Drives one simulated player through activity matchmaking by chaining coroutines and network
 * callbacks around the shared mState field. StartTask requests a match, then polls the room every
 * 2 seconds until it is ready. It then waits 200 seconds, resets the state and repeats. Coroutines
 * spin once per frame on mState, and the callbacks EndStartMatch and PollCallback are the only
 * steps that move it forward or back to 0. When the room reports ready, PollCallback opens a TCP
 * connection to the returned server and sends a single line announcing battle readiness.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Net.Sockets;
using SimpleJSON;

public class GTUserTask : MonoBehaviour {
    public string mUserId;
    public string mAccountId;
    public string mGameId;
    string mToken;
    int mActId;
    int mGameType;

    // 当前状态 0 未初始化 1请求开始比赛信息 2 有比赛消息 3 比赛中
    public int mState = 0;

    int mMap = 1;

    public IEnumerator StartTask(string userId, string token, int actId) {
        mUserId = userId;
        mToken = token;
        mActId = actId;
        // The loop keeps running as long as every stage succeeds, because the reset after the wait
        // puts mState back to 0.
        while (mState == 0) {
            
            yield return StartCoroutine (StartActivityMatch());

            // EndStartMatch sets 0 on a nonzero "ret", which ends the whole task instead of
            // retrying.
            if (mState == 0) {
                break;
            }
            
            yield return StartCoroutine (StartPoll());
            if (mState == 0) {
                break;
            }

            // By this point polling has reached state 3. After the wait the state is cleared so
            // the next pass requests a fresh match.
            yield return new WaitForSeconds (200);
            mState = 0;
        }
    }

    /// <summary>
    /// Requests a normal match with map and game type and waits on the same state machine as
    /// StartActivityMatch.
    /// </summary>
    IEnumerator StartMatch() {
        JSONNode startJson = new JSONClass();
        startJson["userId"] = mUserId;
        startJson["map"] = new JSONData(mMap);
        startJson["game_type"] = new JSONData(mGameType);
        NetCommand netCommand = new NetCommand ("match", startJson, EndStartMatch);
        netCommand.isWaitShow = false;
        netCommand.errorGlobalHandle = false;
        // The state is set to 1 before sending so the wait loop below blocks until EndStartMatch
        // answers with 0 or 2.
        mState = 1;
        NetManager.GetInstance().Send(netCommand);
        // 等回调
        while (mState == 1) {
            // Each check yields one frame.
            yield return 1;
        }
    }

    IEnumerator StartActivityMatch() {
        JSONNode matchJson = new JSONClass();
        matchJson["actId"] = mActId.ToString();
        matchJson["userId"] = mUserId;
        matchJson["token"] = mToken;
        NetCommand netCommand = new NetCommand ("activity_match", matchJson, EndStartMatch);
        netCommand.isWaitShow = false;
        netCommand.errorGlobalHandle = false;
        mState = 1;
        NetManager.GetInstance().Send(netCommand);
        // 等回调
        while (mState == 1) {
            yield return 1;
        }
    }

    /// <summary>
    /// On success it stores the game id used by polling and moves to state 2. Any nonzero "ret"
    /// drops back to 0.
    /// </summary>
    void EndStartMatch (JSONNode data) {
        int ret = data["ret"].AsInt;
        if (ret != 0) {
            mState = 0;
            return;
        }

        mGameId = data["gameId"].Value;
        mState = 2;
    }

    /// <summary>
    /// Each request is awaited to completion before mState is checked. State 2 means keep polling
    /// after a 2-second pause, 3 means the match started, and 0 means failure.
    /// </summary>
    IEnumerator StartPoll() {
        while (true) {
            JSONNode loginJson = new JSONClass();
			loginJson["userId"] = new JSONData(mUserId);
			loginJson["gameId"] = new JSONData(mGameId);
            loginJson["token"] = mToken;
            NetCommand netCommand = new NetCommand("ingame_polling", loginJson, PollCallback);
            netCommand.isWaitShow = false;
            netCommand.errorGlobalHandle = false;
            yield return StartCoroutine(NetManager.GetInstance().SendImpl(netCommand));
            if (mState == 3) {
                // 开始比赛了
                yield break;
            }

            if (mState == 0) {
                // 出错了
                yield break;
            }
            yield return new WaitForSeconds(2);
        }
    }

    void PollCallback (JSONNode result) {
        int ret = result["ret"].AsInt;
        if (ret != 0) {
            mState = 0;
            return;
        }
        
		// Only roomState 2 advances the task; other room states leave mState at 2 so polling
		// continues.
		if (result["roomState"].AsInt == 2) {
            mState = 3;
            JSONNode serverInfo = result["server"];
            string ip = serverInfo["ip"].Value;
            int port = serverInfo["port"].AsInt;
            TcpClient client = new TcpClient();
            client.Connect(ip, port);

            JSONNode sendJson = new JSONClass();
            sendJson["userId"] = mUserId;
            sendJson["cmd"] = "PVP.BattleReady";
            string sendStr = sendJson.ToString();
            var netStream = client.GetStream();
            // The payload is zipped only when the platform flag asks for it. It is then terminated
            // with CRLF and sent as UTF-8 bytes.
            if (PlatformMetaData.Instance.isZipRecv) {
                sendStr = ZipUtility.Zip (sendStr);
            }
            Byte[] jsonOut = System.Text.Encoding.UTF8.GetBytes(sendStr + "\r\n");
            netStream.Write (jsonOut, 0, jsonOut.Length);
        }
    }



    /// <summary>
    /// Sends "group_build" and then "group_match", both answered by PollCallback, and waits until
    /// the state leaves 1.
    /// </summary>
    IEnumerator Start2V2() {
        JSONNode loginJson1 = new JSONClass();
        loginJson1["userId"] = new JSONData(mUserId);
        loginJson1["gameId"] = new JSONData(mGameId);
        loginJson1["map"] = new JSONData(mMap);
        loginJson1["game_type"] = new JSONData(mGameType);
        NetCommand netCommand1 = new NetCommand("group_build", loginJson1, PollCallback);
        netCommand1.isWaitShow = false;
        netCommand1.errorGlobalHandle = false;
        yield return StartCoroutine(NetManager.GetInstance().SendImpl(netCommand1));

        JSONNode loginJson = new JSONClass();
        loginJson["userId"] = new JSONData(mUserId);
        loginJson["gameId"] = new JSONData(mGameId);
        NetCommand netCommand = new NetCommand("group_match", loginJson, PollCallback);
        netCommand.isWaitShow = false;
        netCommand.errorGlobalHandle = false;
        mState = 1;
        NetManager.GetInstance().Send(netCommand);
        // 等回调
        while (mState == 1) {
            yield return 1;
        }
    }

    void StartGame() {
        
    }
}
