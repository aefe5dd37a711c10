/*
 * A projectile that moves straight along the stored y at constant speed. Each Update first
 * advances, then asks the FrameHandler for a car intersecting its bounds, passing the caster's
 * car. A hit ends the motion through Process. Past the distance limit, a looping motion wraps back
 * by one limit, while a non-looping one flies 200 further before ending with Process(null).
 */
using UnityEngine;
public class PVPSpeedMotion : PVPMotion
{
    protected float mSpeed;

    public PVPSpeedMotion(PVPMotion motion) : base(motion)
    {
        // The source must be a PVPSpeedMotion, or the cast throws.
        PVPSpeedMotion speedMotion = (PVPSpeedMotion) motion;
        mSpeed = speedMotion.mSpeed;
    }

    public PVPSpeedMotion(string id, Vector3 pos, IPVPLogicHandler collideHandler, string castCarId, float speed,
        float limitDistance, bool isLoop) : base(id, pos, collideHandler, castCarId, limitDistance, isLoop)
    {
        mSpeed = speed;
    }
    
    public override bool Update(long deltaTime)
    {
        Vector3 speed = new Vector3(0, mSpeed, 0);
        mPos += speed * GetSeconds(deltaTime);
        Bounds posBounds = GetBounds();
        FrameHandler frameHandler = PVPMgrProvider.Get().GetMgr().GetFrameHandler();
        CarInfo carInfo = frameHandler.GetInsectCar(posBounds, frameHandler.GetCarInfo(mCastCarId));
        if (carInfo != null)
        {
            Process(carInfo);
            return true;
        }
        else
        {
            if (mPos.y > mLimitDistance)
            {
                if (mIsLoop)
                {
                    // Wraps back by one limit, for example limit 100 and y 105 gives y 5.
                    float newY = mPos.y - mLimitDistance;
                    mPos.y = newY;
                }
                else if(mPos.y > mLimitDistance + 200)
                {
                    Process(null);
                    return true;
                }
            }
        }

        return false;
    }
}
