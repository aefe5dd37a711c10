/*
 * Pools spawned effect objects under integer ids. Each add call starts a coroutine that waits the
 * given number of seconds, then pushes the object onto that id's stack, disables it and parents it
 * under a holder object made in Start. Pop calls return the most recently pooled object, or null.
 * Because the push is delayed, an object cannot be popped until its wait has passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SkillEffectPreManager:MonoBehaviour
{

    private GameObject mSkillEffectParent;
    /// <summary>
    /// One stack per id; a stack that has been emptied stays in the dictionary.
    /// </summary>
    private Dictionary<int, Stack<GameObject>> mSkillPreDic = new Dictionary<int, Stack<GameObject>>();


    void Start()
    {
        mSkillEffectParent = new GameObject("skillObjectPoll");
        mSkillEffectParent.transform.SetParent(this.gameObject.transform);
        mSkillEffectParent.transform.localPosition = Vector3.zero;

    }

    /// <summary>
    /// 如果摧毁的话，不要SetDestory，需要实现清理函数，在DelayAddPoll()中显式调用
    /// </summary>
    /// <param name="skillId"></param>
    /// <param name="skillObj"></param>
    /// <returns></returns>
    public bool AddSkillPoll(int skillId, PVPSkillPlayer skillObj,float time)
    {
        // Null players and players mounted on the UI are refused and return false, so the caller
        // keeps responsibility for the object.
        if (IsAllowAddSkill(skillObj))
        {
            this.StartCoroutine(DelayAddPoll(skillId, skillObj.gameObject,time));
            return true;
        }
        return false;
    }



    public PVPSkillPlayer PopSkillPoll(int skillId)
    {
        var skillObj = PopGameObject(skillId);
        if (skillObj != null)
        {
            // The popped object is still inactive and parented under the pool holder; the caller
            // has to activate and place it.
            return skillObj.GetComponent<PVPSkillPlayer>();
        }

        return null;
    }

    public bool AddGameObjectPoll(int id, GameObject obj, float time)
    {
        if (obj != null)
        {
            StartCoroutine(DelayAddPoll(id, obj, time));
            return true;
        }
        return false;
    }
    public GameObject PopGameObject(int id)
    {
        // Returns null both for an unknown id and for an emptied stack.
        if (mSkillPreDic.ContainsKey(id) && mSkillPreDic[id].Count > 0)
        {
            GameObject skillObj = mSkillPreDic[id].Pop();
            return skillObj;
        }
        return null;
    }

    private bool IsAllowAddSkill(PVPSkillPlayer skillObj)
    {
        if (skillObj == null)
        {
            return false;
        }
        if (skillObj.mountPos == SkillPlayerMountPos.ui)
        {
            return false;
        }
        return true;
    }


    /// <summary>
    /// 延迟放入池子
    /// </summary>
    /// <param name="skillId"></param>
    /// <param name="obj"></param>
    /// <param name="time"></param>
    /// <returns></returns>
    IEnumerator DelayAddPoll(int skillId, GameObject obj, float time)
    {
        // The object stays active and in place until this wait ends.
        yield return new WaitForSeconds(time);
        AddPoll(skillId, obj);
    }

    /// <summary>
    /// 加入对象池
    /// </summary>
    /// <param name="skillId"></param>
    /// <param name="obj"></param>
    private void AddPoll(int skillId, GameObject obj)
    {
        if (!mSkillPreDic.ContainsKey(skillId))
        {
            mSkillPreDic[skillId] = new Stack<GameObject>();
        }
        mSkillPreDic[skillId].Push(obj);
        // Disabling and reparenting happen together, so pooled objects are hidden and grouped
        // under the holder made in Start, which must already have run.
        obj.SetActive(false);
        obj.transform.SetParent(mSkillEffectParent.transform);

    }
}
