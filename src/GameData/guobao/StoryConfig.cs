/*
 * Turns one story checkpoint record from JSON config into typed, read-only values. The constructor
 * does all the parsing: plain numbers are read directly, while robotId and prop hold JSON text
 * that is parsed a second time. passConditions, award, battleConfig and starAward are first
 * unescaped from JavaScript string form and then parsed. The checkpoint type and the challenge
 * count both come from passConditions, so that field must be a non-empty object. The properties
 * only return what the constructor stored.
 */
using Protocol;
using System;

using SimpleJSON;

public class StoryConfig
{
    public StoryConfig(JSONNode data)
    {
        mSp = data["sp"].AsInt;
        mStoryId = data["id"].AsInt;
        mLevel = data["level"].AsInt;
        // robotId arrives as text, so it is parsed again; the result is null if that text is not a
        // JSON array.
        mRobots = JSONNode.Parse(data["robotId"]) as JSONArray;
        mPassConditions = JSONNode.Parse(JsonUtility.UnEscapeJavascriptString(data["passConditions"])).AsObject;
        mAward = JSONNode.Parse(JsonUtility.UnEscapeJavascriptString(data["award"])).AsObject;
        mMap = data["mapId"].AsInt;
        if (data["battleConfig"] != null && data["battleConfig"] != string.Empty && data["battleConfig"] != "null")
        {
            mBattleConfig = SimpleJSON.JSONNode.Parse(JsonUtility.UnEscapeJavascriptString(data["battleConfig"])).AsObject;
        }
       
        mUnlockConditions = data["unlockConditions"];
        // The first key of passConditions must name a checkpointType member, or Enum.Parse throws;
        // for example, a first key K with value 5 gives type K here and challengeNum 5 on the next
        // line.
        mCheckpointTypetype = (checkpointType)System.Enum.Parse(typeof(checkpointType), mPassConditions.AsObject.GetKey(0));
        mChallengeNum = mPassConditions[mCheckpointTypetype.ToString()].AsInt;
        mBattleConfig = null;
        // battleConfig stays null when the field is missing, empty or the literal text null.
        if (data["battleConfig"] != null && data["battleConfig"] != "null" && data["battleConfig"]!= string.Empty)
        {
            mBattleConfig = SimpleJSON.JSONNode.Parse(JsonUtility.UnEscapeJavascriptString(data["battleConfig"])).AsObject;
        }

       // Only the value 1 opens it; 0 or 2 give false.
       isOpenCheckpointSituation = data["isOpenCheckpointSituation"].AsInt == 1 ? true : false;
        // The label key is the current language name followed by Difficulty, so each language
        // reads its own column of the record.
        mLabel = (data[PlatformMetaData.Instance.language.ToString() + "Difficulty"].Value).ToString();

        mStarAward = SimpleJSON.JSONNode.Parse(JsonUtility.UnEscapeJavascriptString(data["starAward"])).AsObject;

        mPropArray = JSONNode.Parse(data["prop"]) as JSONArray;

    }

    public bool isOpenCheckpointSituation
    {
        get;
        private set;
    }


    public JSONNode battleConfig
    {
        get
        {
            return mBattleConfig;
        }
    }


    public checkpointType checkpointType
    {
        get
        {
            return mCheckpointTypetype;
        }
    }

    public int challengeNum
    {
        get
        {
            return mChallengeNum;
        }
    }


    public int map
    {
        get
        {
            return mMap;
        }
    }

    public int level
    {
        get
        {
            return mLevel;
        }
    }

    public JSONNode robots
    {
        get
        {
            return mRobots;
        }
    }

    public JSONNode awards
    {
        get
        {
            return mAward;
        }
    }


    public JSONNode PassConditions
    {
        get
        {
            return mPassConditions;
        }
    }


    public int storyId
    {
        get
        {
            return mStoryId;
        }
    }

    public JSONArray propArray
    {
        get
        {
            return mPropArray;
        }
    }

    public string unlockConditions
    {
        get
        {
            return mUnlockConditions;
        }
    }

    public int sp
    {
        get
        {
            return mSp;
        }
    }

    public string label
    {
        get
        {
            return mLabel;
        }
    }

    public JSONNode starAward
    {
        get
        {
            return mStarAward;
        }
    }



    int mMap;
    int mStoryId;
    int mLevel;
    JSONArray mRobots;
    JSONNode mPassConditions;
    JSONNode mAward;
    JSONNode mStarAward;
    string mUnlockConditions;

    checkpointType mCheckpointTypetype;
    int mChallengeNum;
    int mSp;

    JSONNode mBattleConfig;
    JSONArray mPropArray;
    string mLabel = "1";

}
