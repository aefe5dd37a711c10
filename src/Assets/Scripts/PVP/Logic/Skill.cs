/*
 * Runs a cast in two phases on a per-cast copy of a skill config. OnStart queues a start view
 * event and then either schedules DoLogic after "准备时间" seconds, hands itself to a motion moving at
 * "准备速度", or calls DoLogic at once. DoLogic checks the target, picks the cars hit, queues a cast
 * view event and, for buff skills, mounts a Buff on each. Subclasses replace start-target choice
 * (TsuihikidanSkill, GuideMissileSkill) or OnStart/DoLogic (BombSkill, GearSkill toggling scene
 * gears, AttackMissle damaging the boss). mFrameHandler is fetched again at the start of OnStart
 * and DoLogic.
 */
using System.Collections.Generic;
using UnityEngine;

public class Skill : IPVPLogicHandler
{
    /// <summary>施法者</summary>
    protected string mCastCarId;
    /// <summary>起始位置</summary>
    protected Vector3 mStartPosition;
    /// <summary>是否固定位置</summary>
    protected bool mIsLockPosition = false;
    /// <summary>技能Id</summary>
    protected string mId;
    /// <summary>配里Id</summary>
    protected int mSkillId;
    /// <summary>目标Id</summary>
    protected string mTargetId;
    /// <summary>技能类型</summary>
    protected Constant.SkillType mSkillType;
    /// <summary>目标类型</summary>
    protected Constant.SkillTarget mTargetType;
    /// <summary>数据</summary>
    protected SimpleJSON.JSONNode mData;
    /// <summary>帧驱动器</summary>
    protected FrameHandler mFrameHandler;
    /// <summary>允许的赛道距离</summary>
    protected float mLimitDistance;
    /// <summary>是否为跑道城市模式</summary>
    protected bool mIsRunningLoop;

    public Skill(string id, string castId, Vector3 castPos, SimpleJSON.JSONNode json,int sp)
    {
        mId = id;
        mSkillId = json["id"].AsInt;
        mData = json.Clone() as SimpleJSON.JSONClass;
        mCastCarId = castId;
        mStartPosition = castPos;
        mTargetType = (Constant.SkillTarget)mData["目标"].AsInt;
        mSkillType = (Constant.SkillType)mData["类型"].AsInt;
        mFrameHandler = PVPMgrProvider.Get().GetMgr().GetFrameHandler();
        // The finish line distance serves as the track length; in loop mode it is the shift used
        // to wrap positions around a lap.
        mLimitDistance = PVPMgrProvider.Get().GetMgr().GetMapManager().GetFinishLine();
        // Loop mode means the rule has more than one lap.
        mIsRunningLoop = PVPMgrProvider.Get().GetMgr().GetPvpRule().GetLimitCircle() > 1;
        // Duration grows with sp above the config "sp", in integer steps. Example: "时间" 3, config
        // sp 20, sp 50, ratio 10 gives (50-20)/10 = 3, so 6. With sp 15 the step is -5/10 = 0.
        if (mData["时间"].AsInt > 0 && PVPMgrProvider.Get().GetMgr().GetPvpRule().GetSkillAddTimeRatio() > 0)
        {
            long addtime = (sp - mData["sp"].AsInt) / PVPMgrProvider.Get().GetMgr().GetPvpRule().GetSkillAddTimeRatio();
            mData["时间"] = new SimpleJSON.JSONData(mData["时间"].AsInt +addtime);
        }
        if (mData["抵挡次数"].AsInt > 0 && PVPMgrProvider.Get().GetMgr().GetPvpRule().GetSkillBlockRatio() > 0)
        {
            // Same scaling for the block count. Example: "抵挡次数" 2, config sp 20, sp 60, ratio 20
            // gives 2 + 2 = 4.
            long addblock = (sp - mData["sp"].AsInt) / PVPMgrProvider.Get().GetMgr().GetPvpRule().GetSkillBlockRatio();
            mData["抵挡次数"] = new SimpleJSON.JSONData(json["抵挡次数"].AsInt + addblock);
        }
    }

    /// <summary>Id接口</summary>
    public string GetId()
    {
        return mId;
    }

    /// <summary>数据接口</summary>
    public SimpleJSON.JSONNode GetData()
    {
        return mData;
    }

    /// <summary>开始运作规则 可重写</summary>
    public virtual void OnStart()
    {
        mFrameHandler = PVPMgrProvider.Get().GetMgr().GetFrameHandler();
        // The base class returns null; subclasses pick a target id here, which decides the motion
        // type below.
        mTargetId = ChooseStartTarget(mData["id"].AsInt);
        // Any "固定位置" value locks the position, and its integer value is added to the start y, e.g.
        // "5" moves the start 5 up.
        mIsLockPosition = !string.IsNullOrEmpty(mData["固定位置"]);
        Vector3 posulft = new Vector3(0, mData["固定位置"].AsInt, 0);
        mStartPosition = mStartPosition + posulft;
        PVPViewEvent viewEvent = new PVPSkillViewEvent("PVP_effect_skill_start", PVPMgrProvider.Get().GetMgr().GetCurTurnTime(), mId, mSkillId, mCastCarId, mStartPosition, mTargetId);
        viewEvent.eventJson = mData;
        viewEvent.status = PVPViewEvent.Status.confirm;
        PVPMgrProvider.Get().GetMgr().GetEventManager().AddViewEvent(viewEvent);

        // Precedence is a timed delay, then a speed-driven motion, then an immediate cast.
        if (!string.IsNullOrEmpty(mData["准备时间"]))
        {
            long time = (long)(1000 * mData["准备时间"].AsFloat);
            long opTime = time + mFrameHandler.GetOpTime();
            PVPSchedule schedule;
            if (mIsLockPosition)
            {
                // The locked schedule also carries the start position, so the cast stays at that
                // spot.
                schedule = new PVPScheduletLockPosition(mId, opTime, mCastCarId, mStartPosition, this);
            }
            else
            {
                schedule = new PVPSchedule(mId, opTime, mCastCarId, this);
            }
            mFrameHandler.AddSchedule(schedule);
        }
        else if (!string.IsNullOrEmpty(mData["准备速度"]))
        {
            float speed = mData["准备速度"].AsFloat;
            PVPMotion motion;
            if (mIsLockPosition)
            {
                // A locked skill waits in place for a collision and ignores the speed.
                motion = new PVPWaitcollideMotion(mId, mStartPosition, this, mCastCarId, mLimitDistance, mIsRunningLoop);
            }
            else if (mTargetId == null)
            {
                // With no start target the skill moves at a fixed speed; with one, it tracks that
                // car.
                motion = new PVPSpeedMotion(mId, mStartPosition, this, mCastCarId, speed, mLimitDistance, mIsRunningLoop);
            }
            else
            {
                motion = new PVPTargetMotion(mId, mStartPosition, this, mCastCarId, speed, mTargetId,true, mLimitDistance, mIsRunningLoop);
            }
            mFrameHandler.AddMotion(motion);
        }
        else
        {
            // An immediate cast has no hit car; DoLogic falls back to the target id or the caster.
            DoLogic(null);
        }
    }

    /// <summary>执行技能逻辑 可重写</summary>
    public virtual void DoLogic(CarInfo targetCar)
    {
        mFrameHandler = PVPMgrProvider.Get().GetMgr().GetFrameHandler();
        // A single-target skill needs either the passed car or the stored target to still be a
        // valid candidate; otherwise only an invalid event is queued and nothing is applied.
        if (mTargetType == Constant.SkillTarget.sTarget)
        {
            bool isValid = false;
            if (targetCar != null && IsCanCandidates(targetCar))
            {
                isValid = true;
            }
            else if (mTargetId != null && IsCanCandidates(mFrameHandler.GetCarInfo(mTargetId)))
            {
                isValid = true;
            }
            if (!isValid)
            {
                PVPViewEvent viewEvent = new PVPSkillViewEvent("PVP_effect_skill_invalid", PVPMgrProvider.Get().GetMgr().GetCurTurnTime(), mId, mSkillId, mCastCarId, mStartPosition);
                viewEvent.eventJson = mData;
                PVPMgrProvider.Get().GetMgr().GetEventManager().AddViewEvent(viewEvent);
                return;
            }
        }
        // Fallback order is the passed car, then the stored target, then the caster.
        if (targetCar == null)
        {
            if (mTargetId == null)
            {
                targetCar = mFrameHandler.GetCarInfo(mCastCarId);
            }
            else
            {
                targetCar = mFrameHandler.GetCarInfo(mTargetId);
            }
        }

        List<CarInfo> targets = ChooseCastTargets(targetCar);
        string targetId = null;
        string[] targetIds = new string[targets.Count];
        if (targets.Count > 0)
        {

            for (int i = 0; i < targetIds.Length; i++)
            {
                targetIds[i] = targets[i].GetPlayerId();
            }
            // The first filtered target is reported as the main target; all ids go in targetIds.
            targetId = targetIds[0];
        }

        // The cast is shown at the target car unless the position is locked or there is no car.
        Vector3 castPos = !mIsLockPosition && targetCar != null ? targetCar.position : mStartPosition;
        PVPViewEvent viewEvent2 = new PVPSkillViewEvent("PVP_effect_skill_cast", PVPMgrProvider.Get().GetMgr().GetCurTurnTime(), mId, mSkillId, mCastCarId, castPos, targetId, targetIds);
        viewEvent2.eventJson = mData;
        PVPMgrProvider.Get().GetMgr().GetEventManager().AddViewEvent(viewEvent2);
        // The index feeds the Buff id, so targets of one cast get "_0", "_1" and so on.
        int index = 0;
        foreach (CarInfo carInfo in targets)
        {
            // Every target receives the config whatever the skill type; buffs are mounted only for
            // buff skills.
            carInfo.SetConfig(mData);
            if (mSkillType == Constant.SkillType.sBuffSkill)
            {
                DoMountBuff(carInfo, index);
            }
            index++;
        }
    }
    /// <summary>给某车辆挂一个加成</summary>
    protected void DoMountBuff(CarInfo carInfo, int index)
    {
        // Self and arbitrary skills mount even on immune cars; every other target type skips cars
        // reporting immunity.
        if (mTargetType == Constant.SkillTarget.sMine || mTargetType == Constant.SkillTarget.sArbitrary)
        {
            Buff buff = new Buff(this, index);
            buff.DoMount(carInfo);
        }
        else
        {
            if (!carInfo.IsImmunity())
            {
                Buff buff = new Buff(this, index);
                buff.DoMount(carInfo);
            }
        }
    }

    /// <summary>技能目标候选</summary>
    protected bool IsCanCandidates(CarInfo car)
    {
        // Stays -1 when the caster is not found, as with caster-less bombs, so any car whose
        // groupId is not -1 counts as an enemy.
        int index = -1;
        if (mFrameHandler.GetCarInfo(mCastCarId) != null)
        {
            index = mFrameHandler.GetCarInfo(mCastCarId).groupId;
        }
        // Finished or dead cars are rejected before any other rule, including the 12104 case.
        if (car.isFinishLine || car.isDead)
        {
            return false;
        }
        // Skill 12104 accepts any live, unfinished car, allies included.
        if (mSkillId == 12104)
        {
            return true;
        }
        if (mTargetType == Constant.SkillTarget.sMine && car.GetPlayerId() == mCastCarId)
        {
            return true;
        }
        // Enemy-type skills accept only cars outside the caster's group; target types with no
        // branch here are rejected.
        if (mTargetType == Constant.SkillTarget.sAllEnemys || mTargetType == Constant.SkillTarget.sRangeEnemys)
            if (car.groupId != index)
        {
            return true;
        }
        if (mTargetType == Constant.SkillTarget.sTarget && car.groupId != index)
        {
            return true;
        }
        return false;
    }

    /// <summary>起始目标选择逻辑接口</summary>
    protected virtual string ChooseStartTarget(int skillId)
    {
        return null;
    }

    /// <summary>施法目标选择逻辑接口</summary>
    protected virtual List<CarInfo> ChooseCastTargets(CarInfo targetCar)
    {
        List<CarInfo> targets = new List<CarInfo>();
        CarInfo self = mFrameHandler.GetCarInfo(mCastCarId);
        // Target types without a case leave the list empty.
        switch (mTargetType)
        {
            case Constant.SkillTarget.sMine:
                targets.Add(self);
                break;
            // Every car is added, and the filter below then drops allies, the dead and the
            // finished.
            case Constant.SkillTarget.sAllEnemys:
                foreach (var car in mFrameHandler.GetCarInfos())
                {
                    targets.Add(car);
                }
                break;
            case Constant.SkillTarget.sRangeEnemys:
                targets = GetRangeTargetCar(targetCar);
                break;
            case Constant.SkillTarget.sTarget:
                targets.Add(targetCar);
                break;
        }

        //删除不能目标候选的
        for (int i = targets.Count - 1; i >= 0; i--)
        {
            if (!IsCanCandidates(targets[i]))
            {
                targets.RemoveAt(i);
            }
        }
        return targets;
    }

    /// <summary>计算范围目标</summary>
    protected List<CarInfo> GetRangeTargetCar(CarInfo targetCar)
    {
        List<CarInfo> targets = new List<CarInfo>();
        float arena = mData["效果范围"].AsFloat;
        // The centre is the target car unless the position is locked or there is no car. The
        // target car is passed on as the excluded car, so it is not counted in its own range.
        Vector3 pos = !mIsLockPosition && targetCar != null ? targetCar.position : mStartPosition;
        targets.AddRange(GetTargetAboutEffectArena(pos, arena, targetCar));
        return targets;
    }

    /// <summary>获取范围内的所有车辆</summary>
    protected List<CarInfo> GetTargetAboutEffectArena(Vector3 centerPos, float arenaDis, CarInfo exceptCar = null)
    {
        // z is zeroed on both points, so range is measured in the x–y plane only.
        centerPos.z = 0;
        List<CarInfo> targets = new List<CarInfo>();
        foreach (CarInfo car in mFrameHandler.GetCarInfos())
        {
            Vector3 carPostion = car.position;
            carPostion.z = 0;
            if (exceptCar != null)
            {
                if (car.GetPlayerId() == exceptCar.GetPlayerId())
                {
                    continue;
                }
            }
            // The range is strict: a car exactly at the edge is not hit.
            if (Vector3.Distance(carPostion, centerPos) < arenaDis)
            {
                targets.Add(car);
            }
            else if (mIsRunningLoop)
            {
                if (Vector3.Distance(carPostion +new Vector3(0, mLimitDistance, 0), centerPos) < arenaDis)
                {
                    targets.Add(car);
                }
                else if (Vector3.Distance(carPostion, centerPos + new Vector3(0, mLimitDistance, 0)) < arenaDis)
                {
                    targets.Add(car);
                }
            }

        }
        return targets;
    }
}

public class TsuihikidanSkill : Skill
{ /// <summary>构造器</summary>
    public TsuihikidanSkill(string id, string castId, Vector3 castPos, SimpleJSON.JSONNode json, int sp)
        : base(id, castId, castPos, json, sp)
    {
    }

    /// <summary>
    /// Picks the last candidate listed before the caster in rank order. Example: ranks [A,B,C,D]
    /// with caster C. Outside loop mode, A and B are checked before the loop stops at C, so B wins
    /// if valid. In loop mode the list is rotated to [C,D,A,B], C is removed, and all of [D,A,B] is
    /// checked, so B again wins if valid.
    /// </summary>
    protected override string ChooseStartTarget(int skillId)
    {
        string targetId = null;
        List<CarInfo> rankPlayers = PVPMgrProvider.Get().GetMgr().GetFrameHandler().GetRankPlayers();
        List<CarInfo> targets = new List<CarInfo>();
        targets.AddRange(rankPlayers);
        //逆时针使用排名转换
        if (mIsRunningLoop)
        {
            int myIndex = targets.FindIndex(x => { return x.GetPlayerId() == mCastCarId; });
            if (myIndex >= 0)
            {
                targets.Clear();
                targets.AddRange(rankPlayers.GetRange(myIndex, rankPlayers.Count - myIndex));
                targets.AddRange(rankPlayers.GetRange(0, myIndex));
                // Drops the caster, who now heads the rotated list, so the break below does not
                // fire in loop mode.
                targets.RemoveAt(0);
            }
        }
        foreach (CarInfo current in targets)
        {
            if (current.GetPlayerId() == mCastCarId)
            {
                break;
            }
            if (IsCanCandidates(current))
            {
                targetId = current.GetPlayerId();
            }
        }
        return targetId;
    }
}
public class GuideMissileSkill : Skill
{
    /// <summary>构造器</summary>
    public GuideMissileSkill(string id, string castId, Vector3 castPos, SimpleJSON.JSONNode json, int sp)
        : base(id, castId, castPos, json, sp)
    {
    }

    /// <summary>
    /// Returns the first candidate in rank order other than the caster, or null if none is valid.
    /// With ranks [A,B,C,D] and caster C, A is chosen if valid.
    /// </summary>
    protected override string ChooseStartTarget(int skillId)
    {
        List<CarInfo> rankPlayers = new List<CarInfo>();
        rankPlayers.AddRange(PVPMgrProvider.Get().GetMgr().GetFrameHandler().GetRankPlayers());
        CarInfo self = rankPlayers.Find(x => { return x.GetPlayerId() == mCastCarId; });
        rankPlayers.Remove(self);
        foreach (CarInfo current in rankPlayers)
        {
            if (IsCanCandidates(current))
            {
                return current.GetPlayerId();
            }
        }
        return null;
    }
}

/// <summary>炸弹的爆炸规则</summary>
public class BombSkill : Skill
{
    long mOpTime;

    /// <summary>构造器</summary>
    public BombSkill(string id, Vector3 castPos, SimpleJSON.JSONNode json)
        : base(id, string.Empty, castPos, json, 0)
    {

    }

    public void SetOpTime(long opTime)
    {
        mOpTime = opTime;
    }

    /// <summary>开始运作规则 可重写</summary>
    public override void OnStart()
    {
        // "准备时间" is the fuse in seconds, turned into milliseconds. An unset mOpTime (0) starts the
        // fuse at the current turn time.
        long time = (long)(1000 * mData["准备时间"].AsFloat);
        PVPManager manager = PVPMgrProvider.Get().GetMgr();
        long currOpTime = mOpTime > 0 ? mOpTime : manager.GetCurTurnTime();
        long opTime = currOpTime + time;
        // A bomb always explodes at its own start position, through a position-locked schedule.
        PVPScheduletLockPosition scheduletLock = new PVPScheduletLockPosition(mId, opTime, mCastCarId, mStartPosition, this);
        manager.GetFrameHandler().AddSchedule(scheduletLock);

        PVPSkillViewEvent viewEvent = new PVPSkillViewEvent("PVP_effect_system_skill_start", PVPMgrProvider.Get().GetMgr().GetCurTurnTime(), mId, mSkillId, null, mStartPosition);
        viewEvent.eventJson = mData;
        PVPMgrProvider.Get().GetMgr().GetEventManager().AddViewEvent(viewEvent);
    }

    /// <summary>执行技能逻辑 可重写</summary>
    public override void DoLogic(CarInfo targetCar)
    {
        mFrameHandler = PVPMgrProvider.Get().GetMgr().GetFrameHandler();
        // A null car makes range targets centre on the start position with no car excluded; allies
        // are judged against group -1 because there is no caster.
        List<CarInfo> targets = ChooseCastTargets(null);
        string[] targetIds = new string[targets.Count];
        int i = 0;
        foreach (CarInfo carInfo in targets)
        {
            carInfo.SetConfig(mData);
            if (mSkillType == Constant.SkillType.sBuffSkill)
            {
                DoMountBuff(carInfo, i);
            }
            // Ids are filled in the same order as targets, so buff index i and targetIds[i] match.
            targetIds[i] = carInfo.GetPlayerId();
            i++;
        }
        PVPViewEvent viewEvent = new PVPSkillViewEvent("PVP_effect_system_skill_cast", PVPMgrProvider.Get().GetMgr().GetCurTurnTime(), mId, mSkillId, null, mStartPosition, null, targetIds);
        viewEvent.eventJson = mData;
        PVPMgrProvider.Get().GetMgr().GetEventManager().AddViewEvent(viewEvent);
    }
}
/// <summary>齿轮规则</summary>
public class GearSkill : Skill
{
    /// <summary>齿轮开关</summary>
    private bool mIsGearOpen;
    //齿轮Prop
    private PropLogicModel mProp;
    //齿轮带动另一个齿轮ID（同一齿组开关）
    private int mGearOtherId = 10101;//分段
    private int mGearOtherLoopId = 10102;//跑道
    //齿轮带动物体ID（同一齿组状态）
    private int mGearObjId = 10100;
    //ON状态
    private string mON = "ON";
    //OFF状态
    private string mOFF = "OFF";
    //Animator触发器
    private string mStart = "Start";
    private string mClose = "Close";

    //需要改变的齿轮
    List<Transform> gearOther = new List<Transform>();
    //需要改变的机关
    List<Transform> gearObj = new List<Transform>();

    /// <summary>构造器</summary>
    public GearSkill(string id, Vector3 castPos, SimpleJSON.JSONNode json, bool isGearOpen, PropLogicModel prop)
        : base(id, string.Empty, castPos, json, 0)
    {
        mIsGearOpen = isGearOpen;
        mProp = prop;
    }

    /// <summary>执行技能逻辑 可重写</summary>
    public override void DoLogic(CarInfo targetCar)
    {
        //寻找要改变状态的机关
        foreach (Transform tf in GameObject.Find("Prop").transform)
        {
            foreach (Transform tf2 in tf)
            {
                if (tf2.GetComponentInChildren<PropEditModel>() != null && tf2.GetComponentInChildren<PropEditModel>().group == mProp.GetGroup())
                {
                    if (tf2.GetComponentInChildren<PropEditModel>().id == mGearOtherId || tf2.GetComponentInChildren<PropEditModel>().id == mGearOtherLoopId)
                    {
                        gearOther.Add(tf2);
                    }
                    if (tf2.GetComponentInChildren<PropEditModel>().id == mGearObjId)
                    {
                        gearObj.Add(tf2);
                    }
                }
            }
        }
        //触发齿轮
        Trigger();
        //修改齿轮碰撞状态
        PVPMgrProvider.Get().GetMgr().GetMapManager().SetShouldRemovePropList(mGearOtherId, mProp.GetGroup());
        PVPMgrProvider.Get().GetMgr().GetMapManager().SetShouldRemovePropList(mGearOtherLoopId, mProp.GetGroup());
    }

    /// <summary>
    /// Each collected gear fires Close if open or Start if closed, then flips isOpen. Each
    /// mechanism swaps which of its "ON"/"OFF" children is active.
    /// </summary>
    void Trigger()
    {
        foreach (Transform tf in gearOther)
        {
            if (tf.GetComponent<PropEditModel>().isOpen)
            {
                tf.GetComponentInChildren<Animator>().SetTrigger(mClose);
                tf.GetComponent<PropEditModel>().isOpen = !tf.GetComponent<PropEditModel>().isOpen;
            }
            else
            {
                tf.GetComponentInChildren<Animator>().SetTrigger(mStart);
                tf.GetComponent<PropEditModel>().isOpen = !tf.GetComponent<PropEditModel>().isOpen;
            }
        }
        foreach (Transform tf in gearObj)
        {
            GameObject on = Gow.c(tf.gameObject).Find(mON);
            GameObject off = Gow.c(tf.gameObject).Find(mOFF);

            // If neither child is active, the mechanism is left unchanged.
            if (on.activeSelf == true)
            {
                on.SetActive(false);
                off.SetActive(true);
            }
            else if (off.activeSelf == true)
            {
                off.SetActive(false);
                on.SetActive(true);
            }
        }
    }
}

public class AttackMissle : Skill
{
    private string mSkillMark;
    public int damage;
    private BossInfo mBossInfo;
    private float mWaitTime = 1f;

    /// <summary>构造器</summary>
    public AttackMissle(string skillMark, string id, Vector3 castPos, SimpleJSON.JSONNode json)
       : base(id, string.Empty, castPos, json, 0)
    {
        damage = json["伤害"].AsInt;
        // Replaces the copy made by the base constructor with the passed json, so any sp scaling
        // done there is discarded.
        mData = json;
        mSkillMark = skillMark;
        // The id doubles as the caster id, while mSkillMark names the motion and the view events.
        mCastCarId = id;
        mStartPosition = castPos;
    }

    public override void OnStart()
    {
        mFrameHandler = PVPMgrProvider.Get().GetMgr().GetFrameHandler();
        mBossInfo = mFrameHandler.GetBossInfo();
        // Flag marks a missile in flight; DoLogic clears it once the boss is hit.
        mFrameHandler.isShooterAttackBossMissle = true;
        mTargetId = ChooseStartTarget(mData["id"].AsInt);
        // Without "准备速度" no motion or view event is created.
        if (!string.IsNullOrEmpty(mData["准备速度"]))
        {
            float speed = mData["准备速度"].AsFloat;
            PVPMotion motion = new PVETargetBossMotion(mSkillMark, mStartPosition, this, speed, mCastCarId, mLimitDistance, mIsRunningLoop, mWaitTime);
            mFrameHandler.AddMotion(motion);
            PVPViewEvent viewEvent = new PVPSkillViewEvent("PVP_effect_skill_start", PVPMgrProvider.Get().GetMgr().GetCurTurnTime(), mSkillMark, mSkillId, mCastCarId, mStartPosition, mTargetId,null,true);
            viewEvent.eventJson = mData;
            PVPMgrProvider.Get().GetMgr().GetEventManager().AddViewEvent(viewEvent);
        }
    }

    /// <summary>执行技能逻辑 可重写</summary>
    public override void DoLogic(CarInfo targetCar)
    {
        mFrameHandler = PVPMgrProvider.Get().GetMgr().GetFrameHandler();
        mBossInfo = mFrameHandler.GetBossInfo();
        // Damage goes to the boss whatever car is passed.
        mBossInfo.Injure(damage);
        mFrameHandler.isShooterAttackBossMissle = false;
    }
}
