/*
 * Load-test driver that starts many simulated players, each ending in its own GTUserTask on a new
 * GameObject. In activity mode it reads account ids from "users.json" and logs each one in with
 * "ym_login". Otherwise it creates playerCount guest players through PlayerItem. Players are
 * started as separate coroutines so they run concurrently.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using SimpleJSON;

public class GameLogicTest : MonoBehaviour {

    public bool isActivity = true;
    public int playerCount = 100;
    public int startIndex = 2;
    public int endIndex = 10;
    public int actId = 1;

    IEnumerator Start () {
        JSONNode userMetaJson = BJUtility.LoadJson("users.json");
        if (isActivity) {
            StartCoroutine(StartActivityMatch(userMetaJson));
        } else {
            for (int i = 0; i < playerCount; i++) {
                PlayerItem item = new PlayerItem(this);
                StartCoroutine(item.BuildPlayer());
                // Two yielded frames space out each player's start so requests do not all fire in
                // the same frame.
                yield return 1;
                yield return 1;
            }
        }
    }

    IEnumerator StartActivityMatch(JSONNode userJson) {
        JSONArray userIdsArray = userJson["users"].AsArray;
        // The upper bound is inclusive, so the defaults 2 and 10 start 9 players.
        for (int i = startIndex; i <= endIndex; i++) {
            StartCoroutine(BuildPlayer(userIdsArray[i]));
            yield return 1;
            yield return 1;
        }
    }
    

    IEnumerator BuildPlayer(string accId) {
        // 创建账户
        JSONNode sendData = new JSONClass();
        sendData["accountId"] = accId;
        sendData["platform"] = "pc";
        sendData["device"] = "fake_user";

        NetCommand netCommand = new NetCommand("ym_login", sendData);
        netCommand.isWaitShow = false;
        netCommand.errorGlobalHandle = false;

        yield return StartCoroutine(NetManager.GetInstance().SendImpl(netCommand));

        GameObject go = new GameObject();
		// The result is read only after the SendImpl coroutine has finished.
		string userId = netCommand.result["userId"];
        string token = netCommand.result["token"];
        GTUserTask userTask = go.AddComponent<GTUserTask>();
        yield return StartCoroutine (userTask.StartTask(userId, token, actId));
    }
}
