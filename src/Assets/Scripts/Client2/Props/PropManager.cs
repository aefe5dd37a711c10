/*
 * Tracks which props are locked and which props the player has selected for a level. PropManager
 * is a lazily created singleton that subscribes to the "on_login" event in its constructor, so
 * GetInstance must run before login is broadcast for this data to load. On login it fills the lock
 * table from content.propLockState and rebuilds the selection list from content.buildData.props.
 * UI code then queries, adds and removes selections, and GetSelectPropJson writes the list back
 * out as an array of id strings. PropInfo holds one prop's id, its lock value and whether its
 * skill config marks it as available from the start.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SimpleJSON;
using UnityEngine;

public class PropInfo
{
    private int mPropId;
    private int mIsLock;
    private bool mIsInitProp;

    /// <summary>
    /// Both strings go through int.Parse, so non-numeric input throws FormatException.
    /// </summary>
    public PropInfo(string propId, string isLock,bool isInitProp)
    {
        mPropId = int.Parse(propId);
        mIsLock = int.Parse(isLock);
        mIsInitProp = isInitProp;
    }

    public int propId
    {
        get
        {
            return mPropId;
        }
    }

    public bool isInitProp
    {
        get
        {
            return mIsInitProp;
        }
    }

    public int isLock
    {
        get
        {
            return mIsLock;
        }
        set
        {
            mIsLock = value;
        }
    }
}

public class PropManager
{
    
    private static PropManager sInstance = null;
    /// <summary>
    /// Stays 0 until OnLogin sets it to 6, so AddSelectProp adds nothing before login.
    /// </summary>
    private int mPropMaxCount;

    //db configid, IsLock;
    private Dictionary<int, PropInfo> mPropDict = new Dictionary<int, PropInfo>();
     //在关卡里选择的道具道具
    private List<PropInfo> mSelectList = new List<PropInfo>();
    private PropManager()
    {
        EventNotificationCenter.GetInstance().AddListener<JSONNode>("on_login", OnLogin);
        
    }

    public int propMaxCount
    {
        get
        {
            return mPropMaxCount;
        }
    }

   public static PropManager GetInstance()
    {
        if (sInstance == null)
        {
            sInstance = new PropManager();
        }
        return sInstance;
    }

    private void OnLogin(JSONNode loginJson)
    {

        //所有道具
        JSONClass propAll = loginJson["content"]["propLockState"].AsObject;

        for (int i = 0; i < propAll.Count; i++)
        {
            string key = propAll.GetKey(i);

            // A prop counts as initial when its skill config has isLock <= 0. The lock value
            // stored is the one sent at login in propLockState.
            bool isInitProp = (ConfigManager.GetInstance().GetSkillConfig(System.Int32.Parse(key)))["isLock"].AsInt <= 0;
            PropInfo prop = new PropInfo(key, propAll[key], isInitProp);
            
            mPropDict[prop.propId] = prop;
        }
        //已装备的道具
        JSONNode propItem = loginJson["content"]["buildData"]["props"].AsArray;
        InitSelect(propItem);
        mPropMaxCount = 6;

    }

    /// <summary>
    /// Replaces the selection. Zero entries are empty slots and are skipped, and initial props move
    /// ahead of the rest, each group keeping its order. For example, [12,0,5,8] with only 5 initial
    /// gives [5,12,8].
    /// </summary>
    private void InitSelect(JSONNode json)
    {
        JSONArray jsonArray = json.AsArray;
        mSelectList.Clear();
        List<PropInfo> initList = new List<PropInfo>();
        for (int i = 0; i < jsonArray.Count; i++)
        {
            if(jsonArray[i].AsInt==0)
            {
                continue;
            }
            bool isInitProp = (ConfigManager.GetInstance().GetSkillConfig(Int32.Parse(jsonArray[i])))["isLock"].AsInt <= 0;
            // Selected props are always created with lock "1", whatever mPropDict holds for them.
            PropInfo prop = new PropInfo(jsonArray[i],"1", isInitProp);
            if (isInitProp)
            {
                initList.Add(prop);
            }
            else
            {
                mSelectList.Add(prop);
            }
           
        }
        mSelectList.InsertRange(0,initList);
    }

    //方便动态攀升选择道具的UI
    public int GetSelectProp(int item)
    {
        // An out-of-range index returns 0, the same value that marks an empty slot.
        if(item < mSelectList.Count)
        {
            return mSelectList[item].propId;
        }
        return 0;
    }
    
    public JSONNode GetSelectPropJson()
    {
        JSONArray jsonArray = new JSONArray();
        for (int i = 0; i < mSelectList.Count; i++)
        {
            jsonArray.Add(mSelectList[i].propId.ToString());
        }
        return jsonArray;
    }

    /// <summary>
    /// Takes the same id-array format as buildData.props at login.
    /// </summary>
    public void ChangeSelectProp(JSONNode json)
    {
        InitSelect(json);
    }
    

    public bool IsSelelctPorp(int propId)
    {
        for (int i = 0; i < mSelectList.Count; i++)
        {
            if (GetSelectProp(i)==propId)
            {
                return true;
            }
        }
        return false;
    }

    public int SelectPropCount()
    {
        return mSelectList.Count;
    }

    public void AddSelectProp(string propId)
    {
        // Ignored once the list holds mPropMaxCount entries. There is no duplicate check, and new
        // props go to the end rather than ahead of the others as in InitSelect.
        if(mSelectList.Count >= mPropMaxCount)
        {
            return;
        }
        bool isInitProp = (ConfigManager.GetInstance().GetSkillConfig(System.Int32.Parse(propId)))["isLock"].AsInt <= 0;
        PropInfo prop = new PropInfo(propId, "1", isInitProp);
        mSelectList.Add(prop);
    }

    public void RemoveSelectProp(string propId)
    {
        for (int i = 0; i < mSelectList.Count; i++)
        {
            if (GetSelectProp(i) == int.Parse(propId))
            {
                mSelectList.Remove(mSelectList[i]);
            }
        }
    }

    /// <summary>
    /// propId must have come in at login, or the dictionary indexer throws KeyNotFoundException.
    /// </summary>
    public int GetPropLock(int propId)
    {
        return mPropDict[propId].isLock;
    }

    public void SetPropLock(int propId)
    {
        // Writes 0 into the stored lock value; the id must already be present.
        mPropDict[propId].isLock = 0;

    }


}
