/*
 * Plays one skill from the skill config as an editor preview between the player's car and the
 * enemy cars that SkillEditorManager provides. Init reads the config and picks the caster and the
 * target, and StartDemo spawns the cast effect and enters the shooting state. Update then moves
 * that effect until SetDemoState switches to the boom state. The boom spawns buff effects on the
 * cars that are hit and, for two status values, gold objects that fly to the caster. FinishDemo
 * removes everything this component spawned and then the component itself; Init must run before
 * StartDemo, which uses the caster Init picked.
 */
using System.Collections.Generic;
using UnityEngine;
using Constant;

public class SkillEditorDemoPlayer:MonoBehaviour
{
    /// <summary>
    /// The skill id; UpdateByTime also reads it to leave two ids unmoved.
    /// </summary>
    public int mSkillId;

    private SimpleJSON.JSONNode mSkillJson;
    private DemoState mDemoState;
    private PVPSkillPlayer mSkillPlayer;
    private GameObject mCastCar;
    private GameObject mTargetCar;
    private bool mIsMe;
    /// <summary>
    /// World point the effect moves toward in UpdateByTime when there is no target car; it stays at
    /// zero unless the config's fixed-position value is above 0.01.
    /// </summary>
    private Vector3 mWorldTargetPos;

    private GameObject mTargetGo;
    private GameObject mCastGo;
    private SkillTarget mTargetType;
    /// <summary>
    /// Buff effects spawned by DoBoom, kept so FinishDemo can remove them.
    /// </summary>
    private List<PVPSkillPlayer> mBuffPlayers=new List<PVPSkillPlayer>();
    private float mInitTime;
    private float mInitSpeed;
    private float mStartTime;
    /// <summary>
    /// Gold objects created by ExtrEffectView; FinishDemo destroys them.
    /// </summary>
    private List<GameObject> mExtrGoldList = new List<GameObject>();


    /// <summary>
    /// When isMe is true, the caster is the player car's effect mount and a single-target skill
    /// aims at a random enemy; otherwise a random enemy casts at the player car. Every other target
    /// type leaves mTargetGo null, and that decides both how the effect moves and who gets hit.
    /// </summary>
    public void Init(int skillId,bool isMe)
    {
        mSkillId = skillId;
        mIsMe = isMe;
        mSkillJson = ConfigManager.GetInstance().GetSkillConfig(mSkillId);
        Debug.LogWarning("skill json "+mSkillJson);
        mTargetType = (SkillTarget)mSkillJson["目标"].AsInt;
        if (mIsMe)
        {
            mCastGo=SkillEditorManager.GetInstance().GetMyCarGo();
            mCastGo = Gow.c(mCastGo).Find<PlayerCarController>("Player").effectMountObj;
            if (mTargetType == SkillTarget.sTarget)
            {
                mTargetGo = SkillEditorManager.GetInstance().GetRandomGo();
            }
        }
        else
        {
            mCastGo = SkillEditorManager.GetInstance().GetRandomGo();
            if (mTargetType == SkillTarget.sTarget)
            {
                mTargetGo = SkillEditorManager.GetInstance().GetMyCarGo();
            }
        }

        // Example: a value of 30 puts the fixed target 30 units ahead of the caster along world z.
        // A value of 0.01 or less leaves mWorldTargetPos unchanged.
        float pos=mSkillJson["固定位置"].AsFloat;
        if (pos > 0.01f)
        {
            mWorldTargetPos = mCastGo.transform.position + new Vector3(0, 0, pos);
        }

        // These two values choose how Update moves the effect: a speed above 0.01 takes priority
        // over a time, and if both are near zero the boom happens at once.
        mInitTime=mSkillJson["准备时间"].AsFloat;
        mInitSpeed = mSkillJson["准备速度"].AsFloat;
    }

    public void StartDemo()
    {
        mStartTime = Time.time;
        string prePath = "Car/Effect/effect_skill_play_";
        // The last argument flips the effect when an enemy casts. If Create returns null, an empty
        // object carrying a bare PVPSkillPlayer is placed at the caster, so later code always has
        // an mSkillPlayer to move.
        mSkillPlayer = PVPSkillPlayer.Create(prePath, mSkillId, mCastGo, !mIsMe);
        if (mSkillPlayer == null)
        {
            GameObject obj = new GameObject();
            obj.transform.position = mCastGo.transform.position;
            mSkillPlayer = obj.AddComponent<PVPSkillPlayer>();
        }

        mSkillPlayer.ExecuteStart();
        mDemoState = DemoState.sShooting;
    }

    /// <summary>
    /// Destroys the cast effect at once and gives each surviving buff effect a TimeDelete of 0.2
    /// seconds. It then destroys the gold copies and removes this component; the manager clears its
    /// reference right after.
    /// </summary>
    public void FinishDemo()
    {
        if (mSkillPlayer != null)
        {
            GameObject.Destroy(mSkillPlayer.gameObject);
        }

        // Entries may already be destroyed Unity objects, which compare equal to null, so they are
        // skipped.
        for (int i = 0; i < mBuffPlayers.Count; i++)
        {
            if (mBuffPlayers[i] == null)
            {
                continue;
            }
            var timeDelt = mBuffPlayers[i].gameObject.AddComponent<TimeDelete>();
            timeDelt.time = 0.2f;
        }
        mBuffPlayers.Clear();
        foreach (var go in mExtrGoldList)
        {
            GameObject.Destroy(go);
        }

        mExtrGoldList.Clear();

        Destroy(this);

    }

    /// <summary>
    /// Only the shooting state does anything here; after the boom the component stays idle until
    /// FinishDemo.
    /// </summary>
    void Update()
    {
        if (mDemoState == DemoState.sShooting)
        {
            if (mInitSpeed > 0.01)
            {
                UpdateBySpeed();
            }
            else if (mInitTime > 0.01)
            {
                // Time mode: the boom fires once more than mInitTime seconds have passed since
                // StartDemo. Example: with 1.5 and a start at 10.0, the first frame after 11.5
                // triggers it.
                if (Time.time - mStartTime > mInitTime)
                {
                    SetDemoState(DemoState.sBoom);
                    return;
                }
                UpdateByTime();
            }
            else
            {
                // Neither a speed nor a time is set, so the effect ends itself and the boom
                // happens on the first frame.
                mSkillPlayer.isEndSelf = true;
                SetDemoState(DemoState.sBoom);
                return;
            }
        }
    }

    /// <summary>
    /// A call with the current state is ignored, so the boom body runs only once, even when several
    /// checks request it.
    /// </summary>
    private void SetDemoState(DemoState state)
    {
        if (mDemoState == state)
        {
            return;
        }
        mDemoState = state;
        if (mDemoState == DemoState.sBoom)
        {
            // With a target, the effect snaps onto that target before ending, so the hit point is
            // the target car; without one, it ends where it stopped.
            if (mTargetGo != null)
            {
                mSkillPlayer.transform.position = mTargetGo.transform.position;
            }
            mSkillPlayer.ExecuteEnd();

            // The target type decides who gets the buff effect: the cars near the end point, every
            // car but the caster, the caster itself, or the single target.
            if (mTargetType == SkillTarget.sRangeEnemys)
            {
                DoRangeEnemies(mSkillPlayer.transform.position);
            }
            else if (mTargetType == SkillTarget.sAllEnemys)
            {
                DoEffectAllPlayer(mCastGo);
            }
            else if (mTargetType == SkillTarget.sMine)
            {
                DoBoom(mCastGo);
            }
            else
            {
                DoBoom(mTargetGo);
            }
            ExtrEffectView(mCastGo);
        }
    }

    /// <summary>
    /// Speed mode moves the effect mInitSpeed units per second. With a target, it homes in at its
    /// own height and booms within 5 units; without one, it flies along +z and hits the first other
    /// car within 10 units. In either case it booms after 5 seconds, with a random enemy as the
    /// target.
    /// </summary>
    private void UpdateBySpeed()
    {
        float deltaDis = mInitSpeed * Time.deltaTime;
        if (mTargetGo != null)
        {
            mSkillPlayer.transform.LookAt(mTargetGo.transform);
            Vector3 target = mTargetGo.transform.position;
            // Matching the height keeps the movement level; the distance check below still uses
            // the full 3D positions.
            target.y = mSkillPlayer.transform.position.y;
            mSkillPlayer.transform.position = Vector3.MoveTowards(mSkillPlayer.transform.position, target, deltaDis);

            float dis = Vector3.Distance(mSkillPlayer.transform.position, mTargetGo.transform.position);
            if (dis < 5)
            {
                SetDemoState(DemoState.sBoom);
            }
        }
        else
        {
            mSkillPlayer.transform.position = mSkillPlayer.transform.position + new Vector3(0, 0, deltaDis);

            List<GameObject> carList = SkillEditorManager.GetInstance().GetAllCars(mIsMe);
            foreach (var go in carList)
            {
                if (go == mCastGo)
                {
                    continue;
                }
                float dis = Vector3.Distance(go.transform.position, mSkillPlayer.transform.position);
                if (dis < 10)
                {
                    mTargetGo = go;
                    SetDemoState(DemoState.sBoom);
                    return;
                }
            }
        }

        // This can also run after a boom earlier in the same frame; SetDemoState then returns at
        // once because the state is already the boom.
        if ((Time.time - mStartTime) > 5)
        {
            mTargetGo = SkillEditorManager.GetInstance().GetRandomGo();
            SetDemoState(DemoState.sBoom);
        }
    }

    /// <summary>
    /// Time mode: each frame covers the remaining offset divided by the remaining time, so the
    /// effect arrives about when mInitTime runs out. Example: 6 units left with 0.5 s to go and a
    /// 0.02 s frame gives 6 / 0.5 * 0.02 = 0.24 units. Skill ids 12101 and 12106 stay where they
    /// were spawned.
    /// </summary>
    private void UpdateByTime()
    {
        if (mSkillId == 12101)
        {
            return;
        }
        else if (mSkillId == 12106)
        {
            return;
        }
        else
        {
            Vector3 targetWorldPos = mWorldTargetPos;
            if (mTargetGo != null)
            {
                targetWorldPos = mTargetGo.transform.position;
            }
            targetWorldPos.y = mSkillPlayer.transform.position.y;
            Vector3 moveToPos = (targetWorldPos - mSkillPlayer.transform.position) / (mInitTime - (Time.time - mStartTime))*Time.deltaTime;
            mSkillPlayer.transform.position += moveToPos;
        }
    }

    /// <summary>
    /// Applies the buff effect to every car except the caster whose distance from boomPos is below
    /// the configured range; with a range of 0 no car is hit.
    /// </summary>
    private void DoRangeEnemies(Vector3 boomPos)
    {
        float range = mSkillJson["效果范围"].AsFloat;
        List<GameObject> list =new List<GameObject>();
        List<GameObject> carList = SkillEditorManager.GetInstance().GetAllCars(mIsMe);

        foreach (var go in carList)
        {
            if (go == mCastGo)
            {
                continue;
            }
            float dis = Vector3.Distance(boomPos, go.transform.position);
            if (dis < range)
            {
                DoBoom(go);
            }
        }
    }


    /// <summary>
    /// Passes false to GetAllCars, so the player's car is included along with the enemies and only
    /// the caster is skipped.
    /// </summary>
    private void DoEffectAllPlayer(GameObject expectCast)
    {
        List<GameObject> carList = SkillEditorManager.GetInstance().GetAllCars(false);
        foreach (var go in carList)
        {
            if (expectCast == go)
            {
                continue;
            }
            DoBoom(go);
        }
    }

    private void DoBoom(GameObject boomGo)
    {
        string prePath = "Car/Effect/effect_buff_play_";
        // The effect is flipped on every car except the player's own.
        bool flip = boomGo!=SkillEditorManager.GetInstance().GetMyCarGo();
        PVPSkillPlayer player = PVPSkillPlayer.Create(prePath, mSkillId, boomGo, flip);
        if (player != null)
        {
            player.ExecuteStart();
            mBuffPlayers.Add(player);
        }

    }

    /// <summary>
    /// 不同的技能有不用的额外效果表现
    /// </summary>
    /// <param name="castObj"></param>
    private void ExtrEffectView(GameObject castObj)
    {
        // For the first status value, every scene gold is copied and the original is hidden;
        // StopPlaySkills shows the originals again. For the second, a prefab is spawned at each
        // car and its children are kept.
        if (mSkillJson["状态"].Value == "范围吸收")
        {
            List<GameObject> allGolds = SkillEditorManager.GetInstance().GetAllGolds();
            foreach (var go in allGolds)
            {
                mExtrGoldList.Add(GameObject.Instantiate(go));
                go.SetActive(false);
            }
        }
        else if (mSkillJson["状态"].Value == "范围点金")
        {
            List<GameObject> allCars = SkillEditorManager.GetInstance().GetAllCars(mIsMe);
            foreach (var go in allCars)
            {
                var obj=Tools.createGameObject("Car/Effect/effect_12002");
                obj.transform.position=go.transform.position;
                // The children are collected from last to first and then detached, so destroying
                // the parent does not take them with it.
                for (int i = obj.transform.childCount-1;i>=0; i--)
                {
                    mExtrGoldList.Add(obj.transform.GetChild(i).gameObject);
                }
                obj.transform.DetachChildren();
                GameObject.Destroy(obj);
            }
        }

        // Every collected gold flies to the caster at the manager's goldFlySpeed; the third Init
        // argument is 0.5.
        if (mExtrGoldList.Count > 0)
        {
            float goldMoveSpeed= SkillEditorManager.GetInstance().goldFlySpeed;
            foreach (var go in mExtrGoldList)
            {
                MoveToTargetAni aniplayer = go.AddComponent<MoveToTargetAni>();
                aniplayer.Init(castObj, goldMoveSpeed, 1.0f / 2);
            }
        }
    }
}
