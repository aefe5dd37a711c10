/*
 * Creates a brand-new simulated player in three sequential steps: register a guest account,
 * register a character for it, then run a GTUserTask with activity id 0. PlayerItem is not a
 * MonoBehaviour, so every coroutine runs on the host behaviour passed to the constructor. Each
 * request is awaited before the next one uses its result.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;

public class PlayerItem {
    public string mAccountId;
    public string mUserId;
    MonoBehaviour mGo;
    public PlayerItem(MonoBehaviour go) {
        mGo = go;
    }

    public IEnumerator BuildPlayer() {
        // 创建游客账户
        JSONNode sendData = new JSONClass();
        NetCommand netCommand = new NetCommand("account_guest_register", sendData);
        netCommand.serverType = (int)ServerType.ACCOUNT;
        netCommand.isWaitShow = false;
        netCommand.errorGlobalHandle = false;
        // The account id is captured by the callback during the first request and then read by the
        // character registration below.
        netCommand.finishCallback = (JSONNode json) => {
            mAccountId = (string)json["accountId"];
        };
        yield return mGo.StartCoroutine(NetManager.GetInstance().SendImpl(netCommand));

        // 创建角色
        sendData = new JSONClass();
        sendData["accountId"] = mAccountId;
        // The user name is derived from milliseconds since startup. For example, 12.345 seconds
        // becomes "12345".
        sendData["userName"] = new JSONData(((int)(Time.realtimeSinceStartup * 1000)).ToString());
        netCommand = new NetCommand("ym_register", sendData);
        netCommand.isWaitShow = false;
        netCommand.errorGlobalHandle = false;
        yield return mGo.StartCoroutine(NetManager.GetInstance().SendImpl(netCommand));

		string userId = netCommand.result["userId"];
		string token = netCommand.result["token"];

        GameObject go = new GameObject();
        GTUserTask userTask = go.AddComponent<GTUserTask>();
		// An activity id of 0 is passed, since these players are not tied to a configured
		// activity.
		yield return mGo.StartCoroutine (userTask.StartTask(userId, token, 0));
    }
}
