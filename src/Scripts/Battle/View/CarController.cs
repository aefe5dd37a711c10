/*
 * Drives the on-screen car for one player in a PVP race from that player's CarInfo. CreateCar
 * loads the prefab and runs Init then CreateCarModel. Init subscribes to the event center, and
 * OnDestroy unsubscribes. OnDisplayCar moves the transform and refreshes animation from each new
 * CarInfo. Event handlers act only for this car's player id, create or destroy effects under marks
 * held in the mark fields, and often pass the event on to TryExecutePlayerAction. OnNetConfirm
 * checks those marks against the frame handler's state and ends effects whose logic state is gone.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using SimpleJSON;

public class CarController : MonoBehaviour
{
    /// <summary>
    /// Parent for skill, prop, revive and region effects.
    /// </summary>
    public GameObject effectMountObj;
    public GameObject nameShowObj;

    /// <summary>
    /// Made on the first confirmed death and destroyed only by ClearEffect. While it is set, later
    /// death events show nothing.
    /// </summary>
    private GameObject mEffectDead;
    /// <summary>
    /// Destroyed by Unity two seconds after creation, after which it compares equal to null and a
    /// new revival can show again.
    /// </summary>
    private GameObject mEffectRevive;
    private CarAnimatorViewCtr mAnimatorView;
    /// <summary>
    /// Local position before the latest OnDisplayCar move, used for turn detection and the track
    /// wrap check.
    /// </summary>
    protected Vector3 mLastPosition;
    /// <summary>
    /// Effect for region id 10311, created hidden in Init and toggled in OnDisplayCar.
    /// </summary>
    protected GameObject mBogPasteObj;
    /// <summary>
    /// Current state, replaced by SetCarInfo and OnDisplayCar, while mInitCarInfo stays as given to
    /// Init and supplies the identity used by GetPlayerId and OnNetConfirm.
    /// </summary>
    protected CarInfo mCarInfo;
    protected CarInfo mInitCarInfo;
    protected bool mIsJump = false;
    public int carId;

    public string mCarId;

    private AudioClip[] mSoundEffectClips;

    /// <summary>
    /// Mark of the single shown type 12000 buff effect. Empty means none is shown.
    /// </summary>
    protected string mInvincibleMark = string.Empty;
    /// <summary>
    /// Mark of the single shown effect for skill ids 12313 or 12314. Empty means none is shown.
    /// </summary>
    protected string mAddSpeedSkillMark = string.Empty;

    /// <summary>
    /// Skill mark to skill id for effects started in OnSkillStart and not yet ended by OnSkillCast
    /// or SkillInvalidView. Start adds, and cast or invalid removes.
    /// </summary>
    protected Dictionary<string, int> mSkillMarkDic = new Dictionary<string, int>();

    /// <summary>
    /// Buff event mark to buff id. Several marks can share an id, but the effect is keyed by
    /// GetBuffMark(id), so one effect per id stays until the last mark with that id ends.
    /// </summary>
    protected Dictionary<string, int> mBuffMarkDic = new Dictionary<string, int>();

    /// <summary>
    /// Init must run before CreateCarModel, because CreateCarModel reads mCarInfo. The loaded
    /// prefab must carry a CarController.
    /// </summary>
    public static CarController CreateCar(GameObject parentObj, CarInfo carInfo)
    {
        GameObject carObj = ImageResource.LoadUICar(parentObj, carInfo.GetCarId());
        carObj.transform.parent = parentObj.transform;
        CarController carController = carObj.GetComponent<CarController>();
        carController.Init(carInfo);
        carController.CreateCarModel(carInfo);
        return carController;
    }

    public void Init(CarInfo carInfo)
    {
        mCarInfo = carInfo;
        mInitCarInfo = carInfo;
        mCarId = mCarInfo.GetPlayerId();
        // Finds the animator controller on the child named aniTarget.
        mAnimatorView = Gow.c(gameObject).Find<CarAnimatorViewCtr>("aniTarget");
        // Places the car at its starting view position before any OnDisplayCar call.
        Vector3 viewPos = TranslatePos(carInfo.position);
        transform.localPosition = viewPos;
        // Paired with UnRegistDelegate in OnDestroy.
        RegistDelegate();
        carId = mCarInfo.GetCarId();


        mBogPasteObj = PVPSkillPlayer.Create("Car/Effect/effect_skill_play_", 10311, effectMountObj, false).gameObject;
        mBogPasteObj.SetActive(false);
    }

    private void CreateCarModel(CarInfo carInfo)
    {
        // Applies the material chosen by car id and materialId to the car_model child, then
        // creates the name label under nameShowObj.
        ImageResource.ReplaceCarMaterial(Gow.c(this.gameObject).Find("car_model"), carInfo.GetCarId(), carInfo.materialId);
        PVPViewManager.GetInstance().CreatePlayerName(mCarInfo.GetPlayerName(), nameShowObj);
    }

    /// <summary>
    /// Removes every handler so the event center stops calling into a destroyed component.
    /// </summary>
    void OnDestroy()
    {
        UnRegistDelegate();
    }

    /// <summary>
    /// Each AddListener here has a matching RemoveListener in UnRegistDelegate. An override must
    /// keep the two in step.
    /// </summary>
    protected virtual void RegistDelegate()
    {
        EventNotificationCenter.GetInstance().AddListener<PVPViewEvent>(BattleCultureConst.PVP_effect_prop_trigger, OnPropCollide);
        EventNotificationCenter.GetInstance().AddListener<PVPViewEvent>(BattleCultureConst.PVP_effect_collide, OnWallCollide);
        EventNotificationCenter.GetInstance().AddListener<PVPViewEvent>(BattleCultureConst.PVP_effect_skill_start, OnSkillStart);
        EventNotificationCenter.GetInstance().AddListener<PVPViewEvent>(BattleCultureConst.PVP_effect_skill_cast, OnSkillCast);
        EventNotificationCenter.GetInstance().AddListener<PVPViewEvent>(BattleCultureConst.PVP_effect_dead, OnDead);
        EventNotificationCenter.GetInstance().AddListener<PVPViewEvent>(BattleCultureConst.PVP_effect_revival, OnRevival);
        EventNotificationCenter.GetInstance().AddListener<PVPViewEvent>(BattleCultureConst.PVP_effect_finish_line, OnFinishLine);
        // This event carries a long time value, not a PVPViewEvent.
        EventNotificationCenter.GetInstance().AddListener<long>(BattleCultureConst.PVP_net_confirm, OnNetConfirm);
        EventNotificationCenter.GetInstance().AddListener<PVPViewEvent>(BattleCultureConst.PVP_effect_buff_Cast, BuffViewEffectCast);
        EventNotificationCenter.GetInstance().AddListener<PVPViewEvent>(BattleCultureConst.PVP_effect_buff_end, BuffViewEffectEnd);
        EventNotificationCenter.GetInstance().AddListener<PVPViewEvent>(BattleCultureConst.PVP_effect_skill_invalid, SkillInvalidView);
        

    }

    protected virtual void UnRegistDelegate()
    {
        EventNotificationCenter.GetInstance().RemoveListener<PVPViewEvent>(BattleCultureConst.PVP_effect_prop_trigger, OnPropCollide);
        EventNotificationCenter.GetInstance().RemoveListener<PVPViewEvent>(BattleCultureConst.PVP_effect_collide, OnWallCollide);
        EventNotificationCenter.GetInstance().RemoveListener<PVPViewEvent>(BattleCultureConst.PVP_effect_skill_start, OnSkillStart);
        EventNotificationCenter.GetInstance().RemoveListener<PVPViewEvent>(BattleCultureConst.PVP_effect_skill_cast, OnSkillCast);
        EventNotificationCenter.GetInstance().RemoveListener<PVPViewEvent>(BattleCultureConst.PVP_effect_dead, OnDead);
        EventNotificationCenter.GetInstance().RemoveListener<PVPViewEvent>(BattleCultureConst.PVP_effect_revival, OnRevival);
        EventNotificationCenter.GetInstance().RemoveListener<PVPViewEvent>(BattleCultureConst.PVP_effect_finish_line, OnFinishLine);
        EventNotificationCenter.GetInstance().RemoveListener<long>(BattleCultureConst.PVP_net_confirm, OnNetConfirm);
        EventNotificationCenter.GetInstance().RemoveListener<PVPViewEvent>(BattleCultureConst.PVP_effect_buff_Cast, BuffViewEffectCast);
        EventNotificationCenter.GetInstance().RemoveListener<PVPViewEvent>(BattleCultureConst.PVP_effect_buff_end, BuffViewEffectEnd);
        EventNotificationCenter.GetInstance().RemoveListener<PVPViewEvent>(BattleCultureConst.PVP_effect_skill_invalid, SkillInvalidView);
    }

    //----------------------------------  View逻辑 ---------------------------------------//
    public void SetCarInfo(CarInfo curCarInfo)
    {
        // Swaps the current state only. The view does not move until OnDisplayCar.
        mCarInfo = curCarInfo;
    }

    /// <summary>
    /// Swaps the y and z axes before asking for a view position, so logic (1, 2, 3) becomes (1, 3,
    /// 2).
    /// </summary>
    private Vector3 TranslatePos(Vector3 pos)
    {
        return PVPViewManager.GetInstance().GetViewPos(new Vector3(pos.x, pos.z, pos.y));
    }

    /// <summary>
    /// Turn time of the last wall hit effect, used by CreateCollide to space those effects apart.
    /// </summary>
    protected long mLastCollideTime;
    private void SetColor(Color color)
    {
        Renderer render = gameObject.GetComponent<Renderer>();
        render.material.color = color;
    }

    /// <summary>
    /// Stores the old position, moves to the translated logic position, and refreshes animation
    /// against that old position. It then shows the region effect and clears trails after a wrap.
    /// </summary>
    public virtual void OnDisplayCar(CarInfo carInfo)
    {
        mCarInfo = carInfo;
        mLastPosition = transform.localPosition;
        Vector3 viewPos = TranslatePos(carInfo.position);
        transform.localPosition = viewPos;

        AniRefresh();

        bool bogPasteObj = false;
        // The region effect is shown only if any region entry has id 10311. A null list hides it.
        if (carInfo.regions != null)
        {
            for (int i = 0; i < carInfo.regions.Count; i++)
            {
                if (carInfo.regions[i]["id"].AsInt == 10311)
                {
                    bogPasteObj = true;
                }
            }
        }
        mBogPasteObj.SetActive(bogPasteObj);

        if (transform.localPosition.z < ConfigManager.GetInstance().viewSafeDis && mLastPosition.z >
            PVPMgrProvider.Get().GetMgr().GetMapManager().GetFinishLine() - ConfigManager.GetInstance().viewSafeDis)
        {
            var trails = gameObject.transform.GetComponentsInChildren<TrailRenderer>();
            for (var i = 0; i < trails.Length; i++)
            {
                var trail = trails[i];
                var time = trail.time;
                // Zero trail time removes the streak that would span the jump. The old time comes
                // back after 0.1 seconds unless the trail was destroyed in the meantime.
                trail.time = 0;
                StartCoroutine(Tools.DelayExecute(0.1f, () =>
                {
                    if (trail != null)
                        trail.time = time;
                }));
            }
        }
       
    }

    /// <summary>
    /// Sets the animator state. Death or finish sets none. Stun sets stunStart on every call.
    /// Otherwise it plays a pending shock once, plays stunEnd if the animator still thinks it is
    /// stunned, or sets jump and turn states.
    /// </summary>
    private void AniRefresh()
    {
        if (mCarInfo.isDead || mCarInfo.isFinishLine)
        {
            mAnimatorView.SetAniState(CarAnimatorViewCtr.CarAniState.none);
            return;
        }
        float xVeloc = mCarInfo.velocity.x;
        float zVeloc = mCarInfo.velocity.z;
        // Sideways movement since the last display decides whether the car turns.
        float xPos = transform.localPosition.x - mLastPosition.x;

        if (mCarInfo.isStunState)
        {
            mAnimatorView.SetAniState(CarAnimatorViewCtr.CarAniState.stunStart);
        }
        else
        {
            if (mCarInfo.isShock)
            {
                mAnimatorView.SetAniState(CarAnimatorViewCtr.CarAniState.shock);
                // Clears the flag on the CarInfo object itself, so a shock plays once each time
                // the flag is set.
                mCarInfo.isShock = false;
            }
            if ((!mCarInfo.isStunState && mAnimatorView.isStunState))
            {
                mAnimatorView.SetAniState(CarAnimatorViewCtr.CarAniState.stunEnd);
            }
            else
            {
                // Vertical speed above 0.1 sets jumpStart and below 0.1 sets jumpEnd. At exactly
                // 0.1 neither is set.
                if (zVeloc > 0.1f)
                {
                    mAnimatorView.SetAniState(CarAnimatorViewCtr.CarAniState.jumpStart);
                }
                else if (zVeloc < 0.1f)
                {
                    mAnimatorView.SetAniState(CarAnimatorViewCtr.CarAniState.jumpEnd);
                }
                // A side shift of 0.05 gives turn 0. A shift of 0.2 passes xVeloc as the turn
                // value.
                if (Mathf.Abs(xPos) > 0.1f)
                {
                    mAnimatorView.SetTurnAni(xVeloc);
                }
                else
                {
                    mAnimatorView.SetTurnAni(0);
                }

            }
        }
    }


    public CarInfo GetCarInfo()
    {
        return mCarInfo;
    }

    public int GetRank()
    {
        // Rank comes from the frame handler, looked up by the current player id.
        return PVPMgrProvider.Get().GetMgr().GetFrameHandler().GetRank(mCarInfo.GetPlayerId());
    }

    public string GetPlayerId()
    {
        return mInitCarInfo.GetPlayerId();
    }

    private string GetBuffMark(int buffId)
    {
        // Buff 7 for player p1 gives the mark 7_p1_buff, so all casts of one buff on one car share
        // one effect.
        return buffId + "_" + mCarInfo.GetPlayerId() + "_buff";
    }
    /// <summary>
    /// Confirm time of the last buff scan, so the scan runs at most once per gap of more than 1500.
    /// </summary>
    private long mLastCheckOptime = 0;
    /// <summary>
    /// Reads the frame handler's CarInfo for this player. It drops the invincible effect once the
    /// block count is 0 and the speed effect once the speed buff flag is off. It also ends buff
    /// effects whose mark no longer matches a schedule id.
    /// </summary>
    private void OnNetConfirm(long netConfirmTime)
    {
        FrameHandler mgr = PVPMgrProvider.Get().GetMgr().GetFrameHandler();
        if (mgr == null) return;
        CarInfo car = mgr.GetCarInfo(mInitCarInfo.GetPlayerId());
        //判断无敌特效消失
        if (mInvincibleMark != string.Empty && car.GetBlockCount() == 0)
        {
            PVPViewManager.GetInstance().DestroySkillEffect(mInvincibleMark);
            mInvincibleMark = string.Empty;
        }
        //判断双倍加速特效消失
        if (mAddSpeedSkillMark != string.Empty && !car.isHaveSpeedSpBuff)
        {
            PVPViewManager.GetInstance().DestroyInvalidSkill(mAddSpeedSkillMark);
            mAddSpeedSkillMark = string.Empty;
        }

        // With the last scan at 0, confirm time 1200 skips the scan and 1501 runs it, then sets
        // the last scan time to 1501.
        if (netConfirmTime - mLastCheckOptime > 1500)
        {
            mLastCheckOptime = netConfirmTime;
            // Marks are collected first because BuffViewEffectEnd removes them from mBuffMarkDic,
            // and changing a Dictionary during its foreach throws.
            List<string> buffEfectList = new List<string>();
            //判断buff特效消失
            foreach (var id in mBuffMarkDic.Keys)
            {
                if (mgr.GetSchedules().Find(x => x.GetId() == id) == null)
                {
                    buffEfectList.Add(id);
                }
            }
            foreach (var id in buffEfectList)
            {
                BuffViewEffectEnd(id);
            }
        }
    }

    /// <summary>
    /// Acts only for a confirmed event on this car, in sight, whose prop view has no effect object
    /// of its own. Off-screen events return before TryExecutePlayerAction.
    /// </summary>
    private void OnPropCollide(PVPViewEvent propEvent)
    {
        if (propEvent.carId != mCarInfo.GetPlayerId()) return;

        if (propEvent.status != PVPViewEvent.Status.confirm) return;
        if (PVPViewManager.GetInstance().IsOutOfSight(transform.position)) return;
        PropLogicModel prop = (PropLogicModel)propEvent.extraData;
        PropEditModel editView = prop.GetPropView() as PropEditModel;
        if (editView != null && editView.effectObject != null) return;
        JSONNode config = prop.GetConfig();
        string viewId = (string)config["表现Id"];
        PVPViewManager.GetInstance().CreatePropsEffect(viewId, effectMountObj, IsMyPlayerCar());
        //道具请求处理
        PVPViewManager.GetInstance().TryExecutePlayerAction(propEvent);

    }

    private void OnWallCollide(PVPViewEvent propEvent)
    {
        if (propEvent.carId != mCarInfo.GetPlayerId()) return;

        if (propEvent.status != PVPViewEvent.Status.confirm) return;
        // The hit point comes from the event JSON array. The effect is placed there only if
        // CreateCollide's spacing allows one.
        var collidePoint = JsonUtility.GetVec(propEvent.eventJson.AsArray);
        if (PVPViewManager.GetInstance().IsOutOfSight(collidePoint)) return;
        GameObject effect = CreateCollide();
        if (effect != null)
            effect.transform.position = JsonUtility.GetVec(propEvent.eventJson.AsArray);

    }

    /// <summary>
    /// For the local player's car it shows a UI death effect and passes the event on. For other
    /// cars it shows a world explosion only when in sight, and does not pass the event on.
    /// </summary>
    private void OnDead(PVPViewEvent deadEvent)
    {
        if (deadEvent.carId != mCarInfo.GetPlayerId()) return;

        if (deadEvent.status != PVPViewEvent.Status.confirm) return;
        if (mEffectDead == null)
        {
            if (mCarInfo.GetPlayerId() == PVPViewManager.GetInstance().GetMyCarController().GetPlayerId())
            {
                mEffectDead = UIManager.GetInstance().CreateUI("Car/Effect/eft_Car_Die_ui");
                //界面处理完成
                PVPViewManager.GetInstance().TryExecutePlayerAction(deadEvent);
            }
            else if (!PVPViewManager.GetInstance().IsOutOfSight(transform.position))
            {
                mEffectDead = Tools.createGameObject("Car/Effect/skill_Die_Boom");
                mEffectDead.transform.position = transform.position;
            }
            // Starts the effect, counts it in the skill stat, and marks light signs as this
            // player's or not.
            if (mEffectDead != null)
            {
                mEffectDead.GetComponent<PVPSkillPlayer>().ExecuteStart();
                PVPViewManager.GetInstance().OnAddStat("skill", 1);
                var sign = mEffectDead.GetComponentsInChildren<PVPLightSignPlayer>();
                for (int i = 0; i < sign.Length; i++)
                {
                    sign[i].isMyEffect = IsMyPlayerCar();
                }
            }
        }

    }
    /// <summary>
    /// Unlike the other handlers it does not check status. The event is passed on whenever no
    /// revive effect exists, even when out of sight.
    /// </summary>
    private void OnRevival(PVPViewEvent revivalEvent)
    {
        if (revivalEvent.carId != mCarInfo.GetPlayerId()) return;

        if (mEffectRevive == null)
        {
            if (!PVPViewManager.GetInstance().IsOutOfSight(effectMountObj.transform.position))
            {
                mEffectRevive = Tools.createGameObject("Car/Effect/eft_Fuhuo1");
                var sign = mEffectRevive.GetComponentsInChildren<PVPLightSignPlayer>();
                for (int i = 0; i < sign.Length; i++)
                {
                    sign[i].isMyEffect = IsMyPlayerCar();
                }
                PVPViewManager.GetInstance().OnAddStat("skill", 1);
                // Attached at the mount's origin so the effect follows the car until it is
                // destroyed after 2 seconds.
                mEffectRevive.transform.SetParent(effectMountObj.transform);
                mEffectRevive.transform.localPosition = Vector3.zero;
                GameObject.Destroy(mEffectRevive, 2f);
            }
            //技能请求处理
            PVPViewManager.GetInstance().TryExecutePlayerAction(revivalEvent);
        }
    }
    /// <summary>
    /// Returns a new wall hit effect only if the current turn time exceeds the last one by more
    /// than the configured interval. Otherwise it returns null. With interval 300 and last 1000,
    /// time 1200 gives null and time 1301 makes an effect and stores 1301.
    /// </summary>
    private GameObject CreateCollide()
    {
        long interval = ConfigManager.GetInstance().GetValueConfig()["碰撞特效最短出现时间"].AsLong;
        long nowTime = PVPMgrProvider.Get().GetMgr().GetCurTurnTime();
        if (nowTime - mLastCollideTime > interval)
        {
            GameObject obj = PVPViewManager.GetInstance().CreatEffect("effect_hit_wall", this.gameObject);
            if (obj.GetComponent<AudioScript>() != null)
            {
                obj.GetComponent<AudioScript>().SetIsOpen(IsMyPlayerCar());
            }
            if (obj != null)
            {
                PVPLightSignPlayer[] sign = obj.GetComponents<PVPLightSignPlayer>();
                if (sign != null)
                {
                    foreach (var item in sign)
                    {
                        item.isMyEffect = IsMyPlayerCar();
                    }
                }

            }
            mLastCollideTime = nowTime;
            return obj;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Filters for a confirmed event on this car but takes no further action.
    /// </summary>
    private void OnFinishLine(PVPViewEvent finishLineEvent)
    {
        if (finishLineEvent.carId != mCarInfo.GetPlayerId()) return;

        if (finishLineEvent.status != PVPViewEvent.Status.confirm) return;
    }

    private void OnSkillStart(PVPViewEvent skillEvent)
    {
        PVPSkillViewEvent skillViewEvent = skillEvent as PVPSkillViewEvent;
        if (skillViewEvent == null || skillViewEvent.carId != mCarInfo.GetPlayerId()) return;

        JSONNode rule = skillViewEvent.eventJson;
        string skillMark = skillViewEvent.skillMark;
        int type = rule["type"].AsInt;
        // A repeated start for a mark already shown is ignored, so the effect and action happen
        // once per mark.
        if (!mSkillMarkDic.ContainsKey(skillMark))
        {
            mSkillMarkDic[skillMark] = skillViewEvent.skillId;
            PVPViewManager.GetInstance().CreateSkillEffect(effectMountObj, skillMark, skillViewEvent.skillId, false, IsMyPlayerCar());
            //技能请求处理
            PVPViewManager.GetInstance().TryExecutePlayerAction(skillEvent);
        }
    }

    private void OnSkillCast(PVPViewEvent skillEvent)
    {
        PVPSkillViewEvent skillViewEvent = skillEvent as PVPSkillViewEvent;
        if (skillViewEvent == null || skillViewEvent.carId != mCarInfo.GetPlayerId())
        {
            return;
        }
        string skillMark = skillViewEvent .skillMark;
        // Only marks started by OnSkillStart are ended. The effect is destroyed with the event's
        // targets, and then the event is passed on.
        if (mSkillMarkDic.ContainsKey(skillMark))
        {
            mSkillMarkDic.Remove(skillMark);
            PVPViewManager.GetInstance().DestroySkillEffect(skillMark, skillViewEvent.targetArray);
            PVPViewManager.GetInstance().TryExecutePlayerAction(skillEvent);
        }
    }

    /// <summary>
    /// Handles only confirmed events for this car, in four cases. Type 12000 and skill ids 12313 or
    /// 12314 each allow one effect at a time and ignore later marks while one is shown. Id 12100
    /// keeps a capped list. Any other buff shares an effect per id through mBuffMarkDic.
    /// </summary>
    private void BuffViewEffectCast(PVPViewEvent skillEvent)
    {
        PVPSkillViewEvent buffEvent = skillEvent as PVPSkillViewEvent;
        if (buffEvent == null || buffEvent.carId != mCarInfo.GetPlayerId())
        {
            return;
        }
        string skillMark = buffEvent.skillMark;
        int type = buffEvent.eventJson["type"].AsInt;
        if (buffEvent.status != PVPViewEvent.Status.confirm)
        {
            return;
        }
        if (type == 12000)
        {
            if (string.IsNullOrEmpty(mInvincibleMark))
            {
                mInvincibleMark = skillMark;
                PVPViewManager.GetInstance().CreateSkillEffect(effectMountObj, mInvincibleMark, buffEvent.skillId, true, IsMyPlayerCar());
            }
        }
        else if (buffEvent.skillId == 12313 || buffEvent.skillId == 12314)
        {
            if (string.IsNullOrEmpty(mAddSpeedSkillMark))
            {
                mAddSpeedSkillMark = skillMark;
                PVPViewManager.GetInstance().CreateSkillEffect(effectMountObj, mAddSpeedSkillMark, buffEvent.skillId, true, IsMyPlayerCar());
            }
        }
        else if (buffEvent.skillId == 12100)
        {
            //墨水区加3个个数上限
            if(mInkBuffMarkList.Count >= mInkBuffCount)
            {
                PVPViewManager.GetInstance().DestroyInvalidSkill(mInkBuffMarkList[0]);
                mInkBuffMarkList.RemoveAt(0);
            }
            PVPViewManager.GetInstance().CreateSkillEffect(effectMountObj, skillMark, buffEvent.skillId, true, IsMyPlayerCar());
            mInkBuffMarkList.Add(skillMark);
        }
        else
        {
            // The effect is keyed by buff id, not by event mark, and the event mark is recorded so
            // BuffViewEffectEnd can find the id.
            PVPViewManager.GetInstance().CreateSkillEffect(effectMountObj, GetBuffMark(buffEvent.skillId), buffEvent.skillId, true, IsMyPlayerCar());
            mBuffMarkDic[skillMark] = buffEvent.skillId;
        }

    }



    private void BuffViewEffectEnd(PVPViewEvent skillEvent)
    {
        PVPSkillViewEvent buffEvent = skillEvent as PVPSkillViewEvent;

        if (buffEvent == null || buffEvent.carId != mCarInfo.GetPlayerId()) return;

        BuffViewEffectEnd(buffEvent.skillMark);
    }
    /// <summary>
    /// Cap for the list of shown ink buff marks, which is kept oldest first.
    /// </summary>
    private int mInkBuffCount = 3;
    List<string> mInkBuffMarkList = new List<string>();
    /// <summary>
    /// Removes the mark, and destroys the shared effect only if no other mark has the same id.
    /// Marks m1 and m2 with id 5: ending m1 keeps the effect, and ending m2 destroys it. A dead car
    /// uses DestroyInvalidSkill. Unknown marks do nothing.
    /// </summary>
    private void BuffViewEffectEnd(string mark)
    {
        if (mBuffMarkDic.ContainsKey(mark))
        {
            int id = mBuffMarkDic[mark];
            mBuffMarkDic.Remove(mark);
            if (!mBuffMarkDic.ContainsValue(id))
            {
                bool isDead = mCarInfo.isDead;
                if (isDead)
                    PVPViewManager.GetInstance().DestroyInvalidSkill(GetBuffMark(id));
                else
                    PVPViewManager.GetInstance().DestroySkillEffect(GetBuffMark(id));
            }
        }
    }
    private bool IsMyPlayerCar()
    {
        // Compares against the player id of the car the view manager reports as the local one.
        return mCarInfo.GetPlayerId() == PVPViewManager.GetInstance().GetMyCarController().GetPlayerId();
    }

    /// <summary>
    /// Ends a started skill as invalid. It uses DestroyInvalidSkill without targets, then passes
    /// the event on.
    /// </summary>
    private void SkillInvalidView(PVPViewEvent skillEvent)
    {
        PVPSkillViewEvent skillViewEvent = skillEvent as PVPSkillViewEvent;
        if (skillViewEvent == null || skillViewEvent.carId != mCarInfo.GetPlayerId()) return;

        string skillMark = skillViewEvent.skillMark;
        if (mSkillMarkDic.ContainsKey(skillMark))
        {
            mSkillMarkDic.Remove(skillMark);
            PVPViewManager.GetInstance().DestroyInvalidSkill(skillMark);
            //技能请求处理
            PVPViewManager.GetInstance().TryExecutePlayerAction(skillEvent);
        }
    }

    /// <summary>
    /// Destroys the death and revive effects if they exist.
    /// </summary>
    public void ClearEffect()
    {
        if (mEffectDead != null)
            UnityEngine.Object.Destroy(mEffectDead);

        if (mEffectRevive != null)
            UnityEngine.Object.Destroy(mEffectRevive);
    }
}
