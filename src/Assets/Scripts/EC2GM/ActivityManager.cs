/*
 * Keeps activity data for the whole process in one instance, created on the first GetInstance
 * call. SendActivityList asks the server for the list, and a successful reply rebuilds the config
 * dictionary keyed by activity id, while player progress entries are added one at a time through
 * AddActivityInfo. ActIdNow picks the current activity for the parameterless getters, so set it to
 * a stored id before calling them.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

public class ActivityManager {
    
    public const int ACT_OVER = 0, ACT_START = 1, ACT_END = 2;
    private static ActivityManager sInstance = null;

    private int mActIdNow;
    private Dictionary<int, ActivityInfo> mActivityDic = new Dictionary<int, ActivityInfo>();
    private Dictionary<int, ActivityConfig> mActConfigDic = new Dictionary<int, ActivityConfig>();

    public static ActivityManager GetInstance()
    {
        if (sInstance == null)
        {
            sInstance = new ActivityManager();
        }

        return sInstance;
    }

    public void SetActConfigDic(JSONNode actLsitJson)
    {
        // The list is read into a fresh dictionary that is swapped in at the end, so the old
        // configs stay in place until the whole list has been read.
        Dictionary<int, ActivityConfig> actConfigDic = new Dictionary<int, ActivityConfig>();

        JSONArray actLsitJArray = actLsitJson.AsArray;

        for (int i = 0; i < actLsitJson.Count; i++)
        {
            ActivityConfig actConfig = new ActivityConfig(actLsitJArray[i]);
            // A duplicate id keeps the later entry with that entry's own index, so for ids [7, 3,
            // 7] id 7 maps to the third config with sort order 2.
            actConfigDic[actConfig.GetId()] = actConfig;
            
            actConfig.SetSortOrder(i);

            JSONArray mapJson = actLsitJArray[i]["mapId"].AsArray;
        }

        mActConfigDic = actConfigDic;
    }

    public ActivityConfig GetActConfig(int actId)
    {
        if (mActConfigDic.ContainsKey(actId))
        {
            return mActConfigDic[actId];
        }

        return null;
    }

    public ActivityConfig GetActConfig()
    {
        // Throws KeyNotFoundException when ActIdNow has no config, whereas the overload above
        // returns null.
        return  mActConfigDic[mActIdNow];
    }

    public Dictionary<int, ActivityConfig> GetActConfigDic()
    {
        return mActConfigDic;
    }

    public List<ActivityConfig> GetOrderActConfigs()
    {
        List<ActivityConfig> resultList = new List<ActivityConfig>();
        foreach (var item in mActConfigDic.Values)
        {
            resultList.Add(item);
        }

        // The sort uses ActivityConfig.CompareTo, which puts the configs back in the order the
        // server sent.
        resultList.Sort();

        return resultList;
    }

    public void AddActivityInfo(JSONNode json)
    {
        ActivityInfo actInfo = new ActivityInfo(json);
        mActivityDic[actInfo.ActId] = actInfo;
    }

    public ActivityInfo GetActivityInfo(int actId)
    {
        return mActivityDic[actId];
    }

    public ActivityInfo GetActivityInfo()
    {
        return mActivityDic[mActIdNow];
    }

    public int ActIdNow
    {
        get
        {
            return mActIdNow;
        }
        set
        {
            mActIdNow = value;
        }
    }

    public void SendActivityList()
    {
        string url = "Activity_WebList";
        JSONNode pNode = new JSONClass();
        pNode["userId"] = GameData.GetInstance().userId;
        NetManager.GetInstance().Send(url, pNode , GetActivityList);
    }

    private void GetActivityList(JSONNode data)
    {
        // A nonzero ret leaves the previous configs as they were.
        if (data["ret"].AsInt == 0)
        {           
            SetActConfigDic(data["data"]);         
        }
    }
    
}
