/*
 * Two handlers run when their schedule fires. PropRefreshLogic resets the occupied state of one
 * prop model. BombAgainLogic creates a bomb skill from config 12312 at each stored position and
 * starts it at the current operation time.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>临时道具刷新逻辑</summary>
public class PropRefreshLogic : IPVPLogicHandler
{
    PropLogicModel mPropLogic;

    public PropRefreshLogic(PropLogicModel propLogic)
    {
        mPropLogic = propLogic;
    }

    public virtual void DoLogic(CarInfo targetCar)
    {
        mPropLogic.ResetOccupy();
    }
}

/// <summary>炸弹冷却完成逻辑</summary>
public class BombAgainLogic : IPVPLogicHandler
{
    private List<Vector3> mVecList= new List<Vector3>();
    /// <summary>构造器</summary>
    public BombAgainLogic(List<Vector3> vecs)
    {
        mVecList = vecs;
    }

    public virtual void DoLogic(CarInfo targetCar)
    {
        SimpleJSON .JSONNode skilldata = ConfigManager.GetInstance().GetSkillConfig(12312);
        long opTime = PVPMgrProvider.Get().GetMgr().GetFrameHandler().GetOpTime();
        foreach (var vec in mVecList)
        {
            // The skill gets an empty id and no caster; the factory result is cast to BombSkill.
            BombSkill skill = PVPMgrProvider.Get().GetMgr().GetSkillFactory().CreateSkill(string.Empty, vec, skilldata, 0, null) as BombSkill;
            // Must come before OnStart, because BombSkill.OnStart uses a positive mOpTime as the
            // start of the fuse instead of the current turn time.
            skill.SetOpTime(opTime);
            skill.OnStart();
        }
    }
}
