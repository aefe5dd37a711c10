/*
 * Keeps PVP turn data from the network and the view events built from it. PVPEventList stores each
 * turn's event array in a JSON object keyed by the turn number as text. It also tracks the highest
 * turn reported and the last turn up to which every turn has arrived, and a gap between the two
 * means frames are missing. PVPEventManager broadcasts view events through EventNotificationCenter
 * and holds waiting ones until ConfirmNet settles them against a network time. While its no-event
 * flag is set, it queues broadcasts so they can be released later.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class PVPEventList
{
    private static UnityEngine.Logger selogger = new UnityEngine.Logger(new MyLogHandler("mgrError"));
    private int mNetFetchTurn = 0;
    private int mMaxTurn = 0;
    private JSONClass mNetEvents = new JSONClass();

    public PVPEventList(JSONNode replayEventsJson = null)
    {
        if (replayEventsJson == null)
        {
            mNetEvents[0] = new JSONArray();
        }else{
            mNetEvents = replayEventsJson.AsObject;
        }
    }
    //获取战斗表现
    public JSONNode GetBattleLog()
    {
        return mNetEvents;
    }

    //添加info
    public void SetEventInfos(JSONNode runData)
    {
        int turn = runData["turn"].AsInt;
        if (turn > mMaxTurn)
        {
            mMaxTurn = turn;
        }
        var events = runData["events"].AsArray;
        if (mNetEvents[turn.ToString()]==null)
        {
            mNetEvents[turn.ToString()] = events;
        }
        SetNetFetchTurn();
    }
    // 获取net的预计帧数
    public int GetNetFetchTurn()
    {
        return mNetFetchTurn;
    }
    //同步状态
    public void SyncState(int netTurn)
    {
        mNetFetchTurn = netTurn;
        mMaxTurn = netTurn;
    }
    public void SetNetFetchTurn(int turn){
        mNetFetchTurn = turn;
    }
    /// <summary>
    /// Walks forward while the next turn has an entry. For example, fetch turn 3 with turns 4, 5
    /// and 7 stored stops at 5, because 6 is missing.
    /// </summary>
    public void SetNetFetchTurn(){
        while(mNetEvents[(mNetFetchTurn+1).ToString()]!=null){
              mNetFetchTurn+=1;
            selogger.Log("net turn is "+ mNetFetchTurn);
        }

    }

    public void SetMaxTurn(int maxTurn){
        mMaxTurn = maxTurn;
    }
    // 获取客户端最大帧数
    public int GetMaxTurn()
    {
        return mMaxTurn;
    }
    /// <summary>
    /// True when some recorded turn lies beyond the contiguous range, which means an earlier turn
    /// has not arrived.
    /// </summary>
    public bool IsLostFrame()
    {
        return mMaxTurn > mNetFetchTurn;
    }
    public JSONArray GetNetEvents(int turn)
    {
        if(mNetEvents[turn.ToString()]==null){
            return null;
        }
        var arr = mNetEvents[turn.ToString()].AsArray;
       
        return arr;
    }
    public void AddNetEvents(int turn, JSONNode events) {
        var eventArr = events.AsArray;
        for(int i=0;i<eventArr.Count;i++){
            mNetEvents[turn.ToString()].Add(eventArr[i]);
        }
    }
    public void RemoveEventsByTurn(int turn) {
        mNetEvents[turn.ToString()] = null;
    }
}

public class PVPEventManager
{
    private static UnityEngine.Logger logger = new UnityEngine.Logger(new MyLogHandler("bt_event"));
    // 数据等待
    private bool mIsNoEvent = false;
    
    /// <summary>
    /// SortedList keeps operation times in ascending order, and several waiting events may share
    /// one time.
    /// </summary>
    private SortedList<long, List<PVPViewEvent>> mViewEventList = new SortedList<long, List<PVPViewEvent>>();

    // 等待队列
    private List<PVPViewEvent> mWaitList = new List<PVPViewEvent>();

    public PVPEventManager()
    {
    }

    /// <summary>
    /// Only a change from true to false flushes the queue, broadcasting every waiting event in
    /// order before clearing it.
    /// </summary>
    public void SetIsNoEvent(bool isNoEvent)
    {
        if (mIsNoEvent != isNoEvent)
        {
            if (!isNoEvent)
            {
                foreach (PVPViewEvent viewEvent in mWaitList)
                {
                    EventNotificationCenter.GetInstance().Broadcast<PVPViewEvent>(viewEvent.eventName, viewEvent);
                }
                mWaitList.Clear();
            }
        }

        mIsNoEvent = isNoEvent;
    }

    // 添加视图事件
    public void AddViewEvent(PVPViewEvent viewEvent)
    {
        BroadcastEvent(viewEvent);
            viewEvent.Build();
        if (viewEvent.status != PVPViewEvent.Status.wait)
        {
            viewEvent.Confirm();
            return;
        }
        if(mViewEventList.ContainsKey(viewEvent.opTime)){
            mViewEventList[viewEvent.opTime].Add(viewEvent);
        }else{
            mViewEventList[viewEvent.opTime] = new List<PVPViewEvent>();
            mViewEventList[viewEvent.opTime].Add(viewEvent);
        }
    }

    // 视图事件确认
    public void ConfirmNet(long netTime)
    {
        foreach(var key in mViewEventList.Keys){
            foreach(var viewEvent in mViewEventList[key]){
                if (key <= netTime){
                    viewEvent.Confirm();
                    viewEvent.status = PVPViewEvent.Status.confirm;
                }else{
                    viewEvent.Removed();
                    viewEvent.status = PVPViewEvent.Status.removed;
                }
                BroadcastEvent(viewEvent);
            }
        }
        mViewEventList.Clear();
        EventNotificationCenter.GetInstance().Broadcast<long>("PVP_net_confirm", netTime);
    }

    // 事件广播
    private void BroadcastEvent(PVPViewEvent viewEvent)
    {
        // While suspended, removed events and the four effect events below are dropped. If
        // CheckPairEvent matches another event with a queued one, that queued entry is deleted and
        // the new event is dropped, so the two cancel out; the loop returns right after the
        // removal. Unmatched events are queued.
        if (!mIsNoEvent)
        {
            // 直接广播
            EventNotificationCenter.GetInstance().Broadcast<PVPViewEvent>(viewEvent.eventName, viewEvent);
        }
        else
        {
            if(viewEvent.status== PVPViewEvent.Status.removed){
                return;
            }
            else if(viewEvent.eventName == "PVP_effect_prop_trigger" || viewEvent.eventName == "PVP_effect_collide"
                 || viewEvent.eventName == "PVP_effect_dead" || viewEvent.eventName == "PVP_effect_revival"){
                return;
            }
            foreach (var waitEvent in mWaitList)
            {
                var isPair = waitEvent.CheckPairEvent(viewEvent);
                if (isPair)
                {
                    mWaitList.Remove(waitEvent);
                    logger.Log("remove wait event "+waitEvent.ToJson().ToString());
                    return;
                }
            }
            logger.Log("add wait event "+viewEvent.ToJson().ToString());
            mWaitList.Add(viewEvent);
        }
    }
}
