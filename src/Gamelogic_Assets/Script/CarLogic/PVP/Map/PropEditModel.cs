/*
 * Holds a track prop's view-side state on its GameObject. RefreshConfig fills the display fields
 * and the effect child from the prop config for id. Occupy hides the prop and plays its effect
 * when a car takes it, and ResetOccupy brings it back, optionally after a reborn effect.
 * GetEditNode writes the prop out as a JSON node with its transform, movement fields and collider
 * box, while MapView sets mapId, group, isOpen and InitAniState when it spawns the prop.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class PropEditModel : MonoBehaviour, IPropViewModel
{
    #region
    [Header("重生设定 时间为毫秒（0默认不重生）")]
    public long refreshTime = 0;	//如果已经被占用，则要间隔X毫秒再发送刷新消息
    public int id;      //道具ID
    public string preObjName;
    public int propSpeed = 0;
    #region 以下只是显示
    public string dd = "以下只是显示";
    public string info;
    public int speed;	//line speed
    public float hp = 10;
    public int energy;  //how much energy did item contain
    public int gold;		
    public int hit_hp;
    public int goldenGold;//点金石得到的金币数量
    #endregion
    public bool isBackToInitSpeed;
    public bool isObstacle;
    public GameObject effectObject;
    
    private SimpleJSON.JSONNode mConfig = null;
    private GameObject mRebornEffect;

    [Header("以下选择是否使用初始设定")]
    public bool isGetBoundFromPrefab = true;
    public bool isGetRefreshSettingFromPrefab = true;

    #endregion
    /// <summary>
    /// Set by MapView from the logic model; MoveMapView rebinds views to logic props by this value.
    /// </summary>
    private int mMapId;
    
    #region 移动节点所用的属性
    public int group;
    public string InitAniState;
    public bool isOpen;
    #endregion..
    public int mapId
    {
        get { return mMapId; }
        set { mMapId = value; }
    }
    
    /// <summary>
    /// Skipped while occupied. Otherwise every child is shown, the effect child is hidden, and when
    /// the prop is open the InitAniState trigger fires on the first child Animator.
    /// </summary>
    void Start()
    {
        if (isOccupy)
        {
            return;
        }
        for (int n = 0; n < this.gameObject.transform.childCount; n++)
            this.gameObject.transform.GetChild(n).gameObject.SetActive(true);
        if (effectObject != null)
            effectObject.SetActive(false);
        if (InitAniState != string.Empty && isOpen)
        {
            this.GetComponentInChildren<Animator>().SetTrigger(InitAniState);
        }
    }
    /// <summary>
    /// Set by Occupy and cleared by ResetOccupy. Start checks it so an occupied prop is not shown
    /// again.
    /// </summary>
    private bool isOccupy = false;
    /// <summary>
    /// Without an effect child, the whole object is deactivated. Otherwise all children are hidden
    /// and the effect child is turned back on, since it is one of them. Its sign players are marked
    /// when carId matches the car controller's player id, and the object is deactivated one second
    /// later; that coroutine only starts while the object is active in the hierarchy. Any reborn
    /// effect still pending is destroyed.
    /// </summary>
    public virtual void Occupy(string carId)
    {
        isOccupy = true;
        if (effectObject == null)
        {
            gameObject.SetActive(false);
            return;
        }
        //消失一部分，开启特效
        for (int n = 0; n < this.gameObject.transform.childCount; n++)
            this.gameObject.transform.GetChild(n).gameObject.SetActive(false);
        effectObject.SetActive(true);
        PVPLightSignPlayer[] signs = effectObject.GetComponentsInChildren<PVPLightSignPlayer>();
        foreach (PVPLightSignPlayer sign in signs)
        {
            sign.isMyEffect = carId == PVPViewManager.GetInstance().GetCarController().GetPlayerId();
        }
        if (effectObject != null && this.gameObject.activeInHierarchy)
            StartCoroutine(DelayMiss());
        //重生时销毁
        if(mRebornEffect != null)
        {
            GameObject.Destroy(mRebornEffect);
        }

    }
    IEnumerator DelayDestory()
    {
        yield return new WaitForSeconds(2f);
        GameObject.Destroy(gameObject);
    }
    /// <summary>
    /// When the prop is in sight and its config names a reborn effect, that effect is spawned at
    /// the prop's position under the view manager, and the prop is restored from the effect's
    /// callback. Otherwise the prop is restored at once.
    /// </summary>
    public  virtual void ResetOccupy()
    {
        isOccupy = false;
        bool isRebornEffect = false;
        if(!PVPViewManager.GetInstance().IsOutOfSight(gameObject.transform.position))
        {
            string effectSensor = ConfigManager.GetInstance().GetPropConfig(id)["重生表现"].Value;
            if(!string.IsNullOrEmpty(effectSensor))
            {
                mRebornEffect = Tools.createGameObject("Car/Effect/" + effectSensor);
                mRebornEffect.transform.SetParent(PVPViewManager.GetInstance().gameObject.transform);
                mRebornEffect.transform.position = this.gameObject.transform.position;
                PropRebornCtr ctr = mRebornEffect.GetComponent<PropRebornCtr>();
                ctr.Execute(() =>
                {
                    ResetOccupyAction();
                });
                isRebornEffect = true;
            }
        }
        if(!isRebornEffect)
        {
            ResetOccupyAction();
        }
    }
    /// <summary>
    /// Reactivates the object. With an effect child, all children are shown and the effect is
    /// hidden again, reversing Occupy.
    /// </summary>
    private void ResetOccupyAction()
    {
        gameObject.SetActive(true);
        if (effectObject == null)
        {
            return;
        }
        for (int n = 0; n < this.gameObject.transform.childCount; n++)
            this.gameObject.transform.GetChild(n).gameObject.SetActive(true);
        effectObject.SetActive(false);
    }
    IEnumerator DelayMiss()
    {
        yield return new WaitForSeconds(1f);
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Loads the config for id; when none exists it falls back to id 10010 and stores that id. A
    /// hit_hp above zero marks the prop as an obstacle. effectObject is cleared first and set only
    /// when a child has the name given in the config, so a prop without that child has no effect
    /// and Occupy simply hides it.
    /// </summary>
    public void RefreshConfig()
    {
        if (!ConfigManager.GetInstance().IsInit())
        {
            ConfigManager.GetInstance().Init();
        }
        if (string.IsNullOrEmpty(preObjName))
        {
            preObjName = Tools.NameReset(this.gameObject.name).Trim();
        }

        SimpleJSON.JSONNode cfg = ConfigManager.GetInstance().GetPropConfig(id);
        if(cfg == null)
        {
            id = 10010;
            cfg = ConfigManager.GetInstance().GetPropConfig(id);
        }
        if (cfg != null)
        {
            mConfig = cfg;
            this.info = cfg.ToString();
            this.hp = cfg["生命"].AsFloat;
            this.energy = cfg["能量"].AsInt;
            this.gold = cfg["金币"].AsInt;
            this.hit_hp = cfg["伤害"].AsInt;
            this.isBackToInitSpeed = cfg["回到初始速度"].AsInt > 0;
            this.goldenGold = cfg["点金金币"].AsInt;
            this.isObstacle = hit_hp > 0 ? true : false;
			this.effectObject = null;
            if (cfg["表现Id"] != null)
            {
                string targetId = cfg["表现Id"].Value;
                Transform effectTr = this.gameObject.transform.Find(targetId);
                if (effectTr != null)
                {
                    this.effectObject = effectTr.gameObject;
                }
            }
        }
    }

    public JSONNode GetConfig()
    {
        return mConfig;
    }

    public virtual void SetNewPos(Vector3 newPos)
    {
        this.transform.position = newPos;
    }

    /// <summary>
    /// propId is written as id, and the prop's own config id as type. Position and scale are world
    /// values. The collider array holds center x, y, z followed by size x, y, z. It is read from
    /// the prefab at Prop/ plus preObjName when isGetBoundFromPrefab is set, otherwise from this
    /// object's BoxCollider. refreshTime likewise comes from the prefab when
    /// isGetRefreshSettingFromPrefab is set.
    /// </summary>
    public JSONNode GetEditNode(int propId)
    {
        JSONNode node = new JSONClass();
        if (string.IsNullOrEmpty(preObjName))
        {
            preObjName = Tools.NameReset(this.gameObject.name).Trim();
        }
        node["name"] = new JSONData(preObjName);
        node["id"] = new JSONData(propId);
        //道具数据
        node["type"] = new JSONData(this.id);
        node["p"] = JsonUtility.GetVecJson(this.transform.position);
        node["scale"] = JsonUtility.GetVecJson(this.transform.lossyScale);
        //以下为移动体所有的属性
        node["Group"] = new JSONData(this.gameObject.GetComponent<PropEditModel>().group);
        node["isOpen"] = new JSONData(this.isOpen ? 1 : 0);
        node["speed"] = new JSONData(this.propSpeed);
        node["InitAniState"] = new JSONData(this.InitAniState);
        JSONArray arr = new JSONArray();
        node["collider"] = arr;
        BoxCollider box = this.gameObject.GetComponent<BoxCollider>();
        if(isGetBoundFromPrefab)
        {
            GameObject fab = Resources.Load<GameObject>("Prop/" + preObjName);
            BoxCollider boxFab = fab.GetComponent<BoxCollider>();
            arr[0] = new JSONData(boxFab.center.x);
            arr[1] = new JSONData(boxFab.center.y);
            arr[2] = new JSONData(boxFab.center.z);
            arr[3] = new JSONData(boxFab.size.x);
            arr[4] = new JSONData(boxFab.size.y);
            arr[5] = new JSONData(boxFab.size.z);
        }else
        {
            arr[0] = new JSONData(box.center.x);
            arr[1] = new JSONData(box.center.y);
            arr[2] = new JSONData(box.center.z);
            arr[3] = new JSONData(box.size.x);
            arr[4] = new JSONData(box.size.y);
            arr[5] = new JSONData(box.size.z);
        }
        long refreshShow = this.refreshTime;
        if(isGetRefreshSettingFromPrefab)
        {
            GameObject fab = Resources.Load<GameObject>("Prop/" + preObjName);
            PropEditModel editFab = fab.GetComponent<PropEditModel>();
            refreshShow = editFab.refreshTime;
        }
        node["refreshTime"] = new JSONData(refreshShow);
        return node;
    }
}
/// <summary>
/// Carries only the model_text string; its Start and Update do nothing.
/// </summary>
public class ModuleData : MonoBehaviour
{
    public string model_text = string.Empty;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
