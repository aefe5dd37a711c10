/*
 * Loads and places a skill-effect prefab, then runs its start, loop and end phases. Create picks a
 * prefab by path and skill id, trying an enemy variant first. It instantiates the prefab by its
 * mountPos and marks the light signs and sound for the owning side. ExecuteStart plays the start
 * clip, arms the child item players and, after startExecuteTime, enters loop. ExecuteEnd plays the
 * end clip and, after endExecuteTime, enters end and may destroy the object. Both delays run as
 * coroutines, so the object must stay active until they finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
/// <summary>
/// 处理技能动画和特效
/// </summary>
public class PVPSkillPlayer : MonoBehaviour {


    /// <summary>
    /// Seconds after ExecuteStart before the state becomes loop, and before the automatic end when
    /// isEndSelf is set.
    /// </summary>
    public float startExecuteTime = 0.5f;
    /// <summary>
    /// Seconds the end clip gets before EndImpl runs.
    /// </summary>
    public float endExecuteTime = 0.5f;

    //开始动画片段
    public AnimationClip startAnimCtrl;

    //结束动画片段
    public AnimationClip endAnimCtrl;

    /// <summary>
    /// When set, DelayStart calls ExecuteEnd right after the start phase, so the effect finishes
    /// without any caller ending it.
    /// </summary>
    public bool isEndSelf = false;//是否在开始的时候自动销毁

    //挂在的位置
    [SerializeField]
    public SkillPlayerMountPos mountPos = SkillPlayerMountPos.away远方;

    /// <summary>
    /// Lets EndImpl destroy the whole game object; otherwise the object stays in state end.
    /// </summary>
    public bool isSelfDestroy = false;//是否销毁自己

    /// <summary>
    /// Set to loop after the start phase and to end by EndImpl; IsLoop reads it.
    /// </summary>
    private PVPPlayerState mState;

    private int skillId;


    bool mIsSoundOpend;


    public int SkillId
    {
        set
        {
            skillId =value;
        }

        get
        {
            return skillId;
        }
    }


    //获取资源
    private static GameObject GetPreGo(string path,int skillId,bool isEnemy)
    {
        // For enemies, first tries path + "He_" + skillId and falls back to path + skillId.
        // Example: base "Car/Effect/effect_skill_play_" and id 5 try "effect_skill_play_He_5",
        // then "effect_skill_play_5". Returns null if neither exists.
        if (isEnemy)
        {
            string pathHe = path + "He_" + skillId;
            GameObject goHe=Resources.Load(pathHe) as GameObject;
            if(goHe==null)
            {
                return GetPreGo(path, skillId, false);
            }
            return goHe;

        }
        Debug.LogWarning(path + "进来了");
        return Resources.Load(path + skillId) as GameObject;
    }

    /// <summary>
    /// The mountPos is read from the prefab's own PVPSkillPlayer, so the prefab must carry one. A
    /// failed load, or a mountPos that matches no case, returns null.
    /// </summary>
    public static PVPSkillPlayer Create(string path, int skillId, GameObject parentObj, bool isEnemy=false)
    {

        GameObject preGo = GetPreGo(path, skillId, isEnemy);
        if (preGo == null)
        {
            return null;
        }
      
        PVPSkillPlayer preSkillPlayer = preGo.GetComponent<PVPSkillPlayer>();

        GameObject effectGo=null;

        //判断挂在位置
        switch (preSkillPlayer.mountPos)
        {

            case SkillPlayerMountPos.ui:
                // UI-mounted effects are created through UIManager, and parentObj is not used.
                effectGo = UIManager.GetInstance().CreateUI(preGo);
                break;
            case SkillPlayerMountPos.away远方:
                effectGo = GameObject.Instantiate(preGo);
                // Placed at a fixed far position instead of under parentObj.
                effectGo.transform.localPosition=new Vector3(10000,10000,1000);
                break;
            case SkillPlayerMountPos.car车:
                effectGo = Tools.createGameObjectTr(preGo, parentObj);
                break;

        }



        if (effectGo == null)
        {
            return null;
        }
       

        // Flags are set on the new instance, not the prefab, so they affect only this copy.
        PVPSkillPlayer skillPlayer = effectGo.GetComponent<PVPSkillPlayer>();
        // Only light signs on the root object are marked here; CreateExrEffect also marks those on
        // children.
        PVPLightSignPlayer[] lightSigns = skillPlayer.gameObject.GetComponents<PVPLightSignPlayer>();
        foreach (PVPLightSignPlayer lightSign in lightSigns) {
            lightSign.isMyEffect = !isEnemy;
        }
        skillPlayer.skillId = skillId;
        // Enemy effects get their AudioScript switched off.
        skillPlayer.AudioSetting(isEnemy);
        return skillPlayer;


    }

    //刷新位置
    public void RefreshPos(GameObject parentObj)
    {

        //判断挂在位置
        switch (mountPos)
        {

            // Reparents under parentObj: far-mounted effects keep the far offset relative to the
            // new parent, car-mounted ones sit at its origin, and ui ones are not moved.
            case SkillPlayerMountPos.away远方:

                gameObject.transform.SetParent(parentObj.transform);
                gameObject.transform.localPosition= new Vector3(10000, 10000, 1000);
                break;
            case SkillPlayerMountPos.car车:
                gameObject.transform.SetParent(parentObj.transform);
                gameObject.transform.localPosition = Vector3.zero;
                break;

        }
    }

    //开始执行
    public void ExecuteStart()
    {
        // Without a start clip, the effect goes straight to loop and the child items are never
        // armed.
        if(startAnimCtrl!=null)
        {
            PVPSkillItemPlayer[] skillItems =gameObject.GetComponentsInChildren<PVPSkillItemPlayer>();
            foreach(PVPSkillItemPlayer skillItem in skillItems)
            {
                skillItem.isOpendSound = mIsSoundOpend;
                // Deactivating before setting isStart keeps OnEnable from firing now; each item's
                // Execute runs the next time its object is activated.
                skillItem.gameObject.SetActive(false);
                skillItem.isStart = true;
            }
            Execute(startAnimCtrl);
            StartCoroutine(DelayStart());
        }
        else
        {
            mState = PVPPlayerState.loop;
        }
        
    }


    void AudioSetting(bool isEnery)
    {

        AudioScript script = gameObject.GetComponent<AudioScript>();

        if (script != null) {
            script.SetIsOpen(!isEnery);
        }
    }


    IEnumerator DelayStart()
    {
        yield return new WaitForSeconds(startExecuteTime);
        mState = PVPPlayerState.loop;
        if(isEndSelf)
        {
            ExecuteEnd();
        }
    }

    IEnumerator DelayEnd()
    {
       
       
        yield return new WaitForSeconds(endExecuteTime);
        EndImpl();
    }
    /// <summary>
    /// Sets end before any destroy, so IsLoop is false from here on.
    /// </summary>
    private void EndImpl()
    {
        mState = PVPPlayerState.end;
        if (isSelfDestroy)
        {
            Object.Destroy(gameObject);
        }

    }

    public bool IsLoop()
    {
        return mState == PVPPlayerState.loop;
    }

    //结束特效
    public void ExecuteEnd()
    {
        // Without an end clip, the end runs at once, including any self-destroy.
        if(endAnimCtrl!=null)
        {
            Execute(endAnimCtrl);
            StartCoroutine(DelayEnd());
        }
        else
        {
            EndImpl();
        }
    }


    //同一个技能 创建一个对立的技能特效
    public void CreateExrEffect(GameObject parentObj, bool isEnemy)
    {
        // Spawns the paired effect from the exr prefab path with this skill's id under parentObj;
        // it is neither started nor returned here.
        PVPSkillPlayer skillPlayer = PVPSkillPlayer.Create("Car/Effect/effect_exr_play_", skillId, parentObj, isEnemy);
        if (skillPlayer != null)
        {
            PVPLightSignPlayer[] lightSigns = skillPlayer.gameObject.GetComponentsInChildren<PVPLightSignPlayer>();
            for (int i = 0; i < lightSigns.Length; i++)
            {
                lightSigns[i].isMyEffect = !isEnemy;
            }
        }
    }


    /// <summary>
    /// 执行一个动画，以动画名开始
    /// </summary>
    /// <param name="animClip"></param>
    private void Execute(AnimationClip animClip)
    {
        // Plays by name on the root Animation, so the clip must already be on that component;
        // PVPAnimClipPlayer adds its clip first instead.
        Animation anim= gameObject.GetComponent<Animation>();
        anim.Play(animClip.name);
    }
}
