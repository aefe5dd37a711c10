/*
 * A homing projectile that steers toward a target car each Update. If the target is dead and the
 * motion is set to die with it, the motion ends at once. Otherwise it moves at constant speed
 * toward the target, with loop handling and overshoot clamping. It ends with Process when its
 * bounds touch the target's bounds.
 */
using UnityEngine;

public class PVPTargetMotion : PVPMotion
{
    protected string mTargetCarId;
    protected float mSpeed;
    protected bool mIsDestroyWhenCarDead;

    public PVPTargetMotion(PVPMotion motion) : base(motion)
    {
        // The source must be a PVPTargetMotion, or the cast throws.
        var targetMotion = (PVPTargetMotion) motion;
        mTargetCarId = targetMotion.mTargetCarId;
        mSpeed = targetMotion.mSpeed;
        mIsDestroyWhenCarDead = targetMotion.mIsDestroyWhenCarDead;
    }
    
    public PVPTargetMotion(string id, Vector3 pos, IPVPLogicHandler collideHandler, string castCarId, float speed,
        string targetCarId, bool isDestroyWhenCarDead, float limitDistance, bool isLoop) : base(id, pos,
        collideHandler, castCarId, limitDistance, isLoop)
    {
        mTargetCarId = targetCarId;
        mSpeed = speed;
        mIsDestroyWhenCarDead = isDestroyWhenCarDead;
    }

    public override bool Update(long deltaTime)
    {
        FrameHandler frameHandler = PVPMgrProvider.Get().GetMgr().GetFrameHandler();
        CarInfo targetCarInfo = frameHandler.GetCarInfo(mTargetCarId);
        if (targetCarInfo.isDead && mIsDestroyWhenCarDead)
        {
            Process(targetCarInfo);
            return true;
        }

        Vector3 targetPos = targetCarInfo.position;
        // Looping and ahead of the target: past the limit, the projectile wraps back by one limit.
        // Otherwise it aims one limit ahead of the target, for example limit 100, target y 30 and
        // projectile y 60 gives an aim point at y 130.
        if(mPos.y > targetPos.y && mIsLoop)
        {
            if (mPos.y > mLimitDistance)
            {
                mPos.y -= mLimitDistance;
            }
            else
            {
                targetPos.y += mLimitDistance;    
            }
        }

        Vector3 speedDir = targetPos - mPos;
        speedDir.Normalize();
        Vector3 offsetPos = speedDir * mSpeed * GetSeconds(deltaTime);
        mPos += offsetPos;

        // An overshoot in y snaps the projectile onto the aim point, which may be the shifted one.
        if (mPos.y > targetPos.y)
        {
            mPos = targetPos;
        }

        Bounds targetBounds = targetCarInfo.GetBounds();
        Bounds posBounds = GetBounds();
        if (targetBounds.Intersects(posBounds))
        {
            Process(targetCarInfo);
            return true;
        }
        
        return false;
    }
}
