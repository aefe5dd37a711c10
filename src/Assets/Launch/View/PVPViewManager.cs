/*
 * Drives the visual side of a PVP race in Unity. StartGame builds the car, boss, map and UI
 * objects from the match manager's state, then subscribes to match events and frame callbacks. On
 * each logic frame, UpdateFrame redraws the cars from the frame handler's car infos, moves skill
 * effects to their motions or schedules, and drops effects whose mark no longer appears there.
 * Skill and buff effects live in two dictionaries keyed by skill mark; CreateSkillEffect fills
 * them, and DestroySkillEffect or DestroyInvalidSkill empties them, with some objects reused
 * through a pool component. Awake publishes a single instance, and FixedUpdate reports counts of
 * created effects through a monitor event.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// 视图管理器
/// </summary>
public class PVPViewManager : MonoBehaviour {
    #region 基础信息
    /// <summary>
    /// Marks containing this prefix survive UpdateFrame's cleanup even when no motion or schedule
    /// still refers to them.
    /// </summary>
    public readonly string blockSkillMarkPrefix = "hundun_";
    /// <summary>
    /// Marks containing this prefix get the same exemption from UpdateFrame's cleanup.
    /// </summary>
    public readonly string addSpeedmarkPrefix = "speed_";
    private GameObject mTrack = null;   //所有车的载体
    private PlayerCarController mCurCarController = null; //玩家控制的车
    /// <summary>
    /// Keyed by skill mark. An entry may hold a destroyed object, which CreateSkillEffect treats as
    /// absent and the destroy methods simply remove.
    /// </summary>
    private Dictionary<string, PVPSkillPlayer> mCarSkillEffectDic = new Dictionary<string, PVPSkillPlayer>();    //车的技能特效
    /// <summary>
    /// Buff effects keyed by skill mark. The destroy methods search this dictionary before the
    /// skill dictionary, so a mark present in both resolves here.
    /// </summary>
    private Dictionary<string, PVPSkillPlayer> mCarBuffEffectDic = new Dictionary<string, PVPSkillPlayer>();    //车的buff特效
    /// <summary>
    /// Keyed by player id and filled once in StartGame. Several lookups use the indexer directly,
    /// so an unknown id there throws KeyNotFoundException.
    /// </summary>
    private Dictionary<string, CarController> mCarMap = new Dictionary<string, CarController>();   //场景中车的映射
    private BossController mBossController = null;

    private InGameUI mInGameUI = null;
    private UICountDownCtr mUICountDown = null;
    /// <summary>
    /// Set in Awake and returned by GetInstance, so the most recently woken instance is the one
    /// returned.
    /// </summary>
    private static PVPViewManager sInstance = null;

    /// <summary>
    /// Added in StartGame. It supplies reusable warning markers and skill players before new ones
    /// are loaded from prefabs.
    /// </summary>
    private SkillEffectPreManager mSkillEffectPoll;
    private Light mLight = null;
    private MapView mMapView;
    #endregion

    /// <summary>
    /// Per-step counters raised by OnAddStat, CreatEffect and CreateSkillEffect. They are reported
    /// and then cleared at the end of every FixedUpdate.
    /// </summary>
    int mSkillCreateCount = 0;
    int mCollideCreateCount = 0;
    int mSaveCreateCount = 0;

    public bool isSaveLogLocal = true;

    /// <summary>
    /// Makes sure OnNetCD opens the map preview at most once.
    /// </summary>
    bool mIsShow = false;
    UIDelayNetTipCtr mDelayTipUI = null;
    Camera mGameCamera = null;

    /// <summary>
    /// Forward distances, relative to the local car's y, that bound where bomb warnings and system
    /// skill effects are shown. Both are read from the value config in StartGame.
    /// </summary>
    int mBombSkillCreateMaxLimit = 0;
    int mBombSkillCreateMinLimit = 0;

    /// <summary>
    /// Becomes true once the local car is within 200 units of the finish line. While it is true,
    /// GetViewPos shifts positions near the start forward by the finish-line distance.
    /// </summary>
    bool mIsFalseHoodView = false;
    JSONNode mBossConfig = null;

    /// <summary>
    /// Set by CreateBoss. It makes OnDisplayerCar refresh the boss every frame and picks the boss
    /// music in StartGame.
    /// </summary>
    bool mIsBossBattle = false;
    int mHaveBoss = 0;                 // 当前关卡是否有boss
    PVPRule mRule;

    void Awake()
    {
        sInstance = this;
    }

    public static PVPViewManager GetInstance()
    {
        return sInstance;
    }

    public Light GetLight()
    {
        return mLight;
    }

    public PlayerCarController GetCarController()
    {
        return mCurCarController;
    }

    void OnDestroy()
    {
        // Re-enables the audio listener that StartGame turned off, then removes the same named
        // handlers StartGame added.
        AudioManager.GetInstance().EnableListener(true);
        EventNotificationCenter.GetInstance().RemoveListener<PVPViewEvent>("PVP_effect_finish_line", OnFinishView);
        EventNotificationCenter.GetInstance().RemoveListener<PVPViewEvent>("PVP_prop_magent", PropManagetAni);
        EventNotificationCenter.GetInstance().RemoveListener<PVPViewEvent>("PVP_prop_golden", PropGlodnAni);
        EventNotificationCenter.GetInstance().RemoveListener("net_delay_tip", OnEventNetDelayTip);
        EventNotificationCenter.GetInstance().RemoveListener<PVPViewEvent>("PVP_effect_system_skill_start", OnSystemSkillStart);
        EventNotificationCenter.GetInstance().RemoveListener<Vector3[]>("PVP_effect_system_skill_warning", OnSystemSkillWarning);
        EventNotificationCenter.GetInstance().RemoveListener<PVPViewEvent>("PVP_effect_system_skill_cast", OnSystemSkillCast);
        EventNotificationCenter.GetInstance().RemoveListener<string, int>("PVP_effect_arcadeAddTime", OnArcadeAddTimeEvent);

        // When CarFrame still exists, restores it to visible, non-entity and normal touch state.
        if (CarFrame.GetInstance() != null) {
            CarFrame.GetInstance().Show(true);
            CarFrame.GetInstance().SetState(false);
            CarFrame.GetInstance().SetTouchInGameState(TouchInGameState.normal);
        }
        
        if (mDelayTipUI != null)
        {
            Destroy(mDelayTipUI.gameObject);
        }
    }

    /// <summary>
    /// The handlers added at the end of this coroutine depend on mCurCarController, mMapView and
    /// mInGameUI, which are all set earlier in it.
    /// </summary>
    public IEnumerator StartGame(JSONNode data)
    {
        mRule = PVPMgrProvider.Get().GetMgr().GetPvpRule();

        int mapId = PVPMgrProvider.Get().GetMgr().GetMapId();
        JSONNode mapConfig = ConfigManager.GetInstance().GetMapInfo(mapId);
		// A nonzero boss model from the rule wins over the map's HaveBoss value. For example, rule
		// 0 with map HaveBoss 3 gives mHaveBoss 3.
		if (mRule.BossBattleModel() != 0) {
            mHaveBoss = mRule.BossBattleModel();
        }
        else if (mapConfig["HaveBoss"] != null) {
            mHaveBoss = mapConfig["HaveBoss"].AsInt;
        }

        mSkillEffectPoll = this.gameObject.AddComponent<SkillEffectPreManager>();
        mBombSkillCreateMaxLimit = ConfigManager.GetInstance().GetValueConfig()["轰炸最远距离"].AsInt;
        mBombSkillCreateMinLimit = ConfigManager.GetInstance().GetValueConfig()["轰炸最近距离"].AsInt;

        // 查找当前场景灯光
        mLight = Gow.c(gameObject).Find<Light>("Directional light");
        
        // A new empty object that serves as the parent of every car and of the boss created below.
        mTrack = new GameObject();
        Gow.c(mTrack).Normalize(gameObject);
        AudioManager.GetInstance().EnableListener(false);
        string myPlayerId = GameData.GetInstance().userId;
        ICollection<CarInfo> cars = PVPMgrProvider.Get().GetMgr().GetFrameHandler().GetCarInfos();

        // 创建车模型
        foreach (CarInfo car in cars)
        {
            // The local user's car becomes a PlayerCarController and supplies the game camera;
            // every other car gets a plain CarController. Later steps read mCurCarController
            // without a null check, so the local user's id must be among the car infos.
            if (myPlayerId == car.GetPlayerId())
            {
                mCurCarController = PlayerCarController.CreateCar(mTrack,car);
				mCarMap[car.GetPlayerId()] = mCurCarController;
                mGameCamera = mCurCarController.gameCamera;
            } else {
                CarController carController = CarController.CreateCar(mTrack,car);
                mCarMap[car.GetPlayerId()] = carController;
            }
        }

        bool isEntity = CalGameUtil.IsEntityCar(mCurCarController.carId, mCurCarController.GetCarInfo().isEntity);
        CarFrame.GetInstance().SetState(isEntity);

        // entity的话还原颜色
        if (!isEntity) {
            CarFrame.GetInstance().CloseColorActive();
        }

        // 创建boss
        if (data["BossBattle"] != null && data["BossBattle"].AsInt > 0)  
        {
            // A positive BossBattle value in data is created with the battle flag. Otherwise
            // mHaveBoss is used, and it gets the flag only when data carries isGuide.
            CreateBoss(data["BossBattle"].AsInt, true);
        }
        else if(mHaveBoss != 0)
        {            
            if (data["isGuide"] != null)
            {
                CreateBoss(mHaveBoss,true);
            } else {
                CreateBoss(mHaveBoss,false);
            }
            
        }  

        // 触屏状态
        CarFrame.GetInstance().SetTouchInGameState(TouchInGameState.cd, mCurCarController.GetCarInfo().isEntity);

        // 创建地图
        mMapView = new MapView(this.gameObject);
        // Waits for the map build coroutine to finish before the delay tip and UI are created.
        yield return StartCoroutine(mMapView.BuildViewMap());

        // netDelay
        mDelayTipUI = UIDelayNetTipCtr.Create();
        mDelayTipUI.gameObject.SetActive(false);

        // 打开pk界面
        UIManager.GetInstance().TurnToInGame();

        // CreateBoss sets mIsBossBattle in every branch above, so the boss music plays whenever
        // any boss was created.
        if (mIsBossBattle) { 
            AudioManager.GetInstance().PlayBossBGM();
        } else { 
            AudioManager.GetInstance().PlayBattlemMusic();  //playbackGroundMusic
        }
        // 是否有开调试模式
        IsDebugModel();
        // Each yield here waits one frame, putting a frame between music start, UI creation and
        // handler registration.
        yield return 1;
        mInGameUI = InGameUI.CreateGameUI(mCurCarController);
        mInGameUI.Refresh();
        PVPCtrlManager.GetInstance().CallLoadStart();
        yield return 1;
        
        // Events raised before this point are not handled here. UpdateFrame, OnResult and OnNetCD
        // are also attached to the match manager and control manager delegates here.
        EventNotificationCenter.GetInstance().AddListener<PVPViewEvent>("PVP_effect_finish_line", OnFinishView);
        EventNotificationCenter.GetInstance().AddListener<PVPViewEvent>("PVP_prop_magent", PropManagetAni);
        EventNotificationCenter.GetInstance().AddListener<PVPViewEvent>("PVP_prop_golden", PropGlodnAni);
        EventNotificationCenter.GetInstance().AddListener("net_delay_tip", OnEventNetDelayTip);
        EventNotificationCenter.GetInstance().AddListener<PVPViewEvent>("PVP_effect_system_skill_start", OnSystemSkillStart);
        EventNotificationCenter.GetInstance().AddListener<Vector3[]>("PVP_effect_system_skill_warning", OnSystemSkillWarning);
        EventNotificationCenter.GetInstance().AddListener<PVPViewEvent>("PVP_effect_system_skill_cast", OnSystemSkillCast);
        EventNotificationCenter.GetInstance().AddListener<string, int>("PVP_effect_arcadeAddTime", OnArcadeAddTimeEvent);
        PVPMgrProvider.Get().GetMgr().onUpdateFrame += UpdateFrame;
        PVPCtrlManager.GetInstance().onResultDel += OnResult;
        PVPCtrlManager.GetInstance().onCDDel += OnNetCD;

    }

    /// <summary>
    /// 检测debug
    /// </summary>
    public void IsDebugModel()
    {
        if (PlatformMetaData.Instance.isDebugMode) {
        }
    }

    public void Update()
    {
        // Does nothing until StartGame has built the map view.
        if (mMapView == null) { return; }
        mMapView.DisplayMap(PVPMgrProvider.Get().GetMgr().y);

        // 更新boss
        if (PVPMgrProvider.Get().GetMgr().GetBossIsReLive())
        {
            // This runs on every Update call for as long as the manager keeps reporting a relive.
            mBossController.gameObject.SetActive(true);
            mBossController.ReLive();
        }
    }

    float mBossRebornTime = 30.0f;
    float mBossRebornCountDown = 0.0f;
    public void FixedUpdate() {
        if (mMapView == null) { return; }

        JSONNode json = new JSONClass();
        // Only counters of at least 5 enter the report. For example, skill 3, collide 7 and save 0
        // give only the collide entry with value 7, while counts all under 5 send no event.
        GetMonitorJson(json, "技能", mSkillCreateCount);
        GetMonitorJson(json, "碰撞", mCollideCreateCount);
        GetMonitorJson(json, "节省", mSaveCreateCount);
        if (json.Count > 0) {
            // dt is the frame delta in whole milliseconds; 0.02 s gives 20.
            json["dt"] = new JSONData((int)(Time.deltaTime * 1000));
            json["t"] = new JSONData(PVPMgrProvider.Get().GetMgr().mCurLsTurn);
            EventNotificationCenter.GetInstance().Broadcast<JSONNode>("on_pvp_monitor", json);
        }

        // Reset whether or not a report was sent, so each report covers a single step.
        mSkillCreateCount = 0;
        mCollideCreateCount = 0;
        mSaveCreateCount = 0;
    }

    void GetMonitorJson(JSONNode json, string key, int v) {
        if (v < 5) { return; }
        json[key] = new JSONData(v);
    }

    public void OnAddStat(string key, int v=1) {
        // "prop" feeds the same counter that CreatEffect increments, reported under the collide
        // key. Unknown keys are ignored.
        if (key == "skill") { mSkillCreateCount += v; }
        else if (key == "prop") { mCollideCreateCount += v; }
        else if (key == "save") { mSaveCreateCount += v; }
    }

    /// <summary>
    /// 创建Boss
    /// </summary>
    void CreateBoss(int bossId, bool isBossBattle)
    {
        mBossConfig = ConfigManager.GetInstance().GetBossConfig(bossId);
        BossInfo bossInfo = PVPMgrProvider.Get().GetMgr().GetBossInfo();
        // Builds the controller under mTrack from the boss config and the manager's BossInfo.
        // Marking the boss as in scene stops UpdateFrame's respawn countdown.
        mBossController = BossController.CreaterBoss(mTrack,bossInfo,mBossConfig, isBossBattle);
        PVPMgrProvider.Get().GetMgr().SetBossInScene(true);
        mIsBossBattle = true;
    }

    /// <summary>
    /// 系统技能预警
    /// </summary>
    /// <param name="skillCastVec"></param>
    void OnSystemSkillWarning(Vector3[] skillCastVec) {
        // The cast vector's x becomes world x and its y becomes world z, at a fixed height of 0.5.
        for (int i = 0; i < skillCastVec.Length; i++)
        {
            // 判断实际是否走过地方
            float curMinLimit = mCurCarController.GetCarInfo().position.y + mBombSkillCreateMinLimit;
            // With the car at y 1000, a min of 50 and a max of 300, only casts with y strictly
            // between 1050 and 1300 get a marker.
            float curMaxLimit = mCurCarController.GetCarInfo().position.y + mBombSkillCreateMaxLimit;
            if (skillCastVec[i].y > curMinLimit && skillCastVec[i].y < curMaxLimit)
            {
                // All markers share one pool id. A pooled marker is reused before the prefab is
                // loaded, and each placed marker is handed back to the pool with a time of 4.0.
                int warningPreId = 99999;
                GameObject warningObj = mSkillEffectPoll.PopGameObject(warningPreId);
                if (warningObj == null)
                {
                    warningObj = Tools.createGameObject("Car/Effect/bombWarning");
                }
                warningObj.SetActive(true);
                warningObj.transform.parent = this.gameObject.transform;
                warningObj.transform.position = new Vector3(skillCastVec[i].x, 0.5f, skillCastVec[i].y);
                mSkillEffectPoll.AddGameObjectPoll(warningPreId, warningObj, 4.0f);
            }
        }
        // The UI warning is created once per event, even when no cast fell inside the window.
        mInGameUI.GetUIExrCtr().CreateBombWarning();
    }

    /// <summary>
    /// 系统技能开始
    /// </summary>
    void OnSystemSkillStart(PVPViewEvent viewEvent) {
        // Only events whose status equals statusEvent create an effect.
        if (viewEvent.status != PVPViewEvent.statusEvent)
        {
            return;
        }
        PVPSkillViewEvent evnet = viewEvent as PVPSkillViewEvent;
        // 判断实际是否走过地方
        float pos_y = evnet.oriPos.y;
        float curMinLimit = mCurCarController.GetCarInfo().position.y + mBombSkillCreateMinLimit;
        float curMaxLimit = mCurCarController.GetCarInfo().position.y + mBombSkillCreateMaxLimit;
        // Uses the same y window as OnSystemSkillWarning. The effect is parented to this object
        // and stored under the event's mark, which is how OnSystemSkillCast finds it.
        if (pos_y > curMinLimit && pos_y < curMaxLimit) {
            CreateSkillEffect(this.gameObject, evnet.skillMark, evnet.skillId,false,false);
        }
    }

    /// <summary>
    /// 系统技能释放
    /// </summary>
    void OnSystemSkillCast(PVPViewEvent viewEvent) {
        PVPSkillViewEvent evnet = viewEvent as PVPSkillViewEvent;
        // Ends the effect OnSystemSkillStart stored under this mark, and does nothing if none was
        // stored.
        DestroySkillEffect(evnet.skillMark);
    }

    void OnArcadeAddTimeEvent(string playerId, int timeAddValue) {
        CarController con = mCarMap[playerId];
        // Every player's event spawns the effect on that car's mount, but only the local player's
        // event adds UI. The value passed to the UI is divided by 1000 with integer division, so
        // 2500 becomes 2.
        GameObject effecrObj = Tools.createGameObjectTr("Car/Effect/jiayouzhan_chufa_eft", con.effectMountObj);
        PVPLightSignPlayer[] lightSignArr = effecrObj.GetComponents<PVPLightSignPlayer>();
        foreach (var item in lightSignArr) {
            item.isMyEffect = (playerId == mCurCarController.GetPlayerId());
        }
        if (mCurCarController.GetPlayerId() == playerId) {
            mInGameUI.GetUIExrCtr().CreateAddTimeUI(timeAddValue/1000);
        }
    }

    /// <summary>
    /// 添加名字
    /// </summary>
    public void CreatePlayerName(string carName, GameObject targetObj) {
        UIFollowObject.Create(targetObj, mGameCamera, carName);
    }

    /// <summary>
    /// 更新每帧
    /// </summary>
    private void UpdateFrame(){
        if(mMapView == null){ return; }

        // 刷新地图param
        mIsFalseHoodView = mCurCarController.GetCarInfo().position.y > PVPMgrProvider.Get().GetMgr().GetMapManager().GetFinishLine() - 200;
        mMapView.DisplayMap(PVPMgrProvider.Get().GetMgr().y);
        mCurCarController.UpdateFrame();
        OnDisplayerCar();
        // 刷新技能特效
        List<string> invalidMark = new List<string>();
        invalidMark.AddRange(mCarSkillEffectDic.Keys);
        FrameHandler frameHandler = PVPMgrProvider.Get().GetMgr().GetFrameHandler();
        foreach (PVPMotion motion in frameHandler.GetMotions())
        {
            if (mCarSkillEffectDic.ContainsKey(motion.GetId()))
            {
                invalidMark.Remove(motion.GetId());
                // Effects backed by a motion jump straight to the motion's view position.
                mCarSkillEffectDic[motion.GetId()].transform.position = GetViewPos(motion.position);
            }
        }

        foreach (PVPSchedule schedule in frameHandler.GetSchedules())
        {
            if (mCarSkillEffectDic.ContainsKey(schedule.GetId())) {
                invalidMark.Remove(schedule.GetId());
                // Schedules other than lock-position keep their effect alive but do not move it.
                if (!(schedule is PVPScheduletLockPosition)) {
                    continue;
                }
                
                PVPScheduletLockPosition lockPsoSchedule = schedule as PVPScheduletLockPosition;
                Vector3 realPos = GetViewPos(lockPsoSchedule.position);
                // Below a delaTime of 1 the effect snaps to the target. Otherwise it moves 70% of
                // the way each frame, so z 100 heading toward 200 becomes 170.
                if (lockPsoSchedule.delaTime < 1)
                {
                    mCarSkillEffectDic[schedule.GetId()].transform.position = realPos;
                }
                else
                {
                    Vector3 curPos = mCarSkillEffectDic[schedule.GetId()].transform.position;
                    Vector3 linePos = Vector3.Lerp(curPos, realPos, 0.7f);
                    // If the blend ends up behind the current z, the finish-line distance is
                    // subtracted from z.
                    if (linePos.z < curPos.z)
                    {
                        linePos.z -= PVPMgrProvider.Get().GetMgr().GetMapManager().GetFinishLine();
                    }
                    mCarSkillEffectDic[schedule.GetId()].transform.position = linePos;
                }
            }
        }

        // 没有消失的条件是技能范围或者自身免疫
        foreach (string mark in invalidMark) {
            if (mark.Contains(blockSkillMarkPrefix)) {
                continue;
            }
            if (mark.Contains(addSpeedmarkPrefix)) {
                continue;
            }
            DestroyInvalidSkill(mark);
        }

        // 更新加速
        CarFrame.GetInstance().SetTouchInGameState(TouchInGameState.run, mCurCarController.GetCarInfo().isEntity);

        if (mInGameUI != null)
        {
            mInGameUI.Refresh();
        }

        // 限时赛
        if (mRule.GetLimitTime() > 0 && mUICountDown == null && (mRule.GetLimitTime() - frameHandler.GetOpTime()) < ConfigManager.GetInstance().waitRankingCD) {
            long leftTime = mRule.GetLimitTime() - frameHandler.GetOpTime();
            OnCountdown((int)leftTime/1000, true);
        }
        // 活动赛
        else if (mRule.IsArcadeModel()) {
            // Arcade races show or hide the finish warning on every frame, judged against the
            // local car's own limitTime.
            if (mCurCarController.GetCarInfo().limitTime - frameHandler.GetOpTime() < ConfigManager.GetInstance().waitRankingCD) {
                mInGameUI.GetUIExrCtr().TryCreateArcadeFinishWarning();
            } else {
                mInGameUI.GetUIExrCtr().TryDestroyArcadeFinishWarning();
            }
        }

        // Boss重生 
        if (mHaveBoss != 0 && !PVPMgrProvider.Get().GetMgr().GetBossInScene()) {
            if (mBossRebornCountDown > mBossRebornTime) {
                CreateBoss(mHaveBoss,false);
                mBossRebornCountDown = 0.0f;
            } else {
                mBossRebornCountDown += Time.deltaTime;
            }
        }
    }

    void OnNetCD(JSONNode data) {
        // Runs on each countdown tick. It redraws the cars, and only the first tick spawns the
        // start light effect, with its flash count taken from config.
        OnDisplayerCar();
        if (mIsFirstEnterCd) {
            mIsFirstEnterCd = false;
            GameObject effecrObj = Tools.createGameObjectTr("Car/Effect/effect_none_321_go", this.gameObject);
            int time = ConfigManager.GetInstance().GetValueConfig()["比赛启动时闪烁次数"].AsInt;
            PVPLightSignPlayer[] lightSignArr = effecrObj.GetComponents<PVPLightSignPlayer>();
            foreach (var item in lightSignArr) {
                item.lightCount = time;
            }
        }
        // cd is divided by 1000 before comparison. With gameCDTime 4, a cd of 2500 gives 2.5,
        // which is below 3 and opens the preview; 3500 does not.
        if (!mIsShow && data["cd"].AsDouble / 1000 < ConfigManager.GetInstance().GetValueConfig()["gameCDTime"].AsDouble - 1) {
            mIsShow = true;
            List<CarInfo> infos = new List<CarInfo>();
            foreach (CarController contoller in mCarMap.Values) {
                infos.Add(contoller.GetCarInfo());
            }
            // The preview receives the car info of every entry in mCarMap plus the local player's
            // id.
            MapShowCtr ctr = MapShowCtr.Create(infos.ToArray(), mCurCarController.GetCarInfo().GetPlayerId());
            ctr.Show();
        }
        CarFrame.GetInstance().SetTouchInGameState(TouchInGameState.cd, mCurCarController.GetCarInfo().isEntity);
    }

    private bool mIsFirstEnterCd = true;

    /// <summary>
    /// 渲染场景内车
    /// </summary>
    private void OnDisplayerCar() {
        FrameHandler frameHandler = PVPMgrProvider.Get().GetMgr().GetFrameHandler();
        foreach (CarInfo info in frameHandler.GetCarInfos())
        {
            // A car reported by the frame handler but missing from mCarMap is logged and skipped
            // rather than created.
            if (!mCarMap.ContainsKey(info.GetPlayerId()))
            {
                Debug.LogError("could not find the car "+info.GetPlayerId());
                continue;
            }
            CarController carController = mCarMap[info.GetPlayerId()];
            carController.OnDisplayCar(info);
        }

        if (mIsBossBattle)
        {
            // The boss is refreshed from the frame handler's BossInfo only after CreateBoss has
            // run.
            BossInfo bossInfo = frameHandler.GetBossInfo();
            mBossController.RefreshPos(bossInfo);
        }
    }
    #region 抛到外面的接口

    /// <summary>
    /// 处理比赛结果
    /// </summary>
    private void OnResult(JSONNode data)
    {
        // Stops the countdown, each car's coroutines and effects, and every skill effect object.
        // The skill dictionary keeps its now-destroyed entries, and buff effects are left as they
        // are.
        mInGameUI.OnResult();
        if (mUICountDown != null)
        {
            mUICountDown.DestroySelf();
        }

        // Clear effects
        foreach (CarController carCon in mCarMap.Values) {
            carCon.StopAllCoroutines();
            carCon.ClearEffect();

        }
        foreach (PVPSkillPlayer skillPlayer in mCarSkillEffectDic.Values) {
            if (skillPlayer != null) Destroy(skillPlayer.gameObject);
        }
    }
    public CarController GetMyCarController()
    {
        return mCurCarController;
    }

    public CarController GetCarController(string playerId) {
        // Throws KeyNotFoundException for an id that is not in mCarMap.
        return mCarMap[playerId];
    }

    public GameObject CreatEffect(string effectStr, GameObject parentObj) {
        // The collide counter goes up even when loading fails. The method returns null when no
        // prefab exists under Car/Effect/ with that name.
        mCollideCreateCount++;
        GameObject effectObj = (GameObject)Resources.Load("Car/Effect/" + effectStr);
        if (effectObj == null) { return null; }
        GameObject obj = Tools.createGameObjectTr(effectObj, parentObj);
        return obj;
    }

    //创建道具特效
    public void CreatePropsEffect(string propsId,GameObject parentObj, bool isMyEffect) {
        // The prefab name is effect_prop_ followed by the prop id. Any AudioScript and every
        // PVPLightSignPlayer on the result take isMyEffect.
        GameObject effectObj = CreatEffect("effect_prop_" + propsId,parentObj);
        if (effectObj != null && effectObj.GetComponent<AudioScript>() != null)
        {
            effectObj.GetComponent<AudioScript>().SetIsOpen(isMyEffect);
        }
        if (effectObj != null)
        {
            PVPLightSignPlayer[] lightSignArr = effectObj.GetComponents<PVPLightSignPlayer>();
            if (lightSignArr != null)
            {
                foreach (var item in lightSignArr)
                {
                    item.isMyEffect = isMyEffect;
                }
            }
        }
    }

    /// <summary>
    /// 创建技能特效
    /// </summary>
    /// <param name="skillMark">技能的唯一标识</param>
    public void CreateSkillEffect(GameObject parentObj, string skillMark, int skillId, bool isBuff, bool isMyEffect) {
        // A new player is made only when the mark is absent or its stored player was destroyed. A
        // repeated call with a live mark only raises the counter.
        mSkillCreateCount++;
        Dictionary<string, PVPSkillPlayer> dic = null;
        if (isBuff) { dic = mCarBuffEffectDic; } else { dic = mCarSkillEffectDic; }

        string prefabStr = (isBuff ? "effect_buff_play_" : "effect_skill_play_");
        if (!dic.ContainsKey(skillMark) || dic[skillMark] == null)
        {
            int prefabId = ConfigManager.GetInstance().GetSkillConfig(skillId)["type"].AsInt;
            // First tries a pooled player by skill id, then the prefab by skill id, then the
            // prefab by the config type id. Create receives the negation of isMyEffect.
            PVPSkillPlayer skillPlayer = mSkillEffectPoll.PopSkillPoll(skillId);
            if (skillPlayer != null)
            {
                skillPlayer.RefreshPos(parentObj);
                skillPlayer.gameObject.SetActive(true);
            }
            else {
                string path = "Car/Effect/" + prefabStr;
                skillPlayer = PVPSkillPlayer.Create(path, skillId, parentObj, !isMyEffect); 
                if (skillPlayer == null) {
                    skillPlayer = PVPSkillPlayer.Create(path, prefabId, parentObj, !isMyEffect);
                }
            }
            if (skillPlayer != null)
            {
                skillPlayer.gameObject.name = skillMark;
                // A buff with skill id 12100 takes its start time from that skill's config.
                if (skillId == 12100 && isBuff) {
                    skillPlayer.startExecuteTime = ConfigManager.GetInstance().GetSkillConfig(12100)["时间"].AsInt;
                }
                skillPlayer.ExecuteStart();
                // When the config type is 12100, the player starts but is not stored, so the
                // destroy methods cannot find it by mark.
                if (prefabId != 12100){ dic[skillMark] = skillPlayer; }
            }
        }
    }


    /// <summary>
    /// 创建倒计时
    /// </summary>
    /// <param name="time">倒计时时间，单位秒</param>
    /// <param name="isLimitTime">是否是限时赛</param>
    public void OnCountdown(int time, bool isLimitTime)
    {
        // Does nothing while a countdown already exists, so only the first call's time is used.
        if(mUICountDown == null)
        {
            mUICountDown = UICountDownCtr.Create(false, time, isLimitTime);
        }
    }

    //获取到技能目标对象
    // 配置如果是无目标，则不会传入Id
    public void DestroySkillEffect(string skillMark, string[] targetIds = null) { 
        Dictionary<string, PVPSkillPlayer> dic = null;
        if (mCarBuffEffectDic.ContainsKey(skillMark)) {
            dic = mCarBuffEffectDic;
        } else if (mCarSkillEffectDic.ContainsKey(skillMark)) {
            dic = mCarSkillEffectDic;
        }
        if (dic == null) { return; }

        // A stored player that was already destroyed is simply dropped from the dictionary.
        if (dic[skillMark] == null)
        {
            dic.Remove(skillMark);
        } 
        else 
        {
            PVPSkillPlayer skill = dic[skillMark];
            // With targets, the effect moves under the first target's mount at zero local
            // position. A transfer effect is then spawned on every target car, marked as mine when
            // that car belongs to the local user.
            if (targetIds != null && targetIds.Length > 0 && mCarMap.ContainsKey(targetIds[0])) {
                dic[skillMark].transform.SetParent(mCarMap[targetIds[0]].effectMountObj.transform);
                dic[skillMark].transform.localPosition =  Vector3.zero;

                List<GameObject> effects = new List<GameObject>();
                // 技能转移的特效
                for (int i = 0; i < targetIds.Length; i++) {
                    CarController targetCar = mCarMap[targetIds[i]];
                    skill.CreateExrEffect(targetCar.effectMountObj, targetCar.GetPlayerId() == GameData.GetInstance().userId);
                }
            }
            // The effect ends first. After endExecuteTime, skill 12312 goes back to the pool, and
            // any other skill's object is destroyed.
            dic[skillMark].ExecuteEnd();
            if (skill.SkillId == 12312) {
                mSkillEffectPoll.AddSkillPoll(skill.SkillId, skill, skill.endExecuteTime);
            } else {
                Destroy(skill.gameObject, skill.endExecuteTime);
            }
            dic.Remove(skillMark);
        }
    }

    /// <summary>
    /// Unlike DestroySkillEffect, this destroys the object at once, without ExecuteEnd, pooling or
    /// target handling.
    /// </summary>
    public void DestroyInvalidSkill(string skillMark) {
        Dictionary<string, PVPSkillPlayer> dic = null;
        if (mCarBuffEffectDic.ContainsKey(skillMark)) {
            dic = mCarBuffEffectDic;
        } else if (mCarSkillEffectDic.ContainsKey(skillMark)) {
            dic = mCarSkillEffectDic;
        }
        if (dic == null) { return; }

        if (dic[skillMark] == null)
        {
            dic.Remove(skillMark);
        } 
        else 
        {
            PVPSkillPlayer skill = dic[skillMark];
            Destroy(skill.gameObject);
            dic.Remove(skillMark);
        }
    }

    void OnFinishView(PVPViewEvent view) {
        if (PVPMgrProvider.Get().GetMgr().GetPvpRule().IsForbidCountDown())
        {
            return;
        }

        int time = (int)PVPMgrProvider.Get().GetMgr().GetPVPResult().CountDownTime();
        // The local car's finish replaces any countdown with the first-flag variant. Another car's
        // finish starts a countdown only when none exists and the time is positive.
        if (view.carId == mCurCarController.GetPlayerId())
        {
            if (mUICountDown != null) { mUICountDown.DestroySelf(); }
            mUICountDown = UICountDownCtr.Create(true, time);
        }
        else if (mUICountDown == null && time > 0)
        {
            mUICountDown = UICountDownCtr.Create(false, time);
        }
    }

    /// <summary>
    /// 道具管理器派发事件
    /// </summary>
    /// <param name="viewEvent"></param>
    private void PropManagetAni(PVPViewEvent viewEvent)
    {
        PropAniEvent view = viewEvent as PropAniEvent;
        if (view == null) { return; }
        PropEditModel editView = view.propLogicModel.GetPropView() as PropEditModel;
        if (editView == null) { return; }
        GameObject go = editView.gameObject;
        // A copy of the prop's view object flies to the car's mount. A configured speed of 0 or
        // less falls back to 10.
        GameObject go_ani = GameObject.Instantiate(go) as GameObject;
        go_ani.SetActive(true);
        float speed = ConfigManager.GetInstance().GetValueConfig()["goldFlyAniSpeed"].AsFloat;
        if(speed <= 0)
            speed = 10;
        MoveToTargetAni ani = go_ani.AddComponent<MoveToTargetAni>();
        ani.Init(mCarMap[view.carId].effectMountObj, speed);
    }

    /// <summary>
    /// 撞金特效
    /// </summary>
    /// <param name="viewEvent"></param>
    private void PropGlodnAni(PVPViewEvent viewEvent)
    {
        PropAniEvent view = viewEvent as PropAniEvent;
        if (view == null) { return; }
        PropEditModel editView = view.propLogicModel.GetPropView() as PropEditModel;
        if (editView == null) { return; }
        GameObject go = editView.gameObject;
        float speed = ConfigManager.GetInstance().GetValueConfig()["goldFlyAniSpeed"].AsFloat;
        if(speed <= 0)
            speed = 10;

        // Only the first showAniNum children fly and the rest are hidden. For example, 3 with 5
        // children gives three flying and two hidden.
        int showAniNum = ConfigManager.GetInstance().GetPropConfig(editView.id)["点金表现数量"].AsInt;
        var aniArr = new List<GameObject>();
        GameObject effect = Tools.createGameObject("Car/Effect/effect_12002");
        effect.transform.position = go.transform.position;
        for (int i = 0; i < effect.transform.childCount; i++)
        {
            if (i < showAniNum)
            {
                aniArr.Add(effect.transform.GetChild(i).gameObject);
            }
            else
                effect.transform.GetChild(i).gameObject.SetActive(false);
        }

        foreach(GameObject goSource in aniArr)
        {
            MoveToTargetAni ani = goSource.AddComponent<MoveToTargetAni>();
            ani.Init(mCarMap[view.carId].effectMountObj, speed, 0.5f);
            // Flying children are moved out of the effect, so the Destroy call half a second later
            // does not take them with it.
            ani.transform.SetParent(effect.transform.parent);
        }
        Destroy(effect, 0.5f);
    }

    /// <summary>
    /// 尝试播放用户动作
    /// </summary>
    public void TryExecutePlayerAction(PVPViewEvent view) {
        mInGameUI.TryExecutePlayerAction(view);
    }

    public InGameUI GetInGame()
    {
        return mInGameUI;
    }

    void OnEventNetDelayTip() {
        if (mDelayTipUI != null) {
            mDelayTipUI.Set();
        }
        
    }

    public Vector3 GetViewPos(Vector3 realPos) {
        Vector3 viewPos = realPos;
        // With the flag on, a finish line of 5000 and a viewSafeDis of 100, z 20 becomes 5020,
        // while z 150 stays unchanged.
        if (mIsFalseHoodView && realPos.z < ConfigManager.GetInstance().viewSafeDis) {
            viewPos.z += PVPMgrProvider.Get().GetMgr().GetMapManager().GetFinishLine();
        }
        return viewPos;
    }

    public bool IsOutOfSight(Vector3 pos) {
        // With the manager's y at 1000, only z from 950 through 1300 counts as in sight. Each
        // out-of-sight result adds one to the save counter.
        bool isOut = pos.z > PVPMgrProvider.Get().GetMgr().y + 300 || 
                        pos.z < PVPMgrProvider.Get().GetMgr().y - 50;
        if (isOut) {
            OnAddStat("save");
        }
        return isOut;
    }

    public bool IsHaveSkill(string mark) {
        // Checks only skill effects; buff marks return false.
        return mCarSkillEffectDic.ContainsKey(mark);
    }
    #endregion
}
