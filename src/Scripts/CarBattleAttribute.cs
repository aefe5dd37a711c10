/*
 * Builds a car's battle-time attributes once from a player's battle JSON and the match rule, then
 * exposes them through read-only properties. Init must run before any property is read; until then
 * every field holds its type's default. Stat totals come from adding the car's base stats from
 * ConfigManager to the chosen skin's stats from PVPMgrProvider. Jump and speed-divisor values come
 * from the PVPRule, and two more values come from the shared value config.
 */
using SimpleJSON;

public class CarBattleAttribute {
    private int mMaxHp;
    private int mMaxSp;
    private float mInitSpeed;
    private float mMidSpeed;
    private float mMaxSpeed;
    private float mAddSpeed;
    private float mGoldRate;
    /// <summary>
    /// The reciprocal of the summed re_sp rates, set in Init.
    /// </summary>
    private float mReplyTime;

    private int mCarType;
    private string mPlayerId;
    private string mPlayerName;
    private int mCarId;
    private int mMaterialId;
    private bool mIsEntity;
    private int mGroupId;
    private bool mIsReal;
    private bool mIsRobot;
    private int mCurSkillId;
    private int mSpSkillRequire;
    /// <summary>
    /// Prop skill ids from the battle data, with every id of 0 or less removed during Init.
    /// </summary>
    private JSONArray mPropSkillJson;
    private float mTargetZ;
    private float mGravity;
    private int mSpeedDivisor;
    private bool mIsAICastSkill;
    private int mMaxSpeedSp;

    public CarBattleAttribute() {
    }

    public int maxHp {
        get {
            return mMaxHp;
        }
    }

    public int maxSp {
        get {
            return mMaxSp;
        }
    }

    public float initSpeed {
        get {
            return mInitSpeed;
        }
    }

    public float midSpeed {
        get {
            return mMidSpeed;
        }
    }

    public float maxSpeed {
        get {
            return mMaxSpeed;
        }
    }

    public float addSpeed {
        get {
            return mAddSpeed;
        }
    }

    public float goldRate {
        get {
            return mGoldRate;
        }
    }

    public float replySpTime {
        get {
            return mReplyTime;
        }
    }

    public int carType {
        get {
            return mCarType;
        }
    }

    public string playerId {
        get {
            return mPlayerId;
        }
    }

    public string playerName {
        get {
            return mPlayerName;
        }
    }

    public int carId {
        get {
            return mCarId;
        }
    }

    public int materialId {
        get {
            return mMaterialId;
        }
    }

    public bool isEntity {
        get {
            return mIsEntity;
        }
    }

    public int groupId {
        get {
            return mGroupId;
        }
    }

    public bool isReal {
        get {
            return mIsReal;
        }
    }

    public bool isRobot {
        get {
            return mIsRobot;
        }
    }

    public int curSkillId {
        get {
            return mCurSkillId;
        }
    }

    public int spSkillRequire {
        get {
            return mSpSkillRequire;
        }
    }

    public JSONArray propSkillJson {
        get {
            return mPropSkillJson;
        }
    }

    public float targetZ {
        get {
            return mTargetZ;
        }
    }

    public float gravity {
        get {
            return mGravity;
        }
    }

    public int speedDivisor {
        get {
            return mSpeedDivisor;
        }
    }

    public bool isAICastSkill {
        get {
            return mIsAICastSkill;
        }
    }

    public int maxSpeedSp {
        get
        {
            return mMaxSpeedSp;
        }
    }

    /// <summary>
    /// Fills every field from battleData and rule; later reads see only what this call stored.
    /// </summary>
    public void Init(JSONNode battleData, PVPRule rule) {
        mPlayerId = (string)battleData["userId"];
        mPlayerName = (string)battleData["userName"];
        mCarId = battleData["carId"].AsInt;
        mMaterialId = battleData["carMaterial"].AsInt;
        mGroupId = battleData["groupId"].AsInt;
        mIsEntity = battleData["isEntity"].AsInt>0;
        // When the real lookup compares equal to null, the player counts as real; otherwise its
        // value must be above 0.
        mIsReal = battleData["real"] == null || battleData["real"].AsInt > 0;
        mIsRobot = battleData["robot"].AsInt > 0;
        mCurSkillId = battleData["skillId"].AsInt;
        mSpSkillRequire = ConfigManager.GetInstance().GetSkillConfig(mCurSkillId)["sp"].AsInt;
        mPropSkillJson = battleData["propSkills"].AsArray;
        // Walks backward so a removal never shifts an index still to be visited; for example, [3,
        // 0, 0, 5] keeps index 3, removes index 2 and then index 1, and ends as [3, 5].
        for (int i = mPropSkillJson.Count - 1; i >= 0; i--) {
            if(mPropSkillJson[i].AsInt <= 0) {
                mPropSkillJson.Remove(i);
            }
        }

        // Each battle stat below is the base value plus the skin value; for example, base hp 100
        // and skin hp 20 give maxHp 120.
        CarProp carProp = ConfigManager.GetInstance().GetCarProp(battleData);
        CarSkinProp skinProp = PVPMgrProvider.Get().GetCarSkinProp(mCarId, mMaterialId);
        mMaxHp = carProp.GetHp() + skinProp.GetHp();
        mMaxSp = carProp.GetSp() + skinProp.GetSp();
        mInitSpeed = carProp.GetInitSpeed() + skinProp.GetInitSpeed();
        mMidSpeed = carProp.GetMidSpeed() + skinProp.GetMidSpeed();
        mMaxSpeed = carProp.GetMaxSpeed() + skinProp.GetMaxSpeed();
        mAddSpeed = carProp.GetAddSpeed() + skinProp.GetAddSpeed();
        mGoldRate = carProp.GetGold() + skinProp.GetGold();
        // Regen is stored as a period: summed re_sp of 0.25 + 0.25 = 0.5 gives 2. Under float
        // division, a sum of 0 gives infinity.
        mReplyTime = 1 / (carProp.GetReEnergy() + skinProp.GetReEnergy());
        mCarType = carProp.GetCarType();
        mTargetZ = rule.GetJumpHeight();
        mGravity = rule.GetJumpGravity();
        mSpeedDivisor = rule.GetCarSpeedDivisor();
        // Both entries are read by the keys exactly as written. The first becomes a flag that is
        // set only when its value is above 0.
        mIsAICastSkill = ConfigManager.GetInstance().GetValueConfig()["AI自动释放技能"].AsInt> 0;
        mMaxSpeedSp = ConfigManager.GetInstance().GetValueConfig()["前倾最大能量"].AsInt;
    }
}
