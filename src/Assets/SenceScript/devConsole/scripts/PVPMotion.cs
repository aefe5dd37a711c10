/*
 * Base class for skill projectiles in the simulation. It holds the id, position, caster, distance
 * limit and loop flag. Subclasses override Update, advancing by elapsed time and returning true
 * when the motion has ended. Process hands the hit car, or null, to the collide handler. The copy
 * constructor supports cloning motions along with a FrameHandler.
 */
using UnityEngine;

public class PVPMotion
{     
    protected IPVPLogicHandler mCollideHandler;
    protected string mId;
    protected Vector3 mPos;//服务器提供的是xz坐标，需要将Y值赋给Z值
    protected string mCastCarId;
    protected float mLimitDistance;
    protected bool mIsLoop;
    
    public PVPMotion(PVPMotion motion)
    {
        mId = motion.mId;
        mPos = new Vector3(motion.mPos.x, motion.mPos.y, motion.mPos.z);
        mCollideHandler = motion.mCollideHandler;
        mCastCarId = motion.mCastCarId;
        mLimitDistance = motion.mLimitDistance;
        mIsLoop = motion.mIsLoop;
    }
    
    public PVPMotion(string id, Vector3 pos, IPVPLogicHandler collideHandler, string castCarId, float limitDistance,
        bool isLoop)
    {
        mId = id;
        mPos = pos;
        mCollideHandler = collideHandler;
        mCastCarId = castCarId;
        mLimitDistance = limitDistance;
        mIsLoop = isLoop;
    }

    public string GetId()
    {
        return mId;
    }
    
    /// <summary>
    /// The base motion never moves and never ends.
    /// </summary>
    public virtual bool Update(long deltaTime)
    {
        return false;
    }

    protected virtual void Process(CarInfo carInfo = null)
    {
        mCollideHandler.DoLogic(carInfo);   
    }

    /// <summary>
    /// Swaps y and z back, for example a stored (1, 50, 0) reads as (1, 0, 50).
    /// </summary>
    public Vector3 position
    {
        get{return new Vector3(mPos.x, mPos.z, mPos.y);}
    }

    protected Bounds GetBounds()
    {
        return new Bounds()
        {
            center = position,
            size = ConfigManager.GetInstance().skillSize
        };
    }

    /// <summary>
    /// Elapsed time is treated as milliseconds, for example 250 gives 0.25.
    /// </summary>
    protected float GetSeconds(long deltaTime)
    {
        return deltaTime / 1000.0f;
    }

}
