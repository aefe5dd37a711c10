/*
 * A schedule runs its handler's DoLogic once a frame-aligned target time has passed. Optionally it
 * runs early when its car is dead. The frame handler calls Cycle every frame; true means the logic
 * has run. While Cycle returns false, delaTime holds the remaining time. The lock-position variant
 * also carries a fixed position.
 */
using UnityEngine;

public class PVPSchedule
{
    protected IPVPLogicHandler mFinishHandler;
    protected string mId;
    protected long mTargetTime;
    protected long mDelaTime;
    protected string mCarId;
    protected SimpleJSON.JSONNode mData;
    protected bool mIsDestroyWithCarDead;

    public PVPSchedule(string id, long targetTime, string carId, IPVPLogicHandler finishHandler, bool isDestroyWithCarDead = false)
    {
        mId = id;
        long netFrameTime = ConfigManager.GetInstance().NetFrameTime;
        // Rounds the target up to a multiple of the net frame time, and exact multiples stay
        // unchanged. With a frame time of 66, 100 becomes 132 and 132 stays 132. A target of 0
        // becomes 66, because (0 - 1) / 66 truncates to 0.
        long i = (targetTime - 1) / netFrameTime;
        i++;
        mTargetTime = i * netFrameTime;
        mCarId = carId;
        mFinishHandler = finishHandler;
        mIsDestroyWithCarDead = isDestroyWithCarDead;
    }

    public long delaTime
    {
        get { return mDelaTime; }
    }

    public void SetData(SimpleJSON.JSONNode data)
    {
        mData = data;
    }

    public string GetId()
    {
        return mId;
    }

    public virtual bool Cycle()
    {
        FrameHandler fh = PVPMgrProvider.Get().GetMgr().GetFrameHandler();
        // If enabled, the death of the bound car runs the logic at once, whatever the time.
        if (mIsDestroyWithCarDead && fh.GetCarInfo(mCarId).isDead)
        {
            mDelaTime = 0;
            Process();
            return true;
        }
        long opTime = fh.GetOpTime();
        // Strictly greater, so the logic runs on the first op time after the target, not on the
        // target itself.
        if (opTime > mTargetTime)
        {
            mDelaTime = 0;
            Process();
            return true;
        }
        mDelaTime = mTargetTime - opTime;
        return false;
    }

    public virtual void Process()
    {
        mFinishHandler.DoLogic();
    }

    public long GetTargetTime()
    {
        return mTargetTime;
    }
}

public class PVPScheduletLockPosition : PVPSchedule
{
    protected Vector3 mPosition;
    public PVPScheduletLockPosition(string id, long targetTime, string carId, Vector3 lockPos, IPVPLogicHandler finishHandler)
        : base(id, targetTime, carId, finishHandler, false)
    {
        mPosition = lockPos;
    }

    public Vector3 position
    {
        get
        {
            // Returns the stored point with y and z swapped.
            return new Vector3(mPosition.x, mPosition.z, mPosition.y);
        }
    }
}
