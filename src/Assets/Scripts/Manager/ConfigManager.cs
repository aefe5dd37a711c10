/*
 * Loads the game's configuration tables through one lazily created instance whose constructor runs
 * Init. Init indexes the rows into dictionaries keyed by id, type, row position or name so the
 * rest of the game can look them up. It reads the flat key/value table first and copies selected
 * entries into public fields, cached times and sizes. It then builds two language tables and the
 * per-domain maps, and finishes with the PVP and skill-rate rules. Most getters read these maps
 * directly: some return null for an unknown key, while those that index a dictionary directly
 * throw. Text lookup tries the loaded language table, then the bundled one, then returns the key
 * itself.
 */
using UnityEngine;
using SimpleJSON;
using LitJson;
using System;
using System.Collections.Generic;

/// <summary>
/// The constructor is private, so GetInstance is the only way to obtain an instance.
/// </summary>
public class ConfigManager
{
    /// <summary>
    /// Prop rows keyed by id, filled from both the prop table and the area table, so an area row
    /// with the same id replaces the prop row.
    /// </summary>
    private Dictionary<int, SimpleJSON.JSONNode> mPropConfigMap;
	private Dictionary<int, SimpleJSON.JSONNode> mSkillConfigMap;
    private Dictionary<int, SimpleJSON.JSONNode> mNameConfigMap;
    private Dictionary<int, SimpleJSON.JSONNode> mSettlementRuleMap;
    /// <summary>
    /// Checkpoint rows keyed by their mapId; a later row with the same mapId replaces an earlier
    /// one.
    /// </summary>
    private Dictionary<int, JSONNode> mSingleMap;
    /// <summary>
    /// Skills that have a positive girl field, keyed by that girl value, so the last such skill for
    /// a girl wins.
    /// </summary>
    private SimpleJSON.JSONClass mGirlConfigJson;
    /// <summary>
    /// Skills with no positive girl value and a 特殊技能 value of 0, keyed by skill id.
    /// </summary>
    private SimpleJSON.JSONClass mPropConfigJson;
    /// <summary>
    /// The same checkpoint table as mSingleMap, kept in file order as an array; GetStoryConfig
    /// returns it.
    /// </summary>
    private SimpleJSON.JSONArray mPVECheckpoint;
    private Dictionary<int, SimpleJSON.JSONNode> mRobot;
    /// <summary>
    /// CarConfig objects keyed by the id each one reports through GetId; lookups build that key
    /// with CarConfig.CARID from a car type and a level.
    /// </summary>
    private Dictionary<int, CarConfig> mCarPropConfigMap;
	/// <summary>
	/// Rows of game_config_car_max_level keyed by their type field.
	/// </summary>
	private Dictionary<int, SimpleJSON.JSONNode> mCarConfigMap;
	/// <summary>
	/// Car definition rows keyed by id; the source for car counts, opened-car checks and id-to-type
	/// mapping.
	/// </summary>
	private Dictionary<int, SimpleJSON.JSONNode> mCarDefMap;
	private Dictionary<int, SimpleJSON.JSONNode> mCommodityPriceMap;
    private Dictionary<int, SimpleJSON.JSONNode> mMapConfigMap;
    /// <summary>
    /// Rows keyed by their position in the file, from 0 upward, which GetGloryLadder relies on when
    /// it walks indexes in order.
    /// </summary>
    private Dictionary<int, SimpleJSON.JSONNode> mGloryLadder;
    private Dictionary<int, SimpleJSON.JSONNode> mGuestInit;
    private Dictionary<int, SimpleJSON.JSONNode> mAIActionMap;
    private Dictionary<int, SimpleJSON.JSONNode> mGirlAudio;
    private Dictionary<int, NGConfig> mNGConfigMap; // 引导战斗
    private Dictionary<int, SimpleJSON.JSONNode> mGameDirectConfigMap; // 部署预导服务器
    /// <summary>
    /// Created in the field initializer rather than in Init, so a repeated Init call adds or
    /// replaces entries by code but never drops old ones.
    /// </summary>
    private Dictionary<int, JSONNode> mSemifinalsMap = new Dictionary<int ,JSONNode>();

    SimpleJSON.JSONNode mGameConfigPVEGuide;
    SimpleJSON.JSONNode mGameConfigPVEStandAlone;
    SimpleJSON.JSONArray mMapCandidates;
    SimpleJSON.JSONClass mSkillPropRateRule;
    SimpleJSON.JSONArray mUrls;
    private bool mIsInit = false;

    /// <summary>
    /// Flat key/value settings built in Init from the rows of game_config_values; every
    /// GetValue-style accessor reads this object.
    /// </summary>
    private SimpleJSON.JSONNode mValueConfig = null;
    /// <summary>
    /// Language table from BJUtility.LoadConfig, mapping each text key to its string in the current
    /// language; GetText checks it before mLocalLangConfig.
    /// </summary>
    private LitJson.JsonData mLangConfig = null;
    /**
     * 本机的配置LoadAssetsJsonConfig
     */
    private LitJson.JsonData mLocalLangConfig = null;
    /// <summary>
    /// Text keys grouped by each row's type field, plus a LanType.全部 entry; cleared at the start of
    /// Init.
    /// </summary>
    private Dictionary<LanType, List<string>> mLanDict = new Dictionary<LanType, List<string>>();

    // 比赛动画范围
    private SimpleJSON.JSONNode mMatchAniRange;
    private Dictionary<string, SimpleJSON.JSONNode> mNewGuide;
    private Dictionary<int, SimpleJSON.JSONNode> mLoadingTip;

    /// <summary>
    /// 赛车皮肤
    /// </summary>
    private SimpleJSON.JSONArray mCarSkin;
    Dictionary<string, int> mVoteMap = new Dictionary<string, int>();

    /// <summary>
    /// PVP rule rows keyed by their pvpType written as a string.
    /// </summary>
    private SimpleJSON.JSONClass mPVPRuleConfigs;
    /// <summary>
    /// The first row of the PVP rule table, returned when a requested type has no row.
    /// </summary>
    private SimpleJSON.JSONClass mDefaultPVPRuleConfig;

    /// <summary>
    /// Read from NetFrameTime in the value table; IsPastSampleTime multiplies it by the turn
    /// number.
    /// </summary>
    private long mNetFrameTime;
    private long mSoloFrameTime;
    private long mSampleStartTime;

    Vector3 mCarSize;
    Vector3 mCarCenter;

    Vector3 mBossSize;
    Vector3 mBossCenter;

    Vector3 mSkillSize;

    JSONArray mBossConfig;

    /// <summary>
    /// maxOffline, netDelayTime and waitRankingCD are overwritten in Init from the value table,
    /// with 20000, 20000 and 10000 passed as fallbacks.
    /// </summary>
    public long maxOffline;
    public int movePropSpeed = 75;
    // 等待开始比赛的时间
    public float waitUIOpenTime = 0.5f;
    // 等待排行榜 CD 时间
    public long waitRankingCD = 10000;
	/// <summary>
	/// Stays 1 unless the value table has a touchJumpNum entry.
	/// </summary>
	public int touchJumpNum = 1;

    /// <summary>
    /// Number of rows in the commodity price table, counted before indexing, so it can exceed
    /// CommodityPriceMap.Count when ids repeat.
    /// </summary>
    private int mCommodityAllNum = 0;
    public int mIsInputSerial;
    public int viewSafeDis;
    public SimpleJSON.JSONNode mEditNameCost;
    public long netDelayTime;
    /// <summary>
    /// Set from the 当前比赛活动id setting in Init; it holds -1 only before Init runs.
    /// </summary>
    public int finalCode = -1;
    /// <summary>
    /// All tables are loaded here, before GetInstance hands the object to its first caller.
    /// </summary>
    private ConfigManager()
    {
        Init();
    }

	public SimpleJSON.JSONClass girlConfigJson
	{
		get{
            return mGirlConfigJson;
		}
	}

    public SimpleJSON.JSONClass propconfigJson
    {
        get
        {
            return mPropConfigJson;
        }
    }

    public bool isUseCustomNetDataStyle { get; private set; }

    public long sampleStartTime
    {
        get{
            return mSampleStartTime;
        }
    }
    
    public long NetFrameTime
    {
        get{
            return mNetFrameTime;
        }
    }

    public long SoloFrameTime
    {
        get {
            return mSoloFrameTime;
        }
    }

    public Vector3 carSize
    {
        get{
          return mCarSize;
        }
    }

    public Vector3 bossSize
    {
        get {
            return mCarSize;
        }
    }

    public Vector3 carCenter
    {
        get {
            return mCarCenter;
        }
    }

    public Vector3 bossCenter
    {
        get
        {
            return mBossCenter;
        }
    }

    public Vector3 skillSize {
        get {
            return mSkillSize;
        }
    }

    public JSONArray mapCandidates
    {
        get{
            return mMapCandidates;
        }
    }
    public Dictionary<int, JSONNode> CommodityPriceMap
    {
        get {
            return mCommodityPriceMap;
        }
    }

    public Dictionary<int, SimpleJSON.JSONNode> GloryLadder
    {
        get
        {
            return mGloryLadder;
        }
    }

    public int carAllNum
    {
        get
        {
            return mCarDefMap.Count;
        }
    }

    /// <summary>
    /// Counts definitions whose close flag is not true, rescanning mCarDefMap on every read.
    /// </summary>
    public int carOpendNum
    {
        get
        {
            int num = 0;
            foreach (KeyValuePair<int, JSONNode> kv in mCarDefMap)
            {
                if (IsOpendCar(kv.Key)) {
                    ++num;
                }
            }
            return num;
        }
    }

    public int commodityAllNum
    {
        get
        {
            return mCommodityAllNum;
        }
    }

    public SimpleJSON.JSONNode MatchAniRange
    {
        get
        {
            return mMatchAniRange;
        }
    }

    private static ConfigManager sInstance = null;

    /// <summary>
    /// The first call creates the instance, which runs Init through the constructor; later calls
    /// return that same object.
    /// </summary>
    public static ConfigManager GetInstance()
    {
        if (sInstance == null)
        {
            sInstance = new ConfigManager();
        }
        return sInstance;
    }

    /// <summary>
    /// Public, so it can be called again to reload. Most maps are replaced with new dictionaries,
    /// while mSemifinalsMap and mLanDict are reused, the latter after Clear.
    /// </summary>
    public void Init()
    {
        mPropConfigMap = null;
        mSkillConfigMap = null;
        mCarPropConfigMap = null;
        mCarConfigMap = null;
        mCommodityPriceMap = null;
        mNameConfigMap = null;
        mNewGuide = new Dictionary<string, JSONNode>();
        mNGConfigMap = new Dictionary<int, NGConfig>();

        mGameDirectConfigMap = new Dictionary<int, JSONNode>();

        mLanDict.Clear();

        // Each row has key and value fields, copied into one JSONClass so a setting reads as
        // mValueConfig[key]. For example, the row {"key":"NetFrameTime","value":"50"} makes
        // mValueConfig["NetFrameTime"].AsLong return 50. A repeated key keeps the last row's
        // value.
        JSONArray values = BJUtility.LoadJsonConfig("game_config_values").AsArray;
        //初始化keyvalues. 从config里.
        mValueConfig = new JSONClass();

        for (int i = 0; i < values.Count; i++)
        {
            JSONNode valueConfig = values[i];
            string key = valueConfig["key"];
            mValueConfig[key] = valueConfig["value"];
        }
        // Any positive value turns the flag on; 0, a negative value or a missing entry leaves it
        // off.
        isUseCustomNetDataStyle = mValueConfig["useCustomNetDataStyle"].AsInt > 0;
        mIsInputSerial = mValueConfig["IsInputSerial"].AsInt;
        mSampleStartTime = mValueConfig["SampleStartTime"].AsLong;
        finalCode = mValueConfig["当前比赛活动id"].AsInt;
        // editNameCost is stored as JSON text inside the value, so it is parsed into its own node
        // here.
        mEditNameCost = JSONNode.Parse(mValueConfig["editNameCost"]);
        mSampleStartTime = mValueConfig["SampleStartTime"].AsLong;

		// In SimpleJSON a missing key compares equal to null, so the initializer value 1 survives
		// when the setting is absent.
		if( mValueConfig["touchJumpNum"] != null )
		{
			touchJumpNum = mValueConfig["touchJumpNum"].AsInt;
		}

        mNetFrameTime = mValueConfig["NetFrameTime"].AsLong;
        mSoloFrameTime = mValueConfig["SoloFrameTime"].AsLong;

        mCarSize = JsonUtility.GetVecFromStr(mValueConfig["CarSize"]);
        // The car's center sits at half its height on y; for example, a CarSize with y 2 gives a
        // center of (0, 1, 0).
        mCarCenter = new Vector3(0, mCarSize.y / 2f, 0);
        mBossCenter = new Vector3(0,0,0);

        mSkillSize = JsonUtility.GetVecFromStr(mValueConfig["SkillSize"]);

        waitRankingCD = JsonUtility.GetLongValue(mValueConfig["rankingTime"], 10000);

        maxOffline = JsonUtility.GetLongValue(mValueConfig["maxOffline"], 20000);
        netDelayTime = JsonUtility.GetLongValue(mValueConfig["netDelayTime"], 20000);

		viewSafeDis = mValueConfig["表现保护范围"].AsInt;

        // The bundled language table is read first. Each row gives a key, a type and one text
        // column per language, and LanguageTransform picks the column.
        JsonData localLangConfig = BJUtility.LoadAssetsJsonConfig("game_config_language");

        mLocalLangConfig = new LitJson.JsonData();

        mLanDict[LanType.全部] = new List<string>();

        for (int i = 0; i < localLangConfig.Count; i++)
        {
            JsonData langConfig = localLangConfig[i];
            mLocalLangConfig[(string)langConfig["key"]] = langConfig[LanguageTransform];

            List<string> lst = null;
            string type = langConfig["type"].ToString();
            // The row's type text is parsed and cast straight to LanType, so it must match a
            // LanType value; int.Parse throws on non-numeric text.
            LanType t = (LanType)int.Parse(type);
            if (!mLanDict.ContainsKey(t))
            {
                lst = new List<string>();
                mLanDict[t] = lst;
            }
            else
            {
                lst = mLanDict[t];
            }
            lst.Add((string)langConfig["key"]);

            mLanDict[LanType.全部].Add((string)langConfig["key"]);
        }

        // The second language table, from LoadConfig, is read the same way into mLangConfig.
        JsonData localLangConfig1 = BJUtility.LoadConfig("game_config_language");

        mLangConfig = new LitJson.JsonData();
        // Replacing the 全部 list here leaves it with only the keys from this second table, while
        // the per-type lists keep keys from both tables.
        mLanDict[LanType.全部] = new List<string>();
        for (int i = 0; i < localLangConfig1.Count; i++)
        {
            JsonData langConfig = localLangConfig1[i];
			mLangConfig [(string)langConfig ["key"]] = langConfig[LanguageTransform];

            List<string> lst = null;
            string type = langConfig["type"].ToString();
            LanType t = (LanType)int.Parse(type);
            if (!mLanDict.ContainsKey(t))
            {
                lst = new List<string>();
                mLanDict[t] = lst;
            }
            else
            {
                lst = mLanDict[t];
            }
            lst.Add((string)langConfig["key"]);

            mLanDict[LanType.全部].Add((string)langConfig["key"]);
        }

        // The 地图 setting is turned into the array returned by mapCandidates.
        mMapCandidates = JsonUtility.GetArray(mValueConfig["地图"]);

		mPropConfigMap = new Dictionary<int, SimpleJSON.JSONNode>();
		SimpleJSON.JSONNode propConfigArray = (SimpleJSON.JSONNode)BJUtility.LoadJsonConfig("game_config_prop");
		SimpleJSON.JSONArray jprops = (SimpleJSON.JSONArray)(propConfigArray);
		
		for (int i = 0; i < jprops.Count; i++)
        {
            SimpleJSON.JSONNode node = (SimpleJSON.JSONNode)jprops[i];
			mPropConfigMap[node ["id"].AsInt] = (SimpleJSON.JSONNode)jprops [i];
        }

        // Area rows go into the same map as props, so prop ids and area ids share one key space.
        propConfigArray = (JSONNode)BJUtility.LoadJsonConfig("game_config_area");
        jprops = propConfigArray.AsArray;
        for(int i=0; i<jprops.Count;++i)
        {
            JSONNode node = jprops[i];
            mPropConfigMap[node["id"].AsInt] = jprops[i];
        }

        mSkillConfigMap = new Dictionary<int, SimpleJSON.JSONNode>();
		SimpleJSON.JSONNode skillConfigArray = (SimpleJSON.JSONNode)BJUtility.LoadJsonConfig("game_config_skill");
		SimpleJSON.JSONArray jskills = (SimpleJSON.JSONArray)(skillConfigArray);
        mGirlConfigJson = new JSONClass();
        mPropConfigJson = new JSONClass();
        
        for (int i = 0; i < jskills.Count; i++)
		{
			SimpleJSON.JSONNode node = (SimpleJSON.JSONNode)jskills[i];
			mSkillConfigMap[node ["id"].AsInt] = (SimpleJSON.JSONNode)jskills [i];
			
			// Every skill goes into mSkillConfigMap by id. A skill with a positive girl value is
			// also indexed by girl; otherwise it lands in mPropConfigJson only when 特殊技能 is 0.
			if (node ["girl"].AsInt > 0) {
				mGirlConfigJson [node ["girl"]] = node;
			} else if (node["特殊技能"].AsInt == 0){
                mPropConfigJson[node["id"]] = node;//技能用来仅是道具才有的技能.
            }
        }
		mSingleMap = new Dictionary<int, JSONNode>();
		skillConfigArray = (SimpleJSON.JSONNode)BJUtility.LoadJsonConfig("game_config_pve_checkpoint");
		jskills = (SimpleJSON.JSONArray)(skillConfigArray);
		for (int i = 0; i < jskills.Count; i++)
		{
			SimpleJSON.JSONNode node = (SimpleJSON.JSONNode)jskills[i];
			mSingleMap [node ["mapId"].AsInt] = node;
		}

		// The checkpoint table is loaded a second time so it is also kept as an ordered array.
		skillConfigArray = (SimpleJSON.JSONNode)BJUtility.LoadJsonConfig("game_config_pve_checkpoint");
		mPVECheckpoint = skillConfigArray.AsArray;

		skillConfigArray = (SimpleJSON.JSONNode)BJUtility.LoadJsonConfig("game_config_url");
		mUrls = skillConfigArray.AsArray;

        mRobot = new Dictionary<int, SimpleJSON.JSONNode>();
        skillConfigArray = (SimpleJSON.JSONNode)BJUtility.LoadJsonConfig("robot_config");
        // robot_config is optional: when it loads as null, mRobot stays empty and GetRobot throws
        // for any id.
        if(skillConfigArray != null){
            jskills = (SimpleJSON.JSONArray)(skillConfigArray);
            for (int i = 0; i < jskills.Count; i++)
            {
                SimpleJSON.JSONNode node = (SimpleJSON.JSONNode)jskills[i];
                mRobot[node["id"].AsInt] = node;
            }
        }

        mNameConfigMap = new Dictionary<int, SimpleJSON.JSONNode>();
		SimpleJSON.JSONNode nameConfigArray = (SimpleJSON.JSONNode)BJUtility.LoadJsonConfig("name_config");
		jskills = (SimpleJSON.JSONArray)(nameConfigArray);
		for (int i = 0; i < jskills.Count; i++)
		{
			// Names are keyed by row position, so valid ids for GetNameConfig run from 0 to
			// GetNameCount() - 1.
			mNameConfigMap[i] = (SimpleJSON.JSONNode)jskills [i];
		}

        mCarConfigMap = new Dictionary<int, SimpleJSON.JSONNode>();
        SimpleJSON.JSONNode carConfigArray = (SimpleJSON.JSONNode)BJUtility.LoadJsonConfig("game_config_car_max_level");
        jskills = (SimpleJSON.JSONArray)(carConfigArray);
        for (int i = 0; i < jskills.Count; i++)
        {
            mCarConfigMap[jskills[i]["type"].AsInt] = (SimpleJSON.JSONNode)jskills[i];
        }

		// tv使用 用来初始化赛车的型号
		mGuestInit = new Dictionary<int, JSONNode>();
		SimpleJSON.JSONNode guestInitArray = (SimpleJSON.JSONNode)BJUtility.LoadJsonConfig("game_config_guest_init_data");
		jskills = (SimpleJSON.JSONArray)(guestInitArray);
		for (int i = 0; i < jskills.Count; i++)
		{
			mGuestInit[i] = (SimpleJSON.JSONNode)jskills [i];
		}

        mCommodityPriceMap = new Dictionary<int, SimpleJSON.JSONNode>();
        SimpleJSON.JSONNode commodityPriceConfigArray = (SimpleJSON.JSONNode)BJUtility.LoadJsonConfig("game_config_commodity_price_list");
        jskills = (SimpleJSON.JSONArray)(commodityPriceConfigArray);
        mCommodityAllNum = jskills.Count;
        for (int i = 0; i < jskills.Count; i++)
        {
            mCommodityPriceMap[jskills[i]["id"].AsInt] = (SimpleJSON.JSONNode)jskills[i];
        }

        // 赛车的数据
        mCarPropConfigMap = new Dictionary<int, CarConfig>();
		carConfigArray = (SimpleJSON.JSONNode)BJUtility.LoadJsonConfig("game_config_car");
		jskills = (SimpleJSON.JSONArray)(carConfigArray);
		for (int i = 0; i < jskills.Count; i++)
		{
			// Each row becomes a CarConfig, stored under whatever its GetId returns.
			CarConfig cfg = new CarConfig ((SimpleJSON.JSONNode)jskills [i]);
			mCarPropConfigMap [cfg.GetId()] = cfg;
		}

        mCarDefMap = new Dictionary<int, JSONNode>();
        {
            SimpleJSON.JSONNode defConfigArray = (SimpleJSON.JSONNode)BJUtility.LoadJsonConfig("game_config_cardef");
            jskills = (SimpleJSON.JSONArray)(defConfigArray);
            for (int i = 0; i < jskills.Count; i++)
            {
                mCarDefMap[jskills[i]["id"].AsInt] = jskills[i];
            }
        }

        // 结算规则
        mSettlementRuleMap = new Dictionary<int, SimpleJSON.JSONNode>();
        SimpleJSON.JSONNode rulesConfigArray = (SimpleJSON.JSONNode)BJUtility.LoadJsonConfig("game_config_settlement_rule");
        jskills = (SimpleJSON.JSONArray)(rulesConfigArray);
        for (int i = 0; i < jskills.Count; i++)
        {
            // Each rule row is copied with the rank_ prefix removed from its keys, so rank_1
            // becomes 1 while keys such as game_type are copied unchanged. The copy is stored
            // under the row's game_type.
            SimpleJSON.JSONClass rule = jskills[i].AsObject;
            SimpleJSON.JSONClass ruleOuput = new JSONClass();
            for (int n = 0; n < rule.Count; n++)
            {
                var key = rule.GetKey(n);
                var strkey = key.Replace("rank_", string.Empty);
                ruleOuput[strkey] = rule[n];
            }
            mSettlementRuleMap[jskills[i]["game_type"].AsInt] = ruleOuput;
        }

        // 地标
        mMapConfigMap = new Dictionary<int, JSONNode>();
        SimpleJSON.JSONNode mapConfigArray = (SimpleJSON.JSONNode)BJUtility.LoadJsonConfig("game_config_map");
        jskills = (SimpleJSON.JSONArray)(mapConfigArray);
        for (int i = 0; i < jskills.Count; i++)
        {
            SimpleJSON.JSONClass map = jskills[i].AsObject;
            int mapId = map["id"].AsInt;
            mMapConfigMap[mapId] = map;
        }

        //荣耀值对比表.
        mGloryLadder = new Dictionary<int, JSONNode>();
        JSONNode gloryLadder = (JSONNode)BJUtility.LoadJsonConfig("game_config_glory_ladder");
        jskills = (SimpleJSON.JSONArray)(gloryLadder);
        for (int i = 0; i < jskills.Count; i++)
        {
            // Reads by index from the parsed node, which is the same row as jskills[i].
            mGloryLadder[i] = gloryLadder[i];
        }

        // ai 基本操作配置
        mAIActionMap = new Dictionary<int, JSONNode>();
        SimpleJSON.JSONNode aiActionConfig = (SimpleJSON.JSONNode)BJUtility.LoadJsonConfig("game_config_ai_action");
        if(aiActionConfig != null)
        {
            jskills = (SimpleJSON.JSONArray)(aiActionConfig);
            for (int i = 0; i < jskills.Count; ++i)
            {
                SimpleJSON.JSONClass ai = jskills[i].AsObject;
                mAIActionMap[ai["id"].AsInt] = ai;
            }
        }

        // 比赛动画范围
        mMatchAniRange = new JSONClass();
        // Rows are keyed by their key field inside one JSONClass, so MatchAniRange[key] returns
        // the whole row.
        SimpleJSON.JSONArray matchConfigArray = BJUtility.LoadJsonConfig("game_config_match_animation").AsArray;
        jskills = (JSONArray)(matchConfigArray.AsArray);
        for(int i = 0; i < matchConfigArray.Count; ++i)
        {
            mMatchAniRange[(string)matchConfigArray[i]["key"]] = matchConfigArray[i];
        }

        // 新手引导
        JSONNode newGuideConfigArray = (JSONNode)BJUtility.LoadJsonConfig("game_config_new_guide");
        if(newGuideConfigArray != null)
        {
            jskills = (SimpleJSON.JSONArray)(newGuideConfigArray);
            for (int i = 0; i < jskills.Count; ++i)
            {
                // Guides are keyed by guideName; a repeated name keeps the last row.
                mNewGuide[(string)newGuideConfigArray[i]["guideName"]] = newGuideConfigArray[i];
            }
        }

        // 新手战斗
        JSONNode battleAIConfigArray = (JSONNode)BJUtility.LoadJsonConfig("game_config_battle_guide");
        if(battleAIConfigArray != null)
        {
            jskills = (SimpleJSON.JSONArray)(battleAIConfigArray);
            for (int i = 0; i < jskills.Count; ++i)
            {
                // Each row is wrapped in an NGConfig keyed by its id.
                mNGConfigMap[battleAIConfigArray[i]["id"].AsInt] = new NGConfig(battleAIConfigArray[i]);
            }
        }

        //预导
        JSONNode gameDirectConfigArray = (JSONNode)BJUtility.LoadJsonConfig("game_config_game_direct");
        if (gameDirectConfigArray != null)
        {
            jskills = (SimpleJSON.JSONArray)(gameDirectConfigArray);
            for (int i = 0; i < jskills.Count; ++i)
            {
                // Keyed by gameType. The direct_urls field is kept as a string and parsed on every
                // GetGameDirect call.
                mGameDirectConfigMap[gameDirectConfigArray[i]["gameType"].AsInt] = gameDirectConfigArray[i];
            }
        }

        mGirlAudio = new Dictionary<int, JSONNode>();
        JSONNode girlAudioConfig = (JSONNode)BJUtility.LoadJsonConfig("game_config_girl_audio");
        jskills = (SimpleJSON.JSONArray)(girlAudioConfig);
        for (int i = 0; i < jskills.Count; ++i)
        {
            JSONClass pla = jskills[i].AsObject;
            int id = pla["id"].AsInt;
            mGirlAudio[id] = pla;
        }

        // 加载提示
        mLoadingTip = new Dictionary<int, JSONNode>();
        SimpleJSON.JSONNode loadingTipConfigArray = (SimpleJSON.JSONNode)BJUtility.LoadJsonConfig("game_config_loading_tip");
        if (loadingTipConfigArray != null)
        {
            jskills = (SimpleJSON.JSONArray)(loadingTipConfigArray);
            for (int i = 0; i < jskills.Count; i++)
            {
                JSONClass cfg = jskills[i].AsObject;
                mLoadingTip[cfg["id"].AsInt] = cfg;
            }
        }


        // 为了方便取皮肤
        JSONNode carSkinCfg = (JSONNode)BJUtility.LoadJsonConfig("game_config_car_skin");
        if (carSkinCfg != null)
        {
            this.mCarSkin = carSkinCfg.AsArray;
        }

        JSONNode gameConfigPVEGuide = (JSONNode)BJUtility.LoadJsonConfig("game_config_pve_guide");
        if (gameConfigPVEGuide != null)
        {
            this.mGameConfigPVEGuide = gameConfigPVEGuide;
        }

        JSONNode gameConfigPVEStandAlone = (JSONNode)BJUtility.LoadJsonConfig("game_config_pve_stand_alone");
        if (gameConfigPVEStandAlone != null)
        {
            this.mGameConfigPVEStandAlone = gameConfigPVEStandAlone;
        }

        JSONArray bossConfig = BJUtility.LoadJsonConfig("game_config_pve_boss_config").AsArray;
        if (bossConfig != null)
        {
            this.mBossConfig = bossConfig;
        }

        // Semifinal rows are keyed by code, the value GetCurSemiConfig receives.
        JSONArray semifinals = BJUtility.LoadJsonConfig("game_config_semifinals").AsArray;
        for (int i = 0; i < semifinals.Count; i++)
        {
            mSemifinalsMap[semifinals[i]["code"].AsInt] = semifinals[i];
        }

        // The PVP and skill-rate rules are built last, and mIsInit becomes true only after every
        // table above has loaded.
        InitPVPRules();

        InitSkillPropRule();

        mIsInit = true;
	}

	/// <summary>
	/// Chooses which text column to read from each language row: chinese when the platform language
	/// is SystemLanguage.Chinese, english for any other language.
	/// </summary>
	string LanguageTransform{
		get{
            if (PlatformMetaData.Instance.language == SystemLanguage.Chinese)
            {
				return "chinese";
			}

			return "english";
		}
	}

    void InitPVPRules()
    {
        mPVPRuleConfigs = new JSONClass();
        JSONNode defRuleArray = (JSONNode)BJUtility.LoadJsonConfig("game_config_pvp_rule");
        JSONArray defRuleArr = (JSONArray)(defRuleArray);
        
        for (int i = 0; i < defRuleArr.Count; i++)
        {
            SimpleJSON.JSONNode node = (SimpleJSON.JSONNode)defRuleArr[i];
            var type = node["pvpType"].AsInt;
            mPVPRuleConfigs[type.ToString()] = node;
        }
        // The first row in file order becomes the fallback that GetPvpRule returns for unknown
        // types.
        mDefaultPVPRuleConfig = defRuleArr[0].AsObject;
    }

    void InitSkillPropRule()
    {
        mSkillPropRateRule = new JSONClass();
        SimpleJSON.JSONNode defRuleArray = (JSONNode)BJUtility.LoadJsonConfig("game_config_skill_rate_rule");
        // When the table loads as null, mSkillPropRateRule stays an empty object.
        if (defRuleArray == null)
            return;
        JSONArray defRuleArr = (JSONArray)(defRuleArray);

        for (int i = 0; i < defRuleArr.Count; i++)
        {
            SimpleJSON.JSONNode node = (SimpleJSON.JSONNode)defRuleArr[i];
            int rank = node["rank"].AsInt;
            // rate holds JSON text. It is parsed into a node and stored under the rank as a string
            // key, which GetRankSkillRandom reads back.
            mSkillPropRateRule[rank.ToString()] = JSONNode.Parse(node["rate"]);
        }
            
    }

    /// <summary>
    /// Turn n counts as reached once the PVP manager's current turn time hits SampleStartTime +
    /// NetFrameTime * n. With a start of 1000, a frame time of 50 and n = 4, the turn counts as
    /// past from time 1200 on.
    /// </summary>
    public bool IsPastSampleTime(int sampleTurn)
    {
        long currLocalTime = PVPMgrProvider.Get().GetMgr().GetCurTurnTime();
        return currLocalTime >= sampleStartTime + NetFrameTime * sampleTurn;
    }




    /// <summary>
    /// Returns the copy with rank_ removed that Init built, or null for an unknown game type.
    /// </summary>
    public JSONNode GetSettlementRule(int gameType)
    {
        if(mSettlementRuleMap.ContainsKey(gameType))
        {
            return mSettlementRuleMap[gameType];
        }
        return null;
    }

    public JSONNode GetMapInfo(int mapId)
    {
        if (mMapConfigMap.ContainsKey(mapId))
        {
            return mMapConfigMap[mapId];
        }
        return null;
    }

    public SimpleJSON.JSONNode GetPropConfig(int propType)
	{
        if (mPropConfigMap.ContainsKey (propType))
        {
            return (SimpleJSON.JSONNode)mPropConfigMap [propType];
		}
		return null;
	}

    /// <summary>
    /// Returns the car definition ids, either all of them or only those IsOpendCar accepts, as a
    /// new list on each call.
    /// </summary>
    public List<int> GetCarIds(bool isJustOpendCar)
    {
        List<int> lst = new List<int>();
        if (isJustOpendCar)
        {
            foreach (int id in mCarDefMap.Keys)
            {
                if (IsOpendCar(id))
                {
                    lst.Add(id);
                }
            }
        }
        else
        {
            lst.AddRange(mCarDefMap.Keys);
        }
        return lst;
    }

    /// <summary>
    /// An unknown id logs an error and returns type 0 instead of throwing.
    /// </summary>
    public int GetCarTypeById(int id)
    {
        if(mCarDefMap.ContainsKey(id))
        {
            return mCarDefMap[id]["type"].AsInt;
        }
        Debug.LogErrorFormat("car id {0} is invalid", id);
        return 0;
    }

	public SimpleJSON.JSONNode GetCarDef(int id)
	{
		if (mCarDefMap.ContainsKey (id)) {
			return mCarDefMap [id];
		}
        Debug.LogErrorFormat ("car id {0} is invalid", id);
		return null;
    }

	/// <summary>
	/// An id missing from the definitions counts as not opened; a present one counts as opened
	/// unless its close field reads true.
	/// </summary>
	public bool IsOpendCar(int id){
		bool b = false;
		if (mCarDefMap.ContainsKey (id)) {
			b = !mCarDefMap[id]["close"].AsBool;
		}
		return b;
	}

    public SimpleJSON.JSONNode GetSkillConfig(int skillId)
    {
		if(!mSkillConfigMap.ContainsKey(skillId))
		{
			return null;
		}
        return mSkillConfigMap[skillId];
    }

    public JSONNode GetAIActionConfig(int id)
    {
        if (mAIActionMap.ContainsKey(id))
        {
            return mAIActionMap[id];
        }
        return null;
    }

    public List<int> GetAIActionKeys()
    {
        List<int> lst = new List<int>();
        lst.AddRange(mAIActionMap.Keys);
        return lst;
    }

    /// <summary>
    /// Builds a new list on each call, leaving out type 1 tips while
    /// BundleManager.CheckCtrlBundle("buyCar") returns true.
    /// </summary>
    public List<JSONNode> GetLoadingTip(){
        List<JSONNode> lst = new List<JSONNode>();
        foreach(JSONNode node in mLoadingTip.Values){
            if(BundleManager.CheckCtrlBundle("buyCar") && node["type"].AsInt == 1){
                continue;
            }
            lst.Add(node);
        }
        return lst;
    }
 

    /// <summary>
    /// Returns the dictionary's live value collection, not a copy.
    /// </summary>
    public ICollection<SimpleJSON.JSONNode> GetSkillConfigs()
    {
        return mSkillConfigMap.Values;
    }

    public int GetMapCount()
    {
        return mMapConfigMap.Count;
    }

    public Dictionary<int, JSONNode> GetAllMaps()
    {
        return mMapConfigMap;
    }





    /// <summary>
    /// Indexes the dictionary directly, so an unknown car type throws KeyNotFoundException instead
    /// of returning null.
    /// </summary>
    public JSONNode GetCarConfig(int carType)
    {
        return (JSONNode)mCarConfigMap[carType];
    }

    public ICollection<JSONNode> GetCarConfigs()
    {
        return mCarConfigMap.Values;
    }

    /// <summary>
    /// CarConfig.CARID combines the car type and level into the key the map was built with; a
    /// missing pair throws.
    /// </summary>
    public CarConfig GetCarPropConfig(int carType, int level)
    {
        return mCarPropConfigMap[CarConfig.CARID(carType, level)];
    }

    public CarConfig GetCarPropConfig(int carId)
    {
        return mCarPropConfigMap[carId];
    }

    public ICollection<CarConfig> GetCarPropConfigs()
    {
        return mCarPropConfigMap.Values;
    }

    public float GetCarPropItemValue(int type, int level, CarPropType propType)
    {
        CarConfig cfg = mCarPropConfigMap[CarConfig.CARID(type, level)];
        return cfg.GetCarProp(propType);
    }

    /// <summary>
    /// 通过这个方法获得默认pvp规则
    /// </summary>
    public JSONNode GetDefaultPvpRule()
    {
        return mDefaultPVPRuleConfig;
    }

    /// <summary>
    /// Scans the boss rows in file order and returns the first whose BossBattle matches, or null if
    /// none does.
    /// </summary>
    public JSONNode GetBossConfig(int bossBattle)
    {
        foreach(JSONNode node in mBossConfig)
        {
            if (node["BossBattle"].AsInt == bossBattle)
                return node;
        }
        return null;
    }

    /// <summary>
    /// 获得某个pvp规则
    /// 如果有错误，则返回默认的pvp规则
    /// </summary>
    /// <param name="pvpType"></param>
    /// <returns></returns>
    public JSONNode GetPvpRule(int pvpType)
    {
        // A missing key yields a SimpleJSON node that compares equal to null, which is what sends
        // unknown types to the default rule.
        JSONNode node = mPVPRuleConfigs[pvpType.ToString()];
        if(node != null)
        {
            return node;
        }
        return mDefaultPVPRuleConfig;
    }

    /// <summary>
    /// Reads the rate node that InitSkillPropRule stored under the rank's string form.
    /// </summary>
    public JSONNode GetRankSkillRandom(int rank)
    {
        return mSkillPropRateRule[rank.ToString()];
    }


    public JSONNode GetGirlAudioVale(int id)
    {
        if (!mGirlAudio.ContainsKey(id))
        {
            return null;
        }
        return mGirlAudio[id];
    }

    public JSONNode NewGuide(string guideName)
    {
        if(mNewGuide.ContainsKey(guideName))
        {
            return mNewGuide[guideName];
        }
        return null;
    }

    /// <summary>
    /// direct_urls is stored as JSON text, so each call parses it into a fresh node; an unknown
    /// game type returns null.
    /// </summary>
    public JSONNode GetGameDirect(int gameType)
    {

        if (mGameDirectConfigMap.ContainsKey(gameType))
        {
             string urls = (string)mGameDirectConfigMap[gameType]["direct_urls"];

            JSONNode node = JSONNode.Parse(urls);
            return node;
        }
        return null;
    }

    public NGConfig GetNGConfig(int guideId)
    {
        if(mNGConfigMap.ContainsKey(guideId))
        {
            return mNGConfigMap[guideId];
        }
        return null;
    }

    /// <summary>
    /// Returns the index just below the first ladder row whose score exceeds glory, walking rows in
    /// file order. With scores 0, 100, 200, 300: glory 150 stops at row 2 and returns 1; glory 500
    /// passes every row and returns cnt - 2, here 2; glory -5 stops at row 0 and returns -1.
    /// </summary>
    public int GetGloryLadder(int glory)
    {
        int cnt = mGloryLadder.Count;
        for(int i = 0; i < cnt; ++i)
        {
            if(mGloryLadder[i]["score"].AsInt > glory)
            {
                return i-1;
            }
        }
        return cnt-2;
    }

    public ICollection<NGConfig> GetNGConfigs()
    {
        return mNGConfigMap.Values;
    }


    /// <summary>
    /// Builds a car's effective property values from its per-property levels. The car type comes
    /// from the car definition through carId, and each carLevel key names a property whose value is
    /// that property's level.
    /// </summary>
    public CarProp GetCarProp(JSONNode carJson)
    {
        int type = GetCarTypeById(carJson["carId"].AsInt);
        var carprops = carJson["carLevel"].AsObject;
        JSONNode tprops = new JSONClass();
        for (int i = 0; i < carprops.Count; ++i)
        {
            string key = carprops.GetKey(i);
            int lvl = carprops[key].AsInt;
            // The v level drives three values: init_v, v and max_v are all read from the CarConfig
            // at that level.
            if (key == Enum.GetName(typeof(CarPropType), CarPropType.v))
            {
                tprops["init_v"] = new JSONData(GetCarPropItemValue(type, lvl, CarPropType.init_v));
                tprops["v"] = new JSONData(GetCarPropItemValue(type, lvl, CarPropType.v));
                tprops["max_v"] = new JSONData(GetCarPropItemValue(type, lvl, CarPropType.max_v));
            }
            else
            {
                int car_id = CarConfig.CARID(type, lvl);
                // An unknown type/level pair is logged here, and the dictionary lookup right after
                // it then throws.
                if(!mCarPropConfigMap.ContainsKey(car_id))
                {
                    Debug.LogWarning("car type is " + type + " prop level is " + lvl);
                }
                CarConfig cfg = mCarPropConfigMap[CarConfig.CARID(type, lvl)];
                tprops[key] = new JSONData(cfg.GetCarProp(key));
            }
            
        }

        CarProp prop = new CarProp(carJson, tprops);
        return prop;
    }

    /// <summary>
    /// Unlike GetCarProp, this takes the type straight from carType. For each property it reads the
    /// key + "_cost" entry as JSON text and parses it into a node; for example, key v reads v_cost.
    /// </summary>
    public CarCostProp GetCarCostProp(JSONNode carJson)
    {
        int type = carJson["carType"].AsInt;
        var carprops = carJson["carLevel"].AsObject;
        JSONNode tprops = new JSONClass();
        for (int i = 0; i < carprops.Count; ++i)
        {
            string key = carprops.GetKey(i);
            int lvl = carprops[key].AsInt;
            CarConfig cfg = mCarPropConfigMap[CarConfig.CARID(type, lvl)];
            tprops[key] = JSONNode.Parse(cfg.GetCarPropJson(key + "_cost"));
        }

        CarCostProp prop = new CarCostProp(carJson, tprops);
        return prop;
    }
		
    public JSONNode  GetValueConfig()
    {
        return mValueConfig;
    }

	/// <summary>
	/// Returns defaultValue when the value table has not been built or the key is absent; otherwise
	/// returns the entry as an int.
	/// </summary>
	public int GetValue(string key, int defaultValue)
	{
		if (mValueConfig == null || mValueConfig [key] == null)
		{
			return defaultValue;
		}

		return mValueConfig[key].AsInt;
	}

	public float GetValueFloat(string key, float defaultValue)
	{
		if (mValueConfig == null || mValueConfig [key] == null)
		{
			return defaultValue;
		}

		return mValueConfig[key].AsFloat;
	}

    /// <summary>
    /// Looks in the LoadConfig table first, then in the bundled table, and returns the key itself
    /// when neither has it, so a missing translation shows the key text.
    /// </summary>
    public string GetText(string key)
    {
        if (mLangConfig.ContainsKey(key))
        {
            return (string)mLangConfig [key];
		}
        else
        {
            if (mLocalLangConfig.ContainsKey(key))
            {
                return (string)mLocalLangConfig[key];
            }
        }

        return key;
    }

    /// <summary>
    /// Returns a new array of the keys of that type, or every key in the 全部 list when the type has
    /// no entry.
    /// </summary>
    public string[] GetTextKetysByType(LanType lanType)
    {
        if(mLanDict.ContainsKey(lanType))
        {
            return mLanDict[lanType].ToArray();
        }
        return mLanDict[LanType.全部].ToArray();
    }

	/**
	 * 该配置是否已经初始化
	 */
	public bool IsInit()
	{
		return mIsInit;
	}

    public SimpleJSON.JSONNode GetNameConfig(int id)
	{
		// The id is the row's position in name_config, not a field of the row.
		return mNameConfigMap [id];
	}

    public ICollection<JSONNode> GetNameConfigs()
	{
		return mNameConfigMap.Values;
	}

	public int GetNameCount()
	{
		return mNameConfigMap.Count;
	}

    public int GetIsInputSerial()
    {
        return mIsInputSerial;
    }

	/**
	 * 初始化的测试赛车
	 */
	public string GetInitCarId()
	{
		// Returns the carId of the first guest init row; key 0 exists only when that table has at
		// least one row.
		return mGuestInit[0]["carId"];
	}

    public JSONNode GetStoryConfig()
    {
        return mPVECheckpoint;
    }

    public JSONNode GetConfigValues(string key)
    {
        return mValueConfig[key];
    }

    public JSONArray GetCarSkins()
    {
        return mCarSkin;
    }

    /// <summary>
    /// Indexes mRobot directly, so an id absent from robot_config throws.
    /// </summary>
    public JSONNode GetRobot(int id)
    {
        return mRobot[id];
    }

    public JSONArray GetUrls()
    {
        return mUrls;
    }

    
    public JSONNode GetCurSemiConfig(int code)
    {
        if (mSemifinalsMap.ContainsKey(code))
        {
            return mSemifinalsMap[code];
        }
        return null;
    }

    public JSONNode GetPVEGuideGameConfig()
    {
        return mGameConfigPVEGuide;
    }

    public JSONNode GetStandAloneJson()
    {
        return mGameConfigPVEStandAlone;
    }
}
