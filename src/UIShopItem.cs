/*
 * Fills one shop entry from a commodity config node and handles buying it. InitUI parses the award
 * and cost JSON strings, sets the icon, amounts and localised info, and hides car entries that
 * control flags filter out or that the player already owns. It also scales the icon to its
 * sprite's aspect ratio and hooks the click. Button_Item sends a buy_ request through Send_Choosed
 * for affordable gold, shows a confirmation for cars before ClickBuy, and passes gems straight to
 * platform payment.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;

public class UIShopItem : MonoBehaviour {
    //唯一标识物品的ID  
    private string mCommodityId;  
    private ShopType mItemType;
    private JSONClass mCostNode;
    private JSONNode mCommodityConfig;
	private JSONNode mAward;
	private string mBaseCmd = "buy_";

	private UIShop mShopInstance;

    public static UIShopItem CreateShopItem(JSONNode commodityConfig, ShopType itemType, GameObject itemObj, GameObject parentObj, UIShop instance){
        GameObject shopItemObj = Tools.createGameObjectTr(itemObj, parentObj);
        shopItemObj.SetActive(true);  
        UIShopItem uiShopItem = shopItemObj.GetComponent<UIShopItem>();
		uiShopItem.InitUI(commodityConfig, itemType, instance);
		return uiShopItem;
    }

    public void InitUI(JSONNode commodityConfig, ShopType itemType, UIShop instance){
		string l = PlatformMetaData.Instance.language.ToString();
    	mShopInstance = instance;
    	mCommodityConfig = commodityConfig;
        mCommodityId = commodityConfig["id"];
        Gow g = Gow.c(gameObject);
        mItemType = itemType;

        // Award and cost are stored as JSON text inside the config, so they are parsed here. Only
        // the first entry of each ([0]) is displayed.
        mAward = (JSONNode.Parse(mCommodityConfig["award"])).AsObject;
        mCostNode = (JSONNode.Parse(mCommodityConfig["cost"])).AsObject;

        g.Find<Image>("fee_icon").sprite = ConsumableManager.GetInstance().GetIcon(mCostNode);
        g.Find<Text>("obj_num").text = mAward[0].Value;
		g.Find<Text>("fee_num").text = mCostNode[0].Value;
		// The key is the language name plus "Info". For example, if the language is "en", the key
		// is "enInfo".
		g.Find<Text>("info").text = mCommodityConfig["" + l + "Info"];
       
		Image icon = g.Find<Image>("icon");

        if(mItemType == ShopType.gold){
          icon.sprite = ImageResource.LoadGoldIconSprite(mCommodityConfig["stage"].AsInt);
        }
        else if(mItemType == ShopType.gem){
          icon.sprite = ImageResource.LoadGemIconSprite(mCommodityConfig["stage"].AsInt);
        }
        else{
          // For cars, the first award value is the car id.
          int carId = mAward[0].AsInt;
		  
	      // is_ctrl decides which car commodities show. With the restoredButton flag set, only
	      // is_ctrl 0 items show; without it, only is_ctrl 1 items. Hidden items return before the
	      // click listener is added.
	      if(BundleManager.CheckCtrlBundle("restoredButton")){
				if(mCommodityConfig["is_ctrl"].AsInt == 1){
				   gameObject.SetActive(false);
				   return;
				}
		  }
		  else{
				if(mCommodityConfig["is_ctrl"].AsInt ==0){
				    gameObject.SetActive(false);
				    return;
				}
		  }

		  if(CarManager.GetInstance().IsContainsCar(carId)){
		  	gameObject.SetActive(false);
		  	return;
		  }


          ImageResource.LoadCarSprite(icon, carId, true);

          g.Find<Text>("obj").text = ConfigManager.GetInstance().GetText("car_name_" + carId);
          // Cars have no quantity, so the count text is blanked.
          g.Find<Text>("obj_num").text = string.Empty;
        }
        //调整大小
        float width = icon.sprite.rect.width;
        float height = icon.sprite.rect.height;
        Vector2 vec2 = icon.GetComponent<RectTransform>().sizeDelta;
        // The sprite's aspect ratio is kept by scaling the shorter side. For example, a 100x200
        // sprite with an 80x80 sizeDelta gives 40x80. Square sprites take the else branch with a
        // ratio of 1.
        if(width < height){
          vec2.x = (vec2.y) * (width/height);
        }
        else{
          vec2.y = (vec2.x) * (height/width);
        }
        icon.GetComponent<RectTransform>().sizeDelta = vec2;

		// All activity badges are switched off first. If activity is nonzero, the child named by
		// that value has its whole subtree switched on; 0 means no badge.
		Gow.c(g.Find("activity")).ActiveAll(false);
		g.Find("activity").SetActive(true);
		if(mCommodityConfig["activity"].AsInt != 0){
			Gow.c(Gow.c(g.Find("activity")).Find(mCommodityConfig["activity"])).ActiveAll(true);
		}

        gameObject.GetComponent<Button>().onClick.AddListener(Button_Item);
    }

//购买物品请求
    private void Send_Choosed(){
    	JSONNode data = new JSONClass();
        data["userId"] = GameData.GetInstance().userId;
        data["id"] = mCommodityId;
	    // The command is "buy_" plus the enum name, for example buy_gold.
	    NetManager.GetInstance().Send(mBaseCmd + mItemType, data, Get_Choosed);
    }
//购买物品请求回包
    public void Get_Choosed(JSONNode data){
        // ret 0 shows a success popup and a positive ret is passed to the warning popup; a
        // negative ret shows nothing.
        if(data["ret"].AsInt == 0){
    	  UIPopupInfo.Create(ConfigManager.GetInstance().GetText("net_success"));
        }else if(data["ret"].AsInt > 0){
          UIPopupWarn.Create(data["ret"], null, null);
        }
    }

    public void Button_Item(){
    	if(mItemType == ShopType.gold){
    		// The confirmation appears only if CheckBag accepts the cost node. It names the cost
    		// amount, the currency from the cost's first key, the award amount and the type, and
    		// its OK action calls Send_Choosed.
    		if(GameData.GetInstance().CheckBag(mCostNode)){
	    		UIPopupWarn.Create(ConfigManager.GetInstance().GetText("warn_is_buy") + " " + mCostNode[0].Value + " " + ConfigManager.GetInstance().GetText(mCostNode.AsObject.GetKey(0)) + " " + ConfigManager.GetInstance().GetText("purch") + " " + mAward[0].Value + " " + ConfigManager.GetInstance().GetText(mItemType.ToString()) + "?",
	    		 Send_Choosed, null);
    		}
		    else{
				UIPopupInfo.Create(ConfigManager.GetInstance().GetText("warn_money_deficit"));
		    }
    	}
    	else if(mItemType == ShopType.car){
    		// The message key is the language name plus "Msg", and the "Buy" action leads to
    		// ClickBuy.
    		UIPopupWarn.Create(mCommodityConfig[PlatformMetaData.Instance.language.ToString() + "Msg"], ClickBuy, "Buy");
    	}
    	else{
    		ClickBuy();
    	}
		Debug.Log(mCommodityId);     
    }



	/// <summary>
	/// Wraps the config and the owning shop for the platform's pre-payment step.
	/// </summary>
	private void ClickBuy(){
		GoodInfo goodInfo = new GoodInfo(mCommodityConfig, mShopInstance);
        GamePlatform.GetInstance().PrePay(goodInfo);
	}

}
