/*
 * Shows the solo build screen for one map. Create activates the prefab before InitUI runs, so
 * Awake has already cached the buttons and the team list. InitUI stores the map, hides every team
 * slot and invite button, wires the buttons, and draws the current car, girl and skill once. The
 * screen then redraws on the "game_data_change" event, on focus and on enable, each time reading
 * GameData's build data and the current girl type. The start and adjust buttons open further
 * screens for the stored map with the pvp_1v4 game type and leave this one open.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using BundleFramework;
using SimpleJSON;

public class UIBuildSolo : MonoBehaviour
{
    Transform teamInfo;
    int mMapSelect;
    #region ui
    Button mButtonteam1;
    Button mButtonteam2;
    Button mButtonteam3;
    Button mButtonBcak;
    Button mButtonstart;
    Button mButtonAdjustment;
    Button mMapEntrance;
    #endregion

    public static UIBuildSolo Create(int map)
    {
        GameObject uiObj = UIManager.GetInstance().CreateUI("UI/UISoloBuild/UIBuildSolo");
        uiObj.SetActive(true);
        UIBuildSolo uiBuildSolo = uiObj.GetComponent<UIBuildSolo>();
        uiBuildSolo.InitUI(map);

        return uiBuildSolo;
    }
    void Awake()
    {
        teamInfo = Gow.c(gameObject).Find<Transform>("teamList");
        mButtonteam1 = Gow.c(gameObject).Find<Button>("1invite");
        mButtonteam2 = Gow.c(gameObject).Find<Button>("2invite");
        mButtonteam3 = Gow.c(gameObject).Find<Button>("3invite");
        mButtonBcak = Gow.c(gameObject).Find<Button>("Button_Back");
        mButtonstart = Gow.c(gameObject).Find<Button>("Button_Start");
        mButtonAdjustment = Gow.c(gameObject).Find<Button>("Button_Adjustment");
        Gow.c(gameObject).Find<Text>("userName").text = GameData.GetInstance().userName;
		IsDubugModel ();
    }
    void SetMapList(int mapId)
    {
        mMapSelect = mapId;
    }
	// Use this for initialization
	void Start ()
	{
        
	}

	/// <summary>
	/// Outside debug mode the whole team list is hidden, not just the slot contents that InitUI
	/// hides.
	/// </summary>
	void IsDubugModel()
	{
		if (PlatformMetaData.Instance.isDebugMode == false)
		{
			teamInfo.gameObject.SetActive (false);
		}
	}

    void OnDestroy()
    {
        // Removes the listener that InitUI added, so the event no longer reaches this destroyed
        // panel.
        EventNotificationCenter.GetInstance().RemoveListener("game_data_change", GameDataRefresh);

    }

    private void InitUI(int map)
    {
        mMapSelect = map;
        // Slots are children named "1", "2" and so on, matched with buttons "1invite", "2invite"
        // and so on; with three children, both sets are hidden for numbers 1 to 3.
        for (int i = 1; i <= teamInfo.childCount; ++i)
        {
            teamInfo.Find(i + "/info").gameObject.SetActive(false);
            Gow.c(gameObject).Find(i + "invite").SetActive(false);
        }
        mButtonstart.gameObject.SetActive(true);
        AddAllListen();

        GameDataRefresh();
        EventNotificationCenter.GetInstance().AddListener("game_data_change", GameDataRefresh);
        gameObject.GetComponent<UIComponent>().focusDel += GameDataRefresh;
    }
    private void GameDataRefresh()
    {
        int carId = GameData.GetInstance().jsonBuildData["carId"].AsInt;
        Car car = CarManager.GetInstance().GetCarInfo(carId);
        ImageResource.LoadCarSprite(Gow.c(gameObject).Find<Image>("imageCar"), car.carId, true, car.materialId);
        GameObject girlHolder = Gow.c(gameObject).Find("GirlHolder");
        // The holder is emptied before loading, so repeated refreshes leave only one girl model.
        BJUtility.PurgeChildren(girlHolder, true, true);
        Gow.c(gameObject).Find<Image>("skillIcon").overrideSprite = ImageResource.LoadSkillSprite(GirlManager.GetInstance().girlType);
        GameObject girlObj = ImageResource.LoadUIGirl(girlHolder, GirlManager.GetInstance().girlType);
    }
    private void AddAllListen()
    {
        mButtonteam1.onClick.AddListener(Button_AddFriend);
        mButtonteam2.onClick.AddListener(Button_AddFriend);
        mButtonteam3.onClick.AddListener(Button_AddFriend);
        mButtonBcak.onClick.AddListener(Button_Back);
        mButtonstart.onClick.AddListener(Button_Start);
        mButtonAdjustment.onClick.AddListener(Button_Build);
    }

    #region 按钮事件
    public void Button_Back()
    {
        Destroy(gameObject);
    }
    public void Button_Build()
    {
        UIBuildChoose.Create(mMapSelect, GameType.pvp_1v4);
    }
    public void Button_Start()
    {
        UISoloBuilding.Create(mMapSelect, GameType.pvp_1v4);
    }
    public void Button_Ready()
    {

    }

    public void Button_AddFriend()
    {
        UIFriendInvite.Create(true);
    }

    void OnEnable()
    {
        GameDataRefresh();
    }
    #endregion
}
