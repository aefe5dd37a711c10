using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
/// <summary>
/// Map select page
/// </summary>
public class UIMapChoose : MonoBehaviour
{
    private GameObject mMapList;
    private GameObject mMapItem;
    /// <summary>
    /// Game type, PVE,PVP
    /// </summary>
    private GameType mGameType;
    public float mListY;
    private float mItemY;


    // Use this for initialization
    void Start()
    {

    }

    void Awake()
    {
        // The item's preferred height is the step used by SetMapListY.
        mItemY=Gow.c(gameObject).Find<LayoutElement>("mapItem").preferredHeight;
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Create UI
    /// </summary>
    public static UIMapChoose Create(GameType gameType)
    {
        GameObject mapChooseUI = UIManager.GetInstance().CreateUI("UI/UIMapChoose");
        UIMapChoose mapChoose = mapChooseUI.GetComponent<UIMapChoose>();
        mapChoose.Init(gameType);
        return mapChoose;
    }
    /// <summary>
    /// Initial
    /// </summary>
    /// <param name="gameType"></param>
    public void Init(GameType gameType)
    {
        this.mGameType = gameType;
        Gow _gow = Gow.c(gameObject);
        _gow.Find<Button>("Button_Back").onClick.AddListener(Return);
        mMapList = Gow.c(gameObject).Find("MapList");
        // Starting y of the list; SetMapListY moves relative to this and then updates it.
        mListY = mMapList.transform.localPosition.y;
        mMapItem = Gow.c(gameObject).Find("mapItem");
        // The template stays inactive so it does not appear as an entry itself.
        mMapItem.SetActive(false);
        InitMapList(gameType);
    }
    /// <summary>
    /// return page
    /// </summary>
    public void Return()
    {
        Destroy(gameObject);
    }
    /// <summary>
    /// InitMapList
    /// </summary>
    /// <param name="gameType"></param>
    private void InitMapList(GameType gameType)
    {
        JSONArray maps =  MapManager.GetInstance().GetMaps(gameType).AsArray;
        for (int i = 0; i < maps.Count; i++)
        {
            MapItem mapItem =MapItem.Create(i,maps, mMapItem, mMapList,mGameType,gameObject, maps[i]);
        }
    }
    /// <summary>
    /// Set map item position
    /// </summary>
    /// <param name="num"></param>
    public void SetMapListY(int num)
    {
        // Moves the list by num item heights, e.g. height 120 and num 2 raise it by 240; num can
        // be negative to move it back down.
        mMapList.transform.localPosition = new Vector3(mMapList.transform.localPosition.x, mListY + (mItemY) * (num), mMapList.transform.localPosition.z);

        mListY = mMapList.transform.localPosition.y;
    }

}
