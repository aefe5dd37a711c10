/*
 * Drives the locally controlled PvP car. It reads joystick or accelerometer tilt, sends steering
 * and sample events to the PvP manager, and decides the sprint, jump and speed-skill triggers.
 * CreateCar instantiates the prefab and runs both Init overloads; UpdateControl and UpdateFrame
 * are per-frame entry points called from outside. Touch and countdown events arrive through
 * EventNotificationCenter and decide whether the start sprint is allowed, and ShootOnStart acts on
 * that once when the run begins. UpdateFrame keeps one area effect per active area buff and picks
 * the engine sound band from the current speed.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 挂在玩家控制小车上
/// </summary>
public class PlayerCarController : CarController {
    
    /// <summary>
    /// 添加速度技能时的回调
    /// </summary>
    public SystemDelegate.BoolDelegate onAddSpeedDel;
    

    public EasyJoystick joystick;

   
    /// <summary>
    /// Count of sample events sent. Until the buffer is full, it is also the slot in mAngleRecord
    /// written each frame.
    /// </summary>
    private int mSampleTurn = 0;//当前采样的次数

    private CarEngineAudioCtr mEngineAudioCtr;

    /// <summary>
    /// 是否是实体车车
    /// </summary>
    private bool mIsEntity;
    /// <summary>
    /// 是否可以冲刺
    /// </summary>
    private bool mIsCanShoot;

    /// <summary>
    /// True only after a touch landed inside the sprint window during the countdown.
    /// </summary>
    public bool canShoot
    {
        get
        {
            return mIsCanShoot;
        }
    }

    /// <summary>
    /// 方向控制组件
    /// </summary>
    private CarDirCtrl mDirCtrl;
    /// <summary>
    /// 是否已经下过按键
    /// </summary>
    private bool mIsTouched;

    public bool isTouched
    {
        get
        {
            return mIsTouched;
        }
    }

    //主相机
    public Camera gameCamera;

    //插值帧数，用来计算插值，在发送采样点时候计算，可能导致存在误差
    private int mIntervalTime;

    //记录角度的数组
    private float[] mAngleRecord;
    //角度差
    private int mAngleDifference;

    //速度技能释放最小值
    private int mSpeedSpUseLimit;

    //禁止跳跃
    private bool mIsForbidJump;

    public bool isForbidJump
    {
        set
        {
            mIsForbidJump = value;
        }
    }

    //禁止冲刺
    private bool mIsForbidShoot;

    public bool isForbidShoot
    {

        set {
            mIsForbidShoot = value;
        }
    }

    /// <summary>
    /// Makes ShootOnStart act only on the first run event.
    /// </summary>
    private bool isRunStartSkill = false;

    //冲刺濒死时间
    private float mCountDownNow;
    //最早可以点击冲刺
    private float mShootMinTime;
    //最晚开始点击冲刺时间
    private float mShootMaxTime;

    /// <summary>
    /// Maps area id to its running effect; UpdateArea adds and ends entries to match the car's
    /// areaBuff.
    /// </summary>
    protected Dictionary<int, PVPSkillPlayer> mAreaEffectDic = new Dictionary<int, PVPSkillPlayer>();



    /// <summary>
    /// The prefab must carry a PlayerCarController. The CarInfo overload of Init runs before the
    /// parameterless Init, which reads mCarInfo.
    /// </summary>
    public static PlayerCarController CreateCar(GameObject parentObj,CarInfo carInfo)
    {
        
        GameObject carObj = GameObject.Instantiate(Resources.Load("Car/player") as GameObject);
        carObj.transform.parent = parentObj.transform;
        PlayerCarController ctr = carObj.GetComponent<PlayerCarController>();

        ctr.Init(carInfo);
        ctr.Init();
        return ctr;

    }


    private void Init()
    {
        mEngineAudioCtr = gameObject.GetComponent<CarEngineAudioCtr>();
        // Only non-entity cars load a skin model onto the "Virtual" child.
        if (!CalGameUtil.IsEntityCar(mCarInfo.GetCarId(), mCarInfo.isEntity))
        {
            //虚拟车加载皮肤
            GameObject skinGO = Gow.c(gameObject).Find("Virtual");
            ImageResource.LoadCarModel(skinGO, carId, mCarInfo.materialId);
            
        }
        // The factor is one minus a configured ratio; a ratio of 0 or less gives 1 or more and is
        // replaced by 0.1. Example: ratio 0.7 and gameCDTime 5000 give mShootMaxTime 0.3 × 5000 =
        // 1500.
        float shootTimeParam = 1 - ConfigManager.GetInstance().GetValueConfig()["冲刺开始时间比例"].AsFloat;

        if(shootTimeParam >= 1)
        {
            shootTimeParam = 0.1f;
        }

        mShootMaxTime = ConfigManager.GetInstance().GetValueConfig()["gameCDTime"].AsFloat * shootTimeParam;
        mShootMinTime = 0;
        // Large sentinel until the first countdown event, so TouchDownEvent rejects touches until
        // then (it needs 3000 or less).
        mCountDownNow = 999999;

        mIsEntity = mCarInfo.isEntity;
        //初始化角度
        int turnNum = ConfigManager.GetInstance().GetValueConfig()["前倾采样帧数量"].AsInt;
        // One angle per slot, used as a sliding window by UpdateControl; the length comes from
        // config.
        mAngleRecord = new float[turnNum];
        for (int i = 0; i < mAngleRecord.Length; i++) {
            mAngleRecord[i] = 0f;
        }
        //角度差通信证
        mAngleDifference = ConfigManager.GetInstance().GetValueConfig()["前倾角度差"].AsInt;
        mSpeedSpUseLimit = ConfigManager.GetInstance().GetValueConfig()["前倾使用下限"].AsInt;

        mIsForbidJump = false;
        // Jump and sprint both start allowed.
        mIsForbidShoot = mIsForbidJump;

        mDirCtrl = new CarDirCtrl();

      

    }

    /// <summary>
    /// 获取是否可以
    /// </summary>
    public bool IsCanShoot()
    {

        // True for entity cars not forbidden to sprint; unlike canShoot, it ignores whether a
        // touch landed in the window.
        if(mIsEntity&& !mIsForbidShoot )
        {
            return true;
        }
        return false;
    }


    /// <summary>
    /// 注册回调
    /// </summary>
    protected override void RegistDelegate()
    {
        // touch_2_target feeds both TouchDownEvent and OnJump, so one touch can arm the sprint and
        // request a jump; UnRegistDelegate must remove the same pairs.
        base.RegistDelegate();
        EventNotificationCenter.GetInstance().AddListener<string, bool>("PVP_effect_jump", JumpDelegate);
        EventNotificationCenter.GetInstance().AddListener<JSONNode>("PVP.run", ShootOnStart);
        EventNotificationCenter.GetInstance().AddListener<JSONNode>("PVP.countdown", CountDown);
        EventNotificationCenter.GetInstance().AddListener("touch_2_target", TouchDownEvent);
        EventNotificationCenter.GetInstance().AddListener("touch_2_target", OnJump);
    }


    protected override void UnRegistDelegate()
    {
        base.UnRegistDelegate();

        EventNotificationCenter.GetInstance().RemoveListener<string, bool>("PVP_effect_jump", JumpDelegate);
        EventNotificationCenter.GetInstance().RemoveListener<JSONNode>("PVP.run", ShootOnStart);
        EventNotificationCenter.GetInstance().RemoveListener<JSONNode>("PVP.countdown", CountDown);
        EventNotificationCenter.GetInstance().RemoveListener("touch_2_target", TouchDownEvent);
        EventNotificationCenter.GetInstance().RemoveListener("touch_2_target", OnJump);
    }


    /// <summary>
    /// 刷新帧 
    /// </summary>
    public void UpdateFrame()
    {

        // Skips all per-frame work while the manager is in its delay state.
        if(PVPMgrProvider.Get().GetMgr().IsInDelayState())
        {
            return;
        }

        //刷新AREA区域
        UpdateArea();
        //更新发动机声音
        UpdataEngineAudio();

        PVPViewManager.GetInstance().GetInGame().SetUIAplha(!mCarInfo.isDead);

    }

    /// <summary>
    ///冲刺  
    /// </summary>
    private void ShootOnStart(JSONNode json)
    {
        // Checks only once: the sprint skill is sent if a valid touch set mIsCanShoot before the
        // run event, and later run events are ignored.
        if (!isRunStartSkill)
        {
            if (mIsCanShoot)
            {
                PVPMgrProvider.Get().GetMgr().OnExrSkill(12300);
            }
            isRunStartSkill = true;
        }
    }

    /// <summary>
    /// 冲刺倒计时开始
    /// </summary>
    public void CountDown(JSONNode jsonNode)
    {
        // Stores the countdown from the event's cd field for TouchDownEvent to compare with the
        // sprint window.
        mCountDownNow = jsonNode["cd"].AsFloat;
    }
    /// <summary>
    /// 按下时判断是否可以冲刺
    /// </summary>
    public void TouchDownEvent()
    {
        // Checks in order: an entity car not forbidden to sprint, the manager in cd state, no
        // earlier touch, and a known countdown of 3000 or less. Past these checks the touch is
        // used up even if it misses the window. Example with mShootMaxTime 1500: a touch at cd
        // 1200 enables the sprint, while one at cd 2000 sets mIsTouched and leaves mIsCanShoot
        // false.
        if(!mIsEntity|| mIsForbidShoot)
        {
            return;
        }

        if(PVPMgrProvider.Get().GetMgr().GetState() != PVPManager.PVPState.cd)
        {
            
            return;
        }
        if (mIsTouched)
        {
           
            return;
        }
        if(mCountDownNow > 3000)
        {
           
            return;
        }

        mIsTouched = true;
        if (mCountDownNow >= mShootMaxTime || mCountDownNow < mShootMinTime)
        { 
            return;
        }
        //可以冲刺
        mIsCanShoot = true;

    }
    /// <summary>
    /// 跳跃
    /// </summary>
    public void OnJump()
    {
        if(!mIsForbidJump)
        {
            PVPMgrProvider.Get().GetMgr().OnJump();
        }
        
    }



    /// <summary>
    /// 随帧刷新方向以及发送数据
    /// 由pvpmanager刷新
    /// </summary>
    public void UpdateControl()
    {

        //移动端hardware方向
        joystick.transform.parent.gameObject.SetActive(!Application.isMobilePlatform || Application.isEditor);


        // The joystick is shown only in the editor or off mobile; on a device, the accelerometer's
        // x tilt replaces the joystick axis.
        float xAxis = joystick.JoystickAxis.x;

        if (Application.isMobilePlatform&& !Application.isEditor)
        {
            xAxis = Input.acceleration.x;
        }
     

        //实时控制
        float dir = xAxis * PVPMgrProvider.Get().GetMgr().GetPvpRule().GetXSensitivity();
        mDirCtrl.AddDir(dir);

        // Steering is fed to mDirCtrl every frame, even outside the game; direction events and
        // sampling happen only in game.
        if(!PVPMgrProvider.Get().GetMgr().IsInGame())
        {
            return;
        }

        //方向发送
        JSONNode eventNode = new JSONArray();
        // Event layout is ["dir", player id, smoothed direction].
        eventNode.Add(new JSONData("dir"));
        eventNode.Add(new JSONData(mCarInfo.GetPlayerId()));
        eventNode.Add(new JSONData(mDirCtrl.GetDir()));
        PVPMgrProvider.Get().GetMgr().AddDirEvent(eventNode);

        //检测陀螺仪数据，触发特殊
        float accyAxis = joystick.JoystickAxis.y;
        if (Application.isMobilePlatform && !Application.isEditor)
        {
            accyAxis = Input.acceleration.y;
        }
        //转换为角度
        float tempY = Mathf.Asin(accyAxis) / (Mathf.PI * 2) * 360;


        // Asin turns the y tilt into degrees: y 0.5 gives 30 and y 1 gives 90. Until the buffer
        // fills, the slot at mSampleTurn is overwritten each frame until the sample count moves
        // on.
        if (mSampleTurn < mAngleRecord.Length) {
            Debug.LogWarning($"{ mAngleRecord .Length} sample turn is {mSampleTurn}");
            //  小于个数
            mAngleRecord[mSampleTurn] = tempY;
        }
        else {

            // Once full, the window drops the oldest angle and appends the newest. If the newest
            // is more than mAngleDifference above the oldest, with no speed buff and SpeedY above
            // 0.1, a speed skill is tried. Example: oldest 10, newest 45 and difference 30 give 35
            // > 30.
            float firstAngle = mAngleRecord[0];
            for(int i=0;i< mAngleRecord.Length - 1;i++)
            {
                mAngleRecord[i] = mAngleRecord[i + 1];
            }
            mAngleRecord[mAngleRecord.Length - 1] = tempY;

            //计算差
            if ((tempY - firstAngle) > mAngleDifference &&
                !mCarInfo.isHaveSpeedSpBuff&&
                mCarInfo.SpeedY >0.1f)
            {
                //sp加速触发
                TryAddSpeedSkill();

            }



        }

        //是否采样
        if (!ConfigManager.GetInstance().IsPastSampleTime(mSampleTurn))
        {
            return;
        }

        // The counter advances only when config reports that the current turn's sample time has
        // passed; the new count goes out with the event.
        mSampleTurn++;
        PVPMgrProvider.Get().GetMgr().SendSampleEvent(mSampleTurn);
    }

    /// <summary>
    /// 尝试增加速度技能
    /// </summary>
    private void TryAddSpeedSkill()
    {
        // The delegate hears whether SpeedSp meets the limit even when no skill follows. A gauge
        // at or above SpeedSpMax sends 12314, and any lower gauge that meets the limit sends
        // 12313.
        bool canSkill = mCarInfo.SpeedSp >= mSpeedSpUseLimit;
        if (onAddSpeedDel != null)
        {
            onAddSpeedDel(canSkill);
        }

        if (canSkill)
        {
            if (mCarInfo.SpeedSp >= mCarInfo.SpeedSpMax)
            {
                //掠食buff失效， 使用加速技能
                PVPMgrProvider.Get().GetMgr().OnExrSkill(12314);
            }
            else
            {
                PVPMgrProvider.Get().GetMgr().OnExrSkill(12313);
            }
        }
    }

    /// <summary>
    /// Reconciles effects with the car's areaBuff. Every known id starts false, ids still present
    /// become true, new ids get an effect created and started, and ids left false are ended and
    /// dropped. Example: running {1,2} with buffs [2,3] creates 3, keeps 2 and ends 1.
    /// </summary>
    private void UpdateArea()
    {
        if (!PVPMgrProvider.Get().GetMgr().IsInGame())
        {
            return;
        }
      
        // Area buffs are read from the frame handler's CarInfo for this car id, not from mCarInfo.
        CarInfo carInfo= PVPMgrProvider.Get().GetMgr().GetFrameHandler().GetCarInfo(mCarId);
        JSONArray areaArray = carInfo.areaBuff;
        if (areaArray == null)
        {
            return;
        }

        //清除区域
        Dictionary<int, bool> tempDic = new Dictionary<int, bool>();
        foreach (int key in mAreaEffectDic.Keys)
        {
            tempDic[key] = false;
        }

        //刷新区域
        for (int i = 0; i < areaArray.Count; i++)
        {

            JSONNode node = areaArray[i];
            int areaId = node["id"].AsInt;
            if (mAreaEffectDic.ContainsKey(areaId))
            {
                tempDic[areaId] = true;
            }
            else
            {
                PVPSkillPlayer player= PVPSkillPlayer.Create("Car/Effect/effect_skill_play_", areaId, gameObject);
                // Ids with no prefab get no entry, so Create is tried again every frame while the
                // buff remains.
                if(player!=null)
                {
                    player.ExecuteStart();
                    mAreaEffectDic[areaId] = player;
                }
               
            }
           
        }

        //删除区域
        foreach (int key in tempDic.Keys)
        {
            // Removing from mAreaEffectDic while looping over tempDic works because they are
            // separate dictionaries.
            bool contains = tempDic[key];
            if (!contains)
            {
                PVPSkillPlayer player = mAreaEffectDic[key];
                player.ExecuteEnd();
                mAreaEffectDic.Remove(key);
            }
        }

    }


    /// <summary>
    /// 更新引擎声音
    /// </summary>
    private void UpdataEngineAudio()
    {

        // Engine sound is silenced when the car is dead, past the finish line or not in game.
        if (mCarInfo.isDead || mCarInfo.isFinishLine || !PVPMgrProvider.Get().GetMgr().IsInGame())
        {
            mEngineAudioCtr.TryPlayEngineAudio(mCarInfo.GetCarType(), CarEngineAudioCtr.EngineAudioType.none);
            return;
        }
        
        // Speed bands: up to initSpeed, up to midSpeed, and above. Example: with initSpeed 5 and
        // midSpeed 10, SpeedY 7 plays normalSpeed.
        float alphaY = mCarInfo.SpeedY;
        //播放速度音调
        if (alphaY <= mCarInfo.initSpeed)
        {
            mEngineAudioCtr.TryPlayEngineAudio(mCarInfo.GetCarType(), CarEngineAudioCtr.EngineAudioType.initSpeed);
        }
        else if (alphaY <= mCarInfo.midSpeed)
        {
            mEngineAudioCtr.TryPlayEngineAudio(mCarInfo.GetCarType(), CarEngineAudioCtr.EngineAudioType.normalSpeed);
        }
        else
        {
            mEngineAudioCtr.TryPlayEngineAudio(mCarInfo.GetCarType(), CarEngineAudioCtr.EngineAudioType.maxSpeed);
        }

    }

    /// <summary>
    /// 跳跃状态获取
    /// </summary>
    private void JumpDelegate(string carId,bool isJump)
    {
        // Jump events carry a player id; events for other players are ignored.
        if(carId!=mCarInfo.GetPlayerId())
        {
            return;
        }

        if(isJump)
        {
            mEngineAudioCtr.PlayJumpStart();
        }
        else
        {
            mEngineAudioCtr.PlayJumpEnd();
        }

    }


    /// <summary>
    /// 获取采样的次数
    /// </summary>
    /// <returns></returns>
    public int GetSampleTurn()
    {
        return mSampleTurn;
    }


    private  void OnDestroy()
    {
        // mEngineAudioCtr is assigned in Init, so CreateCar must have run Init before the car is
        // destroyed.
        mEngineAudioCtr.ClearAudio();
    }


}
