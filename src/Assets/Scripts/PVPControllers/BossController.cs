/*
 * Drives a boss's view and attack timeline in PVP. CreaterBoss instantiates the prefab named in
 * the config, and Init reads timings, missile counts and stage HP thresholds. Every frame, Update
 * takes the latest BossInfo from the frame handler, reacts to its isHit flag, fires player-side
 * attack missiles on a timer, and calls BossAction whenever the state timer passes startWaitTime.
 * BossAction plays the entrance once, then starts the Attack coroutine, which runs either the
 * road-missile waves or a boom depending on AttackType. Hits advance damage stages by toggling
 * BossObject sets, animate the HP bar and start the death sequence at 0 HP; ReLive undoes the
 * stages.
 */
using System.Collections;
using System.Collections.Generic;
using FarseerPhysics.Dynamics;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class BossController : MonoBehaviour {

    /// <summary>
    /// Timer for the next BossAction, reset to 0 on each action and inside Attack.
    /// </summary>
    private float mNowTime;
    private BossInfo mBossInfo;
    private bool isStart = false;
    /// <summary>
    /// Delay before the next BossAction: first CommingTiming, then FIrstAttackTiming, then
    /// AttackInterval for every later attack.
    /// </summary>
    private float startWaitTime;
    private float stateinterval;
    public GameObject dieShow;
    /// <summary>
    /// One entry per damage stage, matched by index with mStageHpList.
    /// </summary>
    public BossObject[] objectSwitch;
    public GameObject Road;
    private GameObject mPlayerCamera;
    private SimpleJSON.JSONNode mBossConfig;
    private Animator mBossAni;
    private GameObject mBossHPUI;
    private string mRoadMisslePath = "Prop/BossMissle";
    private string mAttackMisslePath = "Prop/AttackMissle";
    /// <summary>
    /// Set by HitAni so that Update animates the HP bar; cleared once the bar reaches its target.
    /// </summary>
    private bool isHit;
    private float mNowHP;
    private int RoadMissleSkillId = 10070;
    private int mMissleId = 1;
    /// <summary>
    /// True while the death sequence has not started; cleared when DeadAni begins so that it runs
    /// only once.
    /// </summary>
    private bool mIsDie = true;
    private float mHigh = 3f;
    private float mMaxHP;
    private int mRoadMissleNum = 5;
    private float mRoadMissleInterval = 1.5f;
    /// <summary>
    /// Stops a second Attack coroutine from starting while the first is in its opening animations.
    /// </summary>
    private bool mIsMissleShoot = false;
    private Image mNeedChangeUI;
    private GameObject mWarningUI;
    private float mAttackMissleTime;
    private float mAttackMissleLanch;
    private int mAttackMissleNum;
    /// <summary>
    /// Turns the periodic attack missiles on; they are off during an attack and come back 8 seconds
    /// after the attack pattern starts.
    /// </summary>
    private bool mIsCanCreateAttackMissle;
    private List<int> mStageHpList = new List<int>();
    private int mStage = 0;
    private bool isCanChangeState = true;
    private bool mIsBoosBattle;
    private float mReadyOutTime;
    private bool misCanOut = false;
    private List<int> mMisslePos = new List<int>();
    private float mOutTime = 30f;
    private int mAttackType = 1;
    private float mFirstAttackTime;
    private float mReLiveTime;
    private CarInfo mPlayer;

    public static BossController CreaterBoss(GameObject parentObj, BossInfo boss, SimpleJSON.JSONNode bossConfig,bool isBossBattle)
    {
        GameObject obj = Instantiate(Resources.Load(bossConfig["PrefabURL"]) as GameObject);

        obj.transform.parent = parentObj.transform;
        BossController controller = obj.GetComponent<BossController>();
        controller.Init(boss,bossConfig,isBossBattle);
        return controller;
    }

    private void Init(BossInfo boss, SimpleJSON.JSONNode bossConfig, bool isBossBattle)
    {

        var resolution = SystemInfo.deviceModel;
        mBossInfo = boss;
        mMaxHP = boss.hp;
        mIsBoosBattle = isBossBattle;
        mBossHPUI = UIManager.GetInstance().CreateUI("UI/Boss_Hp");
        mBossAni = gameObject.GetComponentInChildren<Animator>();
        mPlayerCamera = Gow.c(transform.parent.gameObject).Find("Camera");
        mBossConfig = bossConfig;
        startWaitTime = mBossConfig["CommingTiming"].AsInt;
        stateinterval = mBossConfig["AttackInterval"].AsInt;
        mRoadMissleNum = mBossInfo.GetAttackNum();
        mRoadMissleInterval = mBossInfo.GetAttackInterval();
        mAttackMissleLanch = mBossConfig["PlayerAttackBossMissleTime"].AsFloat;
        mAttackMissleNum = mBossConfig["PlayerAttackBossMissleNum"].AsInt;
        mAttackType = mBossConfig["AttackType"].AsInt;
        mFirstAttackTime = mBossConfig["FIrstAttackTiming"].AsFloat;
        mReLiveTime = mBossConfig["ReLiveTime"].AsFloat;
        mNeedChangeUI = Gow.c(mBossHPUI).Find<Image>("hp");
        // On any device model other than the five listed, the bar's "Hp" child is moved down by 40
        // units.
        bool isIos = (resolution.Equals("iPhone10,3"))|| (resolution.Equals("iPhone10,6"))|| (resolution.Equals("iPhone11,8")) || (resolution.Equals("iPhone11,2")) || (resolution.Equals("iPhone11,6"));
        if (!isIos){ 
            Gow.c(mBossHPUI.gameObject).Find("Hp").GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -40f);
        }
        // StageHP is a JSON array stored as a string inside the config, so it has to be parsed a
        // second time.
        JSONArray objects = JSONNode.Parse(mBossConfig["StageHP"]).AsArray;
        for (int i = 0; i < objects.Count; i++)
        {
            mStageHpList.Add(objects[i].AsInt);
        }
        StartCoroutine(StartWarning());
        RefreshPos(boss);
        mBossHPUI.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;

    }

    /// <summary>
    /// Shows the warning 15 seconds after Init. Update destroys it in any frame after the entrance
    /// has played.
    /// </summary>
    IEnumerator StartWarning()
    {
        yield return new WaitForSeconds(15f);

        mWarningUI = UIManager.GetInstance().CreateUI("UI/Boss_warning");

        UIManager.GetInstance().SpriteChange(Gow.c(mWarningUI).Find<SpriteRenderer>("boss_attackjg_ZI"));
        UIManager.GetInstance().SpriteChange(Gow.c(mWarningUI).Find<SpriteRenderer>("boss_attackjg_zi02"));
    }

    /// <summary>
    /// Picks an integer x in [-10, 9] and retries recursively until it is at least 3 away from
    /// every x already used in this volley. For example, with 0 and 5 taken, 2 is rejected
    /// (distance 2 from 0) but 8 is accepted. Update clears the list after each volley.
    /// </summary>
    void AttackMissleCreate()
    {
        int randomNum = UnityEngine.Random.Range(-10, 10);

        if (mMisslePos != null)
        {
            for (int i = 0; i < mMisslePos.Count; i++)
            {
                if (Mathf.Abs(mMisslePos[i] - randomNum) < 3)
                {
                    AttackMissleCreate();
                    return;
                }
            }
        }
        mMisslePos.Add(randomNum);
        AttackMissle(transform.position.z + 250f, randomNum);
    }
    /// <summary>
    /// Resets the boss for another appearance. It clears isStart so the next BossAction replays the
    /// entrance, restores HP in BossInfo, and walks the stages backwards, re-enabling closed
    /// objects and hiding opened ones.
    /// </summary>
    public void ReLive()
    {
        isStart = false;
        mNowTime = 0;
        mIsDie = true;
        mStage = 0;
        mBossInfo.ReLive();
        mNeedChangeUI.fillAmount = Mathf.Lerp(mNeedChangeUI.fillAmount, mBossInfo.hp, 0.1f);
        for (int i = objectSwitch.Length - 1; i > -1; i--)
        {
            GameObject[] mCloseObject = objectSwitch[i].needCloseObjects;
            GameObject[] mOpenObject = objectSwitch[i].needOpenObjects;
            foreach (var closeobj in mCloseObject)
            {
                closeobj.SetActive(true);
            }
            foreach (var openobj in mOpenObject)
            {
                openobj.SetActive(false);
            }
        }
    }

    public void RefreshPos(BossInfo bossInfo)
    {
        transform.position = TranslatePos(bossInfo.position);    
    }

    /// <summary>
    /// Swaps y and z before mapping, the same axis swap that BossInfo.displayPosition uses.
    /// </summary>
    private Vector3 TranslatePos(Vector3 pos) {
        return PVPViewManager.GetInstance().GetViewPos(new Vector3(pos.x, pos.z, pos.y));
    }

    /// <summary>
    /// Runs AttackSecond waves, waitTime seconds apart. Each wave lights one of the road markers
    /// named 1 to 4 (Random.Range excludes 5) and spawns a moving missile 250 units ahead of the
    /// boss at that marker's x. Two seconds after the last wave it clears the map manager's
    /// temporary props, destroys the missiles and triggers "Start".
    /// </summary>
    IEnumerator RoadMissle(float waitTime,int AttackSecond)
    {
        var range = 250;
        var MissleList = new List<GameObject>();
        var skillJson = ConfigManager.GetInstance().GetSkillConfig(RoadMissleSkillId);
        isCanChangeState = false;
        int nowAttackSecond = 0;
        while (nowAttackSecond< AttackSecond)
        {
            int temp = UnityEngine.Random.Range(1, 5);
            GameObject RoadObj = Gow.c(Road).Find(temp.ToString());
            RoadObj.SetActive(true);
            GameObject Missle = CreateTempProp(RoadObj.transform.position.x, transform.position.z + range, mRoadMisslePath, true);
            MissleList.Add(Missle);
            Missle = null;
            yield return new WaitForSeconds(waitTime);
            RoadObj.SetActive(false);
            nowAttackSecond++;
        }
        yield return new WaitForSeconds(2f);
        isCanChangeState = true;
        PVPMgrProvider.Get().GetMgr().GetMapManager().ClearTempMoveProp();
        PVPMgrProvider.Get().GetMgr().GetMapManager().ClearTempPropList();
        foreach (var item in MissleList)
        {
            Destroy(item);
        }
        mBossAni.SetTrigger("Start");
        MissleList.Clear();
    }

    //Boss 状态控制
    private void BossAction()
    {
        // The state string is computed on every call but is used as an animator trigger only on
        // the first call, the entrance.
        string bossState = mBossInfo.BossStateChange();
        if (!isStart)
        {
            mBossAni.SetTrigger(bossState);
            isStart = true;
            startWaitTime = mFirstAttackTime;
        }
        else
        {
            mIsCanCreateAttackMissle = false;
            startWaitTime = stateinterval;
            // Does not start a second attack while the previous one is still in its opening 5
            // seconds.
            if (!mIsMissleShoot)
            {
                StartCoroutine(Attack(mRoadMissleInterval,mRoadMissleNum));
            }
        }
    }

    /// <summary>
    /// Sequence: Attack trigger, 3 s wait, Out trigger, 2 s wait, then the AttackType pattern
    /// starts in its own coroutine (1 is road missiles, 2 is boom, any other value does nothing).
    /// After 8 more seconds, swinging and attack missiles resume.
    /// </summary>
    IEnumerator Attack(float waitTime,int AttackSecond)
    {
        mBossInfo.isCanSwing = false;
        mNowTime = 0;
        FrameHandler frameHandler = PVPMgrProvider.Get().GetMgr().GetFrameHandler();
        BossInfo bossInfo = frameHandler.GetBossInfo();
        mIsMissleShoot = true;
        mBossInfo.isCanSwing = false;
        mBossAni.SetTrigger("Attack");
        yield return new WaitForSeconds(3f);
        mBossAni.SetTrigger("Out");
        yield return new WaitForSeconds(2f);
        switch (mAttackType)
        {
            case 1:
                StartCoroutine(RoadMissle(waitTime, AttackSecond));
                break;
            case 2:
                StartCoroutine(Boom());
                break;
        }
        // Resets the action timer so the next interval counts from the moment the pattern starts.
        mNowTime = 0;
        mIsMissleShoot = false;
        yield return new WaitForSeconds(8f);
        mBossInfo.isCanSwing = true;
        mIsCanCreateAttackMissle = true;
    }

    /// <summary>
    /// Registers a logic model for the spawned view with the map manager, as a moving or a static
    /// prop. mMissleId is incremented so each node gets its own id.
    /// </summary>
    private void CreatePropNode(PropEditModel prop,Vector3 pos,bool isMove)
    {
        var missleJson = prop.GetEditNode(mMissleId);
        mMissleId++;
        PropLogicModel m_missle = new PropLogicModel(missleJson, pos, 10);
        m_missle.SetViewModel(prop);
        if (isMove)
        {
            PVPMgrProvider.Get().GetMgr().GetMapManager().SetTempMoveProp(m_missle);
        }
        else
        {
            PVPMgrProvider.Get().GetMgr().GetMapManager().SetTempProp(m_missle);
        }
    }

    private void AttackMissle(float z,float x)
    {
        GameObject AttackMissle = CreateTempProp(x, z, mAttackMisslePath,false);
        // Attack missiles are destroyed 10 seconds after they spawn.
        if(AttackMissle != null)
        StartCoroutine(DelayRecovery(AttackMissle, 10f));
    }

    private GameObject CreateTempProp(float x, float z, string path,bool isMove)
    {
        // Spawns the prefab under the object named "Prop" at height mHigh; the prefab must carry a
        // PropEditModel.
        GameObject misslePrefabs = Tools.createGameObjectTr(path, GameObject.Find("Prop"));
        misslePrefabs.transform.position = new Vector3(x, mHigh, z);
        CreatePropNode(misslePrefabs.GetComponent<PropEditModel>(), misslePrefabs.transform.position,isMove);
        return misslePrefabs;
    }
    
    IEnumerator Boom()
    {
        var frameHandler = PVPMgrProvider.Get().GetMgr().GetFrameHandler();
        // The boom itself is left to the frame handler through this flag; here the animation only
        // returns to Start after 3 s.
        frameHandler.SetIsBoom(true);
        yield return new WaitForSeconds(3f);
        mBossAni.SetTrigger("Start");
    }
    public void Hit(float waitTime,float nowHp)
    {

        StartCoroutine(HitAni(waitTime));
        mNowHP = nowHp;
        // Advances at most one stage per call, once HP falls below that stage's threshold. For
        // example, with StageHP [700, 300] and HP dropping from 800 to 250 in one hit, only stage
        // 1 is reached; the next hit reaches stage 2. mStageHpList needs at least as many entries
        // as objectSwitch.
        if(mStage < objectSwitch.Length)
        {
            if (mNowHP < mStageHpList[mStage])
            {
                GameObject[] mCloseObject = objectSwitch[mStage].needCloseObjects;
                GameObject[] mOpenObject = objectSwitch[mStage].needOpenObjects;
                foreach (var closeobj in mCloseObject)
                {
                    closeobj.SetActive(false);
                }
                foreach (var openobj in mOpenObject)
                {
                    openobj.SetActive(true);
                }
                mStage++;
            }
        }
    }

    /// <summary>
    /// waitTime delays the reaction. isHit is set 0.5 s after the hit animation, which starts the
    /// HP bar update in Update.
    /// </summary>
    IEnumerator HitAni(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        mBossAni.SetTrigger("Hit");
        mPlayerCamera.GetComponentInParent<Animator>().SetTrigger("shock");
        Handheld.Vibrate();
        yield return new WaitForSeconds(0.5f);
        isHit = true;
        yield return new WaitForSeconds(1);
        mBossAni.SetTrigger("Stand");
    }

    IEnumerator DelayRecovery(GameObject obj,float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        Destroy(obj);
    }

    /// <summary>
    /// After 2 s it marks BossInfo dead. In a boss battle this ends the match with rank results;
    /// otherwise the boss hides and the manager schedules a relive after ReLiveTime.
    /// </summary>
    IEnumerator DeadAni()
    {
        if(dieShow != null)
        {
            dieShow.SetActive(true);
        }
        mBossAni.SetTrigger("Dead");
        yield return new WaitForSeconds(2);
        mBossInfo.isDead = true;
        if (mIsBoosBattle)
        {
            PVPMgrProvider.Get().GetMgr().GetPVPResult().FinishRank();
        }
        else
        {
            gameObject.SetActive(false);
            PVPMgrProvider.Get().GetMgr().BossReLive(mReLiveTime);
        }
    }

    private void Update()
    {
        FrameHandler frameHandler = PVPMgrProvider.Get().GetMgr().GetFrameHandler();
        // mBossInfo is read again from the frame handler every frame, so this controller works on
        // whatever object that call returns.
        mBossInfo = frameHandler.GetBossInfo();
        // Swinging and leaving are allowed only while the animator is in Boss_stand.
        if (mBossAni.GetCurrentAnimatorStateInfo(0).IsName("Boss_stand"))
        {
            mBossInfo.isCanSwing = true;
            misCanOut = true;
        }
        else
        {
            mBossInfo.isCanSwing = false;
            misCanOut = false;
        }
        if(isStart && mWarningUI != null)
        {
            mAttackMissleTime = 0;
            Destroy(mWarningUI);
        }

        // Injure sets isHit. Handling it here passes the current HP to Hit with no delay.
        if (mBossInfo.isHit)
        {
            Hit(0, mBossInfo.hp);
            mBossInfo.isHit = false;
        }
        // While enabled, fires PlayerAttackBossMissleNum missiles at spread positions every
        // PlayerAttackBossMissleTime seconds. The timer keeps counting while disabled, so a volley
        // fires on the first frame after re-enabling.
        if (mAttackMissleTime > mAttackMissleLanch && mIsCanCreateAttackMissle)
        {
            mAttackMissleTime = 0;
            for(int i = 0;i< mAttackMissleNum; i++)
            {
                AttackMissleCreate();
            }
            mMisslePos.Clear();
        }
        else
        {
            mAttackMissleTime += Time.deltaTime;
        }

        if (mNowTime > startWaitTime)
        {
            mNowTime = 0;
            BossAction();
        }
        else
        {
            mNowTime += Time.deltaTime;
        }

        // Eases the bar 10% toward HP/max each frame until it is within 0.001; for HP 300 of 1000
        // it approaches 0.3. Death is checked only during this animation, and mIsDie makes sure
        // DeadAni starts once.
        if (isHit)
        {
            if ((mNeedChangeUI.fillAmount - mNowHP / mMaxHP) < 0.001)
            {
                isHit = false;
            }
            else
            {
                mNeedChangeUI.fillAmount = Mathf.Lerp(mNeedChangeUI.fillAmount, mNowHP / mMaxHP, 0.1f);
            }
            if (mBossInfo.hp <= 0 && mIsDie)
            {
                StartCoroutine(DeadAni());
                mIsDie = false;
            }
        }

    }

    /// <summary>
    /// Switches the background music and removes the HP bar, which was created separately through
    /// UIManager.
    /// </summary>
    private void OnDestroy()
    {
        AudioManager.GetInstance().PlayBackMusic("Audio/BgMusic/bgm_rock");
        Destroy(mBossHPUI);
    }
}

/// <summary>
/// Objects to hide and objects to show when a damage stage is reached; ReLive reverses them.
/// </summary>
[System.Serializable]
public class BossObject
{
    public GameObject[] needCloseObjects;
    public GameObject[] needOpenObjects;
}
