/*
 * Holds one car's state in a PVP race: position, velocity, hp, two energy pools, mounted buffs,
 * per-match statistics and a Farseer physics body. Run, DoLogic and PostLogic advance the car by a
 * frame time in milliseconds. Run and PostLogic write velocity and position into the body at one
 * tenth scale. PostFsStep reads the body's x/y position and velocity back while keeping the car's
 * own z, which tracks jump height. ToJson and GetSyncState serialize the state, and SetPlayerTrans
 * and SetSyncState apply a received snapshot with the same keys.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using System;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;

/// <summary>
/// In logic coordinates y is forward distance along the track, x is lateral and z is jump height;
/// displayPosition swaps y and z for rendering.
/// </summary>
public class CarInfo
{
    #region  param

    /// <summary>
    /// Field initializers have already created mAttribute, so this goes through the mSpeedY setter
    /// and stores velocity.y as 1 divided by that attribute's speedDivisor.
    /// </summary>
    public CarInfo()
    {
        mSpeedY = 1;
    }

    /// <summary>
    /// Used by CloneCar. The state, stat and three mark lists get fresh copies, and mBuffs and the
    /// obstacle record are cloned. mExrSkills, skillCountInfo, mAreaBuff, mRegions,
    /// mAllBuffEffectJson and mFSBody are assigned, so the clone and the source refer to the same
    /// objects. mLogsJson is not copied and starts as a new empty array.
    /// </summary>
    public CarInfo(CarInfo carInfo)
    {
        mAttribute = carInfo.mAttribute;

        mCarState = new PVPCarState(carInfo.mCarState);
        mStat = new CarStat(carInfo.mStat);

        mIsExitGame = carInfo.mIsExitGame;
        mExitGameTime = carInfo.mExitGameTime;
        mFinishTime = carInfo.mFinishTime;
        mSpeedSp = carInfo.mSpeedSp;
        mSpeedAddtionFloat = carInfo.mSpeedAddtionFloat;
        mExrSkills = carInfo.mExrSkills;
        mPosition = new Vector3(carInfo.mPosition.x, carInfo.mPosition.y, carInfo.mPosition.z);
        mVelocity = new Vector3(carInfo.mVelocity.x, carInfo.mVelocity.y, carInfo.mVelocity.z);
        mHp = carInfo.mHp;
        mSp = carInfo.mSp;
        mAddSpeedSkillMark = carInfo.mAddSpeedSkillMark;
        mBlockCount = carInfo.mBlockCount;
        mBlockSkillMark = carInfo.mBlockSkillMark;
        mComboCount = carInfo.mComboCount;
        mBuffs = (JSONClass)carInfo.mBuffs.Clone();
        mAreaBuff = carInfo.mAreaBuff;
        mRegions = carInfo.mRegions;
        mCurPropSkillId = carInfo.mCurPropSkillId;
        mGoldenPropMarkList = new List<int>();
        mGoldenPropMarkList.AddRange(carInfo.mGoldenPropMarkList);
        mForeverExistPropMarkList = new List<int>();
        mForeverExistPropMarkList.AddRange(carInfo.mForeverExistPropMarkList);
        mAIActionPropMarkList = new List<int>();
        mAIActionPropMarkList.AddRange(carInfo.mAIActionPropMarkList);
        skillCountInfo = carInfo.skillCountInfo;
        mSpReplyTimeRecord = carInfo.mSpReplyTimeRecord;
        mSpeedConfigAddtion = carInfo.mSpeedConfigAddtion;
        mSpeedConfigAddtionLast = carInfo.mSpeedConfigAddtionLast;
        mSpeedSkillAddtionLast = carInfo.mSpeedSkillAddtionLast;
        mIsJump = carInfo.mIsJump;
        mFSBody = carInfo.mFSBody;
        mAllBuffEffectJson = carInfo.mAllBuffEffectJson;
        mLimitTime = carInfo.mLimitTime;
        circleCount = carInfo.circleCount;
        singleCircleTime = carInfo.singleCircleTime;
        mLimitFinishLine = carInfo.mLimitFinishLine;
        mNowTriggerProp = carInfo.mNowTriggerProp;
        mDestroyObstacleRecord = (JSONClass)carInfo.mDestroyObstacleRecord.Clone();
        mSpeedSpExpendTime = carInfo.mSpeedSpExpendTime;
        mSpeedSpExpendTimeRecord = carInfo.mSpeedSpExpendTimeRecord;
    }

    /// <summary>
    /// mAttribute.Init must run first, because maxHp, the rule and the speed divisor used later all
    /// come from it.
    /// </summary>
    public CarInfo(JSONNode json)
    {
        var rule = PVPMgrProvider.Get().GetMgr().GetPvpRule();
        mAttribute.Init(json, rule);
        mLimitTime = rule.GetInitCarTime();
        mPosition = JsonUtility.GetVec(json["pos"].AsArray);
        mVelocity = JsonUtility.GetVec(json["vel"].AsArray);
        mHp = mAttribute.maxHp;
        mSp = 0;
        // The speed energy pool starts from the config value, while normal energy starts at zero.
        mSpeedSp = ConfigManager.GetInstance().GetValueConfig()["前倾能量初始值"].AsInt;
        mSpeedAddtionFloat = 0;
        mAddSpeedSkillMark = string.Empty;
        mComboCount = 0;
        mSpReplyTimeRecord = 0;
        circleCount = 0;
        singleCircleTime = 0;
        mStat.singleCircleLast = 0;
        // The map's finish line is stored as the length of one lap; runningDistance and other code
        // use it that way.
        mLimitFinishLine = PVPMgrProvider.Get().GetMgr().GetMapManager().GetFinishLine();
    }

    #endregion

    #region 状态

    /// <summary>
    /// 通过剩余圈数而不是y位置判断
    /// </summary>
    public bool isFinishLine
    {
        // The setter logs a warning on every assignment, even when the value does not change.
        get
        {
            return mCarState.isFinishLine;
        }
        set
        {
            Debug.LogWarning("is finish line " + value);
            mCarState.isFinishLine = value;
        }
    }

    public long finishTime
    {
        get { return mFinishTime; }
        set { mFinishTime = value; }
    }

    public bool isUnControl
    {
        get { return mCarState.isUnControl; }
        set { mCarState.isUnControl = value; }
    }

    /// <summary>
    /// Only RefreshBuffState writes this, from the merged "isStun" buff effect.
    /// </summary>
    public bool isStunState
    {
        get { return mCarState.isStunState; }
        private set { mCarState.isStunState = value; }
    }

    public bool isShock
    {
        get { return mCarState.isShock; }
        set { mCarState.isShock = value; }
    }

    public bool isForbidJump
    {
        get { return mCarState.isForbidJump; }
        private set { mCarState.isForbidJump = value; }
    }

    public bool isDead
    {
        get { return mCarState.isDead; }
        private set { mCarState.isDead = value; }
    }

    public long deadTime
    {
        get { return mStat.deadTime; }
        set { mStat.deadTime = value; }
    }

    public int deadCount
    {
        get { return mStat.deadCount; }
        set { mStat.deadCount = value; }
    }

    public long singleCircleTime
    {
        get { return mStat.singleCircleTime; }
        set { mStat.singleCircleTime = value; }
    }

    public int hp
    {
        get { return mHp; }
    }
    public int Sp
    {
        get { return mSp; }
    }

    public int SpeedSp { get { return mSpeedSp; } }
    /// <summary>
    /// Example: with mSp 8 and maxSp 10, AddSp(5) gives 10 and AddSp(-20) gives 0.
    /// </summary>
    public void AddSp(int sp)
    {
        mSp += sp;
        mSp = Mathf.Clamp(mSp, 0, mAttribute.maxSp);
    }

    public void AddSpeedSp(int sp)
    {
        mSpeedSp += sp;
        mSpeedSp = Mathf.Clamp(mSpeedSp, 0, mAttribute.maxSpeedSp);
    }

    /// <summary>
    /// Accumulates fractional speed energy and moves only the whole part into mSpeedSp. Example:
    /// 0.4 then 0.7 makes 1.1, so 1 is added and 0.1 stays. Amounts that keep the accumulator below
    /// one, including negative ones, change nothing in mSpeedSp.
    /// </summary>
    public void AddSpeedSp(float sp)
    {
        mSpeedAddtionFloat += sp;
        if (mSpeedAddtionFloat >= 1)
        {
            int baseSp = (int)mSpeedAddtionFloat;
            AddSpeedSp(baseSp);
            mSpeedAddtionFloat -= baseSp;
        }
    }

    public void SetNowTriggerProp(PropLogicModel prop)
    {
        mNowTriggerProp = prop;
    }

    public PropLogicModel GetNowTriggerProp()
    {
        return mNowTriggerProp;
    }
    public int maxSp { get { return mAttribute.maxSp; } }
    public int materialId { get { return mAttribute.materialId; } }
    public bool isReal { get { return mAttribute.isReal; } }
    public bool isRobot { get { return mAttribute.isRobot; } }
    public int skillId { get { return mAttribute.curSkillId; } }
    public float goldRate { get { return mAttribute.goldRate; } }
    public int groupId { get { return mAttribute.groupId; } }
    public int hpMax { get { return mAttribute.maxHp; } }
    public bool isEntity { get { return mAttribute.isEntity; } }
    public int SpeedSpMax { get { return mAttribute.maxSpeedSp; } }
    public float maxSpeed { get { return mAttribute.maxSpeed; } }
    public float midSpeed { get { return mAttribute.midSpeed; } }
    public float initSpeed { get { return mAttribute.initSpeed; } }
    public int gold
    {
        get { return mStat.gold; }
        set { mStat.gold = value; }
    }
    public int point
    {
        get { return mStat.point; }
        set { mStat.point = value; }
    }

    /// <summary>
    /// A speed-lean buff counts as active while its mark is stored; UnmountBuff and SetSyncState
    /// are what change the mark.
    /// </summary>
    public bool isHaveSpeedSpBuff { get { return !string.IsNullOrEmpty(mAddSpeedSkillMark); } }
    public int comboCount { get { return mComboCount; } }
    public void AddComboCount(int count)
    {
        mComboCount += count;
    }

    public void ResetComboCount()
    {
        mComboCount = 0;
    }

    JSONClass mAllBuffEffectJson = new JSONClass();

    public JSONClass allbuffEffectJson
    {
        get { return mAllBuffEffectJson; }
    }
    public JSONArray areaBuff { get { return mAreaBuff; } set { mAreaBuff = value; } }

    public JSONArray regions { get { return mRegions; } set { mRegions = value; } }

    public int propSkillId
    {
        get { return mCurPropSkillId; }
        set { mCurPropSkillId = value; }
    }

    public Body FSBody
    {
        get { return mFSBody; }
        set { mFSBody = value; }
    }

    public long limitTime { get { return mLimitTime; } }
    public void AddLimitTime(int addTimeValue)
    {
        mLimitTime += addTimeValue;
    }

    public bool isExitGame
    {
        get { return mIsExitGame; }
        set { mIsExitGame = value; }
    }

    public long exitGameTime
    {
        get { return mExitGameTime; }
        set { mExitGameTime = value; }
    }

    public int collideObstacleCount
    {
        get { return mStat.collideObstacleCount; }
        set { mStat.collideObstacleCount = value; }
    }

    public int circleCount { get { return mStat.circleCount; } set { mStat.circleCount = value; } }

    /// <summary>
    /// Forward y is capped at one lap length, then full laps are added. Example: lap 1000,
    /// circleCount 2 and y 350 give 2350; y 1200 gives 1000 + 2000 = 3000.
    /// </summary>
    public float runningDistance
    {
        get
        {
            float hereMatters = mPosition.y;
            if (mPosition.y > mLimitFinishLine)
            {
                hereMatters = mLimitFinishLine;
            }
            return hereMatters + mLimitFinishLine * circleCount;
        }
    }
    /// <summary>
    /// Overwrites position, velocity, hp, speed additions, lap count and death count from a
    /// snapshot in the ToJson format. Each change is logged with the current lockstep turn before
    /// it is applied. Vectors are compared by their string form, so differences below the printed
    /// precision are not logged.
    /// </summary>
    public void SetPlayerTrans(JSONNode playerJson)
    {
        Vector3 pos = JsonUtility.GetVec(playerJson["pos"].AsArray);
        if (pos.ToString() != mPosition.ToString())
        {
            seLogger.Log("position " + position + " pos is changed " + pos + " turn " + PVPMgrProvider.Get().GetMgr().GetFrameHandler().GetLsTurn());
        }
        position = pos;

        Vector3 vel = JsonUtility.GetVec(playerJson["vel"].AsArray);
        if (vel.ToString() != mVelocity.ToString())
        {
            seLogger.Log("velocity " + mVelocity + " pos is changed " + vel + " turn " + PVPMgrProvider.Get().GetMgr().GetFrameHandler().GetLsTurn());
        }
        mVelocity = vel;

        int hp = playerJson["hp"].AsInt;
        if (hp != mHp)
        {
            seLogger.Log("hp " + mHp + " hp is change " + hp + " turn " + PVPMgrProvider.Get().GetMgr().GetFrameHandler().GetLsTurn());
            // Revival only runs when hp goes from zero to positive. Revival sets full hp, but the
            // line below then replaces it with the snapshot's hp.
            if (hp > 0 && mHp == 0)
            {
                Revival();
            }
        }
        mHp = hp;

        float lastSpeed = playerJson["configSpeedLast"].AsFloat;
        if (lastSpeed != mSpeedConfigAddtionLast)
        {
            seLogger.Log("configSpeedLast " + mSpeedConfigAddtionLast + " is change " + lastSpeed + " turn " + PVPMgrProvider.Get().GetMgr().GetFrameHandler().GetLsTurn());
        }
        mSpeedConfigAddtionLast = lastSpeed;

        float lastSkillSpeed = playerJson["skillSpeedLast"].AsFloat;
        if (lastSkillSpeed != mSpeedSkillAddtionLast)
        {
            seLogger.Log("skillSpeedLast " + mSpeedSkillAddtionLast + " is change " + lastSkillSpeed + " turn " + PVPMgrProvider.Get().GetMgr().GetFrameHandler().GetLsTurn());
        }
        mSpeedSkillAddtionLast = lastSkillSpeed;

        float speed = playerJson["configSpeed"].AsFloat;
        if (speed != mSpeedConfigAddtion)
        {
            seLogger.Log("configSpeed " + mSpeedConfigAddtion + " is change " + speed + " turn " + PVPMgrProvider.Get().GetMgr().GetFrameHandler().GetLsTurn());
        }
        mSpeedConfigAddtion = speed;

        int lastLap = playerJson["circle"].AsInt;
        if (lastLap != circleCount)
        {
            seLogger.Log("circleCount " + circleCount + " is change " + lastLap + " turn " + PVPMgrProvider.Get().GetMgr().GetFrameHandler().GetLsTurn());
        }
        circleCount = lastLap;
        // Unlike the other fields, the death count is applied without a change log.
        deadCount = playerJson["dead"].AsInt;
    }

    public Vector3 position
    {
        get { return mPosition; }
        set
        {
            mPosition = value;
        }
    }

    /// <summary>
    /// Shifts the current forward position by the given offset rather than setting it.
    /// </summary>
    public void SetStartLine(float startLine)
    {
        mY = mPosition.y + startLine;
    }

    public Vector3 displayPosition
    {
        get { return new Vector3(mPosition.x, mPosition.z, mPosition.y); }
    }
    public Vector3 velocity
    {
        get { return mVelocity; }
        set { mVelocity = value; }
    }

    float mX
    {
        get { return mPosition.x; }
        set
        {
            mPosition.x = value;
        }
    }
    float mY
    {
        get { return mPosition.y; }
        set
        {
            mPosition.y = value;
        }
    }
    float mSpeedX { get { return mVelocity.x; } set { mVelocity.x = value; } }
    /// <summary>
    /// Forward speed is stored in velocity.y divided by speedDivisor. Example: with divisor 2,
    /// velocity.y 5 reads as 10, and writing 10 stores 5.
    /// </summary>
    float mSpeedY { get { return mVelocity.y * mAttribute.speedDivisor; } set { mVelocity.y = value / mAttribute.speedDivisor; } }
    public float SpeedY { get { return mSpeedY; } }

    #endregion

    #region 道具

    /// <summary>
    /// Applies a prop or obstacle config to the car. Gold is added only for id 10050. Points, hp
    /// given as a fraction of maxHp, energy, speed energy and the speed addition are always added.
    /// Example: 生命 0.25 with maxHp 200 adds 50, then clamps.
    /// </summary>
    public void SetConfig(JSONNode config)
    {
        if (config["id"].AsInt == 10050)
        {
            gold += config["个数"].AsInt;
        }

        point += config["积分"].AsInt;
        mHp += (int)(config["生命"].AsFloat * mAttribute.maxHp);
        mHp = Mathf.Clamp(mHp, 0, mAttribute.maxHp);
        AddSp(config["能量"].AsInt);
        AddSpeedSp(config["加速能量"].AsFloat);
        mSpeedConfigAddtion += config["速度加成"].AsFloat;
        // This caps the current forward speed at maxSpeed; mSpeedConfigAddtion itself is not
        // capped here.
        mSpeedY = Mathf.Min(mSpeedY, mAttribute.maxSpeed);

        // A negative comboCount in the config means reset to zero; zero or more is added.
        int tempComboCount = config["comboCount"].AsInt;
        if (tempComboCount < 0)
        {
            ResetComboCount();
        }
        else
        {
            AddComboCount(tempComboCount);
        }

        // Total damage is flat damage plus a share of maxHp. Example: 伤害 10 and 比例伤害 0.1 with
        // maxHp 200 give 30.
        int subHp = config["伤害"].AsInt;
        subHp += (int)(mAttribute.maxHp * config["比例伤害"].AsFloat);
        // When damage is positive, a shield charge or invincibility returns early. The whole hit
        // is absorbed, and the initial-speed reset and prop clearing below are also skipped. Using
        // the last charge unmounts the shield buff.
        if (subHp > 0)        //碰撞障碍物
        {
            if (mBlockCount > 0)   //被鬼火罩住状态
            {
                mBlockCount--;
                if (mBlockCount == 0)
                {
                    UnmountBuff(mBlockSkillMark);
                }
                return;
            }

            if (mIsInvincible)  //无敌状态
            {
                return;
            }

            // A hit that gets through ends any active speed-lean buff.
            UnmountBuff(mAddSpeedSkillMark);
        }
        mHp -= subHp;
        mHp = Mathf.Clamp(mHp, 0, mAttribute.maxHp);
        bool isRevertInitSpeed = config["回到初始速度"].AsBool;
        mSpeedY = isRevertInitSpeed ? mAttribute.initSpeed : mSpeedY;
        // Only obstacles that also reset speed drop the accumulated prop speed addition.
        if (config["isObstacle"].AsInt > 0 && isRevertInitSpeed)
        {
            mSpeedConfigAddtion = 0;
        }

        if (config["清除道具"].AsInt > 0)
        {
            mCurPropSkillId = 0;
        }
    }

    #region  战绩统计

    /// <summary>
    /// Each golden prop, keyed by realMark, scores once per lap; InitCircle clears the list so it
    /// can score again on the next lap. Returns false on a repeat.
    /// </summary>
    public bool TrySetGoldenConfig(PropLogicModel prop)
    {
        int markIndex = prop.realMark;
        if (mGoldenPropMarkList.Contains(markIndex))
        {
            return false;
        }
        mGoldenPropMarkList.Add(markIndex);
        point += prop.goldenPoint;
        gold += prop.goldenGold;
        return true;
    }

    /// <summary>
    /// Same once-per-lap dedupe as TrySetGoldenConfig, for AI action props, with no scoring.
    /// </summary>
    public bool TrySetAIActionProp(AIActionLogicModel ai)
    {
        int markIndex = ai.realMark;
        if (mAIActionPropMarkList.Contains(markIndex))
        {
            return false;
        }
        mAIActionPropMarkList.Add(markIndex);
        return true;
    }

    public bool TrySetForeverProp(PropLogicModel prop)
    {
        int markIndex = prop.realMark;
        if (mForeverExistPropMarkList.Contains(markIndex))  //已经记录过了
        {
            return false;
        }
        mForeverExistPropMarkList.Add(markIndex);
        return true;
    }
    /// <summary>
    /// Maps obstacle id to the number of times this car destroyed it; GetSyncState and SetSyncState
    /// carry it.
    /// </summary>
    JSONClass mDestroyObstacleRecord = new JSONClass();

    public void SetDestroyObstacle(JSONNode config, bool isCollide)
    {
        if (config["isObstacle"].AsInt > 0)
        {
            string id = config["id"].Value;
            // A missing id reads as empty here, so the first hit stores 1 and later hits add one.
            if (string.IsNullOrEmpty(mDestroyObstacleRecord[id]))
            {
                mDestroyObstacleRecord[id] = new JSONData(1);
            }
            else
            {
                int times = mDestroyObstacleRecord[id].AsInt;
                mDestroyObstacleRecord[id] = new JSONData(times + 1);
            }
            // The hit counter only rises when neither invincibility nor a shield charge was active
            // at the time of this call.
            if (isCollide && !mIsInvincible && mBlockCount <= 0)
            {
                collideObstacleCount++;
            }
        }
    }
    #endregion
    #endregion

    public string GetPlayerId()
    {
        return mAttribute.playerId;
    }

    public string GetPlayerName()
    {
        return mAttribute.playerName;
    }

    public JSONArray GetPropSkills()
    {
        return mAttribute.propSkillJson;
    }

    public int GetBlockCount()
    {
        return mBlockCount;
    }
    /// <summary>
    /// Strictly greater, so a car exactly on the line has not passed it.
    /// </summary>
    public bool IsPassFinishLine(float finishLine)
    {
        return mPosition.y > finishLine;
    }

    /// <summary>
    /// Refused while already airborne, stunned, jump-forbidden or dead. Starting a jump ends the
    /// speed-lean buff and sets the upward z speed from the rule. DoLogic then applies gravity
    /// until landing.
    /// </summary>
    public void Jump()
    {
        if (mIsJump || isStunState || isForbidJump || isDead)
        {
            return;
        }

        UnmountBuff(mAddSpeedSkillMark);

        var pvpRule = PVPMgrProvider.Get().GetMgr().GetPvpRule();
        mVelocity.z = pvpRule.GetJumpInitSpeed();
        mIsJump = true;

        EventNotificationCenter.GetInstance().Broadcast<string, bool>("PVP_effect_jump", GetPlayerId(), true);
    }

    /// <summary>
    /// Copies the physics result back into logic space, scaling body units by 10. Example: body
    /// position (1.5, 30) becomes x 15, y 300. The body is 2D, so z and z velocity are kept.
    /// Stunned cars skip this and keep their own values.
    /// </summary>
    public void PostFsStep()
    {
        if (isStunState)
        {
            return;
        }

        var tempZ = mPosition.z;
        Vector3 tempPos = FSHelper.FVector2ToVector3(mFSBody.Position * 10f);
        mPosition = tempPos;
        mPosition.z = tempZ;

        Vector3 tempVel = FSHelper.FVector2ToVector3(mFSBody.LinearVelocity * 10f);
        float tempVelZ = mVelocity.z;
        mVelocity = tempVel;
        mVelocity.z = tempVelZ;
    }

    /// <summary>
    /// Only acts when dead. It creates a fresh body in the current frame handler's world, because
    /// Dead only disables the old one. It also restores full hp and recomputes buff flags.
    /// </summary>
    public void Revival()
    {
        if (isDead)
        {
            isDead = false;
            mFSBody = FSWorldManager.GetInstance().CreateCarBody(PVPMgrProvider.Get().GetMgr().GetFrameHandler().GetFsWorld().world, this);
            mHp = mAttribute.maxHp;
            RefreshBuffState();
        }
    }

    /// <summary>
    /// The body is disabled, the prop speed addition is cleared and any jump is ended, so the car
    /// lies at z 0. The death turn time is recorded.
    /// </summary>
    public void Dead()
    {
        UnmountBuff(mAddSpeedSkillMark);
        isDead = true;
        mFSBody.Enabled = false;
        mSpeedConfigAddtion = 0;

        //每次死亡结算时削跳跃处理
        JumpFinish();
        deadTime = PVPMgrProvider.Get().GetMgr().GetCurTurnTime();
        deadCount++;
    }

    /// <summary>
    /// 论帧动画
    /// </summary>
    /// <param name="offsetTime"></param>
    public void Run(long offsetTime)
    {
        RefreshBuffState();
        mSpeedY = CarAttributeCalInBattle.GetInstance().CalSpeed(mSpeedY, offsetTime, mAllBuffEffectJson, mCarState.isFinishLine,
            isUnControl, mSpeedConfigAddtion, mAttribute, ref mSpeedConfigAddtionLast, ref mSpeedSkillAddtionLast);
        // Example: z speed 5 over a 40 ms frame raises z by 0.2.
        mPosition.z += mVelocity.z * offsetTime / 1000;
        // A positive targetZ acts as a height ceiling; otherwise z is only kept from going below
        // zero.
        if (mAttribute.targetZ > 0)
        {
            mPosition.z = Mathf.Min(mPosition.z, mAttribute.targetZ);
        }
        else
        {
            mPosition.z = Mathf.Max(mPosition.z, 0);
        }

        // Only the body's forward velocity is replaced, at logic/10; its lateral velocity stays as
        // the physics left it.
        FVector2 vel = mFSBody.LinearVelocity;
        vel.Y = mVelocity.y / 10f;
        mFSBody.LinearVelocity = vel;

        // Every Run call appends one entry to mLogsJson.
        JSONNode js = new JSONClass();
        js["lv"] = vel.ToString();
        mLogsJson.Add(js);

        mFSBody.Position = FSHelper.Vector3ToFVector2(position / 10);

        SpReply(offsetTime);
        SpeedSpExpend(offsetTime);
        // A near-zero forward speed ends the speed-lean buff.
        if (mSpeedY <= 0.01)  //到达下限时强制取消加速
        {
            UnmountBuff(mAddSpeedSkillMark);
        }
        //ai角色需要尽快将道具技能发掉
        if (mAttribute.isAICastSkill && IsAllowUseSkill())
        {
            if (!mAttribute.isReal || PlatformMetaData.Instance.isStandAlone)
            {
                AutoUseSkill();
            }
        }
    }

    /// <summary>
    /// Rebuilds the merged effect JSON from scratch on each call from mounted buffs, map area buffs
    /// and regions. It then derives the invincible, stun and no-jump flags. A negative 前进速度比 also
    /// clears the prop speed addition.
    /// </summary>
    void RefreshBuffState()
    {
        mAllBuffEffectJson = new JSONClass();
        if (mBuffs != null)
        {
            CarAttributeCalInBattle.GetInstance().MergeJson(mAllBuffEffectJson, mBuffs.AsObject, mAttribute.carType);
        }

        if (mAreaBuff != null)
        {
            CarAttributeCalInBattle.GetInstance().MergeJson(mAllBuffEffectJson, mAreaBuff.AsArray, mAttribute.carType);
        }

        if (mRegions != null)
        {
            CarAttributeCalInBattle.GetInstance().MergeJson(mAllBuffEffectJson, mRegions.AsArray, mAttribute.carType);
        }

        mIsInvincible = mAllBuffEffectJson["无敌"].AsInt > 0;
        isStunState = mAllBuffEffectJson["isStun"].AsInt > 0;
        isForbidJump = mAllBuffEffectJson["无法跳跃"].AsInt > 0;
        if (mAllBuffEffectJson["前进速度比"].AsInt < 0)
        {
            mSpeedConfigAddtion = 0;
        }

    }

    /// <summary>
    /// Adds 1 energy each time replySpTime seconds have accumulated, and none once past the finish.
    /// The timer resets to 0, dropping any overshoot. Example: replySpTime 2 with 40 ms frames
    /// gives one point per 50 frames.
    /// </summary>
    void SpReply(long offsetTime)
    {
        mSpReplyTimeRecord += offsetTime / 1000f;
        if (mSpReplyTimeRecord >= mAttribute.replySpTime && !mCarState.isFinishLine)
        {
            AddSp(1);
            mSpReplyTimeRecord = 0;
        }
    }

    /// <summary>
    /// While a speed-lean buff is active, removes 1 speed energy every mSpeedSpExpendTime seconds.
    /// The buff is removed once the pool reaches 0. With no such buff, both timers are reset.
    /// </summary>
    void SpeedSpExpend(long offsetTime)
    {
        if (string.IsNullOrEmpty(mAddSpeedSkillMark))
        {
            mSpeedSpExpendTimeRecord = 0;
            mSpeedSpExpendTime = 0;
            return;
        }
        mSpeedSpExpendTimeRecord += offsetTime / 1000f;
        if (mSpeedSpExpendTimeRecord >= mSpeedSpExpendTime)
        {
            AddSpeedSp(-1);
            mSpeedSpExpendTimeRecord = 0;
        }

        if (mSpeedSp <= 0)
        {
            UnmountBuff(mAddSpeedSkillMark);
        }
    }

    /// <summary>
    /// 移除相同类型，保证相同类型的buff最新的会顶替掉top的buff
    /// </summary>
    /// <param name="buffJson"></param>
    void RemoveSameTypeBuff(JSONNode buffJson)
    {
        int type = buffJson["type"].AsInt;
        for (int i = mBuffs.Count - 1; i >= 0; i--)
        {
            if (type == mBuffs[i]["type"].AsInt)
            {
                mBuffs.Remove(i);
                break;
            }
        }
    }

    //AI自动放技能
    void AutoUseSkill()
    {
        if (mCarState.isFinishLine)
        {
            return;
        }

        //尽快用完道具
        if (propSkillId != 0)
        {
            SetExrSkill(propSkillId);
        }

        if (Sp >= mAttribute.spSkillRequire)
        {
            SetExrSkill(mAttribute.curSkillId);
        }
    }

    /// <summary>
    /// Queue of pending skill ids; an id already queued is ignored.
    /// </summary>
    public void SetExrSkill(int skill)
    {
        if (mExrSkills.Contains(skill))
        {
            return;
        }
        mExrSkills.Add(skill);
    }

    /// <summary>
    /// Returns the queued ids and empties the queue, so each queued skill is handed out once.
    /// </summary>
    public List<int> GetExrSkill()
    {
        List<int> temp = new List<int>();
        temp.AddRange(mExrSkills);
        mExrSkills.Clear();
        return temp;
    }

    /// <summary>
    /// Body position, linear and angular velocity as strings, in physics units rather than logic
    /// units.
    /// </summary>
    public JSONNode ToBodyJson()
    {
        var json = new JSONClass();
        json["p"] = new JSONData(mFSBody.Position.ToString());
        json["v"] = new JSONData(mFSBody.LinearVelocity.ToString());
        json["av"] = new JSONData(mFSBody.AngularVelocity.ToString());
        return json;
    }

    /// <summary>
    /// 执行业务逻辑处理（动作编辑器作用在此处）  业内通用方法为lockStep/frameSync
    /// </summary>
    /// <param name="offsetTime"></param>
    public void DoLogic(long offsetTime)
    {
        if (mIsJump)
        {
            mVelocity.z -= mAttribute.gravity * offsetTime / 1000f;
            if (mPosition.z < 0.1 && mVelocity.z < 0)
            {
                JumpFinish();
            }
        }
    }

    /// <summary>
    /// Area buffs and regions last one logic frame; they must be set again during the frame to
    /// count in the next RefreshBuffState.
    /// </summary>
    public void StartLogicFrame()
    {
        mAreaBuff = new JSONArray();
        mRegions = new JSONArray();
    }

    /// <summary>
    /// 配尺buff
    /// </summary>
    /// <param name="buffMark"></param>
    /// <param name="buffJson"></param>
    public void MountBuff(string buffMark, JSONNode buffJson)
    {
        RemoveSameTypeBuff(buffJson);
        mBuffs[buffMark] = buffJson;
        if (buffJson["抵挡次数"].AsInt > 0)  //护盾类的特殊处理
        {
            mBlockCount = buffJson["抵挡次数"].AsInt;
            mBlockSkillMark = buffMark;
        }
        int skillId = buffJson["id"].AsInt;
        if (skillId == 12314)     //前倾1类
        {
            mAddSpeedSkillMark = buffMark;
            mSpeedSpExpendTime = 1f / ConfigManager.GetInstance().GetValueConfig()["前倾特殊能耗速度"].AsFloat;
        }
        else if (skillId == 12313)    //前倾2类
        {
            mAddSpeedSkillMark = buffMark;
            mSpeedSpExpendTime = 1f / ConfigManager.GetInstance().GetValueConfig()["前倾普通能耗速度"].AsFloat;
        }
    }

    /// <summary>
    /// Clears the shield or speed-lean mark when it matches, even if no such buff is mounted.
    /// Returns false when the mark is not in mBuffs.
    /// </summary>
    public bool UnmountBuff(string buffMark)
    {
        if (mBlockSkillMark == buffMark)
        {
            mBlockSkillMark = string.Empty;
            mBlockCount = 0;
        }
        if (mAddSpeedSkillMark == buffMark)
        {
            mAddSpeedSkillMark = string.Empty;
        }

        if (mBuffs[buffMark] == null)
        {
            return false;
        }
        mBuffs.Remove(buffMark);
        return true;
    }

    /// <summary>
    /// Starts a new lap: the per-lap prop dedupe lists are emptied and forward y returns to 0,
    /// keeping x and z.
    /// </summary>
    public void InitCircle()
    {
        mGoldenPropMarkList.Clear();
        mForeverExistPropMarkList.Clear();
        mAIActionPropMarkList.Clear();
        Vector3 temp = mPosition;
        temp.y = 0;
        mPosition = temp;
    }

    /// <summary>
    /// Keeps the fastest lap; zero or below means none recorded yet. Example: last mark 10000, now
    /// 42000 gives 32000, which replaces a stored 35000.
    /// </summary>
    public void RecordFastCircleTime()
    {
        long time = PVPMgrProvider.Get().GetMgr().GetCurTurnTime() - mStat.singleCircleLast;
        if (time < singleCircleTime || singleCircleTime <= 0)
        {
            singleCircleTime = time;
        }
        mStat.singleCircleLast = PVPMgrProvider.Get().GetMgr().GetCurTurnTime();
    }
    /// <summary>
    /// 逻辑结算
    /// </summary>
    public void PostLogic()
    {
        float xDirection = mAllBuffEffectJson["左右交换"].AsBool ? -1f : 1f;
        float tempSpeedXPercent = 1 + mAllBuffEffectJson["左右加速比"].AsFloat;
        tempSpeedXPercent = Mathf.Max(0, tempSpeedXPercent);
        float tempVelocityX = (xDirection * mSpeedX) * tempSpeedXPercent + mAllBuffEffectJson["左右速度"].AsFloat;
        mVelocity.x = tempVelocityX;
        mFSBody.LinearVelocity = FSHelper.Vector3ToFVector2((velocity / 10f));
    }

    /// <summary>
    /// 小车碰撞体大小暂定从配置获取
    /// 可扩展使用不同的配置
    /// </summary>
    /// <returns></returns>
    public Bounds GetBounds()
    {
        var size = ConfigManager.GetInstance().carSize;
        var center = ConfigManager.GetInstance().carCenter;
        center = displayPosition + center;
        var bounds = new Bounds(center, size);

        return bounds;
    }

    /// <summary>
    /// 加速度计算：（a-v0)/t,t为间隔时间
    ///    x=(V0+Vt)/2*t,  t为间隔时间,(V0+Vt)/2为加速度
    /// </summary>
    /// <param name="v0"></param>
    /// <param name="ve"></param>
    /// <param name="offsetTime"></param>
    /// <returns></returns>
    private float getDis(float v0, float ve, float offsetTime)
    {
        return (v0 + ve) / 2 * offsetTime;
    }

    public CarInfo CloneCar()
    {
        return new CarInfo(this);
    }

    /// <summary>
    /// Resets jump state and tells listeners the jump effect ended.
    /// </summary>
    private void JumpFinish()
    {
        mIsJump = false;
        mVelocity.z = 0;
        mPosition.z = 0;

        EventNotificationCenter.GetInstance().Broadcast<string, bool>("PVP_effect_jump", GetPlayerId(), false);
    }

    public bool IsAllowUseSkill()
    {
        return mAllBuffEffectJson["禁用技能"].AsInt == 0;
    }

    public bool IsImmunity()
    {
        return mIsInvincible;
    }

    public float GetMagnetRange()
    {
        return mAllBuffEffectJson["范围吸收"].AsFloat;
    }

    public float GetGoldenRage()
    {
        return mAllBuffEffectJson["范围点金"].AsFloat;
    }

    public int GetCarType()
    {
        return mAttribute.carType;
    }

    public int GetCarId()
    {
        return mAttribute.carId;
    }

    public JSONNode GetDestroyRecord()
    {
        return mDestroyObstacleRecord;
    }

    /// <summary>
    /// 保存状态用道具
    /// </summary>
    /// <returns></returns>
    public JSONNode ToJson()
    {
        JSONNode json = new JSONClass();
        json["id"] = mAttribute.playerId;
        json["vel"] = JsonUtility.GetVecJson(mVelocity);
        json["hp"] = new JSONData(mHp);
        json["pos"] = JsonUtility.GetVecJson(mPosition);
        json["configSpeedLast"] = new JSONData(mSpeedConfigAddtionLast);
        json["skillSpeedLast"] = new JSONData(mSpeedSkillAddtionLast);
        json["configSpeed"] = new JSONData(mSpeedConfigAddtion);
        json["circle"] = new JSONData(circleCount);
        json["dead"] = new JSONData(deadCount);
        return json;
    }
    #region  断连处理
    public Dictionary<int, JSONClass> skillCountInfo = new Dictionary<int, JSONClass>();
    List<int> mGoldenPropMarkList = new List<int>();
    List<int> mForeverExistPropMarkList = new List<int>();
    List<int> mAIActionPropMarkList = new List<int>();

    /// <summary>
    /// 转移断连玩家数据 需要的同步数据应该定义为属性不然粗出现用不到的地方
    /// </summary>
    /// <returns></returns>
    public JSONNode GetSyncState()
    {
        JSONNode json = ToJson();

        var skillJson = new JSONClass();
        foreach (var j in skillCountInfo.Keys)
        {
            skillJson[j.ToString()] = skillCountInfo[j];
        }
        json["skillCount"] = skillJson;

        var jsonArray = new JSONArray();
        foreach (var markIndex in mGoldenPropMarkList)
        {
            jsonArray.Add(new JSONData(markIndex));
        }
        json["goldenProp"] = jsonArray;

        var foreverJsonArray = new JSONArray();
        foreach (var markIndex in mForeverExistPropMarkList)
        {
            foreverJsonArray.Add(new JSONData(markIndex));
        }
        json["foreverProp"] = (JSONArray)foreverJsonArray.Clone();

        json["destroyRecord"] = (JSONClass)mDestroyObstacleRecord.Clone();

        json["isJump"] = new JSONData(mIsJump ? 1 : 0);
        json["sp"] = new JSONData(mSp);
        json["spReplyTimeRecord"] = new JSONData(mSpReplyTimeRecord);
        json["speedSp"] = new JSONData(mSpeedSp);
        json["speedExpendTimeRecord"] = new JSONData(mSpeedSpExpendTimeRecord);
        mStat.ToJson(json);

        mCarState.ToJson(json);

        json["blockCount"] = new JSONData(mBlockCount);
        json["blockMark"] = new JSONData(mBlockSkillMark);
        json["speedSkillMark"] = new JSONData(mAddSpeedSkillMark);
        json["comboCount"] = new JSONData(mComboCount);

        JSONClass buffArray = new JSONClass();
        for (int i = 0; i < mBuffs.Count; i++)
        {
            JSONClass info = mBuffs[mBuffs.GetKey(i)].AsObject;
            buffArray[mBuffs.GetKey(i)] = BuffInfo.GetBuffJson(info);
        }
        json["buff"] = buffArray;
        return json;
    }

    /// <summary>
    /// SetPlayerTrans runs first, so a Revival it triggers sees the old state flags, which are
    /// replaced below. Mark lists and skillCountInfo are added to rather than cleared. Skill keys
    /// are parsed back to int from the strings GetSyncState wrote.
    /// </summary>
    public void SetSyncState(JSONNode json)
    {
        SetPlayerTrans(json);
        mBuffs = json["buff"].AsObject;
        for (int i = 0; i < mBuffs.Count; i++)
        {
            string markIndex = mBuffs.GetKey(i);
            JSONClass buffJson = mBuffs[markIndex].AsObject;
            // Each buff is rebuilt from its serialized form before use.
            BuffInfo.RebuildBuff(buffJson);
        }
        mComboCount = json["comboCount"].AsInt;
        mAddSpeedSkillMark = json["speedSkillMark"].Value;
        mBlockSkillMark = json["blockMark"].Value;
        mBlockCount = json["blockCount"].AsInt;

        mStat = new CarStat(json);

        mCarState = new PVPCarState(json);
        mSpeedSpExpendTimeRecord = json["speedExpendTimeRecord"].AsFloat;
        mSpeedSp = json["speedSp"].AsInt;
        mSpReplyTimeRecord = json["spReplyTimeRecord"].AsFloat;
        mSp = json["sp"].AsInt;
        mIsJump = json["isJump"].AsInt > 0 ? true : false;

        mDestroyObstacleRecord = json["destroyRecord"].AsObject;

        JSONArray markArray = json["foreverProp"].AsArray;
        for (int i = 0; i < markArray.Count; i++)
        {
            mForeverExistPropMarkList.Add(markArray[i].AsInt);
        }
        markArray = json["goldenProp"].AsArray;
        for (int i = 0; i < markArray.Count; i++)
        {
            mGoldenPropMarkList.Add(markArray[i].AsInt);
        }

        JSONClass recordJson = json["skillCount"].AsObject;
        for (int i = 0; i < recordJson.Count; i++)
        {
            skillCountInfo[int.Parse(recordJson.GetKey(i))] = recordJson[i].AsObject;
        }
    }
    #endregion

    #region  数据

    PVPCarState mCarState = new PVPCarState();
    CarStat mStat = new CarStat();
    bool mIsInvincible;//无敌

    Vector3 mVelocity;

    Vector3 mPosition;

    CarBattleAttribute mAttribute = new CarBattleAttribute();

    PropLogicModel mNowTriggerProp = null;

    long mFinishTime;

    bool mIsJump;
    int mHp;

    float mSpReplyTimeRecord;
    int mSp;               //能量
    int mSpeedSp;          //前倾能量
    /// <summary>
    /// Holds the fractional part of speed energy not yet added to mSpeedSp.
    /// </summary>
    float mSpeedAddtionFloat;//浮点数 + 整数
    /// <summary>
    /// Seconds per point of speed energy drained while a speed-lean buff is active; set by
    /// MountBuff.
    /// </summary>
    float mSpeedSpExpendTime;
    float mSpeedSpExpendTimeRecord;
    int mBlockCount;       //鬼火抵消次数
    int mComboCount; //连击数

    float mSpeedConfigAddtion;      //道具添加的加速
    float mSpeedConfigAddtionLast;   //道具添加的前倾速度，到下个道具结束
    float mSpeedSkillAddtionLast;    //技能添加的速度

    string mBlockSkillMark = string.Empty;
    string mAddSpeedSkillMark = string.Empty;
    JSONArray mAreaBuff;   //地图区域的buff
    JSONArray mRegions; //区域

    int mCurPropSkillId;

    Body mFSBody;

    #endregion

    /// <summary>
    /// Mounted buffs keyed by mark; RefreshBuffState merges them into mAllBuffEffectJson.
    /// </summary>
    JSONClass mBuffs = new JSONClass();

    public JSONNode mLogsJson = new JSONArray();
    long mLimitTime;           //剩余局内时间
    bool mIsExitGame;          //是否离开游戏
    long mExitGameTime;        //记录离开游戏的时间
    float mLimitFinishLine;     //限制圈内的长度

    List<int> mExrSkills = new List<int>();

    /// <summary>
    /// Shared by all instances; it records the snapshot changes logged in SetPlayerTrans.
    /// </summary>
    static Logger seLogger = new Logger(new MyLogHandler("trans"));
}
