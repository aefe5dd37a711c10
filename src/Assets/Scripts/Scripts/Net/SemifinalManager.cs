/*
 * Tracks the current competition activity. SemifinalInfo parses one activity's config node. The
 * SemifinalManager singleton builds that info from ConfigManager when it is constructed and again
 * on each "on_login". It also keeps the player's rank and remaining match count, taken from server
 * replies and "net_finish" events, and rebroadcasts changes as "semiInfoChange" or
 * "SetSurplusMatchCount".
 */
using UnityEngine;
using SimpleJSON;
//活动信息
public class SemifinalInfo {

    public int code { get; private set; }
    public string name { get; private set; }
    public int ruleType { get; private set; }

    public string startTime { get; private set; }
    public string overTime { get; private set; }
    public string voteStart { get; private set; }
    public string voteEnd { get; private set; }

    public int voteNum { get; private set; }
    public JSONNode voteAward { get; private set; }
    public SemifinalInfo(JSONNode info){
        code = info["code"].AsInt;
        name = info["name"];
        ruleType = info["ruleType"].AsInt;
        startTime = info["startTime"];
        overTime = info["overTime"];
        voteStart = info["voteStart"];
        voteEnd = info["voteEnd"];
        voteNum = info["voteNum"].AsInt;
        // voteAward arrives as an escaped JSON string inside the node, so it is unescaped and
        // parsed a second time into an object; UIEightcraftGuessRule reads its keys as integers.
        voteAward = SimpleJSON.JSONNode.Parse(JsonUtility.UnEscapeJavascriptString(info["voteAward"])).AsObject;
    }

}


public class SemifinalManager {
    public enum ARENA_TYPE { FINAL = 1, SEMIFINAL = 2 }
    public int code { get; private set; }
    private static SemifinalManager sInstance;
    
    private int mRank;
    public int mSurplusMatchCount;
    private SemifinalInfo mCurSemifinalInfo;
     
    private SemifinalManager() {
        EventNotificationCenter.GetInstance().AddListener<JSONNode>("on_login", InitConfig);
        EventNotificationCenter.GetInstance().AddListener<JSONNode>("net_finish", SetRank);
        // InitConfig never reads its argument, so null is passed here to fill mCurSemifinalInfo
        // before any login arrives.
        InitConfig(null);
    }

    public static SemifinalManager GetInstance()
    {
        if (sInstance == null)
        {
            sInstance = new SemifinalManager();
        }

        return sInstance;
    }
    
    public void InitConfig(JSONNode data) {
        code =  ConfigManager.GetInstance().GetValue("当前比赛活动id",-1);
        // If no config exists for the code, for example the default -1, mCurSemifinalInfo keeps
        // its previous value, which may be null.
        if (ConfigManager.GetInstance().GetCurSemiConfig(code) != null) {
			SemifinalInfo info = new SemifinalInfo(ConfigManager.GetInstance().GetCurSemiConfig(code));
			mCurSemifinalInfo = info;
        }
    }
    //获取比赛相关信息
    public SemifinalInfo GetSemifinalInfo() {
        code = ConfigManager.GetInstance().GetValue("当前比赛活动id", -1);
        return mCurSemifinalInfo;
    }

    //刷新排名和挑战次数
    public void RefreshRankAndSurplusMatchCount(JSONNode data) {
        mRank = data["rank"].AsInt;
        mSurplusMatchCount = data["surplusMatchCount"].AsInt;
        //广播
        EventNotificationCenter.GetInstance().Broadcast<JSONNode>("semiInfoChange", data);   
    }
    //获取半决赛排名
    public int GetSemiRank() {
        return mRank;
    }
    //获取挑战次数
    public int GetSurplusMatchCount() {
        return mSurplusMatchCount;
    }

    public void SetRank(JSONNode data)
    {
        int surplusMatchCount = data["r"].AsInt;
        // A broadcast goes out only when the "r" value differs from the stored count, so repeated
        // identical net_finish payloads notify no one.
        if (surplusMatchCount != mSurplusMatchCount)
        {
            mSurplusMatchCount = surplusMatchCount;
            EventNotificationCenter.GetInstance().Broadcast<int>("SetSurplusMatchCount", surplusMatchCount);
        }
    }
}
