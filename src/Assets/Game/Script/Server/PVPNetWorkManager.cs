/*
 * Manages the PVP socket connection and turns its raw text packets into JSON events. The socket
 * hands batches of strings to ReadMessage, which splits them into lines, parses each, adds delay
 * fields, answers reply requests and queues the JSON. Update drains that queue, fills answers for
 * requests waiting in SendImpl, and broadcasts each message under its cmd through
 * EventNotificationCenter. Sending wraps a body, stamps the client send time and writes it only
 * while connected. SetServerStartTime and GetCurTick map the client clock onto the server clock.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using SimpleJSON;
using System.Text;

public class PVPNetWorkManager : BaseNetWorkManager
{
    private static Logger logger = new Logger(new MyLogHandler("pvpNet"));
    private static Logger seLogger = new Logger(new MyLogHandler("pvpNetTime"));

	private static readonly int readCacheSize = 1024;

    /// <summary>
    /// Assigned in Init, which Start calls, so GetInstance is null before this component starts.
    /// </summary>
    private static PVPNetWorkManager sInstance = null;

    public string url = "127.0.0.1";
    public int port = 9901;

    public SystemDelegate.VoidDelegate connectSocketDel;
    public SystemDelegate.VoidDelegate disConnectSocketDel;

    /// <summary>
    /// Holds the newest delay samples, at most the configured weight, which CalTime averages.
    /// </summary>
    private Queue<long> mDelayQueue = new Queue<long>();
    private long mStdTick = 0;

    public int mTestClientDelay = 0;
    private PVPSocket mSocket;

    /// <summary>
    /// Client tick and server time, captured together by SetServerStartTime as the anchor for
    /// GetCurTick.
    /// </summary>
    private long mClientStartDeltaTime;
    private long mServerStartDeltaTime;

    private StringBuilder mReadSB;

    /// <summary>
    /// Parsed messages wait here between ReadMessage and Update, which broadcasts them.
    /// </summary>
    PacketQueue<JSONNode> mMsgQueue = new PacketQueue<JSONNode>();

    /// <summary>
    /// Commands awaited by SendImpl: a null value means the reply is still pending, and Update
    /// stores the reply body under the same cmd.
    /// </summary>
    private Dictionary<string, JSONNode> mFetchCmdDic = new Dictionary<string, JSONNode>();

    public SystemDelegate.DoubleStrDelegate mConnectDel;

    //module test function
    public long mTestDelayReceive = -1;
    /// <summary>
    /// True only between receipt of a PVP.run message and the end of the next Update, so
    /// PrePVPUpdateFrame can drain messages early.
    /// </summary>
    private bool mHasReceiveRun = false;
    /// <summary>
    /// Set while DelayReceive is holding a message.
    /// </summary>
    private bool mIsWaitFinishDelay = false;

    public long delayTime { get { return mDelay; } }

    public static PVPNetWorkManager GetInstance()
    {
        return sInstance;
    }

    public void Init()
    {
        sInstance = this;
    }

    /// <summary>
    /// In debug mode the socket's connect start and the connect callback are hooked so
    /// RefreshConnect can show reconnect popups. RefreshConnect is started only when some connect
    /// callback exists. The coroutine ends after the socket reports the connect attempt done, then
    /// calls connectSocketDel.
    /// </summary>
    public IEnumerator Connect(SystemDelegate.DoubleStrDelegate connectFinishDel = null)
    {
        mSocket = new PVPSocket(url, port);
        mConnectDel = connectFinishDel;

        if (PlatformMetaData.Instance.isDebugMode)
        {
            mSocket.SetConnectStartDel(OnReConnect);
            mConnectDel += OnReConnectSuccess;
        }

        if (mConnectDel != null)
        {
            StartCoroutine(RefreshConnect());
            mSocket.SetConnectDel(mConnectDel);
        }

        mSocket.SetRecvDel(ReadMessage);
        mSocket.Connect();

        yield return StartCoroutine(mSocket.TillConnectFinish());

        if (connectSocketDel != null)
        {
            connectSocketDel();
        }
    }

    public override bool IsConnect()
    {
        return mSocket != null && mSocket.IsConnect();
    }

    /// <summary>
    /// Socket errors during disconnect are logged and swallowed, the socket is cleared either way,
    /// and disConnectSocketDel runs even when there was no socket.
    /// </summary>
    public override void DisConnect()
    {
        if (mSocket != null)
        {
            try
            {
                mSocket.DisConnect();
            }
            catch (Exception re)
            {
                logger.Log("Disconnect error " + re.ToString());
            }
            mSocket = null;
        }

        if (disConnectSocketDel != null)
        {
            disConnectSocketDel();
        }
    }

    public override void TestReconnect()
    {
        if (mSocket != null)
        {
            mSocket.TestReconnect();
        }
    }

    public override void SendMessage(string cmd, JSONNode msgBody)
    {
		JSONNode wrapNode = WrapSend (cmd, msgBody);

		// The client send tick is refreshed only when the wrapped node already has a cst field.
		if (wrapNode ["cst"] != null)
        {
			wrapNode["cst"] = new JSONData(Tools.GetRealTick());
        }
			

		string sendStr = wrapNode.ToString(); 

		logger.Log(sendStr + "send " + wrapNode.ToString());

        // While disconnected, the message is dropped without an error.
        if (IsConnect())
        {
            mSocket.Send(sendStr);
        }
    }

    /// <summary>
    /// Sends a request and waits for the reply with the same cmd. The entry is registered as null
    /// and Update fills it. If more than 3000 Tools.GetRealTick units pass without a reply, the
    /// result holds only ret g_not_connect; a received reply gets ret 0. The entry is removed at
    /// the end, so two requests with the same cmd share one slot.
    /// </summary>
    public IEnumerator SendImpl(NetCommand sendCommand)
    {
        string cmd = sendCommand.node;
        SendMessage(cmd, sendCommand.data);
        mFetchCmdDic[cmd] = null;

        long startTick = Tools.GetRealTick();
        int retCode = 0;

        while (!IsFetchCmd(cmd))
        {
            yield return 1;
            if (Tools.GetRealTick() - startTick > 3000)
            {
                retCode = YMRetCode.g_not_connect;
                break;
            }
        }

        if (retCode != 0)
        {
            var ret = new JSONClass();
            ret["ret"] = new JSONData(retCode);
            sendCommand.result = ret;
            
        }
        else
        {
            sendCommand.result = mFetchCmdDic[cmd];
            sendCommand.result["ret"] = new JSONData(0);
        }

        logger.Log("result is " + sendCommand.result.ToString());
        mFetchCmdDic.Remove(cmd);
    }

    private bool IsFetchCmd(string cmd)
    {
        if (!mFetchCmdDic.ContainsKey(cmd))
        {
            return false;
        }

        return mFetchCmdDic[cmd] != null;
    }

    /// <summary>
    /// Only readCode "0" is processed. Each buffer can hold several messages separated by CR or LF,
    /// and empty pieces are skipped. Any exception while handling a line, including a failed parse,
    /// drops that line through the empty catch.
    /// </summary>
    public void ReadMessage(string readCode, PacketQueue<string>msgQueue)
    {
        if (readCode != "0")
        {
            return;
        }

        while (!msgQueue.IsEmpty())
        {
            string buffer = msgQueue.FirstPacket();
            msgQueue.RemovePacket();
            string[] arrStr = buffer.Split(new char[] { '\r', '\n' });
            foreach (var buf in arrStr)
            {
                if (string.IsNullOrEmpty(buf))
                {
                    continue;
                }

                string cbuf = buf;

                try
                {
                    JSONNode receiveJson = JSONNode.Parse(cbuf);
                    if (!string.IsNullOrEmpty(cbuf) && receiveJson == null)
                    {
                        Debug.LogError("buff json parse error " + cbuf);
                    }

                    string cmd = (string)receiveJson["cmd"];

                    logger.Log("receive cmd:" + cmd);
                    logger.Log(receiveJson.ToString().Length + "  receive bufferJson:" + receiveJson.ToString());

                    if (cmd == "PVP.ReportResult")
                    {
                        logger.Log("receive json:" + receiveJson.ToString());
                    }

                    if (cmd == "PVP.run")
                    {
                        mHasReceiveRun = true;
                    }

                    // Round-trip estimate: with cst 1000 and arrival tick 1080, clientDelay is 40
                    // and sTime is the server tick t plus 40.
                    if (cmd == "PVP.checkDelay")
                    {
                        long checkSendTick = receiveJson["cst"].AsLong;
                        long serverTick = receiveJson["t"].AsLong;

                        long curTick = Tools.GetRealTick();
                        long clientDelayTime = (curTick - checkSendTick) / 2;

                        receiveJson["clientDelay"] = new JSONData(clientDelayTime);
                        receiveJson["arrTime"] = new JSONData(curTick);
                        receiveJson["sTime"] = new JSONData(serverTick + clientDelayTime);
                    }

                    int ret = receiveJson["ret"].AsInt;
                    if (ret != 0)
                    {
                        Debug.LogError("receive cmd:" + cmd);
                        Debug.LogError("receive bufferJson:" + receiveJson.ToString());
                    }

                    if (receiveJson["d"] != null)
                    {
                        CalTime(receiveJson);
                    }

                    // A positive rt asks for an acknowledgement, which echoes the message's t as
                    // rst.
                    if (receiveJson["rt"].AsInt > 0)
                    {
                        long sendTime = receiveJson["t"].AsLong;
                        JSONNode replyJson = new JSONClass();
                        replyJson["rst"] = new JSONData(sendTime);
                        SendMessage("PVP.reply", replyJson);
                    }
                    
                    mMsgQueue.AddPacket(receiveJson);
                }
                catch
                {
                }
            }
        }
    }

    /// <summary>
    /// Keeps a sliding window of the newest delays, sized by config bt_delay_weight with default 4;
    /// mDelay is the reported d plus mTestDelayReceive. The sum is always divided by the weight, so
    /// with weight 4 a first sample of 40 gives 10, and samples 40, 60, 50, 50 give 50.
    /// </summary>
    private void CalTime(JSONNode bufferJson)
    {
        long oldDelay = mDelay;

        int weight = ConfigManager.GetInstance().GetValue("bt_delay_weight", 4);

        mDelay = bufferJson["d"].AsLong;
        mDelay += mTestDelayReceive;

        mDelayQueue.Enqueue(mDelay);

        if (mDelayQueue.Count > weight)
        {
            mDelayQueue.Dequeue();
        }

        long totalDelay = 0;
        foreach (int singleDelay in mDelayQueue)
        {
            totalDelay += singleDelay;
        }

        mWeightDelay = totalDelay / weight;
    }

    public void SetServerStartTime(long serverTime)
    {
        mClientStartDeltaTime = GetRealTick();
        mServerStartDeltaTime = serverTime;
        Debug.LogWarning(" client time is " + mClientStartDeltaTime +
            " server is " + mServerStartDeltaTime + " offser is " + (mServerStartDeltaTime - mClientStartDeltaTime));
    }


    void Start()
    {
        Init();
    }

    /// <summary>
    /// Messages without a cmd are dropped, and a message's result field is broadcast when present,
    /// otherwise the whole message. With mTestDelayReceive above 0, each message goes to
    /// DelayReceive, and messages arriving while one is being delayed are removed without a
    /// broadcast. Clearing mHasReceiveRun at the end limits PrePVPUpdateFrame to frames that
    /// received a run message.
    /// </summary>
    void Update()
    {
        while (!mMsgQueue.IsEmpty())
        {
            JSONNode packJson = mMsgQueue.FirstPacket();

            string cmd = (string)packJson["cmd"];
            if (string.IsNullOrEmpty(cmd))
            {
                mMsgQueue.RemovePacket();
                continue;
            }
            JSONNode resultJson = packJson["result"];
            if (resultJson == null)
            {
                resultJson = packJson;
            }

            mMsgQueue.RemovePacket();

            if (mTestDelayReceive > 0)
            {
                if (mIsWaitFinishDelay)
                {
                    continue;
                }
                StartCoroutine(DelayReceive(cmd, resultJson));
            }
            else
            {
                if (mFetchCmdDic.ContainsKey(cmd))
                {
                    mFetchCmdDic[cmd] = resultJson;
                }

                EventNotificationCenter.GetInstance().Broadcast(cmd, resultJson);
            }
        }

        // Repeats a config serialization mTestClientDelay times to add work to this frame.
        if (mTestClientDelay > 0)
        {
            for (int i = 0; i < mTestClientDelay; i++)
            {
                ConfigManager.GetInstance().GetValueConfig().ToString();
            }
        }

        mHasReceiveRun = false;

    }

    /// <summary>
    /// Runs Update early only when a PVP.run message has been read since the last Update.
    /// </summary>
    public void PrePVPUpdateFrame()
    {
        if (mHasReceiveRun)
        {
            Update();
        }
    }

    /// <summary>
    /// Holds one message for mTestDelayReceive milliseconds, then stores it for SendImpl and
    /// broadcasts it the same way Update does.
    /// </summary>
    private IEnumerator DelayReceive(string cmd, JSONNode resultJson)
    {
        mIsWaitFinishDelay = true;
        yield return new WaitForSeconds((1f * mTestDelayReceive / 1000));
        if (mFetchCmdDic.ContainsKey(cmd))
        {
            mFetchCmdDic[cmd] = resultJson;
        }

        mIsWaitFinishDelay = false;
        EventNotificationCenter.GetInstance().Broadcast(cmd, resultJson);
    }

    /// <summary>
    /// Server time is the server anchor plus the client ticks elapsed since the anchor: a client
    /// anchor of 5000, a server anchor of 90000 and a real tick of 5300 give 90300. The value is
    /// also cached in mCurTick.
    /// </summary>
    public override long GetCurTick()
    {
        long deltaTime = GetRealTick() - mClientStartDeltaTime;
        long curTick = mServerStartDeltaTime + deltaTime;
        mCurTick = curTick;
        return mCurTick;
    }

    /// <summary>
    /// Moves the cached tick, which the next GetCurTick call overwrites.
    /// </summary>
    public void UpdateTick(long deltaTick)
    {
        mCurTick += deltaTick;
    }

    public bool isReconnect = false;
    public bool reconnectSuccess = false;
    /// <summary>
    /// Runs for the life of this component and checks the reconnect flags each frame; yielding 5
    /// waits one frame like any non-special value. Popups appear only in debug mode and only from
    /// the second event of each kind, with the running count appended.
    /// </summary>
    private IEnumerator RefreshConnect()
    {
        int connectCount = 0;
        int connecSuccessCount = 0;

        while (true)
        {
            if (reconnectSuccess && PlatformMetaData.Instance.isDebugMode)
            {
                if (connecSuccessCount > 0)
                {
                    UIPopupInfo.Create(ConfigManager.GetInstance().GetText("reconnect_succes") + connectCount);
                }
                ++connecSuccessCount;

                reconnectSuccess = false;
            }


            if (isReconnect && PlatformMetaData.Instance.isDebugMode)
            {
                if (connectCount > 0)
                {
                    UIPopupInfo.Create(ConfigManager.GetInstance().GetText("reconnect_ready") + connectCount);
                }
                ++connectCount;

                isReconnect = false;
            }

            yield return 5;
        }


    }

    private void OnReConnect()
    {
        isReconnect = true;
    }

    private void OnReConnectSuccess(string t1, string t2)
    {
        reconnectSuccess = true;
    }

    public void OnApplicationQuit()
    {
        DisConnect();
    }


}
