/*
 * Builds the car selection screen and the paint screen for one car. UICarChoose.InitUI wires the
 * buttons. InitPages fills a scroll page list with one page per car id, ordered so the equipped
 * car comes first. Each page change runs SetCarInfo, which rebuilds the name, stats, buttons and
 * large car image. mCarIds and mMaterials are parallel lists indexed by page, so mSelectIndex
 * indexes both. Server replies for choosing or unlocking a car update GameData.jsonBuildData or
 * CarManager, then refresh the page. UICarSkin moves the equipped skin to the first page and sends
 * unlock and equip requests per skin.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 选车界面
/// </summary>
public class UICarChoose : MonoBehaviour
{
    CarAttribute   mCarAttr = null;   // 车数据相关
    ScrollPage     mScrollPage = null;    //滚动条
    UIUserName     mChange = null;        //改名
    Image          mSkillIcon = null;     //技能图标
    UnityEngine.UI.Text       mCarNameText = null; // 名字文本
    UnityEngine.UI.Text       mCarImmuneText = null; // 霸体文本
    Button         mButtonName = null;       //修改按钮
    /// <summary>
    /// Template page; InitPages clones it once per car into mCarContainer.
    /// </summary>
    GameObject     mPreCar3dItem;
    GameObject     mCarContainer;

    GameObject     mButtonDeblock;          // 解锁按钮
    Button         mButtonOk;               // 确定按钮
    GameObject     mButtonIntensify;        // 强化按钮
    Button         mButtonCheck;            // 查看按钮
    GameObject     mButtonBack;             // 返回按钮

    SimpleJSON.JSONArray mGirls = new SimpleJSON.JSONArray();
    SimpleJSON.JSONNode mSkillData = new SimpleJSON.JSONClass();

    int  carNum;

    /// <summary>
    /// Id of the car on the current page, set only by SetCarInfo and sent in the choose, unlock and
    /// rename requests of this screen.
    /// </summary>
    int mCurCarId = 0;   //当前车编号
    /// <summary>
    /// Page index into both mCarIds and mMaterials; InitPages starts it on the equipped car's page.
    /// </summary>
    int mSelectIndex = 0; //当前选中的页数
    /// <summary>
    /// Car ids in page order, so page i shows mCarIds[i].
    /// </summary>
    List<int>  mCarIds = new List<int>();      //按顺序显示的车编号
    /// <summary>
    /// Material id per page, parallel to mCarIds: the owned car's materialId, or mMaterialId for
    /// cars with no Car record.
    /// </summary>
    List<int> mMaterials = new List<int>();
    /// <summary>
    /// Fallback material for cars not owned; nothing in the code shown changes it from 0.
    /// </summary>
    int mMaterialId = 0;
    /// <summary>
    /// When true, InitUI locks the screen to one recommended car.
    /// </summary>
    bool mIsRecommend;

    /// <summary>
    /// Instantiates the prefab through UIManager and initialises it; recommendCar is only looked at
    /// when isRecommend is true.
    /// </summary>
    public static UICarChoose Create(SimpleJSON.JSONNode data = null, int recommendCar = 0 ,bool isRecommend=false)
    {
        UnityEngine.GameObject gameObject = UIManager.GetInstance().CreateUI("UI/UI/UICarChoose");
        UICarChoose chooseCar = gameObject.GetComponent<UICarChoose>();
        chooseCar.InitUI(data, recommendCar ,isRecommend);
        return chooseCar;
    }

    /// <summary>
    /// Wires listeners and labels, fills the pages, then applies either the recommended car or the
    /// selected page.
    /// </summary>
    public void InitUI(SimpleJSON.JSONNode data = null, int recommendCar = 0 ,bool isRecommend=false) {
        mIsRecommend = isRecommend;

        mButtonCheck = Gow.c(gameObject).Find <Button>("Button_Check");
        mButtonCheck.onClick.AddListener(ButtonCheck);

        mButtonName = Gow.c(gameObject).Find <Button>("Button_Name");

        Gow.c(gameObject).Find<Button>("Button_NewGuide").onClick.AddListener(Button_NewGuide);

        Gow.c(gameObject).Find<Button>("Button_CarSkin").onClick.AddListener(Button_CarSkin);

        // The guide button is hidden when BundleManager reports the "newGuide" control flag.
        if(BundleManager.CheckCtrlBundle("newGuide"))
        {
            Gow.c(gameObject).Find("Button_NewGuide").SetActive(false);
        }

        // Regaining focus redraws the current page, so changes made on another screen show up.
        gameObject.GetComponent<UIComponent>().focusDel = OnResumeFocus;

        SimpleJSON.JSONNode skillPanelConfigure = GameData.GetInstance().jsonBuildData.AsObject;
        int carId = skillPanelConfigure["carId"].AsInt;
        int girlType = GirlManager.GetInstance().girlType;
        SimpleJSON.JSONClass skillConfigSelf = (ConfigManager.GetInstance().GetSkillConfig(girlType).AsObject);
        mSkillData = data;
        carNum = ConfigManager.GetInstance().carOpendNum;
        Gow gow = Gow.c(gameObject);

        string language = PlatformMetaData.Instance.language.ToString();
        mCarNameText = gow.Find<Text>("car_name");
        // This name is for the equipped car; SetCarInfo overwrites it with whichever page is
        // selected.
        mCarNameText.text = CarManager.GetInstance().GetCarInfo(carId).GetName(language);

        mCarImmuneText = gow.Find<Text>("car_immune_text");
        mCarImmuneText.text = ConfigManager.GetInstance().GetText("car_immune_" + carId);

        mCarAttr = gow.Find<CarAttribute>("car_attr");

        mButtonDeblock = gow.Find("Button_Deblock");
        mButtonDeblock.GetComponent<Button>().onClick.AddListener(Button_Deblock);

        mButtonIntensify = gow.Find("Button_Intensify");
        mButtonIntensify.GetComponent<Button>().onClick.AddListener(Button_Intensify);

        mButtonOk = Gow.c(gameObject).Find<Button>("Button_OK");
        mButtonOk.onClick.AddListener(Button_Ok);

        mButtonBack = gow.Find("Button_Back");
        mButtonBack.GetComponent<Button>().onClick.AddListener(Button_Back);

        Gow.c(gameObject).Find("Button_CarSkin").GetComponentInChildren<Text>().text = ConfigManager.GetInstance().GetText("Change_Painting");

        // Must run before any SetCarInfo call, because it fills mCarIds and picks mSelectIndex.
        InitPages();

        if(mIsRecommend)
        {
            // Walks the list until recommendCar is found, applying page 0 for each earlier id that
            // does not match. The loop therefore ends on the matching index, or on index 0 if no
            // id matches. Example: ids [7,4,9] with recommendCar 9 apply page 0 twice, then page
            // 2.
            for(int i=0;i< mCarIds.Count;i++)
            {
                if(mCarIds[i]==recommendCar)
                {
                    mSelectIndex = i;
                    SetCarInfo(i);
                    ImageResource.LoadCarSprite(Gow.c(gameObject).Find<Image>("ImageCar"), recommendCar, true, mMaterialId);
                    break;
                }
                else
                {
                    mSelectIndex = 0;
                    SetCarInfo(0);
                    ImageResource.LoadCarSprite(Gow.c(gameObject).Find<Image>("ImageCar"), mCarIds[0], true, mMaterialId);
                }
            }

           
            // In recommend mode the selection bar and guide button are hidden, and the ScrollRect
            // is disabled so the list cannot be dragged.
            Gow.c(gameObject).Find("car_long_select_bar").SetActive(false);
            Gow.c(gameObject).Find("Button_NewGuide").SetActive(false);
            GameObject scroll_page_list = Gow.c(gameObject).Find("car_scroll_page_list");
            scroll_page_list.GetComponent<ScrollRect>().enabled = false;
        }
        else
        {
            // Normal mode shows the page InitPages picked, which is the equipped car's page when
            // it is in the list.
            SetCarInfo(mSelectIndex);
        }
    }

    //添加各种页
    private void InitPages() {
        Gow skillpanel = Gow.c(gameObject);
        mScrollPage = skillpanel.Find<ScrollPage>("car_scroll_page_list");
        mCarContainer = skillpanel.Find("CarContainer");
        mPreCar3dItem = skillpanel.Find("car_page");
        skillpanel.PostPrefab(mPreCar3dItem);

        // Equipped car id, read once here to find its page in the loop below.
        int carId = GameData.GetInstance().jsonBuildData["carId"].AsInt;
        mCarIds.AddRange(ConfigManager.GetInstance().GetCarIds(true));   //获取车的编号
        // Sorts by the config "sort" value in descending order, adding 1000 for the equipped car
        // so it comes first. Example: an equipped car with sort 5 scores 1005 and precedes a car
        // with sort 20; among the rest, sort 20 precedes sort 5.
        mCarIds.Sort((int idX, int idY) =>   //根据sort排序，已拥有的车靠前
        {
            int sortX = ConfigManager.GetInstance().GetCarDef(idX)["sort"].AsInt;
            int sortY = ConfigManager.GetInstance().GetCarDef(idY)["sort"].AsInt;

            int valueX = sortX;
            int valueY = sortY;

            if (idX == GameData.GetInstance().jsonBuildData["carId"].AsInt)
            {
                valueX += 1000;
            }
            if (idY == GameData.GetInstance().jsonBuildData["carId"].AsInt)
            {
                valueY += 1000;
            }

            if (valueY > valueX)
            {
                return 1;
            }
            else if (valueY == valueX)
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }
        );

        // curPage always equals i, since each id gets exactly one page.
        int curPage = 0;
        for (int i = 0; i < mCarIds.Count; i++) {
            int key = mCarIds[i];  //获取车辆编号
            int type = ConfigManager.GetInstance().GetCarTypeById(key);           //车型
            SimpleJSON.JSONNode carInfo = ConfigManager.GetInstance().GetCarConfig(type);
            GameObject carPage = Tools.createGameObjectTr(mPreCar3dItem, mCarContainer);
            carPage.SetActive(true);

            // Every page starts with the mMaterialId sprite, including pages for owned cars.
            ImageResource.LoadCarSprite(Gow.c(carPage).Find<Image>("ImageCar"), key, true, mMaterialId);

            Car carInformation = CarManager.GetInstance().GetCarInfo(key);

            // Remembers the equipped car's page so the scroll list opens on it.
            if (carId == key) {
                mSelectIndex = curPage;
            }
            
            // Entry i must line up with page i; cars without a Car record get the fallback
            // material.
            mMaterials.Add(carInformation == null ? mMaterialId : carInformation.materialId);
            curPage++;
        }
        // OnPageChange is attached only after the start page is set; InitUI applies the car info
        // itself.
        mScrollPage.SetPageIndex(mSelectIndex);
        mScrollPage.OnPageChanged += OnPageChange;
    }
    // 刷新当前车辆 4月30添加
    private void RefreshCar() {
        int carId = GameData.GetInstance().jsonBuildData["carId"].AsInt;
        Car carInformation1 = CarManager.GetInstance().GetCarInfo(mCurCarId);
        if(carInformation1==null)
        {
            return;
        }
        int material = carInformation1.materialId;
        if (material == mMaterials[mSelectIndex])
        {

            return;
        }
        mMaterials[mSelectIndex] = material;
        GameObject carPage = mScrollPage.GetItem(mSelectIndex);   //获取车辆信息      
        ImageResource.LoadCarSprite(Gow.c(carPage).Find<Image>("ImageCar"), mCurCarId, true, material);
        SetCarInfo(mSelectIndex);
    }

    /* 参数 index 是第几页为选中
     * 当index变化时会触发本函数
     * 设置车辆信息 */
    private void SetCarInfo(int index) {
        // index must be a valid page. mCurCarId is updated first because every later lookup here,
        // and later requests, use it.
        mCurCarId = mCarIds[index];  //获取车辆编号
        int carType = ConfigManager.GetInstance().GetCarTypeById(mCurCarId);  // 通过车辆编号获取车的类型
        SimpleJSON.JSONNode carInfo = null; // 获取车的信息      
        Car carinformation = CarManager.GetInstance().GetCarInfo(mCurCarId); // 拿车信息
        // A Car record exists only for owned cars, and its carInfoJson drives the stats.
        if (carinformation != null) {
             carInfo = carinformation.carInfoJson;
        }
        CarProp carProp = null;
        if (carInfo == null) {      //信息为空
            // Not owned: stats come from the level 1 config for the car type, and only the unlock
            // button is shown.
            carProp = new CarProp(ConfigManager.GetInstance().GetCarPropConfig(carType, 1));

            mCarNameText.text = ConfigManager.GetInstance().GetText("car_name_" + mCurCarId.ToString());  

            mButtonIntensify.SetActive(false);
            mButtonOk.gameObject.SetActive(false);
            mButtonDeblock.SetActive(true);
            // unlock_cost is JSON text inside the car config; it is parsed into an object that
            // ConsumableManager draws onto the unlock button.
            SimpleJSON.JSONNode carCostJson = SimpleJSON.JSONNode.Parse((string)ConfigManager.GetInstance().GetCarConfig(carType)["unlock_cost"]);     //解锁所需的价格
            SimpleJSON.JSONClass carCostObj = carCostJson.AsObject;

            ConsumableManager.GetInstance().SetRewardInfo(carCostObj, mButtonDeblock, 1);
        } else              // 信息不为空
        {     
            // Owned: stats come from the car's own data, and the strengthen and OK buttons replace
            // unlock.
            carProp = ConfigManager.GetInstance().GetCarProp(carInfo);
            mCarNameText.text = carinformation.GetName(PlatformMetaData.Instance.language.ToString());

            mButtonIntensify.SetActive(true);
            mButtonOk.gameObject.SetActive(true);
            mButtonDeblock.SetActive(false);
        }

        // 如果是当前选中的车，则会变为 使用中或已解锁
        if (mCurCarId == GameData.GetInstance().jsonBuildData["carId"].AsInt) {
            // The equipped car gets the "button_enter" label and a disabled OK button. Any other
            // page gets "car_button_enter" and can be chosen, though OK stays hidden for cars not
            // owned.
            Gow.c(mButtonOk.gameObject).Find<Text>("word").text = ConfigManager.GetInstance().GetText("button_enter");
            mButtonOk.interactable = false;
        } else {
            Gow.c(mButtonOk.gameObject).Find<Text>("word").text = ConfigManager.GetInstance().GetText("car_button_enter");
            mButtonOk.interactable = true;
        }

        mCarImmuneText.text = ConfigManager.GetInstance().GetText("car_immune_" + mCurCarId.ToString()); // 设置车的霸体文本

        // 刷新车的 材质 和属性
        int material = (carinformation == null ? 0 : carinformation.materialId);

        // Skin bonuses use the page's entry in mMaterials. The large image below uses the owned
        // materialId, or 0 when the car is not owned.
        CarSkinProp carSkinProp = CarManager.GetInstance().GetCarSkinProp(mCurCarId, mMaterials[index]);
        mCarAttr.RefreshAttrs(carProp, carSkinProp); // 刷新车的属性

        // 加载车的动态材质
        ImageResource.LoadCarSprite(Gow.c(gameObject).Find<Image>("ImageCar"), mCurCarId, true, material);
    }

    /// <summary>
    /// ScrollPage callback that keeps mSelectIndex in step with the visible page before rebuilding
    /// it.
    /// </summary>
    private void OnPageChange(int selectPage) {
        mSelectIndex = selectPage;
        SetCarInfo(selectPage);
    }

    /// <summary>
    /// Opens the car shop and closes this screen.
    /// </summary>
    private void UnLockCar() {
        UIShop.CreateShop(ShopType.car);
        GameObject.Destroy(this.gameObject);
    }

    private void OnResumeFocus() {
        SetCarInfo(mSelectIndex);
    }

    /// <summary>
    /// Asks the server to equip mCurCarId; GetChooseCar handles the reply.
    /// </summary>
    private void SendChooseCar() {
        string operateId = "car_select";
        SimpleJSON.JSONNode param = new SimpleJSON.JSONClass();

        param["carId"] = mCurCarId.ToString();

        NetManager.GetInstance().Send(operateId, param, GetChooseCar);
    }
    //选择车回调
    public void GetChooseCar(SimpleJSON.JSONNode data) {
        // A non-zero ret is dropped without a message, leaving local state unchanged.
        if (data["ret"].AsInt != 0) {
            return;
        }
        // Local build data changes only after success. The id is stored as a string, and the other
        // readers in this file use AsInt on it.
        GameData.GetInstance().jsonBuildData["carId"] = mCurCarId.ToString();
        mButtonOk.interactable = false;
        UIPopupInfo.Create(ConfigManager.GetInstance().GetText("info_already_up"));
    }
    //解锁车辆发送
    private void SendUnLockCar() {
        string operateId = "car_unlock";
        SimpleJSON.JSONNode param = new SimpleJSON.JSONClass();

        param["carId"] = mCurCarId.ToString();

        NetManager.GetInstance().Send(operateId, param, GetUnLockCar);
    }

    //解锁车辆接收
    public void GetUnLockCar(SimpleJSON.JSONNode data) {
        // On success the returned car is stored in CarManager and the current page is rebuilt,
        // switching it from unlock to OK; otherwise the server's info text is shown.
        if (data["ret"].AsInt == 0) {
            CarManager.GetInstance().AddOrRefreshCar(data["car"]);
            SetCarInfo(mSelectIndex);
        } else {
            UIPopupWarn.Create((string)data["info"]);
        }
    }
    //加车名操作
    private void SendChangeName() {
        // Needs mChange, which Button_Name sets; the new name comes from mChange.mNewName, and
        // mChange.EditUserNameBack handles the reply.
        string operateId = "edit_carName";
        SimpleJSON.JSONClass param = new SimpleJSON.JSONClass();
        param["carName"] = mChange.mNewName;
        param["carId"] = new SimpleJSON.JSONData(mCurCarId);
        NetManager.GetInstance().Send(operateId, param, mChange.EditUserNameBack);
    }

    // 返回按钮
    public void Button_Back()
    {
        Destroy(this.gameObject);
    }

    // 查看按钮
    private void ButtonCheck()
    {
        // Shows the demo view for the current car and closes this screen.
        UIShowDemo.Create(mCurCarId);
        Destroy(this.gameObject);
    }

    // 确定按钮
    public void Button_Ok()
    {

        // The click only arrives while OK is interactable, which SetCarInfo allows for owned cars
        // other than the equipped one.
        SendChooseCar();
    }

    //解锁按钮
    public void Button_Deblock()
    {
        // Buying needs an account. Guests get a warning whose button opens registration.
        if (SessionManager.GetInstance().GetAccount() != null)
        {
            // With the "buyCar" control flag set, the key scan screen opens instead of the shop,
            // and this screen stays open.
            if (BundleManager.CheckCtrlBundle("buyCar"))
            {
                UIScanKeyNew.Create();
                return;
            }
       
            UnLockCar();
            Destroy(this.gameObject);
           
            //解锁
        }
        else {
           
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("buy_car_Tips"), () =>
            {
                //注册账号
                UIregister.Create();
            }, ConfigManager.GetInstance().GetText("buy_car_button"));
        }
    }

    // 强化按
    public void Button_Intensify()
    {
        // Opens the strengthen screen for the current car and closes this one.
        UIIntensify.Create(mCurCarId);
        Destroy(this.gameObject);
    }
    //改名按钮
    public void Button_Name() {
        // Keeps the name dialog so SendChangeName can read the new name and pass the dialog's
        // callback.
        mChange = UIUserName.Create(true,SendChangeName,mCurCarId);
    }

    public void Button_NewGuide()
    {
        // Passes this object's name to the guide screen.
        UINewGuide.Create(gameObject.name);
    }

    public void Button_CarSkin()
    {
        
        // Hands over the current car and its page material so the skin screen opens on that skin.
        // This screen is destroyed; UICarSkin.ButtonBack builds a new one.
        UICarSkin.Create(mCurCarId, mMaterials[mSelectIndex]);
        Destroy(gameObject);
    }
}


/// <summary>
/// 车子涂装界面
/// </summary>
public class UICarSkin : MonoBehaviour
{
    Text        mCarName;    // 车涂装的名字
    Button      mUnlockBtn;  // 解锁按钮
    Button      mButtonOk;   // 确认按钮
    Button      mLeftBtn;    // 左按钮
    Button      mRightBtn;   // 右按钮

    int         mCarId;        // 车辆ID
    /// <summary>
    /// Last valid page index, set to mCarSkins.Count - 1 by SetScrollPage.
    /// </summary>
    int         mMaxIndex;
    CarAttribute mCarAtrr;     // 车涂装相关的属性
    ScrollPage    mScrollPage; // 滚动条
    GameObject      mPreCarItem;
    GameObject      mCarContainer;
    GameObject  mCarSkinAdd;   // 车涂装加成的ug

    /// <summary>
    /// Skins available for mCarId; SetScrollPage reorders the list so the equipped skin is first.
    /// </summary>
    List<CarSkinProp>  mCarSkins = new List<CarSkinProp>(); // 车的可用的所有的涂装
    /// <summary>
    /// Material id per page, parallel to mCarSkins after the reorder.
    /// </summary>
    List<int>          mMaterialsList = new List<int>();
    /// <summary>
    /// Current page index into mCarSkins and mMaterialsList.
    /// </summary>
    int           mSelectIndex = 0;

    // 创建界面
    public static UICarSkin Create(int carId, int material = 0)
    {
        // material selects the starting page; SetScrollPage matches it against each skin's
        // material id.
        GameObject gameObj = UIManager.GetInstance().CreateUI("UI/UICarSkin");
        UICarSkin uiSkin = gameObj.GetComponent<UICarSkin>();
        uiSkin.Init(carId, material);
        return uiSkin;
    }

    // 初始化ui信息
    void Init(int carId, int material)
    {
        mCarId = carId;
        // 获得改车辆能使用的全部的涂装
        mCarSkins = CarManager.GetInstance().GetCarSkins(carId);
        mScrollPage = Gow.c(gameObject).Find<ScrollPage>("car_scroll_page_list");
        mLeftBtn = Gow.c(gameObject).Find<Button>("left");
        mRightBtn = Gow.c(gameObject).Find<Button>("right");
        mLeftBtn.onClick.AddListener(LeftOne);
        mRightBtn.onClick.AddListener(RightOne);
        Gow.c(gameObject).Find<Button>("Button_Back").onClick.AddListener(ButtonBack);
        mUnlockBtn = Gow.c(gameObject).Find<Button>("Button_unlock");
        mUnlockBtn.onClick.AddListener(ButtonLock);
        mButtonOk = Gow.c(gameObject).Find<Button>("Button_OK");
        mButtonOk.onClick.AddListener(ButtonOk);
        GameObject nameBar = Gow.c(gameObject).Find("Name");

        mUnlockBtn.GetComponentInChildren<Text>().text = ConfigManager.GetInstance().GetText("unlock_skin");
        Gow.c(nameBar).Find<Text>("txt").text = ConfigManager.GetInstance().GetText("use_skin");

        mCarName = Gow.c(nameBar).Find<Text>("word");
        mCarAtrr = Gow.c(gameObject).Find<CarAttribute>("skillLevel");

        // IsHaveAttribute shows or hides this label depending on whether the skin gives any bonus.
        mCarSkinAdd = Gow.c(nameBar).Find("txt");
        SetScrollPage(material);
    }

    // 设置滚动条
    void SetScrollPage(int material)
    {
        Gow gow = Gow.c(gameObject);
        mScrollPage = gow.Find<ScrollPage>("car_scroll_page_list");
        mCarContainer = gow.Find("CarContainer");
        mPreCarItem = gow.Find("car_page");
        gow.PostPrefab(mPreCarItem);

        // 将当前车涂装放在第一个位置
        Car carInformation = CarManager.GetInstance().GetCarInfo(mCarId);
        // A car not owned counts as material 0.
        int carMaterail = (carInformation == null ? 0 : carInformation.materialId);
        int carMaterailPosition = 0;
        // Finds the index of the equipped material, and the swap below moves it to page 0.
        // Example: materials [3,0,5] with 5 equipped give position 2 and the order [5,0,3].
        foreach (CarSkinProp skinProp in mCarSkins) 
        {
            if (carMaterail == skinProp.GetMaterailId()) 
            {
                break;
            }
            carMaterailPosition ++;
        }
        CarSkinProp skinPropTemp = mCarSkins[carMaterailPosition];
        mCarSkins[carMaterailPosition] = mCarSkins[0];
        mCarSkins[0] = skinPropTemp;

        int pager = 0;
        foreach (CarSkinProp skinProp in mCarSkins) 
        {
            GameObject carPage = Tools.createGameObjectTr(mPreCarItem, mCarContainer);
            carPage.SetActive(true);

            Image carImage = Gow.c(carPage).Find<Image>("ImageCar");
            ImageResource.LoadCarSprite(carImage, skinProp.GetCarId(), true, skinProp.GetMaterailId());

            // The page whose material equals the requested one becomes selected and is shown at
            // once. If none matches, mSelectIndex stays 0 and SetCarSkin is not called here.
            if (material == skinProp.GetMaterailId()) 
            {
                mSelectIndex = pager;
                SetCarSkin(material);
            }

            // Filled in page order, so mMaterialsList[i] is page i's material.
            mMaterialsList.Add(skinProp.GetMaterailId());
            pager ++;
        }

        // Example: three skins give pages 0..2 and mMaxIndex 2.
        mMaxIndex = pager - 1;
        mScrollPage.SetPageIndex(mSelectIndex);
        SetLeftRightBtn(mSelectIndex);
        // The handler is attached after the start page and arrows are set.
        mScrollPage.OnPageChanged += OnPageChange;
    }

    // 设置车涂装
    void SetCarSkin(int material)
    {
        // Relies on mSelectIndex already pointing at the page for material.
        CarSkinProp carSkinProp = mCarSkins[mSelectIndex];

        IsHaveAttribute(carSkinProp);           //判断是否用加成

        SetCarAtrr(mCarId, carSkinProp.GetJson());
       
        mCarName.text = carSkinProp.GetName(PlatformMetaData.Instance.language.ToString());

        Car carInformation = CarManager.GetInstance().GetCarInfo(mCarId);
        int carMaterail = (carInformation == null ? 0 : carInformation.materialId);

        // Checks run in this order: equipped skin, then car not owned, then owned skin versus a
        // skin still to buy. For a car not owned carMaterail is 0, so material 0 lands here with
        // OK shown but disabled.
        if (material == carMaterail)      //如果选中的 皮肤是已经选中的 确定按钮不可用
        {
            
            ButtonSetActive(true, false);
            mButtonOk.interactable = false;
            return;
        }

        // Without the car every other skin shows its cost, and ButtonLock then offers the car shop
        // instead.
        if (carInformation == null)  // 如果是未拥有的车
        {
            SkinCost(carSkinProp);
            return;
        }

        // If this owned car already has the skin, it can be equipped with OK.
        if (CarManager.GetInstance().GetCarInfo(mCarId).HaveCarSkin(material)) // 如果是已拥有车的未激活的涂装
        {    
            ButtonSetActive(true, false); 
            mButtonOk.interactable = true;
        }
        else 
        {
            SkinCost(carSkinProp);  
        }
    }

    //判断是否有加成
    void IsHaveAttribute(CarSkinProp carSkinProp)
    {
        // The bonus label shows only when at least one of the five bonus values is non-zero.
        if(carSkinProp.GetMaxSpeed()!=0 || carSkinProp.GetHp()!=0 || carSkinProp.GetSp()!=0 || carSkinProp.GetGold()!=0 || carSkinProp.GetAddSpeed()!=0)
        {
            mCarSkinAdd.SetActive(true);
        }
        else
        {
            mCarSkinAdd.SetActive(false);
        }
    }

    // 设置解锁消费
    void SkinCost(CarSkinProp carSkinProp)
    {
        ButtonSetActive(false, true);
        // The skin cost is stored as JSON text and parsed into an object for the unlock button.
        SimpleJSON.JSONClass carCostJson = SimpleJSON.JSONNode.Parse((string)carSkinProp.GetCost()).AsObject;
        ConsumableManager.GetInstance().SetRewardInfo(carCostJson, mUnlockBtn.gameObject, 1);   //消耗数
    }

    // 设置相关按钮的状态
    void ButtonSetActive(bool okBtn, bool unlockBtn)
    {
        // Callers in this file always pass one true and one false, so exactly one of OK and unlock
        // is visible.
        mButtonOk.gameObject.SetActive(okBtn);
        mUnlockBtn.gameObject.SetActive(unlockBtn);
    }

    // 设置车的相关的属性
    void SetCarAtrr(int carId, SimpleJSON.JSONNode data)
    {
        SimpleJSON.JSONNode carInfo = null; // 获取车的信息 
        CarProp carProp = null;

        // Uses the same stat source as UICarChoose.SetCarInfo: level 1 config for a car not owned,
        // otherwise the car's own data. RefreshSkinAttrs adds the skin JSON on top.
        int carType = ConfigManager.GetInstance().GetCarTypeById(carId);
        Car carInformation = CarManager.GetInstance().GetCarInfo(carId); // 拿车信息
        if (carInformation != null)
        {
            carInfo = carInformation.carInfoJson;
        }
        if (carInfo == null)
        {      //信息为空
            carProp = new CarProp(ConfigManager.GetInstance().GetCarPropConfig(carType, 1));
        }
        else              // 信息不为空
        {
            carProp = ConfigManager.GetInstance().GetCarProp(carInfo);
        }

        mCarAtrr.RefreshSkinAttrs(carProp, data); // 刷新车的属性
    }

    // 滚动条翻动到下一页触发的事件
    private void OnPageChange(int selectPage)
    {
        // Arrows are updated and mSelectIndex is set before SetCarSkin, which reads mSelectIndex.
        SetLeftRightBtn(selectPage);
        mSelectIndex = selectPage;
        SetCarSkin(mMaterialsList[mSelectIndex]);
    }

    void SetLeftRightBtn(int selectPage)
    {
        mLeftBtn.gameObject.SetActive(true);
        mRightBtn.gameObject.SetActive(true);
        // With a single skin, index 0 is also the last index, so both arrows hide.
        if (mMaxIndex == selectPage)
        {
            mRightBtn.gameObject.SetActive(false);
        }
        if (selectPage == 0)
        {
            mLeftBtn.gameObject.SetActive(false);
        }
    }

    void LeftOne()
    {
        // The left arrow is hidden on page 0, which keeps the index from going below 0.
        mSelectIndex--;
        mScrollPage.SetPageIndex(mSelectIndex);
    }

    void RightOne()
    {
        // The right arrow is hidden on mMaxIndex, which keeps the index within the page count.
        mSelectIndex++;
        mScrollPage.SetPageIndex(mSelectIndex);
    }

    // 返回
    void ButtonBack()
    {
        // Returns to a new car selection screen in normal mode.
        Destroy(gameObject);
        UICarChoose.Create();
    }

    // 确认 回馈
    void ButtonOk()
    {
        // Equips the selected page's material; GetCarChange handles the reply.
        string operateId = "car_change_material";
        SimpleJSON.JSONNode param = new SimpleJSON.JSONClass();

        param["carId"] = mCarId.ToString();
        param["carMaterial"] = mMaterialsList[mSelectIndex].ToString();
        NetManager.GetInstance().Send(operateId, param, GetCarChange);
    }

    void ButtonLock() 
    {
        // 解锁
        // 判断钱够不够
        CarSkinProp skinProp = CarManager.GetInstance().GetCarSkinProp(mCarId, mMaterialsList[mSelectIndex]);
        SimpleJSON.JSONClass skinCost = SimpleJSON.JSONNode.Parse((string)skinProp.GetCost()).AsObject;

        // If the car is not owned, the confirmation offers the car shop rather than the skin.
        if (CarManager.GetInstance().GetCarInfo(mCarId) == null) 
        {
            UIPopupIf.Create(ConfigManager.GetInstance().GetText("no_car"), BuyCar);
            return;
        }

        // CheckBag compares the cost with the player's bag, and missing funds stop here with a
        // message.
        if (!GameData.GetInstance().CheckBag(skinCost)) 
        {
            UIPopupInfo.Create(ConfigManager.GetInstance().GetText("no_money"));
            return;
        }
        // The first key of the cost object names the currency, and only that key goes into the
        // prompt. Example: cost {"K":"200"} gives the "delock_1" text, then "200", then the text
        // for "K".
        string moneyType = skinCost.GetKey(0);
        
        string popupString = string.Format("{0}{1}{2}", ConfigManager.GetInstance().GetText("delock_1"),
            int.Parse(skinCost[moneyType]).ToString(),
            ConfigManager.GetInstance().GetText(skinCost.GetKey(0)));
        UIPopupIf.Create(popupString, SendCarSkin);
    }

    void BuyCar() 
    {
        UIShop.CreateShop(ShopType.car);
    }

    void SendCarSkin() 
    {
        // Skin unlock request; GetCarSkin handles the reply.
        string operateId = "car_skin_unlock";
        SimpleJSON.JSONNode param = new SimpleJSON.JSONClass();

        param["carId"] = mCarId.ToString();
        param["carMaterial"] = mMaterialsList[mSelectIndex].ToString();
        NetManager.GetInstance().Send(operateId, param, GetCarSkin);
    }

    void GetCarSkin(SimpleJSON.JSONNode data) 
    {
        if (data["ret"].AsInt == 0) 
        {
            // Records the new skin locally using the ids from the reply, then equips it at once
            // through ButtonOk.
            CarManager.GetInstance().GetCarInfo(mCarId).
                AddCarSkin(data["carSkin"]["carId"].AsInt,data["carSkin"]["carMaterial"].AsInt);
            ButtonOk();
        }
        else if (data["ret"].AsInt > 0) 
        {
            // Positive ret codes map to the texts "net_<ret>"; a negative ret shows nothing.
            string ret = "net_" + (string)data["ret"];
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText(ret));
        }
    }

    void GetCarChange(SimpleJSON.JSONNode data) 
    {
        if (data["ret"].AsInt == 0) 
        {
            UIPopupInfo.Create(ConfigManager.GetInstance().GetText("net_success"));
            // Stores the equipped material, then SetCarSkin redraws. Because the page now matches
            // the car's material, OK becomes disabled.
            CarManager.GetInstance().GetCarInfo(mCarId).ChangeCarSkin(data["carMaterial"].AsInt);
            SetCarSkin(data["carMaterial"].AsInt);
        }
    }
}
