/*
 * Turns server message JSON into MsgInfo objects and delivers them once per login session. MsgInfo
 * reads "mt", "id" and "type", and maps any unparseable type to nouse. On login, MsgManager
 * subscribes to "net_finish" and processes the login payload through the same handler. Each
 * response's "msgs" array is deduplicated by id for types below 10, broadcast as "on_msg", and the
 * highest "mt" becomes the confirmed time stored in SessionManager. WrapTime stamps outgoing
 * requests with that confirmed time. NetCommand carries one request's command, payload, callback
 * and flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;

public class MsgInfo
{
    JSONNode mMsgJson;

    private MsgType mMsgType;

    private int mMsgTime;

    private int mId;

    public MsgInfo(JSONNode msgJson)
    {
        mMsgJson = msgJson;
        mMsgTime = mMsgJson["mt"].AsInt;
        mId = mMsgJson["id"].AsInt;

        var typeStr = mMsgJson["type"];

        try
        {
            // Enum.Parse throws on a missing, empty or unknown name, and the catch turns all of
            // these into nouse. A numeric string parses to that number even if no member is named
            // for it.
            mMsgType = (MsgType)Enum.Parse(typeof(MsgType), typeStr);
        }
        catch
        {
            mMsgType = MsgType.nouse;
        }
    }

    public int id
    {
        get { return mId; }
    }

    public MsgType GetMsgType()
    {
        return mMsgType;
    }

    public JSONNode GetMsgData()
    {
        return mMsgJson;
    }

    public int GetMsgTime()
    {
        return mMsgTime;
    }

    public bool IsValid()
    {
        var curTime = GamePlatform.GetInstance().GetCurTime();
        // A message without "timeValidity" never expires; otherwise it stays valid only while that
        // value is strictly greater than the current time.
        if(mMsgJson["timeValidity"] == null)
        {
            return true;
        }

        long validity = mMsgJson["timeValidity"].AsLong;
        return (validity > curTime);
    }
}

public class MsgManager
{
    /// <summary>
    /// Listeners are registered only when GetInstance first builds the singleton, so login events
    /// raised before that call are not seen.
    /// </summary>
    private MsgManager()
    {
        EventNotificationCenter.GetInstance().AddListener("on_logout", OnLogout);
        EventNotificationCenter.GetInstance().AddListener<JSONNode>("on_login", OnLogin);
    }


    private static MsgManager sInstance = null;

    public static MsgManager GetInstance()
    {
        if (sInstance == null)
        {
            sInstance = new MsgManager();
        }
        return sInstance;
    }

#region 生员消息机制,初始化全局消息处理(SX 复赛引导V2)
    /// <summary>
    /// Ids of already-broadcast messages with type below 10. The set lives for one login session
    /// and is cleared on logout.
    /// </summary>
    private HashSet<int> mMsgDict = new HashSet<int>();
    private long mConfirmMsgTime;

 

    private bool mIsLogin;

    private MsgInfo mVipMsg;
    public MsgInfo vipMsg { get { return mVipMsg; } }

    private void OnLogin(JSONNode data)
    {
        if (mIsLogin)
        {
            return;
        }

        mIsLogin = true;

        // "net_finish" is handled only between login and logout; OnLogout removes this listener
        // again.
        EventNotificationCenter.GetInstance().AddListener<JSONNode>("net_finish", OnNetFinish);
        mConfirmMsgTime = data["msgTime"].AsLong;
        SessionManager.GetInstance().SetMsgTime(mConfirmMsgTime);
        // SessionManager is seeded with the login "msgTime" first, because OnNetFinish reads the
        // confirmed time back from it before handling the login payload's "msgs".
        OnNetFinish(data);
    }

    private void OnLogout()
    {
        if (!mIsLogin)
        {
            return;
        }

        mIsLogin = false;

        mMsgDict.Clear();
        EventNotificationCenter.GetInstance().RemoveListener<JSONNode>("net_finish", OnNetFinish);
    }
    private void OnNetFinish(JSONNode netData)
    {
        mConfirmMsgTime = SessionManager.GetInstance().GetMsgTime();

        if (netData["msgs"] != null)
        {
            var msgArray = netData["msgs"];
            var nextConfirmTime = mConfirmMsgTime;

            for (int i = 0; i < msgArray.Count; i++)
            {
                var msgInfo = new MsgInfo(msgArray[i]);
                // When several actFirst messages arrive, the last one in the array wins. mVipMsg
                // is not cleared on logout.
                if (msgInfo.GetMsgType() == MsgType.actFirst && SemifinalManager.GetInstance().code == -1)
                {
                    mVipMsg = msgInfo;
                }

                Debug.LogWarning(msgInfo.GetMsgData());

                // Types 10 and above skip deduplication and are broadcast every time they arrive.
                if ((int)msgInfo.GetMsgType() < 10)
                {

                    if(mMsgDict.Contains(msgInfo.id))
                    {
                        continue;
                    }
                    else
                    {
                        mMsgDict.Add(msgInfo.id);
                    }
                }

                // After each broadcast, the running maximum of "mt" is kept. For example, with a
                // confirmed time of 500 and messages at 480, 520 and 510, the result is 520.
                // Duplicates skipped by the continue do not advance it.
                EventNotificationCenter.GetInstance().Broadcast("on_msg", msgInfo);

                //消息确认序号自增
                nextConfirmTime = nextConfirmTime < msgInfo.GetMsgTime() ? msgInfo.GetMsgTime() : nextConfirmTime;
            }

            // The confirmed time is written back only when the response carries "msgs"; otherwise
            // the value read from SessionManager stands.
            mConfirmMsgTime = nextConfirmTime;
            SessionManager.GetInstance().SetMsgTime(mConfirmMsgTime);
        }
    }

    public void WrapTime(JSONNode netJson)
    {
        // Requests sent while logged out go out without "mt". The value is re-read from
        // SessionManager so the stamp matches what OnNetFinish last stored.
        if (GameData.GetInstance().IsLogin())
        {
            mConfirmMsgTime = SessionManager.GetInstance().GetMsgTime();
            netJson["mt"] = new JSONData(mConfirmMsgTime);
        }
    }

    public long GetConfirmTime()
    {
        return mConfirmMsgTime;
    }

#endregion
}


public class NetCommand
{
    public  const int    sServerArea = 0;
    public const int sServerGate = 1;
    public const int sServerPay = 2;

    /// <summary>
    /// Server类型(如deployment顿操作服务器，matchmake匹配服务器)</summary>

    public int serverType;
    public string node; //命令指令
    public JSONNode data; //发送参数
    public JSONNode result; //返回结果
    public SystemDelegate.NetDelegate finishCallback;  //发送回调
    public bool errorGlobalHandle = true;   //是否全局错误处理
    public bool isWaitShow = true; //是否渲染网络等待
    public bool isEncrypt = true;


    public NetCommand(){ }

    /// <summary>
    /// A null payload is replaced by an empty JSONClass, so callers can add fields to data without
    /// a null check.
    /// </summary>
    public NetCommand(string cmd,JSONNode data = null, SystemDelegate.NetDelegate finishDel = null)
    {
        node = cmd;

        if(data == null)
        {
            this.data = new JSONClass();
        }
        else
        {
            this.data = data;
        }

        finishCallback = finishDel;
    }
}
