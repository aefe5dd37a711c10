/*
 * Holds the rules of one match. Flags and limits are read once from the game data in the
 * constructor. Physics and tuning values are looked up on each call in a rule config, chosen by
 * ruleType or taken from the default rule when ruleType is absent. Arcade mode changes what
 * limitTime means: the match limit reads as 0, and the same value becomes each car's starting
 * time.
 */
using UnityEngine;

public class PVPRule
{
    /// <summary>
    /// Keys into the rule config read by GetData. The jump and speed-reduction getters pass their
    /// keys inline instead.
    /// </summary>
    private const string sDeadTimeKey = "deadTime";
    private const string sCarRestitutionKey = "CarRestitution";
    private const string sCarFrictionKey = "CarFriction";
    private const string sWallRestitutionKey = "WallRestitution";
    private const string sWallFrictionKey = "WallFriction";
    private const string sCollideLostTimeKey = "CollideLostTime";
    private const string sSkillAddTimeRatioKey = "SkillAddTimeRatio";
    private const string sSkillBlockRatioKey = "SkillBlockRatio";
    private const string sXSensitivityKey = "XSensitivity";
    private const string sCollideAddSpeedRate = "CollideAddSpeedRate";
    private const string sPointToGoldDivisor = "pointToGoldDivisor";
    private const string sDistanceUnitPoint = "distanceUnitPoint";
    private const string sCarSpeedDivisor = "CarSpeedDivisor";

    /// <summary>
    /// The rule config chosen in the constructor; every config getter reads from it.
    /// </summary>
    private SimpleJSON.JSONNode mRuleJson;
    private long mLimitTime;
    private int mLimitGold;
    private int mLimitCollideObstacleCount;
    private int mLifeCount;
    private int mLimitCircle;

    private bool mIsForbidCountDown;
    private bool mIsEndWhenTargetFinish;
    private bool mIsLoopModel;
    private bool mIsBombModel;
    private bool mIsFirbidBloodLoseModel;
    private bool mIsArcadeModel;
    private int mBossBattleModel;

    public PVPRule(SimpleJSON.JSONNode gameData)
    {

        // Only the presence of ruleType is checked here. Its integer value picks the rule config.
        if (gameData["ruleType"] != null)
        {
            mRuleJson = ConfigManager.GetInstance().GetPvpRule(gameData["ruleType"].AsInt);
        }
        else
        {
            mRuleJson = ConfigManager.GetInstance().GetDefaultPvpRule();
        }
        mIsArcadeModel = gameData["isArcade"].AsInt > 0;
        // limitTime is given in seconds and stored in ms. For example, 90 becomes 90000.
        mLimitTime = gameData["limitTime"].AsLong * 1000;
        // Flags count as on only for values above 0. A missing or zero entry leaves them off.
        mIsForbidCountDown = gameData["forbidCountDown"].AsInt > 0 ? true : false;
        mLifeCount = gameData["lifeCount"].AsInt;
        mIsEndWhenTargetFinish = gameData["endWhenTargetFinish"].AsInt > 0 ? true : false;
        mIsLoopModel = gameData["isLoop"].AsInt > 0;
        mIsBombModel = gameData["isBomb"].AsInt > 0;
        mLimitCircle = gameData["circle"].AsInt;
        mLimitGold = gameData["limitGold"].AsInt;
        mIsFirbidBloodLoseModel = gameData["forbidBloodLose"].AsInt > 0;
        mLimitCollideObstacleCount = gameData["collideObstacleCount"].AsInt;
        // Boss battle is kept as an int rather than reduced to a flag, so callers can tell its
        // values apart.
        mBossBattleModel = gameData["isBossBattle"].AsInt;
    }

    public int GetPVPType()
    {
        // pvpType comes from the rule config, not from the game data.
        return mRuleJson["pvpType"].AsInt;
    }

    public long GetDeadTime()
    {
        return GetData(sDeadTimeKey).AsLong;
    }

    public float GetCarRestitution()
    {
        return GetData(sCarRestitutionKey).AsFloat;
    }

    public float GetCarFriction()
    {
        return GetData(sCarFrictionKey).AsFloat;
    }

    public float GetWallRestitution()
    {
        return GetData(sWallRestitutionKey).AsFloat;
    }

    public float GetWallFriction()
    {
        return GetData(sWallFrictionKey).AsFloat;
    }

    public float GetXSensitivity()
    {
        return GetData(sXSensitivityKey).AsFloat;
    }


    public long GetCollideLostTime()
    {
        return GetData(sCollideLostTimeKey).AsLong;
    }

    public long GetSkillAddTimeRatio()
    {
        // The ratio and block values are read as longs, unlike the float-valued tuning entries
        // above.
        return GetData(sSkillAddTimeRatioKey).AsLong;
    }

    public long GetSkillBlockRatio()
    {
        return GetData(sSkillBlockRatioKey).AsLong;
    }

    public float GetCollideAddSpeedRate()
    {
        return GetData(sCollideAddSpeedRate).AsFloat;
    }

    public float GetJumpInitSpeed()
    {
        return GetData("跳跃初速度").AsFloat;
    }


    public float GetJumpGravity()
    {
        return GetData("跳跃重力").AsFloat;
    }


    public float GetJumpHeight()
    {
        return GetData("跳跃高度").AsFloat;
    }


    public int GetPointToGoldDivisor()
    {
        return GetData(sPointToGoldDivisor).AsInt;
    }

    public int GetDistanceUnitPoint()
    {
        return GetData(sDistanceUnitPoint).AsInt;
    }

    public int GetCarSpeedDivisor()
    {
        return GetData(sCarSpeedDivisor).AsInt;
    }

    public float GetDefaultSpeedReductionRate()
    {
        return GetData("默认减速速率").AsFloat;
    }


    public long GetLimitTime()
    {
        // In arcade mode the match itself has no time limit; GetInitCarTime hands the stored time
        // to the cars instead.
        if (mIsArcadeModel)
        {
            return 0;
        }

        return mLimitTime;
    }

    public long GetInitCarTime()
    {
        // The mirror of GetLimitTime: only arcade mode gives cars starting time, and all other
        // modes return 0.
        if (mIsArcadeModel)
        {
            return mLimitTime;
        }
        return 0;
    }

    public int GetLimitCircle()
    {
        return mLimitCircle;
    }

    public bool IsArcadeModel()
    {
        return mIsArcadeModel;
    }

    public int LimitLifeCount()
    {
        return mLifeCount;
    }

    public bool IsForbidCountDown()
    {
        return mIsForbidCountDown;
    }

    public bool IsEndWhenTargetFinish()
    {
        return mIsEndWhenTargetFinish;
    }

    public bool IsLoopModel()
    {
        return mIsLoopModel;
    }

    public bool IsBombModel()
    {
        return mIsBombModel;
    }

    public int GetLimitGold()
    {
        return mLimitGold;
    }

    public bool IsForbidBloodLoseModel()
    {
        return mIsFirbidBloodLoseModel;
    }

    public int LimitCollidetObstacleCount()
    {
        return mLimitCollideObstacleCount;
    }

    public int BossBattleModel()
    {
        return mBossBattleModel;
    }

    private SimpleJSON.JSONNode GetData(string key)
    {
        return mRuleJson[key];
    }
}
