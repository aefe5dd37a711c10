/*
 * Builds and drives the shop window. CreateShop instantiates the ShopRoot prefab and InitUI caches
 * the item template and wires the tab, back, restore and link buttons, hiding tabs switched off by
 * bundle control flags. When the UIComponent's post-animation callback fires, PostAnimDel opens
 * the tab chosen at creation. Each tab handler shows its own table and calls RefreshList, which
 * clears the content list and clones one UIShopItem per enabled commodity of that type. The tab
 * handlers rely on mClickType, mList and mButtonRestored, which InitUI sets.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;
using EasyAR;

public class UIShop : MonoBehaviour{
    //添加按钮时需要的Game对象  
    private GameObject mList;  
    //gold对象  
  	private GameObject mGoldItemObj;
  	//gem对象
  	private GameObject mGemItemObj;
  	//车辆对象
  	private GameObject mItemObj;
  	//钻石按钮
  	private Button mButtonGem;
  	//金币按钮
  	private Button mButtonGold;
  	//购车按钮
  	private Button mButtonCar;
  	//返回按钮
 	private Button mButtonBack;
 	//还原按钮
 	private Button mButtonRestored;
 	//当前购买的类型
 	private ShopType mClickType;
  	
    /// <summary>
    /// Static factory that returns a shop already initialised, so it opens on clickType once the
    /// UIComponent's post-animation callback runs.
    /// </summary>
    public static UIShop CreateShop(ShopType clickType){
        GameObject shopObj = UIManager.GetInstance().CreateUI("UI/UIShop/ShopRoot");  
        shopObj.SetActive(true);
        UIShop uiShop = shopObj.GetComponent<UIShop>();
        uiShop.InitUI(clickType);
        return uiShop;
    }

    public void InitUI(ShopType clickType){
    	mClickType = clickType;
    	// mList is the parent that item clones are added under. The template is hidden so it never
    	// shows as a real entry; CreateShopItem activates each copy.
    	mList = Gow.c(this.gameObject).Find("Content");
    	mItemObj = Gow.c(this.gameObject).Find("item");
    	mItemObj.SetActive(false);

    	mButtonGem = Gow.c(this.gameObject).Find<Button>("shopButtonGem");
     	mButtonGem.onClick.AddListener(Button_Gem);

     	mButtonGold = Gow.c(this.gameObject).Find<Button>("shopButtonGold");
     	mButtonGold.onClick.AddListener(Button_Gold);

     	mButtonBack = Gow.c(this.gameObject).Find<Button>("Button_Back");
     	mButtonBack.onClick.AddListener(Button_Back);

     	mButtonCar = Gow.c(this.gameObject).Find<Button>("shopButtonCar");
     	mButtonCar.onClick.AddListener(Button_Car);

     	mButtonRestored = Gow.c(this.gameObject).Find<Button>("Button_Restored");
     	mButtonRestored.onClick.AddListener(Button_Restored);

     	Gow.c(this.gameObject).Find<Text>("restoreword").text = ConfigManager.GetInstance().GetText("restore");

     	// The buyCar and gemButton bundle flags hide the car and gem tab buttons.
     	if(BundleManager.CheckCtrlBundle("buyCar")){    		
			Gow.c(this.gameObject).Find("shopButtonCar").SetActive(false);
     	}
     	if(BundleManager.CheckCtrlBundle("gemButton")){    		
			Gow.c(this.gameObject).Find("shopButtonGem").SetActive(false);
     	}

     	SetCarUrl();
    }

    /// <summary>
    /// The handler is attached here, as soon as the component exists, which is before CreateShop
    /// calls InitUI.
    /// </summary>
    void Awake(){
    	this.gameObject.GetComponent<UIComponent>().postAnimDel += PostAnimDel;
    }

    /// <summary>
    /// Any ShopType other than gold or gem falls through to the car tab.
    /// </summary>
    private void PostAnimDel(){
    	if(mClickType == ShopType.gold){
    		Button_Gold();
    	}
    	else if(mClickType == ShopType.gem){
    		Button_Gem();
    	}
    	else{
    		Button_Car();
    	}
    }

    /// <summary>
    /// The link button is always wired and labelled. It stays visible only if neither the buyCar
    /// nor the inventCar flag is set and at least one configured car id maps to a known car that is
    /// not id 9 and not isEntity. Example: ids [9, 3] with car 3 not an entity makes it visible.
    /// </summary>
    private void SetCarUrl(){
    	Button btnCarUrl = Gow.c(this.gameObject).Find<Button>("Button_Url");
		btnCarUrl.onClick.AddListener(Button_Url);
		Gow.c(btnCarUrl.gameObject).Find<Text>("Text").text = ConfigManager.GetInstance().GetText("button_recevie_entity");
    	if(BundleManager.CheckCtrlBundle("buyCar") || BundleManager.CheckCtrlBundle("inventCar")){
    		btnCarUrl.gameObject.SetActive(false);
    		return;
    	}
    	List<int> carIds = ConfigManager.GetInstance().GetCarIds(true);
    	foreach(int carId in carIds){
    		Car car = CarManager.GetInstance().GetCarInfo(carId);
    		if(car == null || car.carId == 9 || car.isEntity){
    			continue;
    		}
    		else{
				btnCarUrl.gameObject.SetActive(true);
    			return;
    		}
    	}
    	// Reached when the id list is empty or every car was skipped.
    	btnCarUrl.gameObject.SetActive(false);
    }

    public void RefreshList(ShopType clickType){
    	// Clears the previous tab's entries before rebuilding, so switching tabs does not stack
    	// items.
    	BJUtility.PurgeChildren(mList, false, false);
        int commodityNum = ConfigManager.GetInstance().commodityAllNum;
        foreach(JSONNode typeJson in ConfigManager.GetInstance().CommodityPriceMap.Values){
			// The config "type" string must equal the enum name exactly ("gold", "gem" or "car"),
			// and is_true must be 1. Entries appear in the map's value order.
			if(typeJson["type"].Value == clickType.ToString() && typeJson["is_true"].AsInt == 1){
			   UIShopItem.CreateShopItem(typeJson, clickType, mItemObj, mList, this);
			}
        }
    }

    public void Button_Back(){
    	GameObject.Destroy(this.gameObject);
    }

    public void Button_Gem(){
		Gow.c(this.gameObject).Find("tableGem").SetActive(true);
    	Gow.c(this.gameObject).Find("tableGold").SetActive(false);
    	Gow.c(this.gameObject).Find("tableCar").SetActive(false);
		mButtonRestored.gameObject.SetActive(false);
    	RefreshList(ShopType.gem);
    }

    public void Button_Gold(){
    	Gow.c(this.gameObject).Find("tableGem").SetActive(false);
    	Gow.c(this.gameObject).Find("tableGold").SetActive(true);
    	Gow.c(this.gameObject).Find("tableCar").SetActive(false);
    	mButtonRestored.gameObject.SetActive(false);
    	RefreshList(ShopType.gold);
    }

    public void Button_Car(){
		mButtonRestored.gameObject.SetActive(false);
    	Gow.c(this.gameObject).Find("tableGem").SetActive(false);
    	Gow.c(this.gameObject).Find("tableGold").SetActive(false);
    	Gow.c(this.gameObject).Find("tableCar").SetActive(true);
    	if(BundleManager.CheckCtrlBundle("restoredButton")){
    		mButtonRestored.gameObject.SetActive(false);
    	}
    	RefreshList(ShopType.car);
    }

    /// <summary>
    /// Registers this shop and the car shop type with the Purchase singleton.
    /// </summary>
    public void Button_Restored(){
    	Purchase.GetInstance().SetUIShop(this);
    	Purchase.GetInstance().SetShopType(ShopType.car);
    }

    /// <summary>
    /// The target URL comes from the config text key url_entity.
    /// </summary>
    private void Button_Url(){
    	string url = ConfigManager.GetInstance().GetText("url_entity");
    	UnityEngine.Application.OpenURL(url);
    }
}
