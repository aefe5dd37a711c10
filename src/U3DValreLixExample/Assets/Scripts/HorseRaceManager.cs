/*
 * Shows timed scrolling messages in two independent slots, upper and lower, each fed by its own
 * queue. AddHorseRace wraps incoming JSON in HRMsgInfo and routes it by size type. After the
 * "on_login" event, one coroutine per slot runs every frame. Each keeps at most one HorseRaceLamp
 * alive, destroys it once its roll time has passed, then dequeues the next message and shows it
 * only if it has not gone stale. "on_logout" stops both loops and empties the queues. The login
 * flag makes repeated login or logout events do nothing.
 */
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HorseRaceManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so GetInstance returns null until an instance has woken.
    /// </summary>
    private static HorseRaceManager sInstance;

    private Queue<HRMsgInfo> mHorseUpRaceQueue = new Queue<HRMsgInfo>();
    private Queue<HRMsgInfo> mHorseDownRaceQueue = new Queue<HRMsgInfo>();

    private HorseRaceLamp mCurDownMsgLamp;
    private HorseRaceLamp mCurUpMsgLamp;

    private bool mIsLogin;

    private void Awake()
    {
        sInstance = this;
        EventNotificationCenter.GetInstance().AddListener<JSONNode>("on_login", OnLogin);
        EventNotificationCenter.GetInstance().AddListener("on_logout", OnLogout);
    }

    public static HorseRaceManager GetInstance()
    {
        return sInstance;
    }

#region 消息处理分为上下屏两个和原来的用户消息和计时器初始化分开不同的逻辑处理
    private void OnLogin(JSONNode loginData)
    {
        // Without this guard, a second "on_login" would start a second pair of loops, and two
        // lamps could share one slot.
        if (mIsLogin)
        {
            return;
        }

        mIsLogin = true;
        StartCoroutine(UpdateDownMsg());
        StartCoroutine(UpdateUpMsg());
    }

    private void OnLogout()
    {
        if(!mIsLogin)
        {
            return;
        }

        mIsLogin = false;
        // Stops both slot loops at once; the next login starts them again from empty queues.
        StopAllCoroutines();
        mHorseUpRaceQueue.Clear();
        mHorseDownRaceQueue.Clear();
        mCurDownMsgLamp = null;
        mCurUpMsgLamp = null;
    }

    public void AddHorseRace(JSONNode data)
    {
        var msgInfo = new HRMsgInfo(data);

        // Only messages whose SizeType equals Middle go to the upper slot; every other value goes
        // to the lower slot.
        if (msgInfo.GetSizeType() == MsgBoardShowType.Middle)
        {
            mHorseUpRaceQueue.Enqueue(msgInfo);
        }
        else
        {
            mHorseDownRaceQueue.Enqueue(msgInfo);
        }
    }

    private IEnumerator UpdateDownMsg()
    {
        while (true)
        {

            // A live lamp blocks the queue until Time.time minus its start time exceeds timeRoll.
            // For example, with start 5 and timeRoll 10, the lamp is destroyed on the first frame
            // after Time.time passes 15, and the next message can appear on that same frame.
            if (mCurDownMsgLamp != null)
            {
                var curHrMsgInfo = mCurDownMsgLamp.GetMsgData();

                //消息超过显示时间销毁之 
                if ((Time.time - mCurDownMsgLamp.GetStartTime()) > curHrMsgInfo.GetTimeRoll())
                {
                    Destroy(mCurDownMsgLamp.gameObject);
                    mCurDownMsgLamp = null;
                    Debug.LogWarning("down msg count is " + mHorseDownRaceQueue.Count);
                }
                else
                {
                    // Yielding any non-instruction value resumes the coroutine on the next frame,
                    // so the lamp is checked once per frame.
                    yield return 1;
                    continue;
                }
            }

           

            if (mHorseDownRaceQueue.Count > 0)
            {
                var msgInfo = mHorseDownRaceQueue.Dequeue();

                // A stale message is dropped without being shown, and the loop moves on to the
                // next one a frame later.
                if (msgInfo.IsValid())
                {
                    Debug.LogWarning(msgInfo.GetContent());
                    mCurDownMsgLamp = HorseRaceLamp.Create(msgInfo);
                }
            }
            yield return 1;
        }

    }

    private IEnumerator UpdateUpMsg()
    {
        while (true)
        {
            if (mCurUpMsgLamp != null)
            {
                var curHrMsgInfo = mCurUpMsgLamp.GetMsgData();

                //消息超过显示时间销毁之 
                if ((Time.time - mCurUpMsgLamp.GetStartTime()) > curHrMsgInfo.GetTimeRoll())
                {
                    Destroy(mCurUpMsgLamp.gameObject);
                    mCurUpMsgLamp = null;
                }
                else
                {
                    yield return 1;
                    continue;
                }
            }

            // During a battle, an upper lamp that is already showing still times out, but no new
            // upper message is taken, so the queue is held until the battle ends; the lower slot
            // has no such check.
            if(GameData.GetInstance().isBattle)
            {
                yield return 1;
                continue;
            }

            if (mHorseUpRaceQueue.Count > 0)
            {
                var msgInfo = mHorseUpRaceQueue.Dequeue();
                if (msgInfo.IsValid())
                {
                    mCurUpMsgLamp = HorseRaceLamp.Create(msgInfo);
                }
            }
            yield return 1;
        }

    }
#endregion
}

/// <summary>
/// Read-only view over one message's JSON, queried field by field on each call.
/// </summary>
public class HRMsgInfo
{
    private JSONNode mMsgJson;
    private long mCreateTime;

    public HRMsgInfo(JSONNode msgJson)
    {
        this.mMsgJson = msgJson;
        // Creation time "t" is read once and later compared with GamePlatform's current time in
        // IsValid.
        this.mCreateTime = msgJson["t"].AsLong;
    }

    public int GetTimeRoll()
    {
        return mMsgJson["timeRoll"].AsInt;
    }

    public int GetRollSpeed()
    {
        return mMsgJson["speedRoll"].AsInt;
    }

    /// <summary>
    /// 上  下
    /// </summary>
    /// <returns></returns>
    public int GetSizeType()
    {
        return mMsgJson["SizeType"].AsInt;
    }

    public string GetContent()
    {
        return mMsgJson["content"];
    }

    public bool IsValid()
    {
        // A message goes stale once more than three times its timeRoll has passed since "t". For
        // example, with t=100 and timeRoll=10, it is valid up to a current time of 130 and invalid
        // from 131.
        if (GamePlatform.GetInstance().GetCurTime() - mCreateTime > GetTimeRoll() * 3)
        {
            return false;
        }

        return true;
    }
}
