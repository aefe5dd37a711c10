/*
 * Keeps the currently chosen map id for three game categories and builds map lists from
 * ConfigManager. Activity games, 2v2 PvP and PvE 1v4 each have their own slot, and any other type
 * is ignored on set and reads as 0. GetMaps reads a config entry holding a JSON array of map ids.
 * It expands each id into its map info, except for PvE, where the raw array is returned.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

public class MapManager
{
    private int singleMap;
    private int soloMap;
    private int groupMap;

    private static MapManager sInstance;

    public static MapManager GetInstance()
    {
        if (sInstance == null)
        {
            sInstance = new MapManager();
        }
        return sInstance;
    }

    public void SetMapId(int mapId, GameType type)
    {
        // The activity check comes first, so any type that BT classifies as an activity uses
        // soloMap before the 2v2 or PvE branches are tried.
        if (BT.IsActivityGame(type))
        {
            soloMap = mapId;
        }
        else if (type == GameType.pvp_2v2)
        {
            groupMap = mapId;
        }
        else if (type == GameType.pve_1v4)
        {
            singleMap = mapId;
        }
    }

    public int GetMapId(GameType type)
    {
        if (BT.IsActivityGame(type))
        {
            return soloMap;
        }
        else if (type == GameType.pvp_2v2)
        {
            return groupMap;
        }
        else if (type == GameType.pve_1v4)
        {
            return singleMap;
        }
        return 0;
    }

    /// <summary>
    /// The dictionary is rebuilt on every call. A type other than these three throws
    /// KeyNotFoundException. pvp_1v4 reads the "singleMap" key, while pve_1v4 reads "storyMap".
    /// </summary>
    private string GameTypeToString(GameType type)
    {
        var dic = new Dictionary<GameType, string>();
        dic[GameType.pvp_1v4] = "singleMap";
        dic[GameType.pvp_2v2] = "groupMap";
        dic[GameType.pve_1v4] = "storyMap";
        return dic[type];
    }

    public int GetConfigMap(string terrain, int mapId)
    {
        return ConfigManager.GetInstance().GetMapInfo(mapId)[terrain].AsInt;
    }

    public JSONNode GetMaps(GameType type)
    {
        string mapKey = GameTypeToString(type);
        var mapArray = new JSONArray();
        mapArray = JSONNode.Parse(ConfigManager.GetInstance().GetConfigValues(mapKey)) as JSONArray;

        if (type == GameType.pve_1v4)
            return mapArray;

        var mapArray2 = new JSONArray();
        for (int i = 0; i < mapArray.Count; i++)
        {
            // Each element is a map id, replaced by the full map info from ConfigManager, so the
            // returned array lines up index for index with the configured ids.
            mapArray2.Add(ConfigManager.GetInstance().GetMapInfo(mapArray[i].AsInt));
        }
        return mapArray2;
    }

    public JSONNode GetStoryMaps()
    {
        // The story config entries are copied into a new array, so adding to the result does not
        // touch the config node.
        var storyMap = new JSONArray();
        var data = ConfigManager.GetInstance().GetStoryConfig().AsArray;
        foreach (JSONNode item in data)
        {
            storyMap.Add(item);
        }
        return storyMap;
    }
}
