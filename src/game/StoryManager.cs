/*
 * Keeps two maps: the player's unlocked stories from login data, and the story checkpoint configs
 * indexed by story and level. The constructor subscribes to on_login, so GetInstance must run
 * before that event fires for the maps to be filled. Each login clears the user map, reloads it,
 * and then rebuilds the config map. A story counts as unlocked exactly when it has an entry in the
 * user map.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
public class StoryManager
{
    static StoryManager sInstance;
    Dictionary<int, StoryInfo> mUserStoryMap = new Dictionary<int, StoryInfo>();
    Dictionary<int, StoryConfig> mStoryConfig = new Dictionary<int, StoryConfig>();

    StoryManager()
    {
        EventNotificationCenter.GetInstance().AddListener<JSONNode>("on_login", InitStoryMap);
    }

    public static StoryManager GetInstance()
    {
        if (sInstance == null)
        {
            sInstance = new StoryManager();
        }
        return sInstance;
    }


    void InitStoryMap(JSONNode data)
    {
        mUserStoryMap.Clear();
        JSONClass storyJsonNode = data["story"].AsObject;
        RefreshUserStoryMap(storyJsonNode);
        InitStoryConfig();
    }


    void InitStoryConfig()
    {
        JSONArray pveStorys = ConfigManager.GetInstance().GetStoryConfig().AsArray;

        for(int i = 0; i < pveStorys.Count; i++)
        {
            StoryConfig config = new StoryConfig(pveStorys[i]);
            int storyId = config.storyId;
            int level = config.level;
            // Indexer assignment lets a later record with the same story and level replace an
            // earlier one.
            mStoryConfig[GetPVEKey(storyId, level)] = config;
        }
    }

    public void RefreshUserStoryMap(JSONNode data)
    {
        JSONClass jsonClass = data.AsObject;
        for (int i = 0; i < jsonClass.Count; i++)
        {
            string storyId = jsonClass.GetKey(i);
            Debug.LogWarning(storyId);
            // Ids already present are skipped, so this call adds new stories but never updates the
            // stars or level of known ones.
            if (mUserStoryMap.ContainsKey(int.Parse(storyId))) {
                continue;
            }
            mUserStoryMap[int.Parse(storyId)] = new StoryInfo(int.Parse(storyId), jsonClass[storyId]["star"].AsInt, jsonClass[storyId]["level"].AsInt);
        }
    }

    public bool CheckStoryIsUnlock(int storyId)
    {
        return mUserStoryMap.ContainsKey(storyId);
    }

    public StoryInfo GetUserStoryInfo(int storyId)
    {
        if (CheckStoryIsUnlock(storyId))
        {
            return mUserStoryMap[storyId];
        }
        return null;
    }

    public int GetUserStoryCount()
    {
        return mUserStoryMap.Count;
    }

    public void AddStoryInfo(int id,StoryInfo info)
    {
        mUserStoryMap[id] = info;
    }

    public bool CheckStoryIdIsChallenge(int storyId)
    {
        if (!CheckStoryIsUnlock(storyId))
        {
            return false;
        }
        StoryInfo info = GetUserStoryInfo(storyId);
        int userlevel = info.Level;
        int configMaxLevel = GetStoryMaxLevel(storyId);
        // For example, a config max level of 2, a user level of 2 and 3 stars give true; with 2
        // stars the result is false.
        return ((userlevel <= configMaxLevel && info.Star >= 3));
    }

    int GetPVEKey(int storyId,int level)
    {
        // Story 3 at level 2 gives 302; keys stay distinct only while level is 0 to 99.
        return storyId * 100 + level;
    }


    public bool IsContainsChckpoint(int storyId, int level)
    {
        return mStoryConfig.ContainsKey(GetPVEKey(storyId, level));
    }

    public StoryConfig GetStoryConfig(int storyId,int level = 0)
    {
        if (IsContainsChckpoint(storyId,level))
        {
            return mStoryConfig[GetPVEKey(storyId,level)];
        }
        // A missing level falls back to the story's level 0 config.
        if (IsContainsChckpoint(storyId, 0))
        {
            return mStoryConfig[GetPVEKey(storyId, 0)];
        }
        return null;
    }

    public int GetStoryMaxLevel(int storyId)
    {
        int level = 0;
        while (true)
        {
            if (IsContainsChckpoint(storyId, level))
            {
                level += 1;
            }
            else {
                // Counts up from level 0 until a level has no config, so levels 0, 1 and 2 give 2.
                // A story with no level 0 config gives -1 even if higher levels exist.
                return level - 1;
            }
        }
    }

}
