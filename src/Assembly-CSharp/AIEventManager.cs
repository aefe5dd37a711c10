/*
 * Keeps at most one running AIEvent per AI-controlled player and drives them from the PVP
 * manager's turn loop. Init registers a slot for each car that is not real or is a robot, then
 * subscribes to the manager's action and turn delegates; Destroy unsubscribes them. When an action
 * model is reported for a registered player, a random item from it replaces that player's current
 * event. Each turn, every live event is advanced.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class AIEventManager
{
    /// <summary>
    /// Keys are the AI players found at Init. A null value means that player currently has no
    /// running action.
    /// </summary>
    private Dictionary<string, AIEvent> mAiEventMap = new Dictionary<string, AIEvent>();
    private System.Random mRandom = new System.Random();
    public void Init()
    {
        mAiEventMap.Clear();
        foreach (CarInfo info in PVPMgrProvider.Get().GetMgr().GetFrameHandler().GetCarInfos())
        {
            if (!info.isReal || info.isRobot)
            {
                mAiEventMap[info.GetPlayerId()] = null;
            }
        }

        PVPMgrProvider.Get().GetMgr().aiActionEventDel += AddAIActionLogicEvent;
        PVPMgrProvider.Get().GetMgr().turnRunDel += DoUpdateAIEvent;

    }

    public void Destroy()
    {
        PVPMgrProvider.Get().GetMgr().aiActionEventDel -= AddAIActionLogicEvent;
        PVPMgrProvider.Get().GetMgr().turnRunDel -= DoUpdateAIEvent;
    }

    public void AddAIActionLogicEvent(String playerId, AIActionLogicModel logicModel)
    {
        // Players not registered at Init, such as real non-robot cars, are ignored.
        if (mAiEventMap.ContainsKey(playerId))
        {      
            // Next(actionCount) returns 0 to actionCount-1; with three items, any of indices 0, 1
            // or 2.
            int index = mRandom.Next(logicModel.actionCount);
            AIActionLogicItem aiActionItem = logicModel.GetAIAction(index);
            AIEvent aiEvent = new AIEvent(this, playerId, aiActionItem);
            Remove(playerId);
            mAiEventMap[playerId] = aiEvent;

        }
    }

    public void DoUpdateAIEvent()
    {
        if (!PVPMgrProvider.Get().GetMgr().isConsoleGame )
        {
            return;
        }

        // The values are copied first because DoTurnUpdate can call Remove, which writes to the
        // map and would invalidate an enumeration over its values.
        List<AIEvent> aiEventList = new List<AIEvent>(mAiEventMap.Values);

        foreach (AIEvent aiEvent in aiEventList)
        {
            if (aiEvent == null)
                continue;

            aiEvent.DoTurnUpdate();
        }
    }

    public void Remove(string playerId)
    {
        if (mAiEventMap.ContainsKey(playerId))
        {
            // Nulls the slot instead of removing the key, so the player stays eligible for new
            // actions.
            mAiEventMap[playerId] = null;

        }
    }
}
