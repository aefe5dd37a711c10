/*
 * Holds the current season's id, name, begin and end times and reward list, copied from the
 * "seasonInfo" block of each "on_login" payload. One lazily created instance subscribes in its
 * private constructor, so the fields keep their defaults (empty rewards, zeros, null name) until a
 * login event arrives after GetInstance has first been called.
 */
using UnityEngine;
using SimpleJSON;

public class SeasonManager
{
    long mBeginTime;
    long mOverTime;
    string mNmae;
    int mId;
    static SeasonManager sInstance = null;
    JSONArray mRewards = new JSONArray();

    private SeasonManager()
    {
        EventNotificationCenter.GetInstance().AddListener<JSONNode>("on_login", OnLogin);
    }

    public static SeasonManager GetInstance()
    {
        if (sInstance == null)
        {
            sInstance = new SeasonManager();
        }

        return sInstance;
    }

    void OnLogin(JSONNode loginJson)
    {
        JSONNode json = loginJson["seasonInfo"];
        mRewards = json["award"].AsArray;
        mBeginTime = json["beginTime"].AsLong;
        mOverTime = json["overTime"].AsLong;
        mNmae = json["nmae"];
        mId = json["id"].AsInt;
    }

    public JSONArray rewards
    {
        get
        {
            return mRewards;
        }
    }

    public long beginTime
    {
        get
        {
            return mBeginTime;
        }
    }

    public long overTime
    {
        get
        {
            return mOverTime;
        }
    }

    public string nmae
    {
        get { return mNmae; }
    }

    public int Id
    {
        get { return mId; }
    }
}
