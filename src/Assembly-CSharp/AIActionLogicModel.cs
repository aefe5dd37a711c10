/*
 * Parses one map's AI action data from JSON into models that AI logic can sample. Each
 * AIActionLogicModel holds a world-space trigger box, a mark that stays unique across repeated
 * maps, and a list of AIActionLogicItem entries. The trigger box is the node's collider offset
 * from the map's origin position. Each entry expands its JSON array into one or two timed steps, a
 * jump and/or a turn, which AIEvent later replays turn by turn.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using System.Collections.Generic;

/// <summary>
/// One selectable action. Element 0 is the action type, and optional elements 1 and 2 give a turn
/// speed and a stillTurn count.
/// </summary>
public class AIActionLogicItem
{
    private AIActionType mAIAction;
    private List<AIActionLogicStruct> mAIStructList = new List<AIActionLogicStruct>();

    public AIActionLogicItem(JSONArray jsonarray)
    {
        mAIAction = (AIActionType)jsonarray[0].AsInt;
        // A jump becomes a step with no turn speed and stillTurn 1. For example, [jump, 1.5, 3]
        // yields a jump step plus a turn step at speed 1.5 with stillTurn 3.
        if (mAIAction == AIActionType.jump)
        {
            AIActionLogicStruct tempStr = new AIActionLogicStruct();
            tempStr.action = AIActionType.jump;
            tempStr.turnSpeed = 0f;
            tempStr.stillTurn = 1;
            mAIStructList.Add(tempStr);
        }

        // The turn step is added for any action type once the array has at least three elements. A
        // non-jump entry with fewer elements leaves the list empty, so its AIEvent removes itself
        // on its first update.
        if (jsonarray.Count > 2)
        {
            AIActionLogicStruct tempStr = new AIActionLogicStruct();
            tempStr.action = AIActionType.turn;
            tempStr.turnSpeed = jsonarray[1].AsFloat;
            tempStr.stillTurn = jsonarray[2].AsInt;
            mAIStructList.Add(tempStr);
        }
    }


    public IEnumerable<AIActionLogicStruct> GetAIActions()
    {
        return mAIStructList;
    }

    public AIActionType GetActionType()
    {
        return mAIAction;
    }
}

public class AIActionLogicModel
{
    private int mRealMark;
    private int mMapId;
    private Vector3 mPosition;
    private List<AIActionLogicItem> mActionList = new List<AIActionLogicItem>();
    private Vector3 mBoundsCenter;
    private Vector3 mBoundsSize;
    private Bounds mBounds;

    public AIActionLogicModel(JSONNode node, Vector3 oriPos, int mapCount)
    {

        mMapId = node["id"].AsInt;
        mPosition = oriPos;

        JSONArray actionArray = node["action"].AsArray;
        for (int i = 0; i < actionArray.Count; i++)
        {
            JSONArray tempArray = actionArray[i].AsArray;

            mActionList .Add(new AIActionLogicItem(tempArray));
        }

        // The collider array must hold at least six numbers: center x, y, z, then size x, y, z.
        // The center is relative to oriPos, so the stored Bounds is in world space.
        JSONArray boundsArr = node["collider"].AsArray;
        float[] boundsNum = new float[boundsArr.Count];

        for (int i = 0; i < boundsNum.Length; i ++)
        {
            boundsNum[i] = boundsArr[i].AsFloat;
        }
        mBoundsCenter = new Vector3(boundsNum[0], boundsNum[1], boundsNum[2]);
        mBoundsSize = new Vector3(boundsNum[3], boundsNum[4], boundsNum[5]);
        mBounds = new Bounds(mPosition + mBoundsCenter, mBoundsSize);

        // For example, mapCount 3 and id 42 give 30042. Marks stay distinct while ids are below
        // 10000.
        mRealMark = mapCount * 10000 + mMapId;
    }


    public int realMark 
    {
        get { return mRealMark; }
    }

    public int mapId 
    {
        get { return mMapId; }
    }

    public int actionCount 
    {
        get { return mActionList.Count; }
    }

    public Bounds GetBounds()
    {
        return mBounds;
    }

    public AIActionLogicItem GetAIAction(int index)
    {
        // An index at or past the count falls back to the first item, so callers may pass any
        // non-negative value.
        if (mActionList.Count <= index)
        {
            return mActionList[0];
        }
        return mActionList[index];
    }

    public bool IsContainsAction(AIActionType actionType)
    {
        foreach (AIActionLogicItem actionItem in mActionList)
        {
            if (actionItem.GetActionType() == actionType)
            {
               return true;
            }
        }
        return false;
    }
}
