/*
 * Three motion types advance once per Update(deltaTime) and return true once they have called
 * Process, and false while they are still waiting. The wait-collide motion stays in place and
 * tests its box against every car's bounds; the casting car is skipped until 3000 units of
 * accumulated delta time have passed. The gear motion processes on its first update. The boss
 * motion follows its mother car until its wait time runs out, then flies straight at the boss and
 * processes when its box overlaps the boss's bounds. Each type has a copy constructor that casts
 * the source to its own type and copies its fields.
 */
using UnityEngine;

public class PVPWaitcollideMotion : PVPMotion
{
    private Vector3 mBoundsSize;
    private long mProtectTime;

    /// <summary>
    /// The source must be a PVPWaitcollideMotion. Copying mProtectTime means the copy keeps the
    /// caster's grace period at the point it had already reached.
    /// </summary>
    public PVPWaitcollideMotion(PVPMotion motion) : base(motion)
    {
        PVPWaitcollideMotion pVPWaitcollideMotion = motion as PVPWaitcollideMotion;
        mBoundsSize = pVPWaitcollideMotion.mBoundsSize;
        mProtectTime = pVPWaitcollideMotion.mProtectTime;
    }

    public PVPWaitcollideMotion(string id, Vector3 pos, IPVPLogicHandler collideHandler, string castCarId, float limitDistance, bool isLoop)
        : base(id, pos, collideHandler, castCarId, limitDistance, isLoop)
    {
        // z is cleared, so the collision box always sits at depth 0.
        mPos.z = 0f;
        mBoundsSize = JsonUtility.GetVecFromStr(ConfigManager.GetInstance().GetValueConfig()["waitColliderPropSize"]);
        // If the configured size parses to a zero vector, the general skill size from config is
        // used instead.
        if (mBoundsSize == Vector3.zero)
        {
            mBoundsSize = ConfigManager.GetInstance().skillSize;
        }
        // In loop mode the start point is wrapped back by one lap, and only once. For example,
        // with limit 1000 a y of 1300 becomes 300, while 2300 would become 1300.
        if (mIsLoop && mPos.y > mLimitDistance)
        {
            mPos.y -= mLimitDistance;
        }
    }

    public override bool Update(long deltaTime)
    {
        // Time keeps accumulating on every call and drives the caster's grace period below.
        mProtectTime += deltaTime;
        FrameHandler fh = PVPMgrProvider.Get().GetMgr().GetFrameHandler();
        foreach (CarInfo info in fh.GetCarInfos())
        {
            if (info.GetPlayerId() == mCastCarId)
            {
                // For the first 3000 units of accumulated time the caster cannot trigger its own
                // motion. All other cars are checked from the start.
                if (mProtectTime < 3000)
                {
                    continue;
                }
            }
            Bounds cb = info.GetBounds();
            Bounds tb = GetBounds();
            // Only the first overlapping car, in GetCarInfos order, is processed, and the motion
            // finishes right away.
            if (cb.Intersects(tb))
            {
                Process(info);
                return true;
            }

        }
        return false;
    }

    private Bounds GetBounds()
    {
        // The box is centred on the base position property and takes the size fixed in the
        // constructor.
        return new Bounds()
        {
            center = position,
            size = mBoundsSize
        };
    }
}

public class PVEGearMotion : PVPMotion
{
    public PVEGearMotion(PVPMotion motion) : base(motion)
    {
        PVEGearMotion pVEGearMotion = (PVEGearMotion)motion;
    }

    public PVEGearMotion(string id, Vector3 pos, IPVPLogicHandler collideHandler, string castCarId, float limitDistance, bool isLoop)
        : base(id, pos, collideHandler, castCarId, limitDistance, isLoop) { }

    public override bool Update(long deltaTime)
    {
        // There is no movement or condition, so the motion fires and finishes on its first update.
        Process();
        return true;
    }
}

public class PVETargetBossMotion : PVPMotion
{
    protected float mSpeed;
    /// <summary>
    /// Seconds already spent attached to the mother car, compared against mWaitTime.
    /// </summary>
    private float mNowTime;
    private const float sOriSpeed = 55f;
    private float mInitSpeed = sOriSpeed;
    /// <summary>
    /// Id of the car whose position the motion copies during the wait phase; the constructor sets
    /// it from castCarId.
    /// </summary>
    private string mMotherId = "0";
    private float mWaitTime;
    public PVETargetBossMotion(PVPMotion motion) : base(motion)
    {
        PVETargetBossMotion lastLineMotion = (PVETargetBossMotion)motion;
        mSpeed = lastLineMotion.mSpeed;
        mPos = lastLineMotion.mPos;
        mId = lastLineMotion.mId;
        mNowTime = lastLineMotion.mNowTime;
        mMotherId = lastLineMotion.mMotherId;
        mWaitTime = lastLineMotion.mWaitTime;
    }

    public PVETargetBossMotion(string id, Vector3 pos, IPVPLogicHandler collideHandler, float speed, string castCarId, float limitDistance, bool isLoop,float waitTime)
        : base(id, pos, collideHandler, castCarId, limitDistance, isLoop)
    {
        mNowTime = 0f;
        mId = id;
        mSpeed = speed;
        mMotherId = castCarId;
        mWaitTime = waitTime;
    }

    public override bool Update(long deltaTime)
    {
        FrameHandler fh = PVPMgrProvider.Get().GetMgr().GetFrameHandler();
        CarInfo motherInfo = fh.GetCarInfo(mMotherId);
        BossInfo boss = fh.GetBossInfo();

        Vector3 targetPos = boss.position;
        // The direction is taken from the position before this frame's step. During the wait phase
        // it therefore points from the mother car toward the boss.
        Vector3 lineVec = targetPos - mPos;

        lineVec.Normalize();

        Vector3 speedVec = lineVec * mSpeed * GetSeconds(deltaTime);
        // While waiting, the motion snaps to the mother car and the computed step is thrown away.
        // Movement starts on the first update after mNowTime reaches mWaitTime.
        if (mNowTime < mWaitTime)
        {
            mPos = motherInfo.position;
            mNowTime += GetSeconds(deltaTime);
        }
        else
        {
            mPos += speedVec;
        }
        
        // Once y passes the boss's y, the position snaps onto the boss so the motion cannot fly
        // beyond it. This also makes the overlap test below succeed.
        if (mPos.y > targetPos.y)
        {
            mPos = targetPos;
        }

        Bounds wb = boss.GetBounds();
        Bounds tb = GetBounds();

        if (wb.Intersects(tb))
        {
                Process();

            return true;

        }

        return false;
    }
}
