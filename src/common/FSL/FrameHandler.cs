/*
 * Advances one race simulation in fixed time steps: DoFrame moves cars, steps a Farseer physics
 * world on its own coarser clock, then resolves areas, regions, props, motions, schedules, turn
 * events, finish and death checks, and rankings on every step. Turns come from frame times held by
 * the PVPManager. When op time reaches the next turn, that turn's network events are applied
 * through DoLogicFrame; if they have not arrived, the turn runs without them and lag is reported.
 * State lives in per-player CarInfo objects keyed by player id, plus pending schedules, motions
 * and buff JSON. The copy constructor and GetSyncStateData/SetSyncState let a frame be duplicated
 * or restored.
 */
using FarseerPhysics.Dynamics;
using FarseerPhysics.Common;
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using System;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics.Contacts;

public class FrameHandler
{
    private static Logger logger = new Logger(new MyLogHandler("FrameHandler"));
    /// <summary>
    /// Separate log channel used for skill and net-confirm traces.
    /// </summary>
    private static Logger seLogger = new Logger(new MyLogHandler("skillError"));
    private int mLsTurn = 0;  //当前到点的turn
    private int mLsNetTurn = 0; //当前到点的网络turn
    private SimpleJSON.JSONArray mEvents;  //开始到点前标记的当前turn操作
    private FSWorld mFsWorld;
    /// <summary>
    /// Logic clock of this frame, advanced by RunStepTime on each DoFrame step; the physics world
    /// keeps its own opTime, which trails it by less than FSStepTime.
    /// </summary>
    private long mRunOpTime = 0;
    /// <summary>
    /// Seeded generator; copies continue from the same sequence, and its draw count is written into
    /// and restored from the sync state.
    /// </summary>
    private BJRandom mRandom;
    private BombingLogicCtr mBombLogicCtr;

    /// <summary>
    /// Public flag that makes a cast of skill 12316 end without creating a skill (see
    /// DoLogicEvents).
    /// </summary>
    public bool isShooterAttackBossMissle = false;

    /// <summary>
    /// Player id to car; every car id in incoming events, refresh data and schedules must be a key
    /// here, because several lookups use the indexer, which throws on a missing key.
    /// </summary>
    private Dictionary<string, CarInfo> mCarInfoMap = new Dictionary<string, CarInfo>();
    /// <summary>
    /// Cars not finished, dead or exited, rebuilt by UpdateAvailCars at the start of each DoFrame
    /// step; prop, finish and intersection checks only look at these.
    /// </summary>
    private List<CarInfo> mAvailCars = new List<CarInfo>();
    /// <summary>
    /// Timed actions such as control recovery and revival, cycled once per DoFrame step and dropped
    /// when Cycle reports completion.
    /// </summary>
    private List<PVPSchedule> mSchedules = new List<PVPSchedule>();
    /// <summary>
    /// Active motions keyed by motion id; adding one with an existing id replaces the old one.
    /// </summary>
    private Dictionary<string, PVPMotion> mMotionMap = new Dictionary<string, PVPMotion>();
    /// <summary>
    /// Queued by AddDestroyPropsEvent and consumed and cleared by the next DoDestroyProp, so an
    /// event acts on exactly one step.
    /// </summary>
    private List<DestroyPropsEvent> mDestroyEventList = new List<DestroyPropsEvent>();
    private ArcadeLogicCtr mArcadeLogicCtr;
    /// <summary>
    /// Set when a turn runs without its net events; while it is true, DoTurnEventLogic keeps taking
    /// the lag path even if events exist.
    /// </summary>
    private bool mIsLag;
    /// <summary>
    /// Finished cars in result order, then unfinished cars by running distance, rebuilt each step
    /// by RefreshRankPlayers.
    /// </summary>
    private List<CarInfo> mRankPlayers = new List<CarInfo>();

    private bool mIsBossBattle;
    private BossInfo mBossInfo;
    private bool mIsBoom;
    /// <summary>
    /// Request to break obstacles within arenaRate of center on behalf of carId.
    /// </summary>
    public struct DestroyPropsEvent
    {
        public string carId;
        public Vector3 center;
        public float arenaRate;
    }

    /// <summary>
    /// Buff JSON by buff id, kept so it can be written to and rebuilt from the sync state.
    /// </summary>
    private Dictionary<string, JSONNode> mBuffJsonDic = new Dictionary<string, JSONNode>();

    /// <summary>
    /// Stores the CloneCar result of each input car rather than the caller's object, keyed by
    /// player id, and then builds the physics world at once. The PVPManager from PVPMgrProvider,
    /// its map manager and its net event list must therefore already exist.
    /// </summary>
    public FrameHandler(List<CarInfo> cars, ulong randomSeed, BossInfo bossInfo = null)
    {
        mLsTurn = 0;
        mLsNetTurn = 0;
        mRandom = new BJRandom(randomSeed);
        mBombLogicCtr = new BombingLogicCtr();
        // The arcade controller receives the caller's list, not the cloned cars held in
        // mCarInfoMap.
        mArcadeLogicCtr = new ArcadeLogicCtr(cars);
        mCarInfoMap = new Dictionary<string, CarInfo>();
        foreach (CarInfo carInfo in cars)
        {
            CarInfo copyCarInfo = carInfo.CloneCar();
            mCarInfoMap[copyCarInfo.GetPlayerId()] = copyCarInfo;
        }
        // A non-null boss switches the frame to boss battle mode; DoFrame runs the boss every
        // step.
        if (bossInfo != null)
        {
            mBossInfo = bossInfo;
            mIsBossBattle = true;
        }
        // Runs last so that car bodies are created for the cars already stored in mCarInfoMap.
        BuildNewWorld();
    }

    /// <summary>
    /// Copies turn counters, random state, controllers, cars, boss, buffs, schedules and motions so
    /// the copy can be simulated on its own; mFsWorld and mAvailCars are not assigned here.
    /// </summary>
    public FrameHandler(FrameHandler other)
    {
        mLsTurn = other.mLsTurn;
        mLsNetTurn = other.mLsNetTurn;
        mCarInfoMap = new Dictionary<string, CarInfo>();
        mRandom = new BJRandom(other.mRandom);
        // Same list object as the source; RefreshRankPlayers later replaces it with a new list
        // instead of changing it.
        mRankPlayers = other.mRankPlayers;
        mBombLogicCtr = other.mBombLogicCtr.Clone();
        mArcadeLogicCtr = other.mArcadeLogicCtr.Clone();
        mIsBossBattle = other.mIsBossBattle;
        mIsBoom = other.mIsBoom;
        foreach (CarInfo carInfo in other.mCarInfoMap.Values)
        {
            CarInfo copyCarInfo = carInfo.CloneCar();
            mCarInfoMap[copyCarInfo.GetPlayerId()] = copyCarInfo;
        }
        if (other.mIsBossBattle)
        {
            mBossInfo = other.mBossInfo.CloneBoss();
        }

        // Only the dictionary is new; both frames hold the same JSONNode values.
        mBuffJsonDic = new Dictionary<string, JSONNode>();
        foreach (KeyValuePair<string, JSONNode> item in other.mBuffJsonDic)
        {
            mBuffJsonDic[item.Key] = item.Value;
        }
        // New list but the same PVPSchedule objects as the source frame.
        mSchedules = new List<PVPSchedule>();
        foreach (PVPSchedule schedule in other.mSchedules)
        {
            mSchedules.Add(schedule);
        }
        mMotionMap = new Dictionary<string, PVPMotion>();
        // Each motion is rebuilt through the constructor of its concrete type; a motion matching
        // none of the four type checks is not carried over.
        foreach (PVPMotion motion in other.mMotionMap.Values)
        {
            if (motion is PVPTargetMotion)
            {
                PVPTargetMotion tarMotion = new PVPTargetMotion(motion);
                mMotionMap[tarMotion.GetId()] = tarMotion;
            }
            if (motion is PVPSpeedMotion)
            {
                PVPSpeedMotion speedMotion = new PVPSpeedMotion(motion);
                mMotionMap[speedMotion.GetId()] = speedMotion;
            }
            if (motion is PVPWaitcollideMotion)
            {
                PVPWaitcollideMotion waitCollisionMotion = new PVPWaitcollideMotion(motion);
                mMotionMap[waitCollisionMotion.GetId()] = waitCollisionMotion;
            }
            if (motion is PVETargetBossMotion)
            {
                PVETargetBossMotion targetBossMotion = new PVETargetBossMotion(motion);
                mMotionMap[targetBossMotion.GetId()] = targetBossMotion;
            }
        }
    }

    public BombingLogicCtr bombLogicCtr
    {
        get
        {
            return mBombLogicCtr;
        }
    }

    /// <summary>
    /// Overwrites the transforms of known cars with those the manager holds for the current turn;
    /// ids with no car in this frame are skipped.
    /// </summary>
    private void RefreshPlayerTrans()
    {
        PVPManager worldMgr = PVPMgrProvider.Get().GetMgr();

        JSONClass playerTranses = worldMgr.GetPlayerTrans(mLsTurn).AsObject;
        for (int i = 0; i < playerTranses.Count; i++)
        {
            string playerId = playerTranses.GetKey(i);
            CarInfo carInfo = GetCarInfo(playerId);
            if (carInfo == null)
            {
                continue;
            }
            JSONNode transform = playerTranses[playerId];
            carInfo.SetPlayerTrans(transform);
        }
    }

    /// <summary>
    /// Creates a fresh physics world at the current turn's frame time and adds a body for each car
    /// that is not dead, plus a static body for each wall bound. If the net events for the current
    /// turn are already present, it runs that turn's logic and confirms it at once. It then
    /// broadcasts the time spent.
    /// </summary>
    public void BuildNewWorld()
    {
        PVPManager worldMgr = PVPMgrProvider.Get().GetMgr();
        float startTime = worldMgr.GetCurTurnTime();
        mRunOpTime = worldMgr.GetFrameTime(mLsTurn);
        // The physics clock starts equal to the logic clock, so the first DoFrame step that gets
        // FSStepTime ahead triggers a physics step.
        mFsWorld = new FSWorld(mRunOpTime);
        RefreshPlayerTrans();
        UpdateAvailCars();
        // build body
        foreach (CarInfo carInfo in mCarInfoMap.Values)
        {
            // Dead cars get no body; the Run and DoLogic loops in DoFrame skip them too.
            if (carInfo.isDead) continue;
            Body carBody = FSWorldManager.GetInstance().CreateCarBody(mFsWorld.world, carInfo);
            carInfo.FSBody = carBody;
            // UserData links the body back to its car so the collision handler can find which car
            // was hit.
            carBody.UserData = carInfo;
            // Registered for each car body, so every car contact goes through
            // OnCollisionEventHandler.
            carBody.OnCollision += OnCollisionEventHandler;
        }
        #region 静态物理
        // Wall bounds become static bodies; RefreshRankPlayers adds more the same way when a map
        // segment is appended in loop mode.
        List<Bounds> wallBounds = worldMgr.GetMapManager().GetWallBounds();
        foreach (Bounds bounds in wallBounds)
        {
            Body carBody = FSWorldManager.GetInstance().CreateStaticBody(mFsWorld.world, bounds);
        }
        #endregion
        long nextFrameTime = worldMgr.GetFrameTime(mLsTurn);
        // Both times come from GetFrameTime(mLsTurn), so this normally holds right after the world
        // is built, and the pending turn is applied here.
        if (mRunOpTime >= nextFrameTime)
        {
            JSONArray events = worldMgr.GetNetEventList().GetNetEvents(mLsTurn);
            // Missing events only log a warning; the turn is not confirmed here and mLsNetTurn
            // stays as it was.
            if (events == null)
            {
                UnityEngine.Debug.LogWarning("pvp net Turn is " + worldMgr.GetNetEventList().GetNetFetchTurn() + " netTurn is " + mLsNetTurn + " need turn is " + mLsTurn+ " still null op time is "+mFsWorld.opTime);
            }
            else
            {
                mEvents = events;
                DoLogicFrame();
                //推进到点
                mLsNetTurn = mLsTurn;
                OnConfirmNet(mLsNetTurn);
                mEvents = null;
                seLogger.Log(" net turn is " + mLsNetTurn + " build new world body after confirm"+GetPlayersJson().ToString());
            }
        }
        float endTime = worldMgr.GetCurTurnTime();

        JSONNode json = new JSONClass();

        // Elapsed GetCurTurnTime difference scaled by 1000 and truncated to an int.
        json["cpu"] = new JSONData((int)((endTime - startTime) * 1000));

        EventNotificationCenter.GetInstance().Broadcast("on_pvp_monitor", json);

    }

    /// <summary>
    /// Called by Farseer for each new contact on a car body. It turns the contact into a collision
    /// effect event and, unless the car is already out of control, takes control away and schedules
    /// RecoverCtrlLogic. Returning true keeps the contact active, so the physical response still
    /// happens.
    /// </summary>
    bool OnCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contact contact)
    {
        object userData = fixtureB.Body.UserData;
        CarInfo collCar = null;
        // Prefers fixtureA's car; fixtureB's UserData is used only when fixtureA's body carries
        // none.
        if (fixtureA.Body.UserData != null)
        {
            userData = fixtureA.Body.UserData;
        }

        collCar = (CarInfo)userData;
        FixedArray2<FVector2> Points;
        FVector2 Normal;
        // The manifold's first point is placed in view space as (x, 0.1, y) scaled by 10 for the
        // effect position.
        contact.GetWorldManifold(out Normal, out Points);
        PVPViewEvent viewEvent = new PVPViewEvent("PVP_effect_collide", mFsWorld.opTime, collCar.GetPlayerId());
        // 碰撞特效 
        JSONArray vecJson = JsonUtility.GetVecJson(new Vector3(Points[0].X, 0.1f, Points[0].Y) * 10);
        viewEvent.eventJson = vecJson;
        PVPMgrProvider.Get().GetMgr().GetEventManager().AddViewEvent(viewEvent);

        // 碰撞失控
        if (!collCar.isUnControl)
        {
            // Recovery is due at physics opTime plus the rule's lost-control time; for example,
            // opTime 4000 with a lost time of 500 gives 4500.
            long recoverTime = PVPMgrProvider.Get().GetMgr().GetPvpRule().GetCollideLostTime() + mFsWorld.opTime;
            // A lost time of 0 makes recoverTime equal opTime, so control is not taken and no
            // schedule is added.
            if (recoverTime != mFsWorld.opTime)
            {
                // A car that is already uncontrolled skips this block, so repeated hits before
                // recovery do not add more recovery schedules.
                collCar.isUnControl = true;
                PVPSchedule schedule = new PVPSchedule(collCar.GetPlayerId(), recoverTime, collCar.GetPlayerId(), new RecoverCtrlLogic(collCar), false);
                logger.Log(collCar.GetPlayerId() + "uncontrol now call the collsion now " + schedule.GetTargetTime() + " op time " + mFsWorld.opTime);
                AddSchedule(schedule);
                return true;
            }
        }

        logger.Log(collCar.GetPlayerId() + string.Empty + mFsWorld.opTime);
        return true;
    }


    public int GetLsTurn()
    {
        return mLsTurn;
    }

    public long GetOpTime()
    {
        return mRunOpTime;
    }

    public int GetNetTurn()
    {
        return mLsNetTurn;
    }

    public bool GetIsBoom()
    {
        return mIsBoom;
    }

    public void SetIsBoom(bool isBoom)
    {
        mIsBoom = isBoom;
    }

    /// <summary>
    /// Returns null for an unknown player id instead of throwing.
    /// </summary>
    public CarInfo GetCarInfo(string carKey)
    {
        if (mCarInfoMap.ContainsKey(carKey))
        {
            return mCarInfoMap[carKey];
        }
        return null;
    }

    /// <summary>
    /// Sets the events the next DoLogicFrame call will apply; DoTurnEventLogic and BuildNewWorld
    /// set and clear this field themselves.
    /// </summary>
    public void SetEvents(JSONArray events)
    {
        mEvents = events;
    }

    public FrameHandler CloneFrame()
    {
        FrameHandler newFrame = new FrameHandler(this);
        return newFrame;
    }

    /// <summary>
    /// Replaces any motion with the same id; DoMotion removes it once its Update returns true.
    /// </summary>
    public void AddMotion(PVPMotion motion)
    {
        mMotionMap[motion.GetId()] = motion;
    }

    /// <summary>
    /// The event is applied on the next DoDestroyProp call, which happens within the same DoFrame
    /// step when it is queued during car logic.
    /// </summary>
    public void AddDestroyPropsEvent(CarInfo car, Vector3 center, float arenaRate)
    {
        DestroyPropsEvent dpEvent;
        dpEvent.carId = car.GetPlayerId();
        dpEvent.center = center;
        dpEvent.arenaRate = arenaRate;
        mDestroyEventList.Add(dpEvent);
    }

    public PVPMotion GetMotion(string id)
    {
        if (mMotionMap.ContainsKey(id))
        {
            return mMotionMap[id];
        }
        return null;
    }

    /// <summary>
    /// Live collection of mMotionMap; callers iterating it must not add or remove motions
    /// meanwhile.
    /// </summary>
    public ICollection<PVPMotion> GetMotions()
    {
        return mMotionMap.Values;
    }

    public void AddSchedule(PVPSchedule schedule)
    {
        mSchedules.Add(schedule);
    }

    /// <summary>
    /// Returns the live list, not a copy.
    /// </summary>
    public List<PVPSchedule> GetSchedules()
    {
        return mSchedules;
    }

    /// <summary>
    /// Cycles each schedule once and removes the completed ones after the loop, so the list is not
    /// changed while it is indexed. The loop rereads Count, so schedules added during a Cycle call
    /// are also cycled in this pass.
    /// </summary>
    private void DoSchedule()
    {
        List<PVPSchedule> compelteSchedules = new List<PVPSchedule>();
        for (int i = 0; i < mSchedules.Count; i++)
        {
            PVPSchedule schedule = mSchedules[i];
            bool complete = schedule.Cycle();
            if (complete)
            {
                compelteSchedules.Add(schedule);
            }
        }
        foreach (PVPSchedule schedule in compelteSchedules)
        {
            mSchedules.Remove(schedule);
        }
    }

    /// <summary>
    /// Appends the config of each map area the car's position falls in to the car's areaBuff array.
    /// The loop ends at the first area whose y is above the car's y, so only areas listed before
    /// that one are tested.
    /// </summary>
    private void DoArea(CarInfo carInfo)
    {
        List<MapArea> mapAreas = PVPMgrProvider.Get().GetMgr().GetMapManager().GetMapAreas();
        JSONArray areaBuffs = carInfo.areaBuff;
        foreach (MapArea area in mapAreas)
        {
            if (carInfo.position.y < area.y)
            {
                return;
            }
            if (area.IsInsect(carInfo.position))
            {
                areaBuffs.Add(area.config);
            }
        }
        carInfo.areaBuff = areaBuffs;
    }

    /// <summary>
    /// For each queued event, finds unoccupied obstacle props within arenaRate of the center and
    /// marks them destroyed for the event's car with a trigger effect. The prop lists are fetched
    /// by the center's z value, and the queue is emptied at the end.
    /// </summary>
    private void DoDestroyProp()
    {
        foreach (DestroyPropsEvent dpEvent in mDestroyEventList)
        {
            List<PropLogicModel> propsGo = new List<PropLogicModel>();
            propsGo.AddRange(PVPMgrProvider.Get().GetMgr().GetMapManager().GetPropsGo(dpEvent.center.z));
            propsGo.AddRange(PVPMgrProvider.Get().GetMgr().GetMapManager().GetMoveProps(dpEvent.center.z));
            foreach (PropLogicModel propLogic in propsGo)
            {
                if (propLogic != null && Vector3.Distance(propLogic.GetCurrentPos(), dpEvent.center) <= dpEvent.arenaRate)
                {
                    if (propLogic == null)
                    {
                        continue;
                    }
                    if (propLogic.IsOccupied())
                    {
                        continue;
                    }
                    if (!propLogic.isObstacle)
                    {
                        continue;
                    }
                    CarInfo colCarInfo = GetCarInfo(dpEvent.carId);
                    // The false flag separates this path from OnPropTrigger, which passes true for
                    // a prop the car drives into.
                    colCarInfo.SetDestroyObstacle(propLogic.GetConfig(), false);
                    CreatePropViewEvent("PVP_effect_prop_trigger", dpEvent.carId, propLogic);
                }
            }
        }
        mDestroyEventList.Clear();
    }

    /// <summary>
    /// Picks the car closest to the prop among available cars whose magnet range reaches it.
    /// Returns null when the prop does not allow magnet, is occupied, or no car is in range.
    /// </summary>
    private CarInfo GetTriggerCarThrongMagnet(PropLogicModel prop)
    {
        CarInfo triggerCar = null;
        if (prop.IsAllowMagnet() && !prop.IsOccupied())
        {
            float minDistance = float.MaxValue;
            foreach (CarInfo carInfo in mAvailCars)
            {
                float magnetRange = carInfo.GetMagnetRange();
                float distance = Vector3.Distance(prop.GetCurrentPos(), carInfo.displayPosition);
                // A strict less-than means that, of two cars at equal distance, the one listed
                // first keeps the prop.
                if (distance <= magnetRange && distance < minDistance)
                {
                    minDistance = distance;
                    triggerCar = carInfo;
                }
            }
        }
        return triggerCar;
    }

    /// <summary>
    /// Returns every available car whose golden range reaches the prop, in mAvailCars order, when
    /// the prop is an unoccupied obstacle that allows golden; otherwise the list is empty.
    /// </summary>
    private List<CarInfo> GetTriggerCarThrongGolden(PropLogicModel prop)
    {
        List<CarInfo> triggerCars = new List<CarInfo>();
        if (prop.isObstacle && !prop.IsOccupied() && prop.IsAllowGolden())
        {
            foreach (CarInfo carInfo in mAvailCars)
            {
                float magnetRange = carInfo.GetGoldenRage();
                float distance = Vector3.Distance(prop.GetCurrentPos(), carInfo.displayPosition);
                if (distance <= magnetRange)
                {
                    triggerCars.Add(carInfo);
                }
            }
        }
        return triggerCars;
    }

    /// <summary>
    /// Returns the available car whose bounds intersect the given bounds and whose display position
    /// is nearest its center, skipping exceptCar, or null if none intersects.
    /// </summary>
    public CarInfo GetInsectCar(Bounds bound, CarInfo exceptCar = null)
    {
        float minDistance = -1;
        CarInfo insectCar = null;
        foreach (CarInfo carInfo in mAvailCars)
        {
            if (carInfo == exceptCar)
            {
                continue;
            }
            if (carInfo.GetBounds().Intersects(bound))
            {
                float distance = Vector3.Distance(bound.center, carInfo.displayPosition);
                if (insectCar == null || minDistance > distance)
                {
                    insectCar = carInfo;
                    minDistance = distance;
                }
            }
        }
        return insectCar;
    }

    /// <summary>
    /// Advances every motion by deltaTime and removes those whose Update returns true, after the
    /// loop. Update must not add to mMotionMap, since changing a Dictionary during foreach throws.
    /// </summary>
    public void DoMotion(long deltaTime)
    {
        List<PVPMotion> removeMotions = new List<PVPMotion>();
        foreach (PVPMotion motion in mMotionMap.Values)
        {
            if (motion.Update(deltaTime))
            {
                removeMotions.Add(motion);
            }
        }
        foreach (PVPMotion motion in removeMotions)
        {
            mMotionMap.Remove(motion.GetId());
        }
    }

    /// <summary>
    /// Only runs when the manager has an AI action handler. It passes each available car at most
    /// one intersecting AI action prop per step, the first one the car accepts.
    /// </summary>
    private void DoAIActionProp()
    {
        if(PVPMgrProvider.Get().GetMgr().aiActionEventDel == null)
        {
            return;
        }
        foreach (CarInfo carinfo in mAvailCars)
        {
            List<AIActionLogicModel> activeProps = PVPMgrProvider.Get().GetMgr().GetMapManager().GetAIActionGo(carinfo.position.y);
            Bounds carBounds = carinfo.GetBounds();
            foreach (AIActionLogicModel activeProp in activeProps)
            {
                if(carBounds.Intersects(activeProp.GetBounds()) && carinfo.TrySetAIActionProp(activeProp))
                {
                    PVPMgrProvider.Get().GetMgr().aiActionEventDel(carinfo.GetPlayerId(), activeProp);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Moves props, then for each prop gives a trigger to the single nearest available car that
    /// either overlaps it or has it in magnet range. Golden pickup is handled separately per car
    /// and does not take part in choosing the trigger car.
    /// </summary>
    private void DoProp()
    {
        PVPMgrProvider.Get().GetMgr().GetMapManager().MovePropRun(mRunOpTime);
        //临时添加的道具动画化
        PVPMgrProvider.Get().GetMgr().GetMapManager().TempMovePropRun();
        Dictionary<PropLogicModel, JSONNode> triggerNodes = new Dictionary<PropLogicModel, JSONNode>();
        foreach (CarInfo carInfo in mAvailCars)
        {
            Bounds carBounds = carInfo.GetBounds();
            // The map manager's prop lists are looked up by the car's y position; moving and
            // temporary props are added so all are tested in the same pass.
            List<PropLogicModel> propsGos = PVPMgrProvider.Get().GetMgr().GetMapManager().GetPropsGo(carInfo.position.y);
            propsGos.AddRange(PVPMgrProvider.Get().GetMgr().GetMapManager().GetMoveProps(carInfo.position.y));
            //临时添加的道具验证碰撞
            propsGos.AddRange(PVPMgrProvider.Get().GetMgr().GetMapManager().GetTemoPropGo());
            propsGos.AddRange(PVPMgrProvider.Get().GetMgr().GetMapManager().GetTempMovePropGo());
            foreach (PropLogicModel propLogic in propsGos)
            {
                if (propLogic == null)
                {
                    continue;
                }
                // Props with id 10311 are handled only by DoRegion, not as pickups.
                if(propLogic.id == 10311)
                {
                    continue;
                }
                if (propLogic.IsOccupied())
                {
                    continue;
                }
                // Props 10101 and 10102 can trigger only while isOpen is set.
                if(propLogic.id == 10101 || propLogic.id == 10102)
                {
                    if(!propLogic.isOpen)
                    {
                        continue;
                    }
                }
                float distance = Vector3.Distance(propLogic.GetCurrentPos(), carInfo.displayPosition);
                //地方吃金币的时候就不用吸了
                if (propLogic.IsAllowGolden() && distance < carInfo.GetGoldenRage())
                {
                    if(carInfo.TrySetGoldenConfig(propLogic))
                    {
                        //金币道具有光圈 所以创建特效
                        CreatePropViewEvent("PVP_prop_golden", carInfo.GetPlayerId(), propLogic);
                    }
                }
                bool trigger = false;
                bool magnent = false;
                // Overlap is tested first, so a car touching the prop records magnet 0 even when
                // the prop is also in magnet range.
                if (carBounds.Intersects(propLogic.GetBound()))
                {
                    trigger = true;
                }
                else if (propLogic.IsAllowMagnet() && distance <= carInfo.GetMagnetRange())
                {
                    magnent = true;
                    trigger = true;
                }
                if (trigger)
                {
                    // Keeps one entry per prop and replaces it only when this car is strictly
                    // closer. For example, cars at 3.0 and 2.5 go to the second car, while a later
                    // car at 2.5 would not replace it.
                    if (triggerNodes.ContainsKey(propLogic))
                    {
                        JSONNode existNode = triggerNodes[propLogic];
                        if (distance < existNode["dis"].AsFloat)
                        {
                            existNode["car"] = carInfo.GetPlayerId();
                            existNode["dis"] = new JSONData(distance);
                            existNode["magent"] = new JSONData(magnent ? 1 : 0);
                            triggerNodes[propLogic] = existNode;
                        }
                    }
                    else
                    {
                        JSONNode node = new JSONClass();
                        node["car"] = carInfo.GetPlayerId();
                        node["dis"] = new JSONData(distance);
                        node["magent"] = new JSONData(magnent ? 1 : 0);
                        triggerNodes[propLogic] = node;
                    }
                }
            }
        }
        foreach (PropLogicModel prop in triggerNodes.Keys)
        {
            JSONNode node = triggerNodes[prop];
            string carid = node["car"];
            // Each entry's car id came from mAvailCars, so the lookup finds the car.
            CarInfo trigCar = mCarInfoMap[carid];
            OnPropTrigger(trigCar, prop);
            if (node["magent"].AsInt > 0)
            {
                CreatePropViewEvent("PVP_prop_magent", trigCar.GetPlayerId(), prop);
            }
        }
    }

    /// <summary>
    /// Applies a prop to the car that triggered it: a forever-existing prop goes on only if the car
    /// accepts it. The car may get a random prop skill, is marked as having destroyed the obstacle,
    /// takes the prop config and any extra skill, and a trigger effect event is queued.
    /// </summary>
    private void OnPropTrigger(CarInfo colliderCar, PropLogicModel prop)
    {
        bool canRemove = true;
        // If TrySetForeverProp refuses the prop, the method returns before any effect or view
        // event, so the prop is left for a later step.
        if(prop.isForeverExist)
        {
            canRemove = colliderCar.TrySetForeverProp(prop);
        }
        if(!canRemove)
        {
            return;
        }

        JSONNode propCfg = prop.GetConfig();
        string propskill = (string)propCfg["道具候选"];
        // A random prop skill is drawn only when the car holds none (propSkillId of 0 or less) and
        // the 道具候选 field is not empty.
        if (colliderCar.propSkillId <= 0 && !string.IsNullOrEmpty(propskill))
        {
            PVPMgrProvider.Get().GetMgr().GetSkillFactory().PropSkillIdRandom(colliderCar);
            seLogger.Log(GetOpTime()+" skillid is "+ colliderCar.propSkillId);
        }

        colliderCar.SetDestroyObstacle(propCfg, true);
        colliderCar.SetConfig(prop.GetConfig());
        // The prop and extra skill are set on the car only when the config has a skill entry.
        if (prop.GetConfig()["skill"] != null)
        {
            int skillId = prop.GetConfig()["skill"].AsInt;
            colliderCar.SetNowTriggerProp(prop);
            colliderCar.SetExrSkill(skillId);
        }
        CreatePropViewEvent("PVP_effect_prop_trigger", colliderCar.GetPlayerId(), prop);
    }

    /// <summary>
    /// Adds the config of each 10311 prop the car overlaps to the car's regions array in place. The
    /// dictionary keeps one entry per config id, so overlapping two props that share an id adds it
    /// once per step.
    /// </summary>
    private void DoRegion(CarInfo carInfo)
    {
        JSONArray regions = carInfo.regions;
        Dictionary<int, JSONNode> regionIds = new Dictionary<int, JSONNode>();
        Bounds carBounds = carInfo.GetBounds();
        List<PropLogicModel> propsGos = PVPMgrProvider.Get().GetMgr().GetMapManager().GetPropsGo(carInfo.position.y);
        foreach (PropLogicModel propLogic in propsGos)
        {
            if(propLogic == null)
            {
                continue;
            }
            if(propLogic.id != 10311)
            {
                continue;
            }
            Bounds propBounds = propLogic.GetBound();
            JSONNode config = propLogic.GetConfig();
            
            if (regionIds.ContainsKey(config["id"].AsInt))
            {
                continue;
            }
            if (carBounds.Intersects(propBounds))
            {
                regionIds[config["id"].AsInt] = config;
                regions.Add(propLogic.GetConfig());
            }
        }
    }

    /// <summary>
    /// Runs PostLogic for every car in the map, including dead and finished ones.
    /// </summary>
    private void DoBuff()
    {
        foreach (CarInfo carInfo in mCarInfoMap.Values)
        {
            carInfo.PostLogic();
        }
    }

    /// <summary>
    /// Applies the current turn's events in order. Each event is an array of type, car id and
    /// value; a skill event whose value is 12312 is sent to the bombing controller with element 1
    /// read as a long. After the loop, every controllable car without a "dir" event this turn has
    /// its x velocity set back to 0, so steering only lasts one turn.
    /// </summary>
    private void DoLogicEvents()
    {
        if (mEvents == null)
        {
            return;
        }
        if (mEvents.Count <= 0)
        {
            return;
        }
        List<string> hasDir = new List<string>();
        for (int i = 0; i < mEvents.Count; i++)
        {
            JSONNode ev = mEvents[i];
            string evType = ev[0];
            if (evType == "skill" && ev[2].AsInt == 12312)
            {
                mBombLogicCtr.Cast(ev[1].AsLong);
                continue;
            }
            string carId = ev[1];
            // The indexer throws if the event names a car not in this frame.
            CarInfo evCar = mCarInfoMap[carId];
            switch (evType)
            {
                case "dir":
                    // Uncontrolled cars ignore steering but are not added to hasDir, and the reset
                    // after the loop also skips them.
                    if (!evCar.isUnControl)
                    {
                        Vector3 velocity = evCar.velocity;
                        velocity.x = ev[2].AsFloat;
                        evCar.velocity = velocity;
                        hasDir.Add(carId);
                    }

                    // A steering value above 0.1 is also reported as a skill cast.
                    if (ev[2].AsFloat > 0.1f)
                    {
                        PVPMgrProvider.Get().GetMgr().CallSkillCast(ev);
                    }
                    break;
                case "jump":
                    evCar.Jump();
                    PVPMgrProvider.Get().GetMgr().CallSkillCast(ev);
                    break;
                case "skill":
                    int skillId = ev[2].AsInt;
                    JSONNode skillConfig = ConfigManager.GetInstance().GetSkillConfig(skillId);

                    PVPMgrProvider.Get().GetMgr().CallSkillCast(ev);
                    // The skill runs only if it is the car's prop skill, its own skill, 12300, or
                    // its config has 特殊技能 above 0; CallSkillCast above is called even when none of
                    // these hold.
                    if ((evCar.propSkillId == skillId || evCar.skillId == skillId || skillId == 12300 || skillConfig["特殊技能"].AsInt >0))
                    {
                        // Skill 12300 is refused once GetCurTurnTime passes 1000.
                        if(skillId == 12300 && PVPMgrProvider.Get().GetMgr().GetCurTurnTime() > 1000)
                        {
                            break;
                        }

                        int spConsume = skillConfig["sp"].AsInt;
                        // A prop skill is used up instead of costing sp, so the car must pick up
                        // another prop to cast it again.
                        if (evCar.propSkillId == skillId)
                        {
                            evCar.propSkillId = 0;
                        }else if(skillConfig["特殊技能"].AsInt > 0)
                        {
                            // A special skill costs no sp; 12316 is blocked while
                            // isShooterAttackBossMissle is set.
                            if(skillId == 12316 && isShooterAttackBossMissle == true)
                            {
                                break;
                            }
                        }
                        else if (evCar.Sp >= spConsume)
                        {
                            // The cost grows by whole tens of the sp left over. For example, Sp 57
                            // and cost 20 leave 37, which adds 30, so 50 is taken and 7 remains.
                            int spRem = evCar.Sp - spConsume;
                            spConsume = spConsume + (spRem / 10) * 10;
                            evCar.AddSp(-spConsume);
                        }
                        else
                        {
                            logger.Log(evCar.GetPlayerId() + " cast skill id " + skillId + " no enough sp ");
                            break;
                        }
                        // The skill receives the total sp taken; for prop and special skills that
                        // is the config's sp value even though nothing was deducted.
                        Skill skill = PVPMgrProvider.Get().GetMgr().GetSkillFactory().CreateSkill(evCar.GetPlayerId(), evCar.position, skillConfig, spConsume, evCar.GetNowTriggerProp());
                        skill.OnStart();
                    }
                    break;
            }

        }
        foreach (string carId in mCarInfoMap.Keys)
        {
            CarInfo evCar = mCarInfoMap[carId];
            if (!hasDir.Contains(carId))
            {
                if(!evCar.isUnControl)
                {
                    Vector3 velocity = evCar.velocity;
                    velocity.x = 0;
                    evCar.velocity = velocity;
                }
            }
        }
    }

    /// <summary>
    /// Extra-skill events and turn callbacks run before the turn's own events, then buffs and the
    /// arcade controller update, so buffs see this turn's steering and casts.
    /// </summary>
    public void DoLogicFrame()
    {
        PVPMgrProvider.Get().GetMgr().DealExrSkillEvent(this);
        // 回合事件处理      
        PVPMgrProvider.Get().GetMgr().CallTurnRun();
        DoLogicEvents();
        DoBuff();
        mArcadeLogicCtr.Update();
    }

    /// <summary>
    /// Rebuilds the list of cars still racing and returns the same new list that mAvailCars now
    /// refers to.
    /// </summary>
    private List<CarInfo> UpdateAvailCars()
    {
        List<CarInfo> availCars = new List<CarInfo>();
        foreach (CarInfo carInfo in mCarInfoMap.Values)
        {
            if (!carInfo.isFinishLine && !carInfo.isDead && !carInfo.isExitGame)
            {
                availCars.Add(carInfo);
            }
        }
        mAvailCars = availCars;
        return availCars;
    }

    /// <summary>
    /// Runs logic steps of RunStepTime until the logic clock reaches targetTime, capped at one
    /// NetFrameTime ahead of the current op time so a single call never crosses more than one net
    /// frame. Each step moves cars, steps physics when FSStepTime has built up, runs per-car logic,
    /// then props, motions, schedules, turn events, finish checks and ranking.
    /// </summary>
    public void DoFrame(long targetTime)
    {
        int fsStep = ConfigManager.GetInstance().GetValueConfig()["FSStepTime"].AsInt;
        int runStep = ConfigManager.GetInstance().GetValueConfig()["RunStepTime"].AsInt;
        Vector3 focusCar = Vector3.zero;
        long netTime = mRunOpTime + ConfigManager.GetInstance().NetFrameTime;
        if (netTime < targetTime)
        {
            targetTime = netTime;
        }
        // The clock can overshoot targetTime by less than one runStep; for example, from 0 with
        // runStep 30 and target 100, it stops at 120.
        while (mRunOpTime < targetTime)
        {
            // GameObjects run
            UpdateAvailCars();
            foreach (CarInfo carinfo in mCarInfoMap.Values)
            {
                if (carinfo.isDead || carinfo.isExitGame)
                    continue;
                carinfo.Run(runStep);
                // The local player's position is passed to the boss; if that car is dead or
                // absent, the boss gets Vector3.zero.
                if (carinfo.GetPlayerId() == GameData.GetInstance().userId)
                {
                    focusCar = carinfo.position;
                }
            }

            if (mBossInfo != null)
            {
                mBossInfo.Run(focusCar);
            }
            mRunOpTime += runStep;
            // FS runs
            bool isStepPhysics = false;
            // With RunStepTime 20 and FSStepTime 40, physics steps on every second logic step;
            // Step takes seconds, hence the division by 1000.
            if (mRunOpTime - mFsWorld.opTime >= fsStep)
            {
                mFsWorld.world.Step(fsStep / 1000.0f);
                mFsWorld.opTime += fsStep;
                isStepPhysics = true;
            }
            foreach (CarInfo carinfo in mCarInfoMap.Values)
            {
                if (carinfo.isDead || carinfo.isExitGame)
                    continue;
                if (isStepPhysics)
                {
                    // PostFsStep runs only after a step that actually moved physics.
                    carinfo.PostFsStep();
                }
                carinfo.StartLogicFrame();
                DoArea(carinfo);
                DoRegion(carinfo);
                carinfo.DoLogic(runStep);
            }
            // Queued destructions run before new prop triggers, so obstacles broken this step are
            // marked before pickups are checked.
            DoDestroyProp();
            DoProp();
            DoAIActionProp();
            // Motions advance by FSStepTime on every logic step, whether or not physics stepped.
            DoMotion(fsStep);
            DoSchedule();
            // Turn events come after all per-step logic, so a newly reached turn affects the next
            // step.
            DoTurnEventLogic();
            DoCheckFinish();
            RefreshRankPlayers();
        }

    }

    /// <summary>
    /// Copies the "pos" of each listed player onto its car; a user id missing from this frame makes
    /// GetCarInfo return null and the assignment throws.
    /// </summary>
    public void OnRefreshData(JSONNode data)
    {
        if (data["players"] == null)
        {
            return;
        }
        JSONArray players = data["players"].AsArray;
        if (players != null)
        {
            for (int i = 0; i < players.Count; i++)
            {
                JSONNode player = players[i];
                string playerId = player["userId"];


                CarInfo carInfo = GetCarInfo(playerId);
                carInfo.position = JsonUtility.GetVec(player["pos"].AsArray);
            }
        }
    }

    /// <summary>
    /// Builds the ranking: finished cars in the result's order, then all other cars, dead and
    /// exited ones included, by runningDistance from highest to lowest. In loop mode it appends a
    /// map segment when the leader passes the last segment's offset length.
    /// </summary>
    private void RefreshRankPlayers()
    {
        PVPManager mgr = PVPMgrProvider.Get().GetMgr();
        List<CarInfo> rankPlayers = new List<CarInfo>();
        List<CarInfo> finishRankCar = mgr.GetPVPResult().GetCarRanks();
        foreach (CarInfo carInfo in finishRankCar)
        {
            rankPlayers.Add(GetCarInfo(carInfo.GetPlayerId()));
        }
        List<CarInfo> unFinishedRankCar = new List<CarInfo>();
        foreach (CarInfo carInfo in mCarInfoMap.Values)
        {
            if (!rankPlayers.Contains(carInfo))
            {
                unFinishedRankCar.Add(carInfo);
            }
        }
        // List.Sort is not stable, so cars with equal distance may come in either order.
        unFinishedRankCar.Sort(SortCompare);
        rankPlayers.AddRange(unFinishedRankCar);
        mRankPlayers = rankPlayers;

        if (mgr.GetPvpRule().IsLoopModel())
        {
            // Indexing the first entry requires at least one car in the frame.
            if (mRankPlayers[0].position.y > mgr.GetMapManager().GetMapLogicItem(mgr.GetMapManager().GetMapCount() - 1).GetOffsetLength())
            {
                mgr.GetMapManager().AddNewMap();
                List<Bounds> wallBounds = mgr.GetMapManager().GetWallBounds();
                foreach (Bounds bounds in wallBounds)
                {
                    // Static bodies are created for every bound GetWallBounds returns after the
                    // map is added.
                    Body carBody = FSWorldManager.GetInstance().CreateStaticBody(mFsWorld.world, bounds);
                }
            }
        }
    }

    /// <summary>
    /// Returns a copy so callers can change it without touching mRankPlayers.
    /// </summary>
    public List<CarInfo> GetRankPlayers()
    {
        List<CarInfo> rankPlayers = new List<CarInfo>();
        rankPlayers.AddRange(mRankPlayers);
        return rankPlayers;
    }

    /// <summary>
    /// Rank is 1-based; 0 means the player is not in the ranking.
    /// </summary>
    public int GetRank(string playerId)
    {
        List<CarInfo> rankPlayers = GetRankPlayers();
        for (int i = 0; i < rankPlayers.Count; i++)
        {
            if (rankPlayers[i].GetPlayerId() == playerId)
            {
                return i + 1;
            }
        }
        return 0;
    }

    /// <summary>
    /// Orders by runningDistance from highest to lowest.
    /// </summary>
    private int SortCompare(CarInfo car1, CarInfo car2)
    {
        if (car1.runningDistance > car2.runningDistance)
        {
            return -1;
        }
        else if (car1.runningDistance < car2.runningDistance)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Snapshot of every car's JSON keyed by player id, used for trace logging.
    /// </summary>
    public JSONNode GetPlayersJson()
    {
        JSONNode node = new JSONClass();
        foreach (CarInfo carInfo in mCarInfoMap.Values)
        {
            node[carInfo.GetPlayerId()] = carInfo.ToJson();
        }
        return node;
    }
    /// <summary>
    /// 更新到点操作
    /// </summary>
    private void DoTurnEventLogic()
    {
        // A turn begins once op time reaches the frame time of the next turn. If its net events
        // are missing, or the frame is already lagging, the logic frame runs with whatever mEvents
        // holds, normally null after the last confirm, and lag is reported. Otherwise the events
        // are applied and the turn is confirmed.
        long nextTurnTime = PVPMgrProvider.Get().GetMgr().GetFrameTime(mLsTurn+1);
        if (GetOpTime() >= nextTurnTime)
        {
            mLsTurn++;
            JSONArray events = PVPMgrProvider.Get().GetMgr().GetNetEventList().GetNetEvents(mLsTurn);
            // Testing mIsLag keeps a lagging frame on this path even after events arrive for a
            // later turn.
            if (events == null || mIsLag)
            {
                UnityEngine.Debug.LogWarning("null net turn events with optime "+GetOpTime());
                PVPMgrProvider.Get().GetMgr().ReportLag(this);
                DoLogicFrame();
                mIsLag = true;
            }
            else
            {
                // The test uses the net turn confirmed before this one, so transforms are
                // refreshed after turns 0, 3, 6 and so on.
                if(mLsNetTurn % 3 == 0)
                {
                    RefreshPlayerTrans();
                }
                mEvents = events;
                DoLogicFrame();
                //推进到点
                mLsNetTurn = mLsTurn;
                OnConfirmNet(mLsNetTurn);
                mEvents = null; // stored in net turn list
            }
        }
    }

    /// <summary>
    /// The manager receives a turn number, though the parameter is named as a time.
    /// </summary>
    private void OnConfirmNet(long nextTurnTime)
    {
        PVPMgrProvider.Get().GetMgr().OnConfirmNet(nextTurnTime);
    }

    /// <summary>
    /// For each available car, handles finish-line passes and death. A pass ends the race when
    /// circleCount has reached the limit minus one; otherwise it starts the next lap. With a limit
    /// of 3, the third pass (circleCount 2) raises the finish event.
    /// </summary>
    private void DoCheckFinish()
    {
        // 检测终点
        foreach (CarInfo carInfo in mAvailCars)
        {
            if (carInfo.IsPassFinishLine(PVPMgrProvider.Get().GetMgr().GetMapManager().GetFinishLine()))
            {
                carInfo.RecordFastCircleTime();
                // RecordFastCircleTime runs on every pass, including the final one.
                if (carInfo.circleCount >= PVPMgrProvider.Get().GetMgr().GetPvpRule().GetLimitCircle() - 1)
                {
                    PVPViewEvent pvpFinishLineEvent = new PVPCarFinishLineEvent(GetOpTime(), carInfo.GetPlayerId());
                    PVPMgrProvider.Get().GetMgr().GetEventManager().AddViewEvent(pvpFinishLineEvent);
                }
                else
                {
                    carInfo.circleCount++;
                    carInfo.InitCircle();
                }
            }
            if (carInfo.hp <= 0)
            {
                // isDead keeps a car from dying twice; it stays in mAvailCars until the next
                // step's UpdateAvailCars.
                if (!carInfo.isDead)
                {
                    carInfo.Dead();
                    // A life limit of 0 or less means unlimited revivals. Otherwise revival is
                    // scheduled while deadCount is at most the limit; with a limit of 2, a third
                    // death gets no revival.
                    if (PVPMgrProvider.Get().GetMgr().GetPvpRule().LimitLifeCount() <= 0 || carInfo.deadCount <= PVPMgrProvider.Get().GetMgr().GetPvpRule().LimitLifeCount())
                    {
                        long revivalTime = GetOpTime() + PVPMgrProvider.Get().GetMgr().GetPvpRule().GetDeadTime();
                        PVPSchedule schedule = new PVPSchedule(carInfo.GetPlayerId(), revivalTime, carInfo.GetPlayerId(), new RevivalLogic(carInfo), false);

                        AddSchedule(schedule);
                    }
                    //碎卡特效
                    PVPViewEvent viewEvent = new PVPViewEvent("PVP_effect_dead", PVPMgrProvider.Get().GetMgr().GetCurTurnTime(), carInfo.GetPlayerId());
                    PVPMgrProvider.Get().GetMgr().GetEventManager().AddViewEvent(viewEvent);
                }
            }
        }
    }

    public bool IsLag()
    {
        return mIsLag;
    }

    public FSWorld GetFsWorld()
    {
        return mFsWorld;
    }

    public BJRandom GetRandom()
    {
        return mRandom;
    }

    public ICollection<CarInfo> GetCarInfos()
    {
        return mCarInfoMap.Values;
    }

    public BossInfo GetBossInfo()
    {
        return mBossInfo;
    }

    /// <summary>
    /// Trigger events carry op time in a prop event; every other name becomes a prop animation
    /// event with the same time.
    /// </summary>
    private void CreatePropViewEvent(string eventName, string carId, PropLogicModel prop)
    {
        PVPViewEvent pvpViewEvent;
        if (eventName == "PVP_effect_prop_trigger")
        {
            pvpViewEvent = new PVPPropEvent(GetOpTime(), carId, prop);
        }
        else
        {
            pvpViewEvent = new PropAniEvent(eventName, mRunOpTime, carId, prop);
        }
        PVPMgrProvider.Get().GetMgr().GetEventManager().AddViewEvent(pvpViewEvent);
    }

    /// <summary>
    /// Replaces any buff JSON stored under the same id.
    /// </summary>
    public void AddBuffJson(string id, JSONNode json)
    {
        mBuffJsonDic[id] = json;
    }

    public void RemoveBuffJson(string id)
    {
        if (mBuffJsonDic.ContainsKey(id))
        {
            mBuffJsonDic.Remove(id);
        }
    }

    /// <summary>
    /// Packs every car's sync state, both turn counters, the random draw count, bomb state, op time
    /// and buff JSON into one object that SetSyncState reads back.
    /// </summary>
    public JSONNode GetSyncStateData()
    {
        JSONClass json = new JSONClass();
        JSONArray pArr = new JSONArray();
        foreach (CarInfo info in mCarInfoMap.Values)
        {
            pArr.Add(info.GetSyncState());
        }
        json["players"] = pArr;
        json["netTurn"] = new JSONData(mLsNetTurn);
        json["turn"] = new JSONData(mLsTurn);
        json["randomCount"]= new JSONData(mRandom.GetRandNum());
        mBombLogicCtr.ToJson(json);
        json["opTime"] = new JSONData(mRunOpTime);

        JSONClass bufflist = new JSONClass();
        foreach (KeyValuePair<string, JSONNode> item in mBuffJsonDic)
        {
            bufflist[item.Key] = item.Value;
        }
        json["buff"] = bufflist;
        return json;
    }

    /// <summary>
    /// Restores a state produced by GetSyncStateData; a state with turn 0 or less is ignored
    /// entirely.
    /// </summary>
    public void SetSyncState(JSONNode json)
    {
        UnityEngine.Debug.LogWarning("同步信息：\n"+json.ToString());
        if (json["turn"].AsInt <= 0)
        {
            return;
        }
        JSONArray players = json["players"].AsArray;
        for (int i = 0; i < players.Count; i++)
        {
            // Players are matched by id; entries with no matching car are skipped.
            foreach (CarInfo info in mCarInfoMap.Values)
            {
                if (players[i]["id"].Value == info.GetPlayerId())
                {
                    info.SetSyncState(players[i].AsObject);
                }
            }
        }
        mLsNetTurn = json["netTurn"].AsInt;
        mLsTurn = json["turn"].AsInt;
        // Restoring the draw count lines the random sequence up with the sender's.
        mRandom.SetRandNum(json["randomCount"].AsInt);
        mBombLogicCtr.SyncState(json);
        mRunOpTime = json["opTime"].AsLong;
        // Buffs are added to mBuffJsonDic without clearing the existing entries, so buffs not in
        // the state stay.
        JSONClass bufflist = json["buff"].AsObject;
        for (int i = 0; i < bufflist.Count; i++)
        {
            AddBuffJson(bufflist.GetKey(i), bufflist[i]);
            // A Buff is built from each entry and not kept here, so any effect comes from its
            // constructor.
            new Buff(bufflist[i].AsObject);
        }
    }
}
