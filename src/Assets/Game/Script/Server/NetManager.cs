// The game's own NetManager, written from its callers: sends NetCommands to the game's HTTP servers.
// Wire protocol: HTTP POST <server url>/<node>, where the server url is the area's (serverType 0, from
// get_server_list), the gate's (1, PlatformMetaData.url) or the pay server's (2); the body is the JSON of
// the command's data, with "userId", "token" (GameData) and the message time "mt" (MsgManager) added once
// logged in; Content-Type application/json. The answer is a JSON object: "ret" 0 on success, else the
// server's error code (> 0), which each caller handles itself ("net_" + ret texts). Codes below 0 are the
// client's own: -1 no answer (no connection, timeout, HTTP error), -2 an answer that is not JSON. With
// errorGlobalHandle such a failure pops UIPopupWarn("connection_exception") and the command is sent again
// once it is confirmed; without it the result (and the callback) gets that ret. isWaitShow shows UIWait
// while waiting; isEncrypt is accepted and the body goes plain. An answer with ret 0 is broadcast as
// "net_finish" (MsgManager reads its "msgs", GameData its "s").
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using SimpleJSON;

public class NetManager : MonoBehaviour
{
    public const int Result_Succeed = 0;
    public const int Result_NoAnswer = -1;
    public const int Result_BadAnswer = -2;

    private static NetManager sInstance = null;

    private string mAreaUrl;
    private string mGateUrl;
    private string mPayUrl;

    public static NetManager GetInstance()
    {
        return sInstance;
    }

    void Awake()
    {
        sInstance = this;
    }

    public void SetAreaUrl(string url)
    {
        mAreaUrl = url;
    }

    public string GetAreaUrl()
    {
        return mAreaUrl;
    }

    public void SetGateUrl(string url)
    {
        mGateUrl = url;
    }

    public string GetGateUrl()
    {
        return string.IsNullOrEmpty(mGateUrl) ? PlatformMetaData.Instance.url : mGateUrl;
    }

    // The pay server; the gate serves the payment nodes unless another is set.
    public string payUrl
    {
        get { return string.IsNullOrEmpty(mPayUrl) ? GetGateUrl() : mPayUrl; }
        set { mPayUrl = value; }
    }

    public void Send(string node, JSONNode data, SystemDelegate.NetDelegate finishDel = null)
    {
        Send(new NetCommand(node, data, finishDel));
    }

    public void Send(NetCommand command)
    {
        StartCoroutine(SendImpl(command));
    }

    // Sends the command, waits for its answer, sets command.result and calls its finishCallback.
    public IEnumerator SendImpl(NetCommand command)
    {
        JSONNode body = command.data ?? new JSONClass();
        if (GameData.GetInstance().IsLogin())
        {
            if (body["userId"] == null)
                body["userId"] = GameData.GetInstance().userId;
            body["token"] = GameData.GetInstance().token;
            MsgManager.GetInstance().WrapTime(body);
        }

        var headers = new Dictionary<string, string>();
        headers["Content-Type"] = "application/json";
        string url = GetServerUrl(command.serverType).TrimEnd('/') + "/" + command.node;
        JSONNode result;
        int ret;
        while (true)
        {
            GameObject waitUI = command.isWaitShow ? UIWait.Create(true) : null;
            WWW www = new WWW(url, Encoding.UTF8.GetBytes(body.ToString()), headers);
            yield return www;
            if (waitUI != null)
                Destroy(waitUI);

            result = null;
            ret = Result_NoAnswer;
            if (string.IsNullOrEmpty(www.error))
            {
                result = ParseAnswer(www.text);
                ret = result != null && result.AsObject != null ? result["ret"].AsInt : Result_BadAnswer;
            }
            if (ret >= 0)
                break;
            Debug.LogWarning("net " + command.node + " failed: " + (www.error ?? www.text));
            if (!command.errorGlobalHandle)
            {
                result = new JSONClass();
                result["ret"] = new JSONData(ret);
                break;
            }
            bool retry = false;
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("connection_exception"), () => retry = true);
            while (!retry)
                yield return null;
        }

        command.result = result;
        if (ret == Result_Succeed)
            EventNotificationCenter.GetInstance().Broadcast<JSONNode>("net_finish", result);
        if (command.finishCallback != null)
            command.finishCallback(result);
    }

    private static JSONNode ParseAnswer(string text)
    {
        try
        {
            return JSONNode.Parse(text);
        }
        catch (System.FormatException)
        {
            return null;
        }
    }

    private string GetServerUrl(int serverType)
    {
        if (serverType == NetCommand.sServerGate)
            return GetGateUrl();
        if (serverType == NetCommand.sServerPay)
            return payUrl;
        return string.IsNullOrEmpty(mAreaUrl) ? GetGateUrl() : mAreaUrl;
    }
}
