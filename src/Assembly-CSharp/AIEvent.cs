/*
 * Replays one chosen AI action for one AI-controlled player, one logic turn at a time. Each
 * DoTurnUpdate builds the still-active steps into JSON commands and queues them on the PVP manager
 * for the current lockstep turn. It then advances its own turn counter and asks AIEventManager to
 * drop it once no step was active.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

    public class AIEvent
    {
        private AIEventManager mAiManager;
        private string mPlayerId;
        private int mSurplusTurn;
        private List<AIActionLogicStruct> mAiStructList = new List<AIActionLogicStruct>();

        public AIEvent(AIEventManager aiManager, string playerId, AIActionLogicItem AILogic)
        {
            mAiStructList.AddRange(AILogic.GetAIActions());
            
            mPlayerId = playerId;
            mAiManager = aiManager;
            mSurplusTurn = 0;
        }

        public void DoTurnUpdate()
        {
            JSONNode eventInfo = new JSONArray();
            bool isContainterActionEvent = false;
            foreach (AIActionLogicStruct str in mAiStructList)
            {
                // A step stays active while the counter is at most stillTurn. So stillTurn 1 emits
                // on the first two updates, at counter 0 and 1.
                if (mSurplusTurn > str.stillTurn)
                    continue;
                isContainterActionEvent = true;

                // Each command is ["jump" or "dir", playerId, turnSpeed].
                JSONNode logicEvent = new JSONArray();
                if (str.action == AIActionType.jump)
                {
                    logicEvent.Add("jump");
                }
                else
                {
                    logicEvent.Add("dir");
                }
                logicEvent.Add(mPlayerId);
                logicEvent.Add(new JSONData(str.turnSpeed));
                        
                eventInfo.Add(logicEvent);
            }
            int realTurn = PVPMgrProvider.Get().GetMgr().GetFrameHandler().GetLsTurn();
            // The batch is queued even when empty, including on the final update that removes this
            // event.
            PVPMgrProvider.Get().GetMgr().AddEventByTurn(realTurn, eventInfo);


            mSurplusTurn++;

            // Removal only clears this player's slot in the manager, so a later action can refill
            // it.
            if (!isContainterActionEvent)
            {
                mAiManager.Remove(mPlayerId);
                return;
            }
               
            
        }
        
    }
