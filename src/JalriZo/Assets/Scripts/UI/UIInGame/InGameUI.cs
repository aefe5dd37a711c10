/*
 * Drives the in-race HUD for the local player's car. CreateGameUI builds the prefab and calls
 * Init, which caches the car controller, localizes labels and spawns the sub-controllers under the
 * "UIBattle" child. Start hooks OnCD to the countdown event, OnRun to the manager's frame callback
 * and OnSkillCast to skill starts, and OnDestroy removes the same three. Refresh, called from
 * outside, redraws rank, SP, HP, combo and prop state from the car's CarInfo.
 * TryExecutePlayerAction routes view events to lock warnings, hit tips and voice lines, and
 * OnSkillCast queues banners that SkillCastLoop plays one at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
public class InGameUI : MonoBehaviour {
    private const string mTerrainHintPrefix = "terrain_hint_{0}";

    public SystemDelegate.VoidDelegate onRunDel;
    /// <summary>
    /// Length of the start window, in the units of the "cd" value sent with PVP.countdown. OnCD
    /// reacts only once cd falls to or below it, and it passes the elapsed part, 3000 - cd, to the
    /// start-shoot gauge.
    /// </summary>
    private const float mStartCountDownTime = 3000;
    [SerializeField]
    private Image mHpBar;
    public Text rankText;
    public GameObject propSkillBtn;
    public GameObject comboObj;
    public GameObject comboPerfectObj;
    public GameObject skillUI;
    public GameObject noEnoughSpObj;
    public GameObject enoughSpObj;
    private UIDisProgressShowCtr mCarProgressCtr;
    private UITerrainTipCtr mTerrainTipCtr;
    private UIHitTargetTipCtr mSkillHitTargetTip;
    public UIHPChangeViewCtr hpChangeViewCtr;
    private UISpeedShowCtr mSpeedShowCtr;
    private UIGamePlayerStateTipCtr mGamePlayerStateCtr;
    private UIApproachTipCtr mApproachCtr;
    private UIGameDataRecordCtr mDataRecord;
    private UIAddSpeedSpStateCtr mAddSpeedStateCtr;
    private UIStartShootCtr mStartShootCtr;
    private PlayerCarController mCarController;
    /// <summary>
    /// Combo count seen on the previous Refresh. Comparing against it picks the show, add or
    /// disappear trigger, so it is written only at the end of Refresh.
    /// </summary>
    private int mLastComboCount;
    /// <summary>
    /// True once the random prop roll has played for the current prop. It is reset when the car
    /// holds no prop, so the next prop plays the roll again.
    /// </summary>
    private bool mHasPropSkill;
    private UISkillLockWarningCtr mSkillLockWarningCtr;
    /// <summary>
    /// Prop id whose sprite is on the targetProp image, or 0 when there is none, so the sprite is
    /// reloaded only when the id changes.
    /// </summary>
    private int mNowRecordPropSkill;
    private GameObject mDelayUI;
    /// <summary>
    /// Makes sure the Start_321 effect is spawned only once, however many countdown ticks fall
    /// below the threshold.
    /// </summary>
    private bool mIsStartAniPlayed;

    /// <summary>
    /// Audio component returned for the last voice line. TryCreateGirlAudio destroys it before
    /// playing the next line, so lines don't overlap.
    /// </summary>
    private AudioSource mGirlAudio;
    private float mVolume = 1.0f;
    private CanvasGroup mViewGroup;
    private InGameUIExrCtr mExrCtr;

    public static InGameUI CreateGameUI(PlayerCarController carController)
    {
        // Init runs synchronously here, before Unity calls Start or any frame callback on the new
        // object, so mStartShootCtr and mCarController are set before OnCD or OnRun use them.
        GameObject gameObj = UIManager.GetInstance().CreateUI("UI/UIInGame/UIInGame");
        InGameUI gameUI = gameObj.GetComponent<InGameUI>();
        gameUI.Init(carController);
        return gameUI;
    }
    private void Init(PlayerCarController carController)
    {
        mViewGroup = GetComponent<CanvasGroup>();
        // The HP view is given the car's HP at creation for both of its arguments.
        hpChangeViewCtr.Init(carController.GetCarInfo().hp, carController.GetCarInfo().hp);
        mCarController = carController;
        CarInfo carInfo = mCarController.GetCarInfo();
        comboPerfectObj.SetActive(false);
        skillUI.SetActive(false);
        mDelayUI = Gow.c(gameObject).Find("Delay");

        // The profiler overlay is shown only in debug mode.
        Gow.c(gameObject).Find("profiler").SetActive(PlatformMetaData.Instance.isDebugMode);

        int skillId = carInfo.skillId;
        // The skill button icon is set once here from the car's skill id. Refresh only switches
        // which SP panel is visible.
        Gow.c(enoughSpObj).Find<Image>("Button_skill").overrideSprite = ImageResource.LoadSkillSprite(skillId);
        
        // This coroutine runs for the life of the component and waits a frame at a time while the
        // banner queue is empty.
        StartCoroutine(SkillCastLoop());
        // Each sub-controller is instantiated under the UIBattle child. Refresh and OnRun call
        // into these fields, so they must exist before either one runs.
        GameObject playerUIObj = Gow.c(gameObject).Find("UIBattle");
        mApproachCtr = UIApproachTipCtr.Create(playerUIObj);
        mAddSpeedStateCtr = UIAddSpeedSpStateCtr.Create(playerUIObj);
        mStartShootCtr = UIStartShootCtr.Create(playerUIObj);
        mSkillHitTargetTip = UIHitTargetTipCtr.Create(playerUIObj);
        mGamePlayerStateCtr = UIGamePlayerStateTipCtr.Create(playerUIObj);
        mDataRecord = UIGameDataRecordCtr.Create(playerUIObj);
        mTerrainTipCtr = UITerrainTipCtr.Create(playerUIObj);
        mSpeedShowCtr = UISpeedShowCtr.Create(playerUIObj);
        mCarProgressCtr = UIDisProgressShowCtr.Create(playerUIObj);
        mSkillLockWarningCtr = UISkillLockWarningCtr.Create(playerUIObj);
        // An extension controller already on the prefab is reused; otherwise one is added.
        // GetUIExrCtr returns it.
        mExrCtr = gameObject.GetComponent<InGameUIExrCtr>();
        if (mExrCtr == null)
        {
            mExrCtr = gameObject.AddComponent<InGameUIExrCtr>();
        }

        Gow.c(gameObject).Find<Text>("HpWord").text = ConfigManager.GetInstance().GetText("car_attribute_hp");
        Gow.c(gameObject).Find("upper_of_girl").GetComponentInChildren<Text>().text = ConfigManager.GetInstance().GetText("car_attribute_v");
        Gow.c(gameObject).Find<Text>("comboBar").text = ConfigManager.GetInstance().GetText("Combo");
        UIManager.GetInstance().ImageChange(Gow.c(gameObject).Find<Image>("comboPerfectTag"));
        UIManager.GetInstance().ImageChange(Gow.c(gameObject).Find<Image>("energyword"));
        UIManager.GetInstance().ImageChange(Gow.c(gameObject).Find<Image>("spword"));

    }
    private void Start()
    {
        // OnRun follows the manager's frame callback rather than Unity's Update. OnDestroy must
        // remove all three handlers so that no call reaches a destroyed object.
        EventNotificationCenter.GetInstance().AddListener<JSONNode>("PVP.countdown", OnCD);
        PVPMgrProvider.Get().GetMgr().onUpdateFrame += this.OnRun;

        EventNotificationCenter.GetInstance().AddListener<PVPViewEvent>("PVP_effect_skill_start", OnSkillCast);
    }

    private void OnDestroy()
    {
        EventNotificationCenter.GetInstance().RemoveListener<JSONNode>("PVP.countdown", OnCD);
        PVPMgrProvider.Get().GetMgr().onUpdateFrame -= this.OnRun;

        EventNotificationCenter.GetInstance().RemoveListener<PVPViewEvent>("PVP_effect_skill_start", OnSkillCast);
    }

    private void OnCD(JSONNode json)
    {
        // Example: a cd of 1200 passes an elapsed value of 1800 to the gauge. Any cd above 3000 is
        // ignored.
        float cd = (float)json["cd"].AsDouble;
        if (cd <= mStartCountDownTime)
        {
            if (!mIsStartAniPlayed)
            {
                GameObject effect = UIManager.GetInstance().CreateUI("Car/Effect/Start_321");
                // The effect is destroyed after the length of the clip currently playing on its
                // first child's Animator, so it disappears when that animation ends.
                GameObject.Destroy(effect, effect.transform.GetChild(0).gameObject.GetComponent<Animator>().GetCurrentAnimatorClipInfo(0)[0].clip.length);
                mIsStartAniPlayed = true;
                mStartShootCtr.Open(mStartCountDownTime);
            }

            // Once the gauge is marked used, later ticks no longer move it. A touch during the
            // window closes the gauge and passes along whether the car may shoot.
            if (!mStartShootCtr.isUsed)
            {
                mStartShootCtr.OnCD(mStartCountDownTime - cd);
                if (mCarController.isTouched)
                    mStartShootCtr.Close(mCarController.canShoot);
            }
        }
    }
    private void Update()
    {
        // The delay banner and its number are shown only while the weighted delay is above 5;
        // otherwise the banner is hidden each frame.
        long delayTime = PVPCtrlManager.GetInstance().netManager.GetWeightDelayTime();
        if (delayTime > 5)
        {
            mDelayUI.SetActive(true);
            Gow.c(mDelayUI).Find<Text>("num").text = delayTime.ToString();
        }
        else
        {
            mDelayUI.SetActive(false);
        }
    }
    private void OnRun()
    {
        // The start gauge advances with the current turn time until it is used or full. Reaching
        // full closes it with false, and a touch before that closes it with the car's canShoot
        // flag.
        if (!mStartShootCtr.isUsed && !mStartShootCtr.IsFull())
        {
            mStartShootCtr.OnRun(PVPMgrProvider.Get().GetMgr().GetCurTurnTime());
            if (mStartShootCtr.IsFull())
            {
                mStartShootCtr.Close(false);
            }
            else if (mCarController.isTouched)
            {
                mStartShootCtr.Close(mCarController.canShoot);
            }

        }
        // The approach tips are switched back on in every frame where they are off, so the false
        // set by OnResult lasts only until the next OnRun call.
        if (!mApproachCtr.switchController)
        {
            mApproachCtr.switchController = true;
        }
        mDataRecord.Refresh();
        mSkillLockWarningCtr.CheckWaning();

        // Hook for other code, invoked after the HUD's own per-frame work.
        if (onRunDel != null)
        {
            onRunDel();
        }
    }

    public void OnSkillCast(PVPViewEvent castEvent)
    {
        // Only skill starts cast by this player's car get a banner, and events whose "特殊技能" field
        // is above zero are skipped.
        if (castEvent.carId != mCarController.GetPlayerId())
        {
            return;
        }

        if (castEvent.eventJson["特殊技能"].AsInt > 0)
        {
            return;
        }
        // The panel is shown at once. SkillCastLoop fills in its text and icon when it dequeues
        // the event.
        skillUI.SetActive(true);

        skillCastEvents.Enqueue(castEvent);
    }
    /// <summary>
    /// First-in, first-out queue of pending banners, filled by OnSkillCast and drained one event at
    /// a time by SkillCastLoop.
    /// </summary>
    private Queue<PVPViewEvent> skillCastEvents = new Queue<PVPViewEvent>();
    IEnumerator SkillCastLoop()
    {
        while (true)
        {
            if (skillCastEvents.Count <= 0)
            {
                // Yielding a plain value makes Unity resume the coroutine on the next frame.
                yield return 1;
                continue;
            }
            PVPViewEvent skillEvent = skillCastEvents.Dequeue();

            skillUI.SetActive(true);
            Gow skillUIWrap = Gow.c(skillUI);

            JSONNode skillJson = skillEvent.eventJson;

            // The skill id picks the icon and the skill type picks the name key; for example, type
            // 2 reads "skill_name_2".
            int skillId = skillJson["id"].AsInt;
            int skillType = skillJson["type"].AsInt;

            skillUIWrap.Find<Text>("word").text = ConfigManager.GetInstance().GetText("skill_name_" + skillType);
            skillUIWrap.Find<Image>("icon").overrideSprite = ImageResource.LoadSkillSprite(skillId);

            GameObject grilObj = skillUIWrap.Find("gril");
            // A girl portrait is loaded under "gril" for each banner and purged after it, so
            // portraits from earlier banners don't pile up.
            ImageResource.LoadUIGirl(grilObj, GirlManager.GetInstance().girlType);

            Animation anim = skillUI.GetComponent<Animation>();
            if (anim != null)
            {
                anim.Play();
                // The banner stays for the whole clip, or for 3 seconds when the panel has no
                // Animation, before the next queued event is shown.
                yield return new WaitForSeconds(anim.clip.length);
            }
            else
            {
                yield return new WaitForSeconds(3.0f);
            }

            BJUtility.PurgeChildren(grilObj, true, true);
            skillUI.SetActive(false);
        }
    }

    private void RefreshPropSkill()
    {
        // Mirrors propSkillId on the prop button. With no prop, the button is hidden and both
        // tracking fields are reset. A new id swaps the target sprite, and the first Refresh with
        // a prop plays the random roll.
        int nowPropSkill = mCarController.GetCarInfo().propSkillId;
        Gow btnWrap = Gow.c(propSkillBtn);

        Animator aniRandom = btnWrap.Find<Animator>("UIani_random");
        if (nowPropSkill <= 0)
        {
            mNowRecordPropSkill = 0;
            mHasPropSkill = false;
            propSkillBtn.SetActive(false);
            return;
        }

        propSkillBtn.SetActive(true);
        if (mNowRecordPropSkill != nowPropSkill)
        {
            mNowRecordPropSkill = nowPropSkill;
            btnWrap.Find<Image>("targetProp").sprite = ImageResource.LoadPropSkillSprite(nowPropSkill);
        }

        if (!mHasPropSkill)
        {
            JSONArray propSkills = mCarController.GetCarInfo().GetPropSkills();
            // Images prop1 to prop8 get sprites of randomly picked ids from GetPropSkills. The
            // integer Random.Range excludes its upper bound, so every index is valid, and missing
            // images are skipped.
            for (int i = 1; i < 9; ++i)
            {
                string imageName = "prop" + i;
                Image image = btnWrap.Find<Image>(imageName);
                if (image == null)
                {
                    continue;
                }
                int nextIndex = Random.Range(0, propSkills.Count);
                int propSkillId = propSkills[nextIndex].AsInt;
                image.sprite = ImageResource.LoadPropSkillSprite(propSkillId);
            }
            aniRandom.SetTrigger("random");
        }
        // This is set after the roll, so the roll plays once per acquired prop rather than on
        // every Refresh.
        mHasPropSkill = true;
    }
    public void Refresh()
    {
        CarInfo carInfo = mCarController.GetCarInfo();

        // The rank badge's parent is shown only while the manager reports that the game is
        // running.
        if (PVPMgrProvider.Get().GetMgr().IsInGame())
        {
            rankText.gameObject.transform.parent.gameObject.SetActive(true);
            rankText.text = mCarController.GetRank().ToString();
        }
        else
        {
            rankText.gameObject.transform.parent.gameObject.SetActive(false);
        }

        RefreshPropSkill();
        mAddSpeedStateCtr.Refresh();
        hpChangeViewCtr.SetHpState(carInfo.hp);
        // Terrain hints are not refreshed in boss battles.
        if (!PVPMgrProvider.Get().GetMgr().GetIsBossBattle())
        {
            mTerrainTipCtr.Refresh();
        }
        mGamePlayerStateCtr.Refresh();
        mSpeedShowCtr.Refresh(mCarController.GetCarInfo().SpeedY);
        mCarProgressCtr.Refresh();
        int skillId = mCarController.GetCarInfo().skillId;
        // The SP panels follow the skill's configured "sp" cost: with a cost of 50, Sp 40 shows
        // the not-enough panel and Sp 50 the enough one. A skill id of 0 or less leaves both
        // panels as they are.
        if (skillId > 0)
        {
            JSONNode skillJson = ConfigManager.GetInstance().GetSkillConfig(skillId);
            int needToUseSp = skillJson["sp"].AsInt;
            if (carInfo.Sp >= needToUseSp)
            {
                noEnoughSpObj.SetActive(false);
                enoughSpObj.SetActive(true);
                RefreshSpObj(enoughSpObj);
            }
            else { 
                noEnoughSpObj.SetActive(true);
                enoughSpObj.SetActive(false);
                RefreshSpObj(noEnoughSpObj);
            }
        }
        Animator effectAni = comboObj.GetComponent<Animator>();
        Animation comboAni = comboObj.GetComponent<Animation>();
        // The trigger depends on the previous count: 0→1 fires show, 1→3 fires add, 3→3 fires
        // nothing, and 3→0 fires disappear and hides the perfect tag.
        if (carInfo.comboCount > 0)
        {
            if (mLastComboCount == 0)
            {
                effectAni.SetTrigger("show");
            }
            else if (mLastComboCount != carInfo.comboCount)
            {
                effectAni.SetTrigger("add");
            }
            
            Gow.c(comboObj).Find<Text>("comboCountText").text = carInfo.comboCount.ToString();
        }
        else
        {
            if (mLastComboCount > 0)
            {
                effectAni.SetTrigger("disappear");
            }
            Gow.c(comboObj).Find<Text>("comboCountText").text = carInfo.comboCount.ToString();
            
            comboPerfectObj.SetActive(false);
        }

        // Stored last, so the next Refresh compares against this call's count.
        mLastComboCount = carInfo.comboCount;
    }
    private void RefreshSpObj(GameObject spBar)
    {
        CarInfo carInfo = mCarController.GetCarInfo();

        Gow barWrap = Gow.c(spBar);
        Image bar = barWrap.Find<Image>("bar");
        // The fill is the ratio of Sp to maxSp; for example, 30 of 120 gives 0.25.
        bar.fillAmount = (float)carInfo.Sp / (float)carInfo.maxSp;

        Text text = barWrap.Find<Text>("num");
        text.text = carInfo.Sp.ToString();
    }

    public void SetUIAplha(bool isShow)
    {
        // Acts only when visibility actually changes, and switches the CanvasGroup alpha together
        // with the UIeft_light glow on the skill button.
        if (mViewGroup.alpha > 0f && !isShow)
        {
            mViewGroup.alpha = 0f;
            Gow.c(enoughSpObj).Find("UIeft_light").SetActive(false);
        }
        else if (mViewGroup.alpha <= 0f && isShow)
        {
            mViewGroup.alpha = 1f;
            Gow.c(enoughSpObj).Find("UIeft_light").SetActive(true);
        }
    }
    public void TryExecutePlayerAction(PVPViewEvent viewEvent)
    {
        // Skill events also drive the lock warnings and the hit-target tip. Every event, skill or
        // not, is checked for a voice line.
        PVPSkillViewEvent viewsc = viewEvent as PVPSkillViewEvent;
        if (viewsc != null)
        {
            TryCreateSkillWarningIcon(viewsc);
            TryDestroySkillWarningIcon(viewsc);
            TryCreateSkillHitTargetIcon(viewsc);
        }
        
        TryCreateGirlAudio(viewEvent);
    }

    private void TryCreateSkillWarningIcon(PVPSkillViewEvent view)
    {
        // A warning is added when a skill start targets this player. It is keyed by skillMark, so
        // the matching cast or invalid event can remove it.
        if (view.eventName == "PVP_effect_skill_start")
        {
            if (view.targetId == mCarController.GetPlayerId())
            {
                mSkillLockWarningCtr.AddWarning(view.skillMark, view.skillId);
            }
        }
    }
    private void TryDestroySkillWarningIcon(PVPSkillViewEvent view)
    {
        if (view.eventName == "PVP_effect_skill_cast" || view.eventName == "PVP_effect_skill_invalid")
        {
            // Removal is not filtered by target: the mark of every cast or invalid event is passed
            // to RemoveWarning.
            mSkillLockWarningCtr.RemoveWarning(view.skillMark);
        }
    }
    private void TryCreateSkillHitTargetIcon(PVPSkillViewEvent view)
    {
        if (view.eventName != "PVP_effect_skill_cast" && view.eventName != "PVP_effect_skill_invalid")
        {
            return;
        }

        if (view.carId != mCarController.GetPlayerId())
        {
            return;
        }

        // Only single-target and range-enemy skills, read from the event's "目标" field, produce the
        // hit tip.
        Constant.SkillTarget target = (Constant.SkillTarget)view.eventJson["目标"].AsInt;
        if (target != Constant.SkillTarget.sRangeEnemys &&
            target != Constant.SkillTarget.sTarget)
        {
            return;
        }

        // Each target id is turned into a player name through the view manager. An empty target
        // list shows nothing.
        string[] targetNames = new string[view.targetArray.Length];
        if (targetNames.Length <= 0)
        {
            return;
        }

        for (int i = 0; i < targetNames.Length; ++i)
        {
            targetNames[i] = PVPViewManager.GetInstance().GetCarController(view.targetArray[i]).GetCarInfo().GetPlayerName();
        }

        int skillId = view.skillId;
        mSkillHitTargetTip.OpendTip(skillId, targetNames);
    }
    private void TryCreateGirlAudio(PVPViewEvent view)
    {
        // Picks at most one voice clip for the event, chosen by this car's own skill type, and
        // then replaces any line still playing.
        string playerId = mCarController.GetPlayerId();
        int myCarSkillId = mCarController.GetCarInfo().skillId;
        int myCarSkillType = ConfigManager.GetInstance().GetSkillConfig(myCarSkillId)["type"].AsInt;
        AudioClip clip = null;
        if ("PVP_effect_prop_trigger" == view.eventName)
        {
            PropLogicModel prop = (PropLogicModel)view.extraData;

            // A prop trigger speaks only for this player's car, only for props whose config has a
            // positive comboCount, and only while the car's combo is non-zero.
            if (playerId != view.carId
                || prop.GetConfig()["comboCount"].AsInt <= 0
                || mCarController.GetCarInfo().comboCount == 0)
            {
                return;
            }

            int comboLevel = -1;
            int comboCount = mCarController.GetCarInfo().comboCount;

            // Every entry except the last is an exact combo count mapped to its index, and the
            // last entry is a repeat interval that uses the final index. With [5, 10, 20]: combo
            // 10 gives level 1, combo 40 gives 40 % 20 == 0 and level 2, and combo 15 gives no
            // clip.
            JSONArray comboEffectConditions = JsonUtility.GetArray((string)ConfigManager.GetInstance().GetValueConfig()["girlAudioForComboCount"]);
            for (int i = 0; i < comboEffectConditions.Count - 1; ++i)
            {
                if (comboEffectConditions[i].AsInt == comboCount)
                {
                    comboLevel = i;
                }
            }

            if (comboLevel > -1)
            {
                clip = AudioResource.GetGirlComboAudio(myCarSkillType, comboLevel);
            }
            else if (comboCount % comboEffectConditions[comboEffectConditions.Count - 1].AsInt == 0)
            {
                clip = AudioResource.GetGirlComboAudio(myCarSkillType, comboEffectConditions.Count - 1);
            }
        }
        else if(view is PVPSkillViewEvent)
        {
            PVPSkillViewEvent skillEvent = view as PVPSkillViewEvent;
            JSONNode skillJson = ConfigManager.GetInstance().GetSkillConfig(skillEvent.skillId);
            // Only skills whose "特殊技能" config value is 0 get voice lines.
            if (skillJson["特殊技能"].AsInt == 0)
            {
                if (skillEvent.eventName == "PVP_effect_skill_start")
                {
                    if (skillEvent.carId != playerId)
                    {
                        return;
                    }

                    // On a start by this car, a type equal to the car's own skill type plays the
                    // skill line and any other type plays the prop line. A cast that targets this
                    // player plays the hit line.
                    if (skillEvent.eventJson["type"].AsInt == myCarSkillType)
                    {
                        clip = AudioResource.GetGirlSkillAudio(myCarSkillType);
                    }
                    else
                    {
                        clip = AudioResource.GetGirlPropAudio(myCarSkillType);
                    }
                }
                else if (skillEvent.eventName == "PVP_effect_skill_cast")
                {
                    if (skillEvent.targetId != playerId)
                    {
                        return;
                    }

                    clip = AudioResource.GetGirlHitAudio(myCarSkillType);
                }
            }

        }

        if (clip != null)
        {
            if (mGirlAudio != null)
            {
                // The previous AudioSource is destroyed so that only one voice line plays at a
                // time.
                Destroy(mGirlAudio);
            }
            // The volume is 5 when the platform language is Chinese and 1 otherwise.
            mVolume = PlatformMetaData.Instance.language == SystemLanguage.Chinese ? 5 : 1;
            mGirlAudio = AudioManager.GetInstance().PlaySound(clip, mVolume);
        }
    }
    public void OnResult()
    {
        // Turns the approach tips off when the result arrives.
        mApproachCtr.switchController = false;
    }

    public void OnPropSkill()
    {
        // Button handlers that forward straight to the manager, with no checks here.
        PVPMgrProvider.Get().GetMgr().OnPropSkill();
    }
    public void OnSkill()
    {
        PVPMgrProvider.Get().GetMgr().OnSkill();
    }

    public InGameUIExrCtr GetUIExrCtr()
    {
        return mExrCtr;
    }
}
