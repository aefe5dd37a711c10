/*
 * Wraps one activity's JSON object and reads its fields by key, where each key is the name of an
 * ActConfigType member taken with Enum.GetName. Integer fields go through GetActConfig, text and
 * raw nodes are returned as they are, and time fields are parsed as long from their text. Beside
 * the JSON, the only state is a sort order set from outside, and CompareTo uses only that order,
 * so List.Sort on these objects follows it and not any JSON value.
 */
using System;
using SimpleJSON;

public class ActivityConfig : IComparable
{
    /// <summary>
    /// Holds the node reference as given, and every getter reads it at call time, so later changes
    /// to the node show through.
    /// </summary>
    private JSONNode mActConfigJson;
    /// <summary>
    /// Stays 0 until SetSortOrder is called, so configs that are never given an order compare
    /// equal.
    /// </summary>
    private int mSortOrder;

    public ActivityConfig(JSONNode json)
    {
        mActConfigJson = json;
    }

    public int GetActConfig(ActConfigType actConfigType)
    {
        // The enum member's name is the JSON key, so renaming an ActConfigType member changes
        // which field is read.
        string configString = Enum.GetName(typeof(ActConfigType), actConfigType);
        // mapId holds an array and only its first element is returned, for example "mapId": [4, 9]
        // yields 4.
        if (configString == "mapId")
        {
            JSONArray ar = mActConfigJson[configString].AsArray;
            return ar[0].AsInt;
        }
        else
        {
            return mActConfigJson[configString].AsInt;
        }
    }

    public JSONNode GetActivityConfig()
    {
        return mActConfigJson;
    }

    public int GetIsGirl()
    {
        return GetActConfig(ActConfigType.isGirl);
    }

    public JSONNode GetGameScore()
    {
        string configString = Enum.GetName(typeof(ActConfigType), ActConfigType.gameScore);
        return mActConfigJson[configString];
    }
    public JSONNode GetGameIsOnLine()
    {
        string configString = Enum.GetName(typeof(ActConfigType), ActConfigType.isOnline);
        return mActConfigJson[configString];
    }
    public int GetRuleType()
    {
        return GetActConfig(ActConfigType.ruleType);
    }

    public int GetMaxNum()
    {
        return GetActConfig(ActConfigType.maxNum);
    }

    public string GetName()
    {
        string configString = Enum.GetName(typeof(ActConfigType), ActConfigType.name);
        return mActConfigJson[configString];
    }

    public string GetCreator()
    {
        string configString = Enum.GetName(typeof(ActConfigType), ActConfigType.creator);
       return mActConfigJson[configString];
    }

    public string GetFirstName()
    {
        string configString = Enum.GetName(typeof(ActConfigType), ActConfigType.firstName);
        return mActConfigJson[configString];
    }

    public long GetStartTime()
    {
        string configString = Enum.GetName(typeof(ActConfigType), ActConfigType.startTime);
        // long.Parse throws FormatException unless the field text is a whole number, so
        // "1500000000" parses but "1.5e9" does not.
        return ( long.Parse(mActConfigJson[configString]) );
    }

    public string GetGameTime()
    {
        string configString = Enum.GetName(typeof(ActConfigType), ActConfigType.gameTime);
        return mActConfigJson[configString];
    }

    public int GetMapId()
    {
        return GetActConfig(ActConfigType.mapId);
    }

    public int GetGameType()
    {
        return GetActConfig(ActConfigType.gameType);
    }

    public long GetCreateTime()
    {
        string configString = Enum.GetName(typeof(ActConfigType), ActConfigType.createTime);
        // Parsed with the same rule as GetStartTime.
        return ( long.Parse(mActConfigJson[configString]) );
    }

    public long GetOverTime()
    {
        string configString = Enum.GetName(typeof(ActConfigType), ActConfigType.overTime);
        return ( long.Parse(mActConfigJson[configString]) );
    }

    public int GetState()
    {
        return GetActConfig(ActConfigType.state);
    }

    public string GetInfo()
    {
        string configString = Enum.GetName(typeof(ActConfigType), ActConfigType.info);
        return mActConfigJson[configString];
    }

    public long GetUselessTime()
    {
        string configString = Enum.GetName(typeof(ActConfigType), ActConfigType.uselessTime);
        return ( long.Parse(mActConfigJson[configString]) );
    }

    public int GetPlayerNum()
    {
        return GetActConfig(ActConfigType.playerNum);
    }

    public int GetType()
    {
        return GetActConfig(ActConfigType.type);
    }

    public int GetId()
    {
        return GetActConfig(ActConfigType.id);
    }

    public int GetCarLevel()
    {
        return GetActConfig(ActConfigType.carLevel);
    }

    public int GetIsProp()
    {
        return GetActConfig(ActConfigType.isProp);
    }

    public int GetOrder()
    {
        return GetActConfig(ActConfigType.order);
    }

    /// <summary>
    /// ActivityManager passes the config's index in the server list here.
    /// </summary>
    public void SetSortOrder(int sortOrder)
    {
        mSortOrder = sortOrder;
    }
    
    public int GetSortOrder()
    {
        return mSortOrder;
    }

    /// <summary>
    /// obj must be a non-null ActivityConfig, because the cast throws InvalidCastException for
    /// other types and a null obj fails on the field read.
    /// </summary>
    public int CompareTo(object obj)
    {
        ActivityConfig actConfig = (ActivityConfig)obj;
        if( mSortOrder > actConfig.mSortOrder )
        {
            return 1;
        }
        else if ( mSortOrder < actConfig.mSortOrder )
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }

}
