/*
 * Simulates many PVP clients for load testing. Init creates connectCount StressTestItemClass
 * instances on the manager's url and port, and hooks this component's Connect and DisConnect into
 * PVPNetWorkManager. Each item owns a PVPSocket and stamps its own userId on what it sends. Items
 * move through GameState as server commands arrive: checkDelay rounds estimate latency, countDown
 * fixes the clock offset and start time, run starts turn counting, and result disconnects. Update
 * recomputes each item's turn every frame and sends a PVP.Event packet when the turn advances.
 * ReadMsg runs on the socket's worker thread, so item state is written there and read in Update.
 */
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using UnityEngine;


/// <summary>
/// 压力测试
/// </summary>
public class PVPStressTesting : MonoBehaviour
{
    public int connectCount;
    private List<StressTestItemClass> mStressTestItemList = new List<StressTestItemClass>();

    public void Init()
    {
        string url = PVPNetWorkManager.GetInstance().url;
        int port = PVPNetWorkManager.GetInstance().port;
        mStressTestItemList.Clear();
        for (int index = 0; index < connectCount; index++)
        {
            var stressTestItem = new StressTestItemClass(index, url, port);
            mStressTestItemList.Add(stressTestItem);
        }

        // The list must be built before the manager calls these delegates, since Connect walks it.
        PVPNetWorkManager.GetInstance().connectSocketDel = Connect;
        PVPNetWorkManager.GetInstance().disConnectSocketDel = DisConnect;
    }
    void Connect()
    {
        StartCoroutine(ConnectIEnum());
    }
    void DisConnect()
    {
        foreach (StressTestItemClass item in mStressTestItemList)
        {
            item.DisConnect();
        }
        // The list is emptied, so Init has to run again before another Connect.
        mStressTestItemList.Clear();
    }

    public void AddEvent(SimpleJSON.JSONNode netJson)
    {
        foreach (StressTestItemClass item in mStressTestItemList)
        {
            item.AddEvent(netJson);
        }
    }

    public void SendMessage(string cmd, SimpleJSON.JSONNode json)
    {
        foreach (StressTestItemClass item in mStressTestItemList)
        {
            item.SendMessageImp(cmd, json);
        }
    }

    private void Update()
    {
        foreach (StressTestItemClass item in mStressTestItemList)
        {
            item.CalTurn();
            item.SendEvent();
        }
    }
    /// <summary>
    /// Connects items one at a time: for each, it waits a frame, then waits until that socket
    /// connects or reaches its retry limit before moving on.
    /// </summary>
    IEnumerator ConnectIEnum()
    {
        yield return 2;
        foreach (StressTestItemClass item in mStressTestItemList)
        {
            yield return 1;
            yield return item.Connect();
        }
    }

}
public class StressTestItemClass
{
    /// <summary>
    /// User ids become "stress0", "stress1" and so on, by index.
    /// </summary>
    private const string TEST_USERID = "stress";
    private GameState mGameState;
    private long mStartGameTime;
    private PVPSocket mSocket;
    private string mUserId;
    private int mLastSendTime;
    private int mNowTurn;
    private SimpleJSON.JSONArray eventJson;
    private long mRstime;
    private int mDelayTime;
    private int mDifferentTime;
    private int mSampleDelayTime;
    private int mFrameTime;
    private int mSampleStartTime;
    public StressTestItemClass(int index, string url, int port)
    {
        mUserId = TEST_USERID + index;
        // Starting at 1 means the first PVP.Event goes out once mNowTurn reaches 1.
        mLastSendTime = 1;
        mNowTurn = 0;
        mCheckCount = 0;
        eventJson = new SimpleJSON.JSONArray();
        mSocket = new PVPSocket(url, port);
        mFrameTime = ConfigManager.GetInstance().GetValueConfig()["NetFrameTime"].AsInt;
        mSampleStartTime = ConfigManager.GetInstance().GetValueConfig()["SampleStartTime"].AsInt;
        mGameState = GameState.start;

    }
    public string userId
    {
        get
        {
            return mUserId;
        }
    }
    public int sampleDelayTime
    {
        get
        {
            return mSampleDelayTime;
        }
    }
    public IEnumerator Connect()
    {
        mSocket.Connect();
        // The delegate is set after Connect; the socket reads it each time a message arrives.
        mSocket.SetRecvDel(ReadMsg);
        yield return mSocket.TillConnectFinish();
        // Sends the first PVP.checkDelay probe; with no reply yet, rst carries mRstime's initial
        // 0.
        CalDelayTime(null);

    }
    public void DisConnect()
    {
        mSocket.DisConnect();
    }
    public void AddEvent(SimpleJSON.JSONNode json)
    {
        eventJson.Add(json);
    }
    /// <summary>
    /// Hands out the collected events and starts a fresh array, so each event is sent once.
    /// </summary>
    public SimpleJSON.JSONNode GetEvent()
    {
        SimpleJSON.JSONNode result = eventJson;
        eventJson = new SimpleJSON.JSONArray();
        return result;
    }
    public void SendMessageImp(string cmd, SimpleJSON.JSONNode message)
    {
        // Works on a clone, so one shared message can carry each item's own userId without the
        // items overwriting each other.
        SimpleJSON.JSONNode json = message.Clone() as SimpleJSON.JSONClass;
        json["cmd"] = new SimpleJSON.JSONData(cmd);
        // cst is re-stamped with the current tick only when the message already has it.
        if (json["cst"] != null)
        {
            json["cst"] = new SimpleJSON.JSONData(Tools.GetRealTick());
        }
        json["userId"] = new SimpleJSON.JSONData(mUserId);
        mSocket.Send(json.ToString());
    }

    public void CalTurn()
    {
        if (mGameState != GameState.run)
        {
            return;
        }
        // Example: start 10000, now 10600, SampleStartTime 100 and NetFrameTime 50 give (600 -
        // 100) / 50 = turn 10.
        int time = (int)(Tools.GetRealTick() - mStartGameTime);
        mNowTurn = (time - mSampleStartTime) / mFrameTime;
    }
    public void SendEvent()
    {
        // Sends at most once per frame. If several turns pass between frames, only one packet goes
        // out, numbered mNowTurn + 1.
        if (mLastSendTime <= mNowTurn)
        {
            mLastSendTime = mNowTurn + 1;
            const string cmd = "PVP.Event";
            int packetTurn = mLastSendTime;
            int turn = packetTurn;
            SimpleJSON.JSONNode eventJson = GetEvent();
            SimpleJSON.JSONNode wrapJson = new SimpleJSON.JSONClass();
            wrapJson["events"] = eventJson;
            wrapJson["netTurn"] = new SimpleJSON.JSONData(turn);
            wrapJson["turn"] = new SimpleJSON.JSONData(packetTurn);
            SendMessageImp(cmd, wrapJson);
        }
    }

    int mCheckCount;
    void CalDelayTime(SimpleJSON.JSONNode json)
    {
        // Only the first 11 calls (count 0 to 10) send a probe; each PVP.checkDelay reply triggers
        // the next one.
        if (mCheckCount <= 10)
        {
            mCheckCount++;
            if (json != null)
            {
                long cst = json["cst"].AsLong;
                // Half of the round trip: sent at 1000 and received at 1080 gives 40 ms.
                int time = (int)(Tools.GetRealTick() - cst) / 2;
                if (mDelayTime == 0)
                {
                    mDelayTime = time;
                }
                else
                {
                    // Keeps 4/5 of the old value: old 40 and new 60 give (160 + 60) / 5 = 44. Zero
                    // means unset, so a measured 0 restarts the average.
                    mDelayTime = (mDelayTime * 4 + time) / 5;
                }
                mRstime = json["t"].AsLong;
            }

            SimpleJSON.JSONNode netJson = new SimpleJSON.JSONClass();
            netJson["cst"] = new SimpleJSON.JSONData(Tools.GetRealTick());
            netJson["rst"] = new SimpleJSON.JSONData(mRstime);
            SendMessageImp("PVP.checkDelay", netJson);
        }
    }
    void CalStartTime(SimpleJSON.JSONNode json)
    {
        long sst = json["gameStartTime"].AsLong;
        long rst = json["t"].AsLong;
        long nt = Tools.GetRealTick();
        // Local clock minus server clock, with the one-way delay removed: local 5000, delay 40 and
        // server t 4900 give 60, so gameStartTime + 60 is the start in local time.
        long differentTime = (nt - mDelayTime - rst);
        if (mDifferentTime == 0)
        {
            mDifferentTime = (int)differentTime;
        }
        else
        {
            mDifferentTime = (mDifferentTime * 4 + (int)differentTime) / 5;
        }
        mStartGameTime = sst + mDifferentTime;
    }
    void CalSampleDelayTime(SimpleJSON.JSONNode json)
    {
        long serverTime = json["t"].AsLong;
        long clientTime = Tools.GetRealTick();
        // The run message's observed delay after removing the clock offset, smoothed the same way
        // as above.
        long delayTime = clientTime - serverTime - mDifferentTime;
        if (mSampleDelayTime == 0)
        {
            mSampleDelayTime = (int)delayTime;
        }
        else
        {
            mSampleDelayTime = (mSampleDelayTime * 4 + (int)delayTime) / 5;
        }

    }
    void SetState(GameState state)
    {
        this.mGameState = state;
    }
    void ReadMsg(string readCode, PacketQueue<string> msgQueue)
    {
        if (readCode != PVPSocket.sSuccessText)
        {
            return;
        }
        while (!msgQueue.IsEmpty())
        {
            string readFrontText = msgQueue.FirstPacket();
            msgQueue.RemovePacket();

            // Socket messages keep a trailing '\r'; splitting on '\r' and '\n' leaves it as an
            // empty piece, which is skipped.
            var readFrontTextArray = readFrontText.Split(new char[] { '\r', '\n' });
            foreach (var readText in readFrontTextArray)
            {
                if (string.IsNullOrEmpty(readText))
                {
                    continue;
                }
                SimpleJSON.JSONNode json = SimpleJSON.JSONNode.Parse(readText);
                string cmd = (string)json["cmd"];
                // A positive rt asks for an acknowledgement that echoes the server time t back as
                // rst.
                if (json["rt"].AsInt > 0)
                {

                    long replyTime = json["t"].AsLong;
                    SimpleJSON.JSONNode netJson = new SimpleJSON.JSONClass();
                    netJson["rst"] = new SimpleJSON.JSONData(replyTime);
                    SendMessageImp("PVP.reply", netJson);
                }
                if (cmd == "PVP.checkDelay")
                {
                    SetState(GameState.waitReady);
                    CalDelayTime(json);
                    continue;
                }
                if (cmd == "PVP.countDown")
                {
                    SetState(GameState.cd);
                    CalStartTime(json);
                    continue;
                }
                if (cmd == "PVP.run")
                {
                    SetState(GameState.run);
                    CalSampleDelayTime(json);
                    continue;
                }
                if (cmd == "PVP.result")
                {
                    SetState(GameState.finish);
                    // The socket stops on PVP.result, but the rest of this batch is still
                    // processed.
                    DisConnect();

                }

            }
        }
    }
}
