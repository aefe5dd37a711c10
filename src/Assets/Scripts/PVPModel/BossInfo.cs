/*
 * Holds a boss's simulation state: HP, position and a four-step animation state, plus attack
 * settings read from config. Run keeps the boss a fixed distance ahead on y and sways it on x.
 * Injure lowers HP and raises isHit for BossController to consume. CloneBoss copies only HP,
 * position, state, and the dead, swing and direction flags.
 */
using UnityEngine;

public class BossInfo
{
    private int mHp;
    private int mMaxHp;
    private int mAttackType;
    private Vector3 mVelocity;
    private Vector3 mPosition;
    private Vector3 mRealPosition;//服务器测试参数，表示boss真实位置
    private FarseerPhysics.Dynamics.Body mFSBody;
    private float swingSpeed = 0.1f;//摇摆速度 
    private bool mIsLeft;
    private float mBossDistance = 40;
    private float mMaxX = 5;
    private float mMinX = -5;
    private CarBattleAttribute mAttribute = new CarBattleAttribute();
    private float mAttackInterval;
    public bool isCanSwing;
    private int mAttackNum;//攻击波数量
    private BossState mState;
    public bool isDead;
    public bool isHit;

    public BossInfo(SimpleJSON.JSONNode bossConfig)
    {
        mHp = bossConfig["HP"].AsInt;
        mMaxHp = bossConfig["HP"].AsInt;
        mAttackNum = bossConfig["Attacknum"].AsInt;
        // ShooterInterval is read as an integer, then stored as a float.
        mAttackInterval = bossConfig["ShooterInterval"].AsInt;
    }
    public BossInfo(BossInfo bossInfo)
    {
        mHp = bossInfo.hp;
        position = bossInfo.position;
        mState = bossInfo.mState;
        isDead = bossInfo.isDead;
        isCanSwing = bossInfo.isCanSwing;
        mIsLeft = bossInfo.mIsLeft;
    }
    public Vector3 position
    {
        get { return mPosition; }
        set { mPosition = value; }
    }
    public Vector3 displayPosition
    {
        // Swaps y and z into view coordinates.
        get { return new Vector3(mPosition.x, mPosition.z, mPosition.y); }
    }

    public  BossInfo CloneBoss()
    {
        return new BossInfo(this);
    }

    public int hp {
        get { return mHp; }
    }

    public int Injure(int hpVar)
    {
        mHp -= hpVar;
        isHit = true;
        return mHp;
    }
    /// <summary>
    /// Moves None to Start to Attack and back to None on each call, with Dead taking over whenever
    /// HP is 0 or less. Returns the state's name for use as an animator trigger.
    /// </summary>
    public string BossStateChange()
    {
        if (mHp <= 0)
        {
            mState = BossState.Dead;
        }
        else if (mState == BossState.None)
        {
            mState = BossState.Start;
        }
        else if (mState == BossState.Start)
        {
            mState = BossState.Attack;
        }
        else
        {
            mState = BossState.None;
        }
        return mState.ToString();
    }
    public void Run(Vector3 pos)
    {
        // Keeps the boss 40 units beyond pos on y.
        mPosition.y = pos.y + mBossDistance;
        if(isCanSwing)
        {
            Swing();
        }
    }

    public Bounds GetBounds()
    {
        // A 1 by 3 by 1 box at the display position, offset by the configured boss center.
        Vector3 TempVector = new Vector3(1, 3, 1);
        Vector3 temp = ConfigManager.GetInstance().bossCenter;
        temp = displayPosition + temp;
        Bounds mBounds = new Bounds(temp, TempVector);
        return mBounds;
    }

    /// <summary>
    /// Moves 0.1 per call and turns around past 5 or -5; mIsLeft true means moving toward +x. From
    /// x 5.05 it flips direction and steps to 4.95.
    /// </summary>
    public void Swing()
    {
        if (mPosition.x > mMaxX)
        {
            mIsLeft = false;
        }
        else if (mPosition.x < mMinX)
        {
            mIsLeft = true;
        }
        if(mIsLeft)
        {
            mPosition.x += swingSpeed;
        }
        else if(!mIsLeft)
        {
            mPosition.x -= swingSpeed;
        }
    }

    public int GetAttackNum()
    {
        return mAttackNum;
    }
    public float GetAttackInterval()
    {
        return mAttackInterval;
    }
    public void ReLive()
    {
        // Restores only HP, back to the config maximum.
        mHp = mMaxHp;
    }

}
