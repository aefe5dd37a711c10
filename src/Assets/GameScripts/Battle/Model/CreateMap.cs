/*
 * Builds the logic model of a track from per-segment JSON map files and answers position-based
 * queries about it. A constructor gathers segment names and calls Init, which only loads each
 * segment's JSON into mMapDataList; BuildMap or AddNewMap then append built segments one after
 * another along z. Each build shifts every entry by the running offset and stores its logic models
 * twice: in a per-segment MapLogicItem and in dictionaries bucketed by z / sUnit with string keys.
 * GetGos and its wrappers read those buckets near a given z, MovePropRun places moving props from
 * an elapsed time, and the temporary prop lists keep growing until their Clear methods are called.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.UI;
using System.Linq;

/**
 *  文件名： CreateMap.cs
 *  描  述:  创建地图数据
 */ 
public class CreateMap
{
    private static Logger logger = new Logger(new MyLogHandler("pvpMap"));

    /// <summary>
    /// Bucket size along z for the position dictionaries, and the gap left between consecutive
    /// segments; for example z 350 falls in bucket "3".
    /// </summary>
    private const int sUnit = 100;

    // mapData.json的数据list
    private List<JSONNode> mMapDataList = new List<JSONNode>();
    // 各段地图逻辑信息
    private List<MapLogicItem> mMapLogicItemList = new List<MapLogicItem>();
    // 动态道具
    private List<PropLogicModel> mMovePropList = new List<PropLogicModel>();
    // 静态道具<unitPos，道具列表>
    private Dictionary<string, List<PropLogicModel>> mFixturePropsMap = new Dictionary<string, List<PropLogicModel>>();
    // 地图对象
    private Dictionary<string, List<MapLogicModel>> mMapLogicModelMap = new Dictionary<string, List<MapLogicModel>>();
    // 机器人AI
    private Dictionary<string, List<AIActionLogicModel>> mAIActionLogicMap = new Dictionary<string, List<AIActionLogicModel>>();
    // 区域
    private List<MapArea> mAreaList = new List<MapArea>();

    // 墙壁碰撞盒
    private List<Bounds> mWallsBounds = new List<Bounds>();
    // 临时
    private List<PropLogicModel> mTempPropList = new List<PropLogicModel>();
    /// <summary>
    /// Fixed props with id 10101 or 10102 that were closed (isOpen false) when created; filled only
    /// by CreatePropNode.
    /// </summary>
    private List<PropLogicModel> mShouldRemoveProp = new List<PropLogicModel>();
    // 临时运动道具
    private List<PropLogicModel> mTempMovePropList = new List<PropLogicModel>();

    /// <summary>
    /// Number of segments built so far, and also the index of the segment being built:
    /// BuildMapSingle appends its MapLogicItem before the Create methods read
    /// mMapLogicItemList[mMapCount], and increments only at the end.
    /// </summary>
    private int mMapCount;

    /// <summary>
    /// mMapLength is the largest shifted z of any map block so far, updated only by CreateMapData;
    /// mMapOffsetLength is where the next segment starts, set to mMapLength + sUnit after each
    /// build.
    /// </summary>
    private long mMapLength = 0;//总长度
    private long mMapOffsetLength = 0;//offset

    /// <summary>
    /// Read from config as an int; in loop mode it is raised to long.MaxValue so that it is never
    /// reached.
    /// </summary>
    private long mMapFinishLine = 0;//结束线
    private long mMapStartLine = 0;//出现断点位置

    private string mMapName="";

    /// <summary>
    /// Overwritten by BuildWalls on every segment build, so it holds the value of the most recently
    /// built segment.
    /// </summary>
    private float mWallX;

    // 构造函数
    public CreateMap(int mapId)
    {
        // 获取到mapFiles对应的原格式不变的JSONNode信息封装到mapInfo中，mapInerFiles是mapInfo中JSONArray类型对应的key值
        JSONNode mapsInfo = ConfigManager.GetInstance().GetMapInfo(mapId)["mapFiles"];
        // mapInfo实质上是JSONArray类型的数组
        JSONArray mapInfo = JSONNode.Parse((string)mapsInfo) as JSONArray;

        // 声明类型为字符串的List列表
        List<string> mapMameList = new List<string>();
        // 向字符串列表中添加一段段地图名称
        for (int i = 0; i < mapInfo.Count; ++i)
        {
            mapMameList.Add((string)mapInfo[i]);
        }
        // 初始化地图信息，mapMameList为一段段子地图名称的字符串List列表
        Init(mapMameList, mapId);
    }
    // 构造函数
    public CreateMap(string mapName)
    {
        List<string> mapMameList = new List<string>();
        mapMameList.Add(mapName);
        // 地图初始化
        Init(mapMameList);
    }

    public CreateMap(List<string> mapNameList)
    {
        Init(mapNameList);
    }

    /// <summary>
    /// The map count.
    /// </summary>
    public int mapCount
    {
        get { return mMapCount; }
    }

    public float wallX
    {
        get { return mWallX; }
    }
    /// <summary>
    /// 地图初始化.
    /// </summary>
    /// <param name="mapNameList"> 当前地图段名称字符串列表.</param>
    /// <param name="mapId"> 地图Id.</param>
    public void Init(List<string> mapNameList, int mapId = 0)
    {
        // In loop mode the finish line becomes unreachable and segments whose name contains "end"
        // are not loaded, so AddNewMap cycles only through the other segments.
        bool loopModel = PVPMgrProvider.Get().GetMgr().GetPvpRule().IsLoopModel();
        JSONNode mapConfig = ConfigManager.GetInstance().GetMapInfo(mapId);
        //记录地图名字
        mMapName = (string)mapConfig["mapName"];
        mMapFinishLine = (mapConfig["finishLine"]).AsInt;
        if (loopModel) mMapFinishLine = long.MaxValue;
        
        mMapStartLine = (mapConfig["startLine"]).AsInt;

        for (var i = 0; i < mapNameList.Count; i++)
        {
            var mapName = mapNameList[i];
            if (loopModel && mapName.Contains("end"))
                continue;

            // 加载mapData.json配置文件
            JSONNode JsonMapData = BJUtility.LoadJsonConfig(mapName);
            // 基于mapData.json文件的JSONNode封装一个个需要的地图子类信息，并将它们依次添加到mMapDataList泛型中
            mMapDataList.Add(JsonMapData);       
        }

        // Init loads data only; nothing is built until BuildMap or AddNewMap runs, and both start
        // from segment count 0.
        mMapCount = 0;
    }

    /// <summary>
    /// 在运行跑酷游戏关卡前构建地图
    /// 基于mapData.json文件的封装Json对象创建real的prop道具对象；为玩家使用智能预选道具做准备
    /// </summary>
    public void BuildMap()
    {
        
        // Builds every loaded segment once, in load order, with isInit true; with no loaded
        // segments nothing is built.
        for (int i = 0; i < mMapDataList.Count; i++)
        {
            BuildMapSingle(i, true);
        }
    }

    /// <summary>
    /// Adds the new map.
    /// </summary>
    /// <param name="mapTargretCount">Map count.</param>
    public void AddNewMap(int mapTargretCount)
    {
        // Appends segments until mMapCount reaches the target; does nothing if the count is
        // already at or above it.
        while (mMapCount < mapTargretCount)
        {
            AddNewMap();
        }
    }

    /// <summary>
    /// Adds the new map.
    /// </summary>
    public void AddNewMap()
    {
        // Cycles through the loaded segments, e.g. with 3 loaded and 4 built the next segment is
        // index 1; with none loaded the integer modulo throws DivideByZeroException.
        var index = mMapCount % mMapDataList.Count;

        BuildMapSingle(index, false);
    }

    /// <summary>
    /// Order matters: the item is added first because every Create method writes to
    /// mMapLogicItemList[mMapCount], map blocks come before walls because BuildWalls sizes them
    /// from mMapLength, and the offset moves only after all entries of this segment were shifted by
    /// the same value. Example: a segment ending at 2400 makes the next one start at 2500.
    /// </summary>
    private void BuildMapSingle(int index, bool isInit)
    {
        var map = mMapDataList[index];

        //创建新地图
        mMapLogicItemList.Add(new MapLogicItem(mMapOffsetLength, index));
        //创建普通地图块数据
        InitMapNode(map);

        //创建道具块
        InitPropNode(map, isInit);

        //创建动态道具
        InitMovePropNode(map);

        //创建区域块
        InitAreaNode(map);

        //创建AI
        InitAIActionNode(map);

        //记录地图偏移
        mMapOffsetLength = mMapLength + sUnit;
        mMapCount++;
    }

    private void InitMovePropNode(JSONNode mapNode)
    {
        var propsJson = mapNode["MoveProp"].AsArray; 
        for (var i = 0; i < propsJson.Count; i++)
        {
            var itemJson = propsJson[i];
            CreateMovePropNode(itemJson);
        }
        //每个地图段的道具根据进入某段距离的不同顺序拾取
        mMovePropList.Sort(SortCompare);
    }

    /// <summary>
    /// Orders by origin z ascending, then by y ascending, and returns 0 only when both are equal;
    /// for example (z 500, y 0) comes before (z 500, y 10), and both come after any prop at z 400.
    /// </summary>
    private int SortCompare(PropLogicModel prop1, PropLogicModel prop2)
    {
        if (prop1.GetOriginPos().z > prop2.GetOriginPos().z)
        {
            return 1;
        }
        else
        {
            if (prop1.GetOriginPos().z < prop2.GetOriginPos().z)
            {
                return -1;
            }
            if (prop1.GetOriginPos().y < prop2.GetOriginPos().y)
            {
                return -1;
            }
            return prop1.GetOriginPos().y > prop2.GetOriginPos().y ? 1 : 0;
        }
    }

    private void InitAreaNode(JSONNode mapNode)
    {
        var AreaJson = mapNode["Area"].AsArray;
        for (var i = 0; i < AreaJson.Count; i++)
        {
            var itemJson = AreaJson[i];
            CreateAreaNode(itemJson);

        }
        //区域按顺序排序
        mAreaList.Sort();
    }

    private void InitPropNode(JSONNode mapNode, bool isInit)
    {
        var propsJson = mapNode["Prop"].AsArray; 
        for (var i = 0; i < propsJson.Count; i++)
        {
            var itemJson = propsJson[i];
            CreatePropNode(itemJson, isInit);
        }
    }

    private void InitMapNode(JSONNode mapNode)
    {
        var mapsJson = mapNode["map"].AsArray;
        for (var i = 0; i < mapsJson.Count; i++)
        {
            var itemJson = mapsJson[i];
            CreateMapData(itemJson);
        }

        BuildWalls(mapNode["all"]);
    }

    private void InitAIActionNode(JSONNode mapNode)
    {
        var aiActionsJson = mapNode["aiAction"].AsArray;
        for (var i = 0; i < aiActionsJson.Count; i++)
        {
            var itemJson = aiActionsJson[i];
            CreateAIActionNode(itemJson);
        }
    }

    /// <summary>
    /// Entries without a name are skipped, and after the first segment so are entries with negative
    /// local z, so only the first segment keeps blocks placed before its origin. The return value
    /// is not used by InitMapNode.
    /// </summary>
    private MapLogicModel CreateMapData(JSONNode mapNode)
    {
        //start创建地图
        //地图块名
        var name = (string) mapNode["name"];

        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        var pos = JsonUtility.GetVec(mapNode["p"].AsArray);
        if (pos.z < 0 && mMapCount > 0)
        {
            return null;
        }
        pos.z += mMapOffsetLength;
        // The cast applies to pos.z before the division, so z 2650.7 gives bucket 26, and z -150
        // gives -1 because integer division truncates toward zero.
        int mapPosKey = (int) pos.z / sUnit;
        if (pos.z > mMapLength) mMapLength = (long) (pos.z);

        MapLogicModel mapLogicModel = new MapLogicModel(mapNode, pos);
        if (!mMapLogicModelMap.ContainsKey(mapPosKey.ToString()))
        {
            mMapLogicModelMap[mapPosKey.ToString()] = new List<MapLogicModel>();
        }
        mMapLogicModelMap[mapPosKey.ToString()].Add(mapLogicModel);
        //add mapLogicModel
        mMapLogicItemList[mMapCount].AddMap(mapLogicModel);
        return mapLogicModel;
    }

    /// <summary>
    /// Areas are not bucketed; they go only into the sorted mAreaList and the segment item.
    /// </summary>
    private void CreateAreaNode(JSONNode itemJson)
    {
        var pos = JsonUtility.GetVec(itemJson["p"].AsArray);
        pos.z += mMapOffsetLength;
        MapArea mapArea = new MapArea(itemJson, pos);
        mAreaList.Add(mapArea);
        //add mapArea
        mMapLogicItemList[mMapCount].AddArea(mapArea);
    }

    private void CreateMovePropNode(JSONNode itemJson)
    {
        var pos = JsonUtility.GetVec(itemJson["p"].AsArray);
        pos.z += mMapOffsetLength;
        // mMapCount is passed as the number of the segment that owns this prop.
        PropLogicModel movePropLogicModel = new PropLogicModel(itemJson, pos, mMapCount);
        mMovePropList.Add(movePropLogicModel);
        //add mapProp
        mMapLogicItemList[mMapCount].AddMoveProp(movePropLogicModel);
    }

    private void CreatePropNode(JSONNode itemJson, bool isInit)
    {
        //道具位置
        var pos = JsonUtility.GetVec(itemJson["p"].AsArray);
        pos.z += mMapOffsetLength;
        // Same bucketing as map blocks: shifted z 1230 goes into bucket "12".
        int propPosKey = (int) (pos.z) / sUnit;    
        //植入道具逻辑信息（属性），不显示真实道具
        PropLogicModel propLogicModel = new PropLogicModel(itemJson, pos, mMapCount);
        //add proMap
        if (!mFixturePropsMap.ContainsKey(propPosKey.ToString()))
        {
            mFixturePropsMap[propPosKey.ToString()] = new List<PropLogicModel>();
        }
        mFixturePropsMap[propPosKey.ToString()].Add(propLogicModel);
        //add mapProp
        mMapLogicItemList[mMapCount].AddFixtureProp(propLogicModel);
        // Closed props with these two ids are recorded for removal but still stay in the bucket
        // map and the segment item.
        if (propLogicModel.id == 10101 || propLogicModel.id == 10102)
        {
            if (!propLogicModel.isOpen)
            {
                mShouldRemoveProp.Add(propLogicModel);
            }
        }
    }

    private void CreateAIActionNode(JSONNode itemJson)
    {
        var pos = JsonUtility.GetVec(itemJson["p"].AsArray);
        pos.z += mMapOffsetLength;
        // AI actions are bucketed like props but are not added to the segment's MapLogicItem.
        var aiActionPosKey = (int) pos.z / sUnit;
        var aiActionLogicModel = new AIActionLogicModel(itemJson, pos, mMapCount);
        if (!mAIActionLogicMap.ContainsKey(aiActionPosKey.ToString()))
        {
            mAIActionLogicMap[aiActionPosKey.ToString()] = new List<AIActionLogicModel>();
        }
        mAIActionLogicMap[aiActionPosKey.ToString()].Add(aiActionLogicModel);
    }

    /// <summary>
    /// Moves the props run.
    /// </summary>
    public void MovePropRun(long opTime)
    {
        // Positions are recomputed from each prop's origin on every call rather than accumulated,
        // so calling twice with the same opTime gives the same result; occupied props keep their
        // last position.
        foreach (var propLogic in mMovePropList)
        {
            if (propLogic == null) continue;
            if (propLogic.IsOccupied()) continue;
            // Time in ms before the prop starts moving, derived from its origin z and the
            // configured speed. Example: z 3000 and speed 500 give 6000; with opTime 8000, ts is
            // 2000 and propSpeed 300 moves it 2000 * 300 / 1000 = 600, to z 3600.
            var tspos = 1000 * ((int) propLogic.GetOriginPos().z / ConfigManager.GetInstance().movePropSpeed);
            long ts = opTime - tspos;
            // Before the start time the prop stays at its origin, since a negative elapsed time is
            // clamped to 0.
            ts = ts < 0 ? 0 : ts;
            var updatePos = ts * (propLogic.propSpeed) / (float) 1000; // 1表示1ms移动的距离：ms
            propLogic.SetNewPos(new Vector3(propLogic.GetOriginPos().x,
                                            propLogic.GetOriginPos().y,
                                            propLogic.GetOriginPos().z + updatePos));
        }
    }

    /// <summary>
    /// Moves the props run.
    /// </summary>
    public void TempMovePropRun()
    {
        // Unlike MovePropRun, this adds propSpeed to the current z on every call, so the distance
        // travelled depends on how many times it is called.
        foreach (var propLogic in mTempMovePropList)
        {
            if (propLogic == null) continue;
            if (propLogic.IsOccupied()) continue;
            propLogic.SetNewPos(new Vector3(propLogic.GetCurrentPos().x,
                propLogic.GetCurrentPos().y,
                propLogic.GetCurrentPos().z + propLogic.propSpeed));
        }
    }

    /// <summary>
    /// 获取筛选后的动态道具.
    /// </summary>
    /// <returns>动态道具列表</returns>
    /// <param name="z">Z坐标.</param>
    public List<PropLogicModel> GetMoveProps(float z)
    {
        // Keeps moving props whose current z lies strictly inside z ± 150; for z 1000 that is 850
        // < z < 1150, and a prop exactly at 850 is excluded.
        float offsetZ = 150f;
        List<PropLogicModel> filterMoveProps = new List<PropLogicModel>();
        var minZ = z - offsetZ;
        var maxZ = z + offsetZ;
        if (mMovePropList.Count <= 0)
        {
            return filterMoveProps;
        }
        filterMoveProps = mMovePropList.FindAll(delegate(PropLogicModel x)
            {
                if (x.GetCurrentPos().z > minZ && x.GetCurrentPos().z < maxZ)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            });
        return filterMoveProps;
    }

    /// <summary>
    /// Gets the gos.
    /// </summary>
    /// <returns>The gos.</returns>
    /// <param name="map">Map.</param>
    /// <param name="z">The Z coordinate.</param>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    public List<T> GetGos<T>(Dictionary<string, List<T>> map, float z)
    {
        // Collects buckets from one behind to two ahead of z's bucket; z 1250 gives key 12 and
        // reads buckets 11 to 14, covering z 1100 up to just below 1500. The literal 100 matches
        // sUnit, and the result is a new list sharing the stored objects.
        var key = (int) z / 100;
        var goList = new List<T>();

        for (var start = -1; start < 3; start++)
        {
            var mapKey = (key + start).ToString();
            if (map.ContainsKey(mapKey))
            {
                goList.AddRange(map[mapKey]);
            }
        }

        return goList;
    }

    /// <summary>
    /// Builds the walls.
    /// </summary>
    private void BuildWalls(JSONNode allNode)
    {
        // Adds one 100-wide, 200-tall box on each side, running from z 0 to mMapLength + 100.
        // Example: wallX 300 puts the centers at x -200 and 200, so the inner faces sit at x ±150,
        // i.e. ±wallX / 2. Each segment build adds another pair that covers the whole track so
        // far.
        mWallX = allNode["wallX"].AsFloat;
        float mapLength = mMapLength + 100;
        float mapDepthlength = mapLength;
        Vector3 offset = new Vector3();
        Vector3 center = new Vector3(-(mWallX + 100) / 2, 0.0f, mapDepthlength / 2);
        center += offset;
        Vector3 centertRight = new Vector3((mWallX + 100) / 2, 0.0f, mapDepthlength / 2);
        centertRight += offset;      
        Vector3 size = new Vector3(100, 200, mapDepthlength);

		Bounds leftCollisionArea = new Bounds(center, size);
        Bounds rightCollisionArea = new Bounds(centertRight, size);
        mWallsBounds.Add(leftCollisionArea);
        mWallsBounds.Add(rightCollisionArea);
    }

    public float GetMapLength()
    {
        return mMapLength;
    }

    public float GetFinishLine()
    {
        return mMapFinishLine;
    }

    public float GetStartLine()
    {
        return mMapStartLine;
    }

    public List<Bounds> GetWallBounds()
    {
        return mWallsBounds;
    }

    public List<MapArea> GetMapAreas()
    {
        return mAreaList;
    }

    /// <summary>
    /// Counts built segment items, which matches mapCount because each build adds one item and
    /// increments the counter once.
    /// </summary>
    public int GetMapCount()
    {
        return mMapLogicItemList.Count;
    }

    public MapLogicItem GetMapLogicItem(int index)
    {
        // Returns null for an index past the last built segment; a negative index is not handled
        // here and makes the list indexer throw.
        if (mMapLogicItemList.Count <= index)
        {
            return null;
        }
        return mMapLogicItemList[index];
    }

    /// <summary>
    /// Gets the props go.
    /// </summary>
    /// <returns>The props go.</returns>
    /// <param name="z">The Z coordinate.</param>
    public List<PropLogicModel> GetPropsGo(float z)
    {
        return GetGos(mFixturePropsMap, z);
    }

    /// <summary>
    /// 确定某些障碍物需要移除
    /// </summary>
    public void SetShouldRemovePropList(int id, int group)
    {
        // Flips isOpen on every fixed prop, in every bucket, that matches both id and group, so a
        // second call with the same arguments restores the state; mShouldRemoveProp is not updated
        // here.
        foreach (var propList in mFixturePropsMap.Values)
        {
            foreach (var prop in propList)
            {
                if (prop.id == id && prop.GetGroup() == group)
                {
                    prop.isOpen = !prop.isOpen;
                }  
            }
        }
    }

    /// <summary>
    /// 技能使用后，需要移除或者添加某些障碍物
    /// </summary>
    public void SetTempProp(PropLogicModel prop)
    {
        // Props accumulate here until ClearTempPropList is called; duplicates are not filtered.
        mTempPropList.Add(prop);
    }

    /// <summary>
    /// 技能使用后，临时动态创建的道具
    /// </summary>
    public void SetTempMoveProp(PropLogicModel prop)
    {
        mTempMovePropList.Add(prop);
    }

    /// <summary>
    /// Gets the should remove prop.
    /// </summary>
    /// <returns>The should remove props.</returns>
    public List<PropLogicModel> GetShouldRemoveProp()
    {
        return mShouldRemoveProp;
    }

    /// <summary>
    /// Gets the temo prop go.
    /// </summary>
    /// <returns>The temo prop go.</returns>
    public List<PropLogicModel> GetTemoPropGo()
    {
        // Returns the live list, so caller changes and later SetTempProp calls are visible through
        // it.
        return mTempPropList;
    }

    /// <summary>
    /// Gets the temo move prop go
    /// </summary>
    /// <returns>The temp move prop go.</returns>
    public List<PropLogicModel> GetTempMovePropGo()
    {
        return mTempMovePropList;
    }

    /// <summary>
    /// 清除临时障碍物列表
    /// </summary>
    public void ClearTempPropList()
    {
        mTempPropList.Clear();
    }

    /// <summary>
    /// 清除临时动态障碍物列表
    /// </summary>
    public void ClearTempMoveProp()
    {
        mTempMovePropList.Clear();
    }

    /// <summary>
    /// Gets the AI actions.
    /// </summary>
    /// <returns>The AI actions.</returns>
    /// <param name="z">The Z coordinate.</param>
    public List<AIActionLogicModel> GetAIActionGo(float z)
    {
        return GetGos(mAIActionLogicMap, z);
    }

    /// <summary>
    /// Gets the map list gogo.
    /// </summary>
    /// <returns>The map list gogo.</returns>
    /// <param name="z">The Z coordinate.</param>
    public List<MapLogicModel> GetMapsGo(float z)
    {
        return GetGos(mMapLogicModelMap, z);
    }

    public List<PropLogicModel> GetMoveProps()
    {
        return mMovePropList;
    }
}
/// <summary>
/// 地图逻辑信息.
/// </summary>
public class MapLogicItem
{
    /// <summary>
    /// Start z of this segment, i.e. the offset applied to all of its entries.
    /// </summary>
    private long mOffsetLength;
    /// <summary>
    /// Index into the loaded segment data rather than build order; in looping builds several items
    /// share one index.
    /// </summary>
    private int mIndex;

    private List<PropLogicModel> mFixturePropList = new List<PropLogicModel>();
    private List<PropLogicModel> mMovePropList = new List<PropLogicModel>();
    private List<MapLogicModel> mMapList = new List<MapLogicModel>();
    private List<MapArea> mAreaList = new List<MapArea>();

    /// <summary>
    /// Holds references to the same logic models that CreateMap stores in its bucket dictionaries,
    /// grouped by the segment that created them.
    /// </summary>
    public MapLogicItem(long offsetLength, int index)
    {
        mOffsetLength = offsetLength;
        mIndex = index;
    }

    /// <summary>
    /// Adds the fixture prop.
    /// </summary>
    /// <param name="propLogic">Prop logic.</param>
    public void AddFixtureProp(PropLogicModel propLogic)
    {
        mFixturePropList.Add(propLogic);
    }

    /// <summary>
    /// Adds the move prop.
    /// </summary>
    /// <param name="propLogic">Prop logic.</param>
    public void AddMoveProp(PropLogicModel propLogic)
    {
        mMovePropList.Add(propLogic);
    }

    /// <summary>
    /// Adds the map.
    /// </summary>
    /// <param name="mapLogic">Map logic.</param>
    public void AddMap(MapLogicModel mapLogic)
    {
        mMapList.Add(mapLogic);
    }

    /// <summary>
    /// Adds the area.
    /// </summary>
    public void AddArea(MapArea areaLogic)
    {
        mAreaList.Add(areaLogic);
    }

    /// <summary>
    /// Gets the offset length.
    /// </summary>
    /// <returns>The offset length.</returns>
    public long GetOffsetLength()
    {
        return mOffsetLength;
    }

    /// <summary>
    /// Gets the index.
    /// </summary>
    /// <returns>The index.</returns>
    public int GetIndex()
    {
        return mIndex;
    }

    /// <summary>
    /// Gets the fixture prop list.
    /// </summary>
    /// <returns>The fixture prop list.</returns>
    public IEnumerable<PropLogicModel> GetFixturePropList()
    {
        // Exposes the underlying list as IEnumerable, so later AddFixtureProp calls show up
        // through a reference obtained earlier.
        return mFixturePropList;
    }

    /// <summary>
    /// Gets the move prop list.
    /// </summary>
    /// <returns>The move prop list.</returns>
    public IEnumerable<PropLogicModel> GetMovePropList()
    {
        return mMovePropList;
    }

    /// <summary>
    /// Gets the map list.
    /// </summary>
    /// <returns>The map list.</returns>
    public IEnumerable<MapLogicModel> GetMapList()
    {
        return mMapList;
    }

    /// <summary>
    /// Gets the Area list.
    /// </summary>
    /// <returns>The Area list.</returns>
    public IEnumerable<MapArea> GetAreaList()
    {
        return mAreaList;
    }
}
