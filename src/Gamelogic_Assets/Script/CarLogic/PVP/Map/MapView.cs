/*
 * Builds and streams the visual track for a PVP race from the logic map manager's segments.
 * BuildViewMap creates each segment's map pieces, fixture props, moving props and areas across
 * several frames, groups them under child nodes named by z divided by 100, and records each
 * segment in a MapViewItem. DisplayMap is driven by the current distance. It keeps in view only
 * the buckets from one behind to four ahead, and once the distance passes the current segment
 * offset it calls MoveMapView. MoveMapView shifts an already built segment forward and rebinds its
 * props to the next logic segment. In arcade mode, extra nodes are also placed up to that offset.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class MapView
{
    /// <summary>
    /// 显示地图相关
    /// </summary>
    private const int sUnit = 100;
    public GameObject mMapContainer;
    private GameObject mExrNode;
    private GameObject map;
    private GameObject mMoveProp;
    private GameObject prop;
    private GameObject terrain;
	private GameObject mPVPGameGo;
    /// <summary>
    /// Bucket index last lit by DisplayMap. It starts at -100 so the first call always differs and
    /// runs LightProp.
    /// </summary>
    private int mMapIndex = -100;
    /// <summary>
    /// Bucket nodes made visible by the last DisplayMap call. The next call hides those that fell
    /// out of the window and then rebuilds the list.
    /// </summary>
    private List<GameObject> activeGos = new List<GameObject>();
    private List<MapViewItem> mMapViewItemList = new List<MapViewItem>();
    /// <summary>
    /// Logic segment whose objects are being created. The Create methods register into
    /// mMapViewItemList at this position, and MoveMapView advances it to the segment just moved in.
    /// </summary>
    private int mNowBuildMapIndex;
    /// <summary>
    /// Distance at which DisplayMap calls MoveMapView. It also bounds how far CreateExrNode places
    /// nodes.
    /// </summary>
    private long mNextMoveDis;
    /// <summary>
    /// Kept false while BuildViewMap runs, so DisplayMap does nothing until every segment exists.
    /// </summary>
    private bool mOpenCheckDis;
    /// <summary>
    /// Count of arcade extra nodes placed so far. It is kept across CreateExrNode runs so each run
    /// continues where the last one stopped.
    /// </summary>
    private int mArcadeExrIndex;
    private static Logger logger = new Logger(new MyLogHandler("pvpMap"));

    /// <summary>
    /// All five child nodes are created under the container at local zero, so every later position
    /// is relative to the container.
    /// </summary>
    public MapView(GameObject pvpGameGo)
    {
        this.mMapContainer = new GameObject();
        mMapContainer.Normalize(pvpGameGo);
        this.mMapContainer.name = "MAP";
        this.map = InitGO("map");
        prop = InitGO("Prop");
        mMoveProp = InitGO("MoveProp");
        terrain = InitGO("Area");
        mExrNode = InitGO("exr");
    }
    private GameObject InitGO(string name)
    {
        return new GameObject()
        {
            name = name,
            transform =
                {
                    parent = mMapContainer.transform,
                    localPosition = Vector3.zero
                }
        };
    }
    /// <summary>
    /// For each logic segment, a MapViewItem is added before the Init coroutines run, because the
    /// Create methods register into mMapViewItemList[mNowBuildMapIndex]. Each Init coroutine is
    /// then awaited in turn. After the loop mNowBuildMapIndex is count - 1, so mNextMoveDis becomes
    /// the last segment's offset. The extra-node coroutine is started but not awaited, and
    /// DisplayMap is enabled last.
    /// </summary>
    public IEnumerator BuildViewMap()
    {
        var logicMap = PVPMgrProvider.Get().GetMgr().GetMapManager();
        PVPViewManager viewManager = PVPViewManager.GetInstance();
        int count = logicMap.GetMapCount();
        mOpenCheckDis = false;
        for (int i = 0; i < count; i++)
        {
            mNowBuildMapIndex = i;
            MapLogicItem logicItem = logicMap.GetMapLogicItem(mNowBuildMapIndex);
            mMapViewItemList.Add(new MapViewItem(logicItem.GetOffsetLength(), logicItem.GetIndex()));
            yield return viewManager.StartCoroutine(InitMapNode(logicItem.GetMapList()));
            yield return viewManager.StartCoroutine(InitPropNode(logicItem.GetFixturePropList()));
            yield return viewManager.StartCoroutine(InitMovePropNode(logicItem.GetMovePropList()));
            yield return viewManager.StartCoroutine(InitAreaNode(logicItem.GetAreaList()));
            PVPCtrlManager.GetInstance().CallLoadingRate(CalLoadRate(i, count, 0.35f, 0.7f), ConfigManager.GetInstance().GetText("load_map"));
        }
        mNextMoveDis = mMapViewItemList[mNowBuildMapIndex].offsetLenght;
        CreateSignStartAndEnd(logicMap.GetStartLine(), logicMap.GetFinishLine());
        PVPViewManager.GetInstance().StartCoroutine(CreateExrNode());
        mOpenCheckDis = true;
    }

    /// <summary>
    /// Maps i of count linearly onto startRate plus a share of totalRate. For example, i = 2, count
    /// = 4, startRate 0.35 and totalRate 0.7 give 0.5 * 0.7 + 0.35 = 0.7. The last step reported is
    /// i = count - 1, so the top value itself is never reached here.
    /// </summary>
    private float CalLoadRate(int i,int count,float startRate,float totalRate)
    {
        return i * 1.0f / (count * 1.0f) * totalRate + startRate;
    }
    //创建普通地图节点
    public IEnumerator InitMapNode(IEnumerable<MapLogicModel> targetList)
    {
        // Yields one frame before items 0, 10, 20 and so on, so at most ten pieces are created per
        // frame. An empty list finishes without yielding.
        int i = 0;
        foreach(var mapLogicModel in targetList)
        {
            if(i % 10 == 0)
            {
                yield return 1;
            }
            //创建节点
            CreateMapData(mapLogicModel);
            i++;
        }
    }
    //创建区域节点
    public IEnumerator InitAreaNode(IEnumerable<MapArea> targetList)
    {
        int i = 0;
        foreach (var item in targetList)
        {
            if (i % 10 == 0)
            {
                yield return 1;
            }
            CreateAreaNode(item);
            i++;
        }
    }
    //创建固定道具节点
    public IEnumerator InitPropNode(IEnumerable<PropLogicModel> targetList)
    {
        // Same batching as InitMapNode, but with twenty props per frame.
        int i = 0;
        foreach (var propLogicModel in targetList)
        {
            if (i % 20 == 0)
            {
                yield return 1;
            }
            CreatePropNode(propLogicModel);
            i++;
        }
    }
    //创建移动道具节点
    public IEnumerator InitMovePropNode(IEnumerable<PropLogicModel> targetList)
    {
        // Used both at build time and by MoveMapView for the next segment, creating twenty props
        // per frame.
        int i = 0;
        foreach (var propLogicModel in targetList)
        {
            if (i % 20 == 0)
            {
                yield return 1;
            }
            CreateMovePropNode(propLogicModel);
            i++;
        }
    }
    public Vector3 GetPos()
    {
        return this.mMapContainer.transform.position;
    }

    /// <summary>
    /// Called with the current distance. (int)y / sUnit truncates toward zero, so y = 250 gives
    /// bucket 2 and any y from -99 to 99 gives bucket 0. Buckets index - 1 through index + 4 stay
    /// shown; with index 2 that is buckets 1 to 6.
    /// </summary>
    public void DisplayMap(float y)
    {
        if(!mOpenCheckDis)
        {
            return;
        }
        int index = (int)y / sUnit;
        if (mMapIndex != index)
        {
            Transform target = map.transform.Find(index.ToString());
            if (target != null)
            {
                //切换地图的灯光
                LightProp(target.gameObject);
                mMapIndex = index;
            }
        }
        // Every node in activeGos is named by its bucket number, which is why int.Parse on the
        // name works. Nodes outside the new window are hidden and deactivated; the rest are left
        // alone here and re-enabled below.
        for (int i = 0; i < activeGos.Count; i++)
        {
            GameObject go = activeGos[i];
            if (go == null)
            {
                continue;
            }
            string str = go.name;
            int st = int.Parse(str);
            if (st - index < -1 || st - index >= 5)
            {
                SetActiveSelf(go, false, false);
            }
        }
        activeGos.Clear();
        // A bucket's prop and extra nodes are shown only when the map bucket with the same number
        // exists, since a missing map bucket skips the rest of the iteration.
        for (int i = -1; i < 5; i++)
        {
            Transform goMap = map.transform.Find((index + i).ToString());
            if (goMap == null)
            {
                continue;
            }
            SetActiveSelf(goMap.gameObject, true, true);
            activeGos.Add(goMap.gameObject);
            Transform goProp = prop.transform.Find((index + i).ToString());
            if(goProp != null)
            {
                SetActiveSelf(goProp.gameObject, true, true);
                activeGos.Add(goProp.gameObject);
            }
            Transform exrProp = mExrNode.transform.Find((index + i).ToString());
            if(exrProp == null)
            {
                continue;
            }
            SetActiveSelf(exrProp.gameObject, true, true);
            activeGos.Add(exrProp.gameObject);
        }
        // Crossing the current segment offset moves the next segment into place, and MoveMapView
        // raises mNextMoveDis.
        if(y > mNextMoveDis)
        {
            MoveMapView();
        }
    }
    /// <summary>
    /// Reads the preObjName of the first MapEditModel under the map bucket, takes the part after
    /// the first underscore and loads the matching light prefab, so a name like road_3 loads
    /// map_prefab/light_3. An empty name skips the switch, and a prefab that does not load leaves
    /// the lights unchanged.
    /// </summary>
    private void LightProp(GameObject mapNode)
    {
        MapEditModel editModel = mapNode.GetComponentInChildren<MapEditModel>();
        string preObjName = editModel.preObjName;
        if(string.IsNullOrEmpty(preObjName))
        {
            return;
        }
        string[] nameSplit = preObjName.Split('_');
        string index = nameSplit[1];
        logger.Log(preObjName + "build the light map_prefab/light_" + index);
        GameObject goLightProp = (GameObject)Resources.Load("map_prefab/light_" + index);
        if (goLightProp != null)
        {
            MapLightProp lightPro = goLightProp.GetComponent<MapLightProp>();
            lightPro.LoadLightData(PVPViewManager.GetInstance().GetLight());
        }
    }

    /// <summary>
    /// Places the start and finish line prefabs under the map node at the given z. A prefab that
    /// fails to load is skipped.
    /// </summary>
    public void CreateSignStartAndEnd(float mapStartLine, float mapEndLine)
    {
        GameObject goStart = Tools.createGameObjectTr("InGame/StartLine", map);
        if (goStart != null)
        {
            goStart.transform.localPosition = new Vector3(0, 0, mapStartLine);
        }
        GameObject goFinish = Tools.createGameObjectTr("InGame/EndLine", map);
        if (goFinish != null)
        {
            goFinish.transform.localPosition = new Vector3(0, 0, mapEndLine);
        }
    }
    //创建地图上的固定区域节点
    public MapEditModel CreateMapData(MapLogicModel logicModel)
    {
        // Map pieces are grouped by their z bucket under the map node. Only pieces with z of 0 or
        // more are added to the current MapViewItem, so pieces behind the start are never shifted
        // by MoveMapView.
        string preObjName = logicModel.preObjName;
        Vector3 relativePos = logicModel.pos;
        string path = "map_prefab/" + Tools.NameReset(preObjName);

        logger.Log("map_prefab : " + path);
        Transform parent = GetObjParentTranfrom(relativePos.z, this.map, false, true);
        GameObject go = Tools.createGameObjectTr(path, parent.gameObject);
        go.transform.localPosition = relativePos;

        MapEditModel edit = go.GetComponent<MapEditModel>();
        if (relativePos.z >= 0)
        {
            mMapViewItemList[mNowBuildMapIndex].AddMapObject(edit);
        }
        return edit;
    }
    //创建区域节点
    public void CreateAreaNode(MapArea area)
    {
        // The prefab is picked from the area node's name field and bucketed by area.y. The child
        // end object is moved to rangeZ, so the area spans from 0 to rangeZ along z before
        // RefreshConfig runs. When the prefab does not load, nothing is registered.
        string refPath = "Area/" + (string)area.areaMapNode["name"];
        Transform parent = GetObjParentTranfrom(area.y, this.terrain, false, true);
        GameObject go = Tools.createGameObjectTr(refPath, parent.gameObject);

        if (go != null)
        {
            AreaEditModel edit = go.GetComponent<AreaEditModel>();
            go.transform.localPosition = new Vector3(0, 0, area.y);
            go.name = area.areaMapNode["id"].ToString();

            //将区域Z坐标的尺寸换到EndPoint坐标上
            float rangeZ = area.areaMapNode["rangeZ"].AsFloat;
            Vector3 endPos = edit.endObj.transform.localPosition;
            endPos.z = rangeZ;
            edit.id = area.areaMapNode["type"].AsInt;
            edit.endObj.transform.localPosition = endPos;

            //刷新配置信息
            edit.RefreshConfig();
            mMapViewItemList[mNowBuildMapIndex].AddAreaObject(edit);
        }

    }
    //创建固定节点
    public GameObject CreatePropNode(PropLogicModel logicModel)
    {
        // The bucket is chosen by the origin z, but the prop is placed at its current position.
        // Every fixture prop is added to the current MapViewItem so it moves with its segment.
        Vector3 originPos = logicModel.GetOriginPos();
        string path = "Prop/" + logicModel.preObjName;
        Transform parent = GetObjParentTranfrom(originPos.z, this.prop, false, true);
        GameObject goPropNode = Tools.createGameObjectTr(path, parent.gameObject);

        goPropNode.transform.localPosition = logicModel.GetCurrentPos();
        goPropNode.transform.localScale = logicModel.scale;
        mMapViewItemList[mNowBuildMapIndex].AddFixtrueProp(goPropNode.GetComponent<PropEditModel>());
        SetPropBaseView(goPropNode, logicModel);
        return goPropNode;
    }
    /// <summary>
    /// Moving props go straight under the MoveProp node without a distance bucket and are not added
    /// to any MapViewItem. MoveMapView therefore never shifts them; it creates new ones for each
    /// segment instead.
    /// </summary>
    public GameObject CreateMovePropNode(PropLogicModel logicModel)
    {
        string path = "Prop/" + logicModel.preObjName;
        GameObject goPropNode = Tools.createGameObjectTr(path, mMoveProp);
        SetPropBaseView(goPropNode, logicModel);
        return goPropNode;
    }

    /// <summary>
    /// Bucketed like the other nodes, but the bucket is hidden and deactivated, so the node only
    /// appears once DisplayMap enables that bucket.
    /// </summary>
    private GameObject CreateExrNode(int dis)
    {
        string path = "Prop/jiayouzhan";
        Transform parent = GetObjParentTranfrom(dis, this.mExrNode, false, false);
        GameObject goPropNode = Tools.createGameObjectTr(path, parent.gameObject);
        goPropNode.transform.localPosition = new Vector3(0,0,dis);
        goPropNode.transform.localScale = Vector3.one;
        return goPropNode;
    }
    /// <summary>
    /// Names the object after the logic model's mapId, which MoveMapView matches on when rebinding.
    /// It links the logic model to this PropEditModel, then copies id, group, open state and
    /// initial animation state onto it.
    /// </summary>
    private void SetPropBaseView(GameObject propGo,PropLogicModel logicModel)
    {
        propGo.transform.localPosition = logicModel.GetCurrentPos();
        propGo.name = "" + logicModel.mapId;
        propGo.transform.localScale = logicModel.scale;
        PropEditModel model = propGo.GetComponent<PropEditModel>();
        logicModel.SetViewModel(model);
        model.mapId = logicModel.mapId;
        model.id = logicModel.id;
        model.group = logicModel.GetGroup();
        model.isOpen = logicModel.isOpen;
        model.InitAniState = logicModel.GetInitAniState();
    }
    /// <summary>
    /// Moves the next logic segment onto the already built MapViewItem with the same index instead
    /// of creating new objects. First, any earlier logic segment sharing that index has its fixture
    /// props unbound from the views they are about to lose. If there is no next segment, the call
    /// returns without change.
    /// </summary>
    public void MoveMapView()
    {
        MapLogicItem mapLogicItemNow = PVPMgrProvider.Get().GetMgr().GetMapManager().GetMapLogicItem(mNowBuildMapIndex + 1);
        if(mapLogicItemNow == null)
        {
            return;
        }
        mNowBuildMapIndex++;
        //实现地图可视区域的解绑
        for (int i = mNowBuildMapIndex - 1; i >= 0;i-- )
        {
            MapLogicItem preLogicItem = PVPMgrProvider.Get().GetMgr().GetMapManager().GetMapLogicItem(i);
            if (preLogicItem.GetIndex() == mapLogicItemNow.GetIndex())
            {
                foreach(PropLogicModel model in preLogicItem.GetFixturePropList())
                {
                    model.SetViewModel(null);
                }
                break;
            }
        }
        var mapViewItemNow = mMapViewItemList.Find((x) => { return x.index == mapLogicItemNow.GetIndex(); });
        List<PropLogicModel> logicList = new List<PropLogicModel>();
        List<PropEditModel> editList = new List<PropEditModel>();
        foreach(var model in mapLogicItemNow.GetFixturePropList())
        {
            logicList.Add(model);
        }
        //执行地图交换和位置改变
        long spaceZ = mapLogicItemNow.GetOffsetLength() - mapViewItemNow.offsetLenght;
        foreach (GameObject go in mapViewItemNow.GetAllGameObject())
        {
            Vector3 pos = go.transform.localPosition;
            pos.z += spaceZ;
            go.transform.localPosition = pos;
            int index = (int)pos.z / sUnit;
            if (go.transform.parent.gameObject.name != "" + index)
            {
                Transform newParent = go.transform.parent;
                newParent.gameObject.name = "" + index;
                SetActiveSelf(newParent.gameObject, false, true);
            }
            //ShowEffect
            if (go.GetComponentInChildren<PropEditModel>() != null)
            {
                editList.Add(go.GetComponentInChildren<PropEditModel>());
            }
        }
        // Open state is copied by position, pairing the i-th prop view found with the i-th logic
        // prop of the new segment. Open props replay their Start animation.
        for(int i=0;i<editList.Count;i++)
        {
            editList[i].isOpen = logicList[i].isOpen;
            if(editList[i].isOpen)
            {
                editList[i].transform.GetComponentInChildren<Animator>().SetTrigger("Start");
            }
            
        }
        // Updated before rebinding so the MapViewItem records the offset its objects now sit at.
        mapViewItemNow.offsetLenght = mapLogicItemNow.GetOffsetLength();
        //执行可视模型与PVPProp的绑定关系
        foreach (PropEditModel edit in mapViewItemNow.GetFixtruePropList())
        {
            foreach(PropLogicModel model in logicList)
            {
                if(edit.mapId == model.mapId)
                {
                    model.SetViewModel(edit);  //地图一进来道具流失问题
                    logicList.Remove(model);
                    break;
                }
            }
        }
        // The next move happens when the distance passes this segment's offset, and the extra-node
        // coroutine places nodes up to that same offset.
        mNextMoveDis = mapViewItemNow.offsetLenght;
        PVPViewManager.GetInstance().StartCoroutine(InitMovePropNode(mapLogicItemNow.GetMovePropList()));
        PVPViewManager.GetInstance().StartCoroutine(CreateExrNode());
    }

    /// <summary>
    /// Finds or creates the child of typeObj named by the z bucket, (int)dis / 100. So z 0 to 99
    /// share bucket 0, and z 250 uses bucket 2. The bucket's visibility is then set by
    /// SetActiveSelf with the given flags.
    /// </summary>
    private Transform GetObjParentTranfrom(float dis,GameObject typeObj,bool isEnableSelf,bool isActiveSelf)
    {
        int index = (int)dis / sUnit;
        Transform transformParent = typeObj.transform.Find(index.ToString());
        if (transformParent == null)
        {
            GameObject goNew = new GameObject();
            goNew.Normalize(typeObj.gameObject);
            transformParent = goNew.transform;
            goNew.name = "" + index;
        }
        SetActiveSelf(transformParent.gameObject, isEnableSelf, isActiveSelf);
        return transformParent;
    }
    //重写设置是否启用功能
    public void SetActiveSelf(GameObject go, bool isEnable,bool isActive)
    {
        // Enabling puts the node back at local zero and activates it. Disabling parks it at y
        // 10000 and sets its active state to isActive, so (false, true) keeps it active but out of
        // view. Child Animators are enabled only while the node is enabled.
        if (isEnable)
        {
            go.transform.localPosition = Vector3.zero;
            go.SetActive(true);
        }else
        {
            go.transform.localPosition = new Vector3(0,10000,0);
            if (go.activeSelf != isActive)
            {
                go.SetActive(isActive);
            }
        }
        //调整动画组件是否开启逻辑，来控制Animator回调
        Animator[] animators = go.GetComponentsInChildren<Animator>();
        for (int idx = 0; idx < animators.Length; idx++)
        {
            animators[idx].enabled = isEnable;
        }
    }

    /// <summary>
    /// Runs in arcade mode only. Extra-node distances come from the first value of each bonus
    /// config entry, sorted ascending; past the end of that list, nodes continue at the default
    /// spacing from the last listed distance. With distances 500, 1200 and 2000 and a spacing of
    /// 800, node 3 sits at 2000 + 1 * 800 = 2800 and node 4 at 3600. Placement stops at the first
    /// distance beyond mNextMoveDis, one node per frame.
    /// </summary>
    private IEnumerator CreateExrNode()
    {
        if(PVPMgrProvider.Get().GetMgr().GetPvpRule().IsArcadeModel())
        {
            JSONArray mBonusData = JsonUtility.GetArray((string)ConfigManager.GetInstance().GetValueConfig()["时间加成配置"]);
            List<int> timeIndex = new List<int>();
            for (int i = 0; i < mBonusData.Count; i++)
            {
                JSONArray mcData = mBonusData[i].AsArray;
                timeIndex.Add(mcData[0].AsInt);
            }
            timeIndex.Sort((x, y) => { return x <= y ? -1 : 1; });
            JSONArray defArr = JsonUtility.GetArray((string)ConfigManager.GetInstance().GetValueConfig()["时间加成默认值"]);
            int secSpace = defArr[0].AsInt;
            int secIndex = timeIndex.Count - 1;
            while (true)
            {
                int dis = 0;
                if (this.mArcadeExrIndex < timeIndex.Count)
                {
                    dis = timeIndex[this.mArcadeExrIndex];
                }
                else
                {
                    dis = timeIndex[secIndex] + (this.mArcadeExrIndex - secIndex) * secSpace;
                }
                if (dis > mNextMoveDis)
                    break;
                this.mArcadeExrIndex++;
                CreateExrNode(dis);
                yield return 1;
            }
        }
    }
}
