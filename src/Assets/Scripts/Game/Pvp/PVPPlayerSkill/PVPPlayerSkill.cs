/*
 * Plays a car's stun animation and hosts small skill-effect components. CarStunViewCtr plays a
 * start animation and switches to an end animation once elapsed time reaches the stun length minus
 * a configured end-animation length. It then stops the animation and removes itself; a repeat call
 * while it is running can only extend the time. Each PVPSkillItemPlayer subclass performs one
 * action in Execute (clip, trigger, camera shake, spawned effect), run from OnEnable only after
 * isStart is set. PVPLightSignPlayer plays a light effect on Start when it is flagged as the local
 * player's.
 */
using UnityEngine;
using UnityEngine.Events;

public class CarStunViewCtr : MonoBehaviour {
    public enum State
    {
        none=0,
        start,
        end,
        destroy
        
    }
    /// <summary>
    /// Stays none until the first SetAnimator or SetAnimation call; Update then moves between start
    /// and end until destroy, which removes the component.
    /// </summary>
    State mState = State.none;
    /// <summary>
    /// Seconds since the stun last (re)started: Update adds Time.deltaTime each frame and SetTime
    /// resets it to 0.
    /// </summary>
    float mStillTime = 0f;
    /// <summary>
    /// Total stun length in seconds, measured from mStillTime 0.
    /// </summary>
    float mRemainTime;
    /// <summary>
    /// Read from config on every switch to start; the end animation begins this many seconds before
    /// mRemainTime.
    /// </summary>
    float mEndAniTime = 0f;
    Animator mAnimator = null;
    string mStartKey;
    string mEndKey;
    Animation mAnimation = null;
    AnimationClip mStartClip;
    AnimationClip mEndClip;

    //是否可以设置
    bool mIsCanSet {
        // True only before an animation source is assigned, so the first Set call configures and
        // starts, and later calls only go to SetTime.
        get {
            if (mAnimation == null && mAnimator == null){
                return true;
            }
            return false;
        }
    }

    public void SetAnimator(Animator ani,string startKey,string endKey,float stillTime)
    {
        if (mIsCanSet)
        {
            mAnimator = ani;
            mEndKey = endKey;
            mStartKey = startKey;
            mRemainTime = stillTime;
            SetState(State.start);
        }
        else
        {
            // Already running: the new Animator and keys are ignored and only the duration may
            // grow.
            SetTime(stillTime);
        }

    }

    public void SetAnimation(Animation ani, AnimationClip startAni, AnimationClip endAni, float stillTime)
    {
        if (mIsCanSet) {
            mAnimation = ani;
            mStartClip = startAni;
            mEndClip = endAni;
            mRemainTime = stillTime;
            SetState(State.start);
        } else {
            SetTime(stillTime);
        }
    }

    private void SetTime(float stillTime)
    {
        // Compares the new duration with the time still left. Example: mRemainTime 3 and
        // mStillTime 2 leave 1 second; stillTime 2 exceeds it, so the clock restarts at 0 with 2
        // seconds, while stillTime 0.5 changes nothing.
        if (stillTime > mRemainTime - mStillTime)
        {
            mRemainTime = stillTime;
            mStillTime = 0;
        }
    }
    private void SetState(State state)
    {
        mState = state;
        if (state == State.start)
        {
            //播放开始动画
            mEndAniTime = ConfigManager.GetInstance().GetValueConfig()["carStunAniEndTime"].AsFloat;
            if (mAnimation != null) {
                mAnimation.Stop();
                mAnimation.clip = mStartClip;
                mAnimation.Play();
            } else {
                // Toggling enabled restarts the Animator, and clearing the end trigger keeps a
                // pending end transition from firing over the new start.
                mAnimator.enabled = false;
                mAnimator.enabled = true;
                mAnimator.ResetTrigger(mEndKey);
                mAnimator.SetTrigger(mStartKey);
            }
            
        }
        if (state == State.end)
        {
            //播放结束动画
            if (mAnimation != null) {
                mAnimation.Stop();
                mAnimation.clip = mEndClip;
                mAnimation.Play();
            } else {
                mAnimator.ResetTrigger(mStartKey);
                mAnimator.SetTrigger(mEndKey);
            }
            
        }
        if (state == State.destroy)
        {
            // Teardown stops the clip or disables the Animator before the component removes
            // itself, so the stun visuals are not left playing.
            if (mAnimation != null) {
                mAnimation.Stop();
                mAnimation.clip = null;
            } else {
                mAnimator.ResetTrigger(mEndKey);
                mAnimator.StopPlayback();
                mAnimator.enabled = false;
            }
            
            //销毁本脚本
            Destroy(this);
        }
    }

    void Update()
    {
        // Nothing runs before the first Set call or after destroy.
        if (mState != State.none && mState != State.destroy)
        {
            // Going from end back to start happens only when SetTime reset mStillTime during the
            // end phase. Example: mRemainTime 3 and mEndAniTime 0.5 give start until 2.5 s, end
            // from 2.5 s, and destroy at 3.1 s.
            if(mStillTime < mRemainTime - mEndAniTime && mState == State.end)
            {
                SetState(State.start);
            }
            else if(mStillTime >= mRemainTime - mEndAniTime && mState == State.start)
            {
                SetState(State.end);
            }else if(mStillTime >= mRemainTime + 0.1f)
            {
                SetState(State.destroy);
            }
            mStillTime += Time.deltaTime;
        }
        
    }
}






//播放动画
public class PVPAnimClipPlayer : PVPSkillItemPlayer
{
    public GameObject target;
    public AnimationClip animClip;


    /// <summary>
    /// Registers the clip on target's Animation under its own name, then rewinds it so each enable
    /// replays from the first frame; target must carry an Animation.
    /// </summary>
    protected override void Execute()
    {
        Animation ani = target.GetComponent<Animation>();
        ani.AddClip(animClip, animClip.name);
        ani.Rewind(animClip.name);
        ani.Play(animClip.name);
    }


}



//animator 播放Trigger
public class PVPAnimTriggerPlayer : PVPSkillItemPlayer
{

    public Animator animator;


    public string triggerName;


    protected override void Execute()
    {
        animator.SetTrigger(triggerName);
    }

}


//摄像机抖动
public class PVPCameraShakePlayer : PVPSkillItemPlayer
{
    public bool isUIShake=false;
    public float shakeDecay = 0.002F;
    public float coefShakeIntensity = 0.04f;

    protected override void Execute()
    {
        // Inspector values are in small units and are scaled by 1000; the defaults pass decay 2
        // and intensity 40 to CameraShakeMrg.
        CameraShakeMrg.sInstance.Execute(shakeDecay*1000, coefShakeIntensity*1000,isUIShake);
    }


}


//播放effect
public class PVPEffectItemPlayer : PVPSkillItemPlayer
{
    public GameObject effectObj;

    public GameObject mountObj;

    [SerializeField]
    public SkillPlayerMountPos mountPos = SkillPlayerMountPos.away远方;

    /// <summary>
    /// Spawns a copy of effectObj attached to mountObj each time the component is enabled with
    /// isStart set.
    /// </summary>
    protected override void Execute()
    {
        Tools.createGameObjectTr(effectObj, mountObj);
    }


}

public class PVPLightSignPlayer : MonoBehaviour {
    public EntityCarEffectType lightSignEffectType;

    public bool isMyEffect = false;

    public int lightCount = 1;

    /// <summary>
    /// Only the copy marked as the local player's lights up. Create sets isMyEffect right after
    /// Instantiate, and Unity runs Start later, so the flag is already in place here.
    /// </summary>
    public void Start() {

        if (isMyEffect) {
            CarFrame.GetInstance().GetLightCtr().PlayEffect(lightSignEffectType, lightCount);

        }
    }
}





//播放skill的单个组件
public class PVPSkillItemPlayer : MonoBehaviour
{
   /// <summary>
   /// False on prefabs, so being enabled when spawned does nothing; PVPSkillPlayer.ExecuteStart
   /// deactivates the object and sets this, so Execute fires on its next activation.
   /// </summary>
   public bool isStart = false;

    [HideInInspector]
    public bool isOpendSound = true;//是否开启音效

    /// <summary>
    /// Runs Execute on every enable once isStart is true, so each reactivation repeats the action.
    /// </summary>
    private void OnEnable()
    {

        if (!isStart)
        {
            return;
        }

        Execute();
    }

    void Update()
    {
       
    }

    /// <summary>
    /// Hook overridden by each item type; the base does nothing.
    /// </summary>
    protected virtual void Execute()
    {

    }



}
