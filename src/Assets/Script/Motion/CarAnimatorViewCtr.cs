/*
 * Drives a car's Animator triggers for jump, stun and shock states, and turns the car's GameObject
 * around Y toward an angle taken from a speed input. SetAniState fires the trigger for the
 * requested state and resets the other triggers that share its jump or stun prefix. While stunned,
 * jump-group states are dropped, and turning only goes through at speed 0 so the car can
 * straighten. TurnStateAni clamps a target angle and restarts the DelayTurn coroutine, which steps
 * the current angle each frame and writes it into eulerAngles. Start fetches the Animator and the
 * turn settings from config, so other calls rely on it having run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 负责车的动画
/// </summary>
public class CarAnimatorViewCtr : MonoBehaviour
{
	/// <summary>
	/// Enum names are used directly as Animator trigger names; a name containing "stun" counts as a
	/// stun state, and any other name counts as a jump-group state, shock included.
	/// </summary>
	public enum CarAniState
    {
        none,
        jumpStart,
        jumpEnd,
        stunStart,
        stunEnd,
        shock,
    }

    private const string mJumpPre = "jump";
    private const string mStunPre = "stun";
    private const string mAniLayerSuf = "State";

	/// <summary>
	/// True from a stunStart until the next stunEnd or none.
	/// </summary>
	public bool isStunState
	{
		get
		{
			return mIsStun;
		}
	}
    void Start ()
    {
        mAni = GetComponent<Animator>();

        mTurnTargetObj = gameObject;
        // Config gives the speed-to-degrees ratio, the turning-speed ratio and the maximum angle;
        // non-positive values fall back to 0.1, 0.1 and 10 below.
        mTurnLimitRate = ConfigManager.GetInstance().GetValueConfig()["转向角度比"].AsFloat;
        mTurnLimitSpeedRate = ConfigManager.GetInstance().GetValueConfig()["转向速度比"].AsFloat;
        mTurnLimitRotation = ConfigManager.GetInstance().GetValueConfig()["转向最大角度"].AsFloat;
        if (mTurnLimitRate <= 0)
        {
            mTurnLimitRate = 0.1f;
        }
        if (mTurnLimitSpeedRate <= 0)
        {
            mTurnLimitSpeedRate = 0.1f;
        }
        if (mTurnLimitRotation <= 0)
        {
            mTurnLimitRotation = 10;
        }
    }
    Animator mAni;
    GameObject mTurnTargetObj;
    bool mIsStun;
    float mTurnLimitRate;
    float mTurnLimitSpeedRate;
    float mTurnLimitRotation;
    /// <summary>
    /// mTurnRotationtarget is the angle in degrees being turned toward; mTurnRotationNow is the
    /// angle currently applied on Y.
    /// </summary>
    float mTurnRotationtarget;
    float mTurnRotationNow;
    CarAniState mCurrentAniState;
    public void SetTurnAni(float speed)
    {
        // While stunned, only speed 0 with a non-zero current angle is passed on, so the car can
        // straighten out but not steer.
        if(mIsStun)
        {
            if(speed==0&&mTurnRotationNow!=0)
            {
                TurnStateAni(speed);
            }
            return;
        }
        TurnStateAni(speed);
    }

    public void SetAniState(CarAniState aniState)
    {
        // A repeated state is ignored, so the same trigger isn't fired twice.
        if(mCurrentAniState == aniState)
        {
            return;
        }
        if(!Enum.IsDefined(typeof(CarAniState),aniState))
        {
            return;
        }
        // none ends both groups: it fires jumpEnd and stunEnd, straightens the car and clears the
        // stun flag.
        if(aniState==CarAniState.none)
        {
            mCurrentAniState = aniState;
            mAni.SetTrigger(CarAniState.jumpEnd.ToString());
            mAni.SetTrigger(CarAniState.stunEnd.ToString());
            SetTurnAni(0);
            mIsStun = false;
            return;
        }
        string aniPre = null;
        string stateName = aniState.ToString();
        if(stateName.Contains(mStunPre))
        {
            aniPre = mStunPre;
        }
        else
        {
            aniPre = mJumpPre;
        }
        // While stunned, jump-group states, shock included, are dropped.
        if(mIsStun&&aniPre!=mStunPre)
        {
            return;
        }
        mCurrentAniState = aniState;
        // Entering either stun state also ends any jump and straightens the car.
        if (aniPre == mStunPre)
        {
            mAni.SetTrigger(CarAniState.jumpEnd.ToString());
            SetTurnAni(0);
            if (mCurrentAniState == CarAniState.stunStart)
            {
                mIsStun = true;
            }
            if(mCurrentAniState == CarAniState.stunEnd)
            {
                mIsStun = false;
            }
        }

        mAni.SetTrigger(stateName);
        // Resets every other trigger with the same prefix so a pending one can't fire later. For
        // stunStart this resets stunEnd; for shock it resets jumpStart and jumpEnd.
        foreach (string oBoj in Enum.GetNames(typeof(CarAniState)))
        {
            
            if (oBoj == stateName)
            {
                continue;
            }
            if (oBoj.Contains(aniPre))
            {
                mAni.ResetTrigger(oBoj);
            }
        }
    }

    void TurnStateAni(float speed)
    {
        // Example: speed 50 at rate 0.1 gives 5 degrees; with a maximum of 10, speed 200 gives 20,
        // which is clamped to 10.
        float newtargetRotation = speed * mTurnLimitRate;
        if (newtargetRotation < -mTurnLimitRotation)
        {
            newtargetRotation = -mTurnLimitRotation;
        }
        else if(newtargetRotation>mTurnLimitRotation)
        {
            newtargetRotation = mTurnLimitRotation;
        }
        // The turn only restarts when the target moves by more than 1 degree, so small jitter in
        // speed doesn't keep restarting it.
        if(Mathf.Abs(mTurnRotationtarget-newtargetRotation)>1)
        {
            mTurnRotationtarget = newtargetRotation;
            // Stops any running DelayTurn, along with any other coroutine on this component,
            // before the new one starts.
            StopAllCoroutines();
            StartCoroutine(DelayTurn(speed));
        }

    }
    IEnumerator DelayTurn(float speed)
    {
        // The step is fixed once, from the gap and the first frame's deltaTime. Example: a gap of
        // 10, rate 0.1 and deltaTime 0.02 give 0.02 degrees per frame. Its sign matches the
        // direction of the gap.
        float turnSpeed = (mTurnRotationtarget - mTurnRotationNow) * mTurnLimitSpeedRate * Time.deltaTime;
        if(mTurnRotationNow<mTurnRotationtarget)
        {
            while(mTurnRotationNow<mTurnRotationtarget)
            {
                yield return 1;
                mTurnRotationNow+= turnSpeed;
                mTurnTargetObj.transform.eulerAngles = new Vector3(0, mTurnRotationNow, 0);
            }
        }
        else
        {
            while (mTurnRotationNow > mTurnRotationtarget)
            {
                yield return 1;
                mTurnRotationNow += turnSpeed;
                mTurnTargetObj.transform.eulerAngles = new Vector3(0, mTurnRotationNow, 0);
            }
        }
        // Snaps to the exact target, since the last step can overshoot it.
        mTurnRotationNow = mTurnRotationtarget;
        mTurnTargetObj.transform.eulerAngles = new Vector3(0, mTurnRotationNow, 0);
    }
}
