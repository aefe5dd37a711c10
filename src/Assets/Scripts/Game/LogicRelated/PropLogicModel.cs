/*
 * Holds the logic state of one prop placed on a map: its identity and spawn data read from the map
 * JSON, gameplay values read from the prop config table, a collision box and an occupancy flag.
 * The constructor parses the JSON, then loads the config and builds the bounds. The occupancy
 * methods mirror each change onto an attached view model, which starts as a dummy and can be
 * replaced with SetViewModel. Props whose config marks them as non-one-shot ignore every occupancy
 * change.
 */
using SimpleJSON;
using UnityEngine;

public class PropLogicModel
{
    private int mRealMark;
    public int id;// 道具id
    public int propSpeed;// 道具速度
    private string mPreObjName;// 上一个不为空的gameObject，用于重建
    private int mEnergy;// 道具能量
    private int mPoint;// 道具积分
    private float mHp= 10;// 道具hp
    private int mHitHp;// 道具伤害
    private int mGoldenPoint;//点金积分
    private string InitAniState;//道具初始动画
    private int mGoldenGold;//点金产生的道具数量
    private bool mIsBackToInitSpeed;//碰撞到后是否回到初始速度
    private bool mIsObstacle;//是否是障碍
    private bool mIsCanRefresh;//是否可以重新刷新动态道具
    private long mRefreshWaitTime;//刷新等待时间
    private JSONNode mConfig;//配置
    private int mMapId;//道具在某张地图中的位置唯一标记
    private Vector3 mOriginPos;// 道具原始位置
    private Vector3 mCurrentPos = Vector3.zero;//道具当前位置用于编辑器
    private Vector3 mScale;//缩放
    private bool mIsOccupy = false;//是否已被占用
    private bool mIsForeverExist;//是否能够一张地图中永久存在
    private Vector3 mBoundCenter;
    private Vector3 mBoundSize;
    private Bounds mBounds;
    private int mGroup;
    private bool mIsOpen;

    // 编辑需要的model
    private IPropViewModel mPropEditorModel = new DummyPropViewModel();

    /// <summary>
    /// A refreshTime above zero enables refreshing, and isOpen counts as true when greater than
    /// zero. The unique mark combines map index and map id; for example, map 2 and id 37 give
    /// 20037. Marks stay distinct across maps only while ids are below 10000.
    /// </summary>
    public PropLogicModel(JSONNode netJson,Vector3 oriPos,int nowMapIndex)
    {
        id = netJson["type"].AsInt;
        mMapId = netJson["id"].AsInt;
        propSpeed = netJson["speed"].AsInt;
        mPreObjName = netJson["name"];
        mOriginPos = oriPos;
        mCurrentPos = mOriginPos;
        mGroup = netJson["Group"].AsInt;
        mScale = JsonUtility.GetVec(netJson["scale"].AsArray);
        mRefreshWaitTime = netJson["refreshTime"].AsLong;
        isOpen = netJson["isOpen"].AsInt>0;
        mIsCanRefresh = mRefreshWaitTime>0;
        InitAniState = netJson["InitAniState"];
        mRealMark = nowMapIndex * 10000 + mapId;
        RefreshConfig();
        RefreshBoundData(netJson);
    }
    public int realMark
    {
        get
        {
            return mRealMark;
        }
    }
    public string preObjName
    {
        get{
            return mPreObjName;
        }
    }
     public int goldenPoint
    {
        get{
            return mGoldenPoint;
        }
    }
    public int goldenGold
    {
        get{
            return mGoldenGold;
        }
    }
    public bool isObstacle
    {
        get{
            return mIsObstacle;
        }
    }
    public bool isCanRefresh
    {
        get{
            return mIsCanRefresh;
        }
    }
    public long refreshWaitTime
    {
        get{
            return mRefreshWaitTime;
        }
    }
    public int mapId
    {
        get{
            return mMapId;
        }
    }
    public Vector3 scale
    {
        get{
            return mScale;
        }
    }
    public bool isForeverExist
    {
        get{
            return mIsForeverExist;
        }
    }
    public bool isOpen
    {
        get{
            return mIsOpen;
        }
        set{
            mIsOpen = value;
        }
    }

    // 道具已被占用
    public void Occupy(string carId)
    {
        // Non-one-shot props stay free, so neither the flag nor the view changes for them.
        if (!mIsForeverExist)
        {
            mIsOccupy = true;
            //view
            if(mPropEditorModel!=null){
                mPropEditorModel.Occupy(carId);
            }
        }
    }

    // 道具是否已被占用
    public bool IsOccupied()
    {
        return mIsOccupy;
    }

    // 道具已被使用
    public void Confirm()
    {
        // Sets the same flag as Occupy but does not notify the view model.
        if (!mIsForeverExist)
        {
            mIsOccupy = true;
        }
    }

    // 重置道具状态
    public void ResetOccupy()
    {
        if (!mIsForeverExist)
        {
            mIsOccupy = false;
            //view
            if(mPropEditorModel!=null){
                mPropEditorModel.ResetOccupy();
            }
        }
    }

    // 刷新道具数据
    public void RefreshConfig()
    {
        // An id with no config falls back to a fixed id and its config. If that lookup also fails,
        // every previous value is kept.
        var config = ConfigManager.GetInstance().GetPropConfig(id);
        if(config==null){
            id = 10010;//无效道具时转换成金币
            config = ConfigManager.GetInstance().GetPropConfig(id);
        }
        if (config != null)
        {
            mConfig = config;
            mHp = config["生命"].AsFloat;
            mEnergy = config["能量"].AsInt;
            mPoint = config["积分"].AsInt;
            mHitHp = config["伤害"].AsInt;

            mGoldenPoint = config["点金金币"].AsInt;
            mGoldenGold = config["点金表现数量"].AsInt;
            mIsBackToInitSpeed = config["回到初始速度"].AsBool;
            // A prop counts as an obstacle exactly when its damage entry is positive.
            mIsObstacle = mHitHp > 0 ? true : false;
            mIsForeverExist = config["非一次性道具"].AsInt > 0;
        }
    }
    /// <summary>
    /// The collider array holds the box center in entries 0 to 2 and its size in entries 3 to 5, so
    /// it needs at least six entries. Sizes are made positive; for example, [0,1,0,-2,1,2] gives
    /// size (2,1,2).
    /// </summary>
    private void RefreshBoundData(JSONNode infoJson)
    {
        var collider = infoJson["collider"].AsArray;
        float[] tmp = new float[collider.Count];
        for(int i=0;i<collider.Count;i++){
            tmp[i] = JsonUtility.GetFloatValue(collider[i],0);
            if(i>2){
                //bound的size只能是正数.
                tmp[i] = Mathf.Abs(tmp[i]);
            }
        }
        mBoundCenter = new Vector3(tmp[0],tmp[1],tmp[2]);
        mBoundSize = new Vector3(tmp[3],tmp[4],tmp[5]);
        mBounds = new Bounds(mBoundCenter, mBoundSize);
    }

    public int GetGroup(){
        return mGroup;
    }
    public JSONNode GetConfig(){
        return mConfig;
    }
    public Vector3 GetOriginPos()
    {
        return mOriginPos;
    }

    // 道具位置，用于编辑器
    public Vector3 GetCurrentPos()
    {
        return mCurrentPos;
    }

    public IPropViewModel GetPropView()
    {
        return mPropEditorModel;
    }

    public string GetInitAniState()
    {
        return InitAniState;
    }
    /// <summary>
    /// Only the position used for the bounds and the editor view changes; the origin stays the
    /// same.
    /// </summary>
    public void SetNewPos(Vector3 newPos)
    {
        mCurrentPos = newPos;
        if(mPropEditorModel!=null){
            mPropEditorModel.SetNewPos(newPos);
        }
    }

    /// <summary>
    /// The stored center is relative to the prop, so each call first moves the box to the current
    /// position. Bounds is a struct, so callers receive a copy.
    /// </summary>
    public Bounds GetBound(){
        mBounds.center = mBoundCenter+mCurrentPos;
        return mBounds;
    }

    /// <summary>
    /// Replays the current occupancy onto the new view so the view matches the model. Occupy gets
    /// no car id because the occupant is not stored.
    /// </summary>
    public void SetViewModel(IPropViewModel propViewModel)
    {
        mPropEditorModel = propViewModel;
        if(mIsOccupy){
            Occupy(null);
        }else{
            ResetOccupy();
        }
    }

    //可否吸铁石自动吸附
    public bool IsAllowMagnet()
    {
        // Only props that award points can be pulled by the magnet. Golden detection below
        // likewise needs a positive golden point value.
        if(mPoint>0){
            return true;
        }
        return false;
    }

    //可否点金探测
    public bool IsAllowGolden()
    {
        if(mGoldenPoint>0){
            return true;
        }
        return false;
    }

}
