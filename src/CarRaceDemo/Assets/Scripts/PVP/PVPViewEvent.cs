/*
 * View events carry a car id and an op time. Build applies an event's effect for now. OnNetConfirm
 * then compares the op time with the confirmed network time: Confirm makes the event final, and
 * Removed undoes it. The base class has no effect, and subclasses override the hooks. A prop
 * pickup occupies the prop and schedules its refresh, a finish-line event marks the car and ranks
 * it on confirm, and skill events can find their matching partner. ToJson writes the shared
 * fields.
 */
using UnityEngine;


public class PVPViewEvent
{
    public enum Status
    {
        build,
        confirm,
        removed,
        wait
    }

    public long opTime;
    public string eventName;
    public string carId;
    public SimpleJSON.JSONNode eventJson;
    /// <summary>
    /// Prop pickup events put their prop model here.
    /// </summary>
    public object extraData;
    public Status status;
    public const Status statusEvent = Status.confirm;

    public PVPViewEvent(string eventName, long opTime, string carId)
    {
        this.eventName = eventName;
        this.opTime = opTime;
        this.carId = carId;
        status = Status.build;
    }

    public void OnNetConfirm(long netTime)
    {
        // For example, with op time 480, a net time of 500 confirms the event, while op time 520
        // would remove it.
        if (netTime >= opTime)
        {
            Confirm();
        }
        else
        {
            Removed();
        }
    }

    public virtual SimpleJSON.JSONNode ToJson()
    {
        SimpleJSON.JSONNode eventData = new SimpleJSON.JSONClass();
        eventData["carId"] = new SimpleJSON.JSONData(carId);
        eventData["event"] = new SimpleJSON.JSONData(eventName);
        // The status is written as its enum ordinal: build 0, confirm 1, removed 2, wait 3.
        eventData["status"] = new SimpleJSON.JSONData((int)status);
        eventData["op"] = new SimpleJSON.JSONData(opTime);
        return eventData;
    }

    virtual public void Build()
    {

    }

    virtual public void Confirm()
    {
    }

    virtual public void Removed()
    {
    }

    virtual public bool CheckPairEvent(PVPViewEvent checkEvent)
    {
        return false;
    }

}

public class PVPPropEvent : PVPViewEvent
{
    private PropLogicModel mPropModel;
    public PVPPropEvent(long opTime, string carId, PropLogicModel propModel)
        : base("PVP_effect_prop_trigger", opTime, carId)
    {
        mPropModel = propModel;
        extraData = propModel;
    }

    public override void Build()
    {
        // The prop is occupied for this car before confirmation, and Removed releases it.
        mPropModel.Occupy(carId);
        if (mPropModel.isCanRefresh)
        {
            // The refresh schedule has the prop's map id as its id and no car. PVPSchedule rounds
            // its time up to a frame boundary.
            long targetOpTime = opTime + mPropModel.refreshWaitTime;
            PVPSchedule lmp = new PVPSchedule(mPropModel.mapId.ToString(), targetOpTime, string.Empty, new PropRefreshLogic(mPropModel));
            PVPMgrProvider.Get().GetMgr().GetFrameHandler().AddSchedule(lmp);
        }
    }

    public override void Removed()
    {
        mPropModel.ResetOccupy();
    }
}

public class PropAniEvent : PVPViewEvent
{
    private PropLogicModel mPropLogicModel;
    public PropAniEvent(string eventName, long opTime, string carId, PropLogicModel logicModel) : base(eventName, opTime, carId)
    {
        mPropLogicModel = logicModel;
    }

    public PropLogicModel propLogicModel
    {
        get { return mPropLogicModel; }
    }
}

public class PVPCarFinishLineEvent : PVPViewEvent
{
    public PVPCarFinishLineEvent(long opTime, string carId)
        : base("PVP_effect_finish_line", opTime, carId)
    {
    }

    public override void Build()
    {
        FrameHandler frameHandler = PVPMgrProvider.Get().GetMgr().GetFrameHandler();
        CarInfo info = frameHandler.GetCarInfo(carId);
        // The finish flag is set for now. Removed clears it, and only Confirm records the ranking.
        info.isFinishLine = true;
    }

    public override void Removed()
    {
        CarInfo info = PVPMgrProvider.Get().GetMgr().GetFrameHandler().GetCarInfo(carId);
        info.isFinishLine = false;
    }

    public override void Confirm()
    {
        CarInfo info = PVPMgrProvider.Get().GetMgr().GetFrameHandler().GetCarInfo(carId);
        PVPResult result = PVPMgrProvider.Get().GetMgr().GetPVPResult();
        Debug.LogWarning("ranking now ");
        result.Ranking(info, opTime);
    }
}

public class PVPSkillViewEvent : PVPViewEvent
{
    public string skillMark;
    public int skillId;
    public Vector3 oriPos;
    public string targetId;
    /// <summary>
    /// Defaults to an empty array, so targetArray is never null, even when none is passed.
    /// </summary>
    public string[] targetArray = new string[] { };
    public bool isForBoss;
    public PVPSkillViewEvent(string eventName, long opTime, string skillMark, int skillId, string carId, Vector3 oriPos,
        string targetId = null, string[] targetArray = null, bool isForBoss = false)
        : base(eventName, opTime,carId)
    {
        this.skillMark = skillMark;
        this.targetId = targetId;
        this.oriPos = oriPos;
        this.skillId = skillId;
        this.carId = carId;
        this.isForBoss = isForBoss;
        if (targetArray != null)
        {
            this.targetArray = targetArray;
        }
    }


    public override bool CheckPairEvent(PVPViewEvent checkEvent)
    {
        if (!(checkEvent is PVPSkillViewEvent))
        {
            return false;
        }
        if (checkEvent.carId != carId)
        {
            return false;
        }
        PVPSkillViewEvent  skillEvent = (PVPSkillViewEvent)checkEvent;
        if (skillEvent.skillMark != skillMark)
        {
            return false;
        }

        // Read as pairs of (this event's name, the other event's name): start with cast, start
        // with invalid, and buff cast with buff end. The order matters: the pair (cast, start)
        // does not match.
        string[] eventNameArr = {
            "PVP_effect_skill_start",
            "PVP_effect_skill_cast",
            "PVP_effect_skill_start",
            "PVP_effect_skill_invalid",
            "PVP_effect_buff_Cast",
            "PVP_effect_buff_end"
        };

        // A match also needs the same event class, the same car and the same skillMark; these are
        // checked above.
        for (int i = 0;i < eventNameArr.Length; i+=2)
        {
            if (skillEvent.eventName == eventNameArr[i+1] && eventName == eventNameArr[i])
            {
                return true;
            }
        }
        return false;
    }
}
