/*
 * Holds one player's progress in an activity by copying five integer fields out of a JSON object
 * once, in the constructor. Later changes to that JSON are not seen, and only the rank and the
 * current count can be changed afterwards.
 */
using SimpleJSON;

public class ActivityInfo
{
    private int mActId;
    private int mTotalNum;
    private int mCurNum;
    private int mRank;
    private int mPoint;

    public ActivityInfo(JSONNode actInfoJson)
    {
        mActId = actInfoJson["actId"].AsInt;
        mTotalNum = actInfoJson["totalGameNum"].AsInt;
        mCurNum = actInfoJson["num"].AsInt;
        mRank = actInfoJson["rank"].AsInt;
        mPoint = actInfoJson["point"].AsInt;
    }

    public int ActId
    {
        get
        {
            return mActId;
        }
    }

    public int TotalNum
    {
        get
        {
            return mTotalNum;
        }
    }

    public int Rank
    {
        get
        {
            return mRank;
        }
        set
        {
            mRank = value;
        }
    }

    public int CurNum
    {
        get
        {
            return mCurNum;
        }
        set
        {
            mCurNum = value;
        }
    }
}
