/*
 * Collects the input events of one turn, keeping the latest direction and jump events and one
 * skill event per car, then returns them together as one array.
 */
using System.Collections.Generic;
using SimpleJSON;
public class PVPFrameEvent
{
    private int mTurn = 0;
    private bool mIsLost;
    private JSONNode mDirEvent;
    private JSONNode mJumpEvent;
    private Dictionary<int, JSONNode> mSkillEvent = new Dictionary<int, JSONNode>();

    public PVPFrameEvent(int turn, bool isLost = false)
    {
        mTurn = turn;
        mIsLost = isLost;
    }

    public bool IsLost()
    {
        return mIsLost;
    }

    public int GetTurn()
    {
        return mTurn;
    }

    public JSONNode GetDirEvent()
    {
        return mDirEvent;
    }

    public void AddEvent(JSONNode eventJson)
    {
        if (eventJson == null)
        {
            return;
        }
        // The first element names the type, and for skills the third element is the car id. A
        // later event of the same kind replaces the earlier one, and unknown types are ignored.
        string type = eventJson[0];
        if (type == "jump")
        {
            mJumpEvent = eventJson;
        }
        else if (type == "skill")
        {
            int carID = eventJson[2].AsInt;
            mSkillEvent[carID] = eventJson;
        }
        else if (type == "dir")
        {
            mDirEvent = eventJson;
        }
    }

    public JSONArray ToJson()
    {
        // The order is direction, then jump, then skills. Returns null instead of an empty array
        // when nothing was added.
        JSONArray eventJson = new JSONArray();
        if (mDirEvent != null)
        {
            float dir = mDirEvent[2].AsFloat;

            eventJson.Add(mDirEvent);
        }
        if (mJumpEvent != null)
        {
            eventJson.Add(mJumpEvent);
        }
        foreach (var value in mSkillEvent.Values)
        {
            eventJson.Add(value);
        }

        return eventJson.Count > 0 ? eventJson : null;
    }
}
