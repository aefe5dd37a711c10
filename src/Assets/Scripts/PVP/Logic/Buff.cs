/*
 * Links a buff skill's config to one car and manages its life. A Buff is built either from a
 * casting Skill or from a saved record holding id, skillId, endTime and carId. DoMount queues a
 * cast view event and, for most skills, schedules its own expiry with the frame handler and saves
 * that record there. It then mounts the data on the car. DoLogic is the expiry callback: it
 * deletes the record, unmounts from the car looked up by mCarId, and queues an end view event.
 */
using UnityEngine;

/// <summary>加成</summary>
public class Buff : IPVPLogicHandler
{

    protected string mId;//Buff Id
    protected int mSkillId;//技能Id 非技能
    protected SimpleJSON .JSONNode mData;//数据
    protected string mCarId;//加成对象Id

    public Buff(Skill skill, int index)
    {
        // Id is the skill id, "_" and the target index, so casting skill "s3" on its second target
        // gives "s3_1", keeping buffs from one cast distinct.
        mId = skill.GetId() + "_" + index.ToString();
        SimpleJSON .JSONNode data = skill.GetData();
        mSkillId = data["id"].AsInt;
        mData = data;
    }

    //由数据构造Buff
    public Buff(SimpleJSON.JSONNode buffJson)
    {
        mId = buffJson["id"].Value;
        mCarId = buffJson["carId"].Value;
        mSkillId = buffJson["skillId"].AsInt;
        // The saved record has no data, so it is re-read from the skill config by skillId; it
        // holds the config values, not the copy a casting Skill adjusts by sp.
        mData = ConfigManager.GetInstance().GetSkillConfig(mSkillId);
        long endTime = buffJson["endTime"].AsLong;
        // The rebuilt schedule expires at the saved absolute endTime and calls DoLogic on this
        // buff, as the one made in DoMount does.
        PVPSchedule schedule = new PVPSchedule(mId, endTime,mCarId, this, true);
        PVPMgrProvider.Get().GetMgr().GetFrameHandler().AddSchedule(schedule);
    }

    /// <summary>数据接口</summary>
    public SimpleJSON.JSONNode GetData()
    {
        return mData;
    }

    /// <summary>挂载在某车辆进行在逻辑和显示上</summary>
    public virtual void DoMount(CarInfo carInfo)
    {
        // Stored so DoLogic can fetch the current car by id instead of using the car passed in.
        mCarId = carInfo.GetPlayerId();
        FrameHandler handler = PVPMgrProvider.Get().GetMgr().GetFrameHandler();
        //添加施放奖励的显示事件
        PVPSkillViewEvent viewEvent = new PVPSkillViewEvent("PVP_effect_buff_Cast", PVPMgrProvider.Get().GetMgr().GetCurTurnTime(), mId, mSkillId, carInfo.GetPlayerId(), carInfo.position);
        viewEvent.eventJson = mData;
        PVPMgrProvider.Get().GetMgr().GetEventManager().AddViewEvent(viewEvent);

        //本次处理携带到下次
        if (mSkillId == 12100)
        {
            // Skill 12100 gets only the cast view event: no expiry schedule, no saved record and
            // no MountBuff call.
            return;
        }
        // Skills 12313 and 12314 are mounted on the car but get no expiry schedule or saved
        // record, so DoLogic is not scheduled for them here.
        if (mSkillId != 12313 && mSkillId != 12314)
        {
            //里加成时间
            long time = (long)(1000 * mData["时间"].AsFloat);
            long endTime = handler.GetOpTime() + time;
            PVPSchedule schedule = new PVPSchedule(mId, endTime, carInfo.GetPlayerId(), this, true);
            handler.AddSchedule(schedule);

            //保存加成数据
            SimpleJSON.JSONNode buffJson = new SimpleJSON.JSONClass();
            buffJson["id"] = new SimpleJSON.JSONData(mId);
            buffJson["skillId"] = new SimpleJSON.JSONData(mSkillId);
            buffJson["endTime"] = new SimpleJSON.JSONData(endTime);
            buffJson["carId"] = new SimpleJSON.JSONData(carInfo.GetPlayerId());
            // Keyed by mId; DoLogic removes the same key when the buff ends.
            handler.AddBuffJson(mId, buffJson);
        }

        //添加加成
        carInfo.MountBuff(mId, mData);
    }

    //技能在有效时间到时,删除加成,确实对象发出消除加成事件
    public virtual void DoLogic(CarInfo targetCar)
    {
        //删除加成记录
        PVPMgrProvider.Get().GetMgr().GetFrameHandler().RemoveBuffJson(mId);
        //断线重连时，targetCar被重置了；
        targetCar = PVPMgrProvider.Get().GetMgr().GetFrameHandler().GetCarInfo(mCarId);
        targetCar.UnmountBuff(mId);
        PVPSkillViewEvent viewEvent = new PVPSkillViewEvent("PVP_effect_buff_end", PVPMgrProvider.Get().GetMgr().GetCurTurnTime(), mId, mSkillId, targetCar.GetPlayerId(), targetCar.position);
        viewEvent.eventJson = mData;
        PVPMgrProvider.Get().GetMgr().GetEventManager().AddViewEvent(viewEvent);

        //是临时障碍物则清除道具
        if (mData["type"].AsInt == 12001)
        {
            FrameHandler handler = PVPMgrProvider.Get().GetMgr().GetFrameHandler();
            handler.AddDestroyPropsEvent(targetCar, targetCar.displayPosition, mData["效果范围"].AsFloat);
        }
    }
}
