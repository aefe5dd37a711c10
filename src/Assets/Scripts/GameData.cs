/*
 * Holds the logged-in player's state as a lazily created singleton: identity, token, currencies,
 * glory, bag JSON, extra values and notification flags. LoginData fills it from the login
 * response, initialises the girl and car managers, and broadcasts "on_login" and
 * "game_data_change". It then subscribes to "on_msg" and "net_finish" so later messages update
 * mail, activity, pay and play state. The gold, gem, weekGold, glory and userName setters each
 * broadcast "game_data_change"; writes to their backing fields do not. The Add methods clamp
 * values against limits read from ConfigManager.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

public class GameData
{
    public GameData()
    {
    }

    /// <summary>
    /// FriendManager reads this flag to suppress friend popups during battle.
    /// </summary>
    public bool isBattle {
        get { return mIsBattle; }
        set { mIsBattle = value; }
    }

    public string updateContent {
        get { return mUpdateContent; }
        set { mUpdateContent = value; }
    }

    public float payCount {
        get { return mPayCount; }
    }

    public SpecialStateType secretStoreState {
        get { return mSecretStoreState; }
    }

    private static GameData sInstance = null;

    /// <summary>
    /// IsLogin also requires a non-empty user id, so both this flag and mUserId must be set.
    /// </summary>
    private bool mIsLogin = false;

    public bool mIsVisitor = true;

    private bool mIsBattle = false;

    private string mUserId;
    private string mAccountId;
    private string mUserName;

    private string mUpdateContent;
    
    /// <summary>
    /// Loaded from "payFee" at login and increased by the payFee of invite and purchase messages.
    /// </summary>
    private float mPayCount;

    SpecialStateType mSecretStoreState;

    private bool mMailState;

    private bool mFriendState;

    public bool mNewAcitvityState;

    private string mToken;

    private int mGold;
    private int mWeekGold;
    private int mGem;
    private int mGlory;
    private int mEditNameCount;

    private Dictionary<int, Girl> mGirlData = new Dictionary<int, Girl>();

    private JSONNode mBag;
    private PlayerBag mBagHandler;

    public JSONNode jsonPropLock = new JSONClass();
    private JSONClass mExtraObj = new JSONClass();

    public JSONNode jsonBuildData = new JSONClass();

    /// <summary>
    /// Comes from "s" at login and from every net_finish payload that carries "s". IsInGame treats
    /// values above 1 as in game.
    /// </summary>
    private int mPlayState;

    public int firstCharge;

    public JSONNode jsonCurActRoomData;

    public JSONNode jsonCurActData;

    public string mUrl;

    public static GameData GetInstance()
    {
        if (sInstance == null) {
            sInstance = new GameData();
        }

        return sInstance;
    }
             
    private void Init()
    {
    }

    /// <summary>
    /// Sets only the user id. mIsLogin is left unchanged, so this alone does not make IsLogin
    /// return true.
    /// </summary>
    public void StandAloneLogin() {
        mUserId = "11111";
    }

    public void LoginData(JSONNode data) {
        mIsLogin = true;
        Init();
        mFriendState = false;
        mMailState = false;
        mGirlData.Clear();
        // Each of these goes through a property setter, so every assignment broadcasts
        // "game_data_change".
        gem = data["gem"].AsInt;
        gold = data["gold"].AsInt;
        weekGold = data["weekGold"].AsInt;
        glory = data["glory"].AsInt;
        mUserId = (string)data["userId"];
        mAccountId = (string)data["accountId"];
        userName = (string)data["userName"];
        TDGAAccount account = TDGAAccount.SetAccount(mAccountId);
        account.SetAccountName(userName);
        mToken = (string)data["token"];
        editNameCount = data["editNameCount"].AsInt;
        
        jsonBuildData = data["content"]["buildData"];
        jsonPropLock = data["content"]["propLockState"];

        firstCharge = data["firstCharge"].AsInt;

        // The type arrives as a string that may contain quotes, which are stripped before parsing.
        // For example, "\"3\"" becomes 3, while a non-numeric value makes int.Parse throw.
        int girlType = int.Parse(((string)data["girlType"]).Replace("\"", string.Empty));
        GirlManager.GetInstance().Init(data["girls"], girlType);

        JSONNode carList = data["content"]["cars"];
        CarManager.GetInstance().InitCars(carList);

        mBag = data["bag"];
        // A new PlayerBag is created on each login. CheckBag, ConsumeBag and AwardBag all delegate
        // to it.
        mBagHandler = new PlayerBag();

        // The mail flag is true for any count above zero.
        mMailState = data["new_mail_state"].AsInt > 0;

        mPayCount = data["payFee"].AsFloat;

        mSecretStoreState = (SpecialStateType)data["secretStoreState"].AsInt;

        mPlayState = data["s"].AsInt;

		// The broadcasts run after all fields are set, so "on_login" listeners see the complete
		// state.
		EventNotificationCenter.GetInstance().Broadcast<JSONNode>("on_login", data);
        EventNotificationCenter.GetInstance().Broadcast("game_data_change");

        EventNotificationCenter.GetInstance().AddListener<MsgInfo>("on_msg", SetNewState);
        EventNotificationCenter.GetInstance().AddListener<JSONNode>("net_finish", OnNetFinish);
    }

    private void SetNewState(MsgInfo msg) {
        if (msg.GetMsgType() == MsgType.new_mail) {
            JSONNode data = msg.GetMsgData().AsObject;
            SetMailState(data["state"].AsInt == 1);
        } else if (msg.GetMsgType() == MsgType.notice) {
            // A notice is queued only if it is newer than the confirmation time held by
            // MsgManager.
            if (msg.GetMsgTime() > MsgManager.GetInstance().GetConfirmTime()) {
                JSONNode data = msg.GetMsgData().AsObject;
                HorseRaceManager.GetInstance().AddHorseRace(data);
            }
        } else if (msg.GetMsgType() == MsgType.newActivity) {
            JSONNode data = msg.GetMsgData().AsObject;
            SetNewAcitvityState(data["state"].AsInt == 1);
        }

        // Pay totals accumulate only from these two message types, and only when "payFee" is
        // present.
        if (msg.GetMsgType() == MsgType.invited_by_friend || msg.GetMsgType() == MsgType.direct_purchased) {
            if (msg.GetMsgData()["payFee"] != null) {
                mPayCount += msg.GetMsgData()["payFee"].AsFloat;
            }
        }
    }

    private void OnNetFinish(JSONNode data) {
        // Payloads without "s" leave the play state unchanged.
        if (data["s"] != null) {
            mPlayState = data["s"].AsInt;
        }
    }

    /// <summary>
    /// Gold and gem each broadcast through their setters, and one more broadcast follows once cars
    /// and the extra object are replaced.
    /// </summary>
    public void RefreshData(JSONNode json) {
        mUserId = (string)json["userId"];
        mUserName = (string)json["userName"];
        mToken = (string)json["token"];
        gold = json["gold"].AsInt;
        gem = json["gem"].AsInt;
        CarManager.GetInstance().InitCars(json["cars"]);

        mExtraObj = json["extra"].AsObject;

        EventNotificationCenter.GetInstance().Broadcast("game_data_change");
    }

    public void SetPlayerState(int state) {
        mPlayState = state;
    }

    public bool IsInGame() {
        return mPlayState > 1;
    }

    public JSONNode GetBag() {
        return mBag;
    }

    public bool CheckBag(JSONClass propData) {
        return mBagHandler.CheckBag(propData);
    }

    public void ConsumeBag(JSONClass propData) {
        // Consuming and awarding share PlayerBag.Award, which gets a sign of -1 or +1.
        mBagHandler.Award(propData, -1);
    }

    public void AwardBag(JSONClass propData) {
        mBagHandler.Award(propData, 1);
    }

    public PlayerBag GetBagHandler() {
        return mBagHandler;
    }

    public int GetBagNum(string key) {
        return mBag[key].AsInt;
    }

    public void SetBagNum(string key, int num) {
        mBag[key] = new JSONData(num);
    }

    /// <summary>
    /// Reads the current count, adds num and stores a new JSONData. With a count of 2 and the
    /// default num, the stored value becomes 3.
    /// </summary>
    public void IncBagNum(string key, int num=1) {
        mBag[key] = new JSONData(mBag[key].AsInt + num);
    }
        
    public bool IsLogin()
    {
        return !string.IsNullOrEmpty(mUserId) && mIsLogin;
    }

    public string accountId {
        get {
            return mAccountId;
        }
    }

    public string userId {
        get {
            return mUserId;
        }
    }

    public string token {
        get {
            return mToken;
        }
    }

    public string userName {
        get {
            return mUserName;
        }
        set {
            mUserName = value;
            EventNotificationCenter.GetInstance().Broadcast("game_data_change");
        }
    }

    /// <summary>
    /// With isReset set, the value starts from 0. For example, gold 50 with AddGold(20, true) gives
    /// 20, set through the setter so it broadcasts once.
    /// </summary>
    public void AddGold(int addNum, bool isReset=false) {
        if (isReset) mGold = 0;
        gold = mGold + addNum;
    }

    public int gold {
        get {
            return mGold;
        }

        set {
            mGold = value;
            EventNotificationCenter.GetInstance().Broadcast("game_data_change");
        }
    }

    /// <summary>
    /// Caps the weekly total at weekGoldLimit and adds only the accepted part to gold. For example,
    /// with a limit of 1000, weekGold 950 and an add of 100, actualInc is 50, weekGold becomes 1000
    /// and gold rises by 50.
    /// </summary>
    public void AddWeekGold(int addNum) {
        int weekGoldLimit = ConfigManager.GetInstance().GetValueConfig()["weekGoldLimit"].AsInt;
        int actualInc = 0;
        if (weekGold + addNum > weekGoldLimit) {
            actualInc = weekGoldLimit - weekGold;
            weekGold = weekGoldLimit;
        } else {
            actualInc = addNum;
            weekGold = weekGold + addNum;
        }
        AddGold(actualInc, false);
    }

    public int weekGold {
        get {
            return mWeekGold;
        }

        set {
            mWeekGold = value;
            EventNotificationCenter.GetInstance().Broadcast("game_data_change");
        }
    }

    public void AddGem(int addNum, bool isReset=false) {
        if (isReset) mGem = 0;
        gem = mGem + addNum;
    }

    public int gem {
        get {
            return mGem;
        }

        set {
            mGem = value;
            EventNotificationCenter.GetInstance().Broadcast("game_data_change");
        }
    }

    /// <summary>
    /// A reset starts from gloryMin, and the result is clamped to [gloryMin, gloryMax]. For
    /// example, with a max of 5000, glory 4900 plus 200 gives 5000.
    /// </summary>
    public void AddGlory(int addNum, bool isReset=false) {
        int gloryMax = ConfigManager.GetInstance().GetValueConfig()["gloryMax"].AsInt;
        int gloryMin = ConfigManager.GetInstance().GetValueConfig()["gloryMin"].AsInt;
        if (isReset) mGlory = gloryMin;
        if (mGlory + addNum > gloryMax) {
            glory = gloryMax;
        } else if (mGlory + addNum < gloryMin) {
            glory = gloryMin;
        }else {
            glory = mGlory + addNum;
        }
    }

    public int glory {
        get {
            return mGlory;
        }

        set {
            mGlory = value;
            EventNotificationCenter.GetInstance().Broadcast("game_data_change");
        }
    }

    public int editNameCount {
        get {
            return mEditNameCount;
        }

        // Unlike the currency setters, this one sends no change broadcast.
        set {
            mEditNameCount = value;
        }
    }

    /// <summary>
    /// Only the user id and login flag are cleared; currencies, bag and flags keep their values.
    /// </summary>
    public void Logout() {
        mUserId = string.Empty;
        mIsLogin = false;
    }

    public void AddExtraValue(string key, JSONData data) {
        mExtraObj[key] = data;
    }

    public JSONNode GetExtraValue(string key) {
        return mExtraObj[key];
    }

    public string GetExtraStrValue(string key) {
        // An empty value and an absent key both yield string.Empty, using the node's implicit
        // string conversion.
        if (string.IsNullOrEmpty(mExtraObj[key])) {
            return string.Empty;
        } else {
            return mExtraObj[key];
        }
    }

    public bool GetMailState() {
        return mMailState;
    }

    public void SetMailState(bool state) {
        mMailState = state;
    }

    public void SetFriendState(bool state) {
        mFriendState = state;
    }

    public bool GetFriendState() {
        return mFriendState;
    }

    public bool GetNewAcitvityState() {
        return mNewAcitvityState;
    }

    public void SetNewAcitvityState(bool state) {
        mNewAcitvityState = state;
    }

    public Car InitCar(int carId) {
        JSONNode data = new JSONClass();
        Car car = new Car(data);
        return car;
    }
}
