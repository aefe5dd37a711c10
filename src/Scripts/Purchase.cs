/*
 * Runs the server side of a purchase and reacts to its outcome. StartPay records the good and
 * channel and requests an order with get_pay_order. GetPay stores the order id, shows a wait
 * overlay and broadcasts the order through GamePlatform.Pay to the subscribed channel components,
 * which close the overlay. EndPay asks the server to confirm the order with buy_find. The
 * resulting on_msg event reaches GetMsg, which applies the car or gem award. Through SuccessFind
 * it then refreshes the shop and offers to select a newly unlocked car.
 */
using UnityEngine;
using SimpleJSON;

public class Purchase : MonoBehaviour {
	GoodInfo mGoodInfo;
	string mOrderId;
	string mProductName;
	MsgInfo mMsg;
	int unlockCarId;
	GameObject mWaitUI;
	static Purchase sInstance = null;
	const string s_gameId = "4000001";
	bool mStartProcess;
	bool mVerifying;
	int mTryCount;

	ShopType mClickType;
	UIShop mShopInstance;
	PayChannel mPayChannel;

	public GoodInfo GetGoodInfo() {
		return mGoodInfo;
	}

	public void SetGoodInfo(GoodInfo goodInfo) {
		mGoodInfo = goodInfo;
	}

	public void SetUIShop(UIShop instance) {
		mShopInstance = instance;
	}

	public void SetShopType(ShopType type) {
		mClickType = type;
	}

	public PayChannel GetPayChannel() {
		return mPayChannel;
	}

	public string GetOrderId() {
		return mOrderId;
	}

	public void SetOrderId(string orderId) {
		mOrderId = orderId;
	}

	public static Purchase GetInstance() {
		return sInstance;
	}

	public void SetWait(bool isWait) {
		if (isWait) {
			mWaitUI = UIWait.Create(true);
		}
		else {
			Destroy(mWaitUI);
		}
	}

	void Start () {
		// sInstance is set in Start, not Awake, so GetInstance returns null for callers running
		// earlier in the first frame.
		sInstance = this;
		EventNotificationCenter.GetInstance().AddListener<MsgInfo>("on_msg", GetMsg);
	}

	void OnDestroy() {
		EventNotificationCenter.GetInstance().RemoveListener<MsgInfo>("on_msg", GetMsg);
	}

	public void StartPay(GoodInfo goodInfo, PayChannel payChannel) {
		if (mGoodInfo != null) {
			mGoodInfo = null;
		}
        mPayChannel = payChannel;
		mGoodInfo = goodInfo;
		mClickType = mGoodInfo.shopType;
		mProductName = goodInfo.productName;
		// For WXPay the subject and body are prefixed with the application name, so a WXPay
		// component must be on this GameObject.
		if(mPayChannel == PayChannel.WXPay) {
			mProductName = this.gameObject.GetComponent<WXPay>().GetPackageName() +"-" + mProductName;
		}
		JSONNode msgJson = new JSONClass();
		msgJson["gameId"] = s_gameId;
		msgJson["fee"] = goodInfo.fee;
		msgJson["cburl"] = goodInfo.GetPayCallbackUrl();
		msgJson["platform"] = BJUtility.GetPlatformID();
		msgJson["channel"] = new JSONData(payChannel.ToString());
		msgJson["appleId"] = new JSONData(goodInfo.pid);
		msgJson["subject"] = mProductName;
		msgJson["body"] = mProductName;
		NetCommand netCmd = new NetCommand("get_pay_order", msgJson, GetPay);
		netCmd.serverType = 2;
		NetManager.GetInstance().Send(netCmd);
	}
		
	void GetPay(JSONNode data) {
		// A nonzero ret ends the flow silently: no overlay is shown and no channel is called.
		if (data["ret"].AsInt == 0) {
			mOrderId = data["id"];
			SetWait(true);
			GamePlatform.GetInstance().Pay(data);
		}
	}

	public void EndPay(bool isSuccess = true) {
		JSONNode endPayJson = new JSONClass();
		endPayJson["payId"] = mOrderId;
		NetCommand netCmd = new NetCommand("buy_find", endPayJson, null);
		netCmd.isWaitShow = false;
		NetManager.GetInstance().Send(netCmd);
		// On failure the good is dropped; the buy_find query is sent either way.
		if (!isSuccess) {
			UIPopupInfo.Create("pay fail!");
			mGoodInfo = null;
		}
	}

	void GetMsg(MsgInfo msg) {
		mMsg = msg;
		if (mMsg.GetMsgType() == MsgType.buy_car) {
			// unlockCarId is kept for ChooseCar, which runs later from the prompt SuccessFind
			// shows.
			JSONNode award = mMsg.GetMsgData()["award"]["car"].AsObject;
			unlockCarId = award["carId"].AsInt;
			CarManager.GetInstance().AddOrRefreshCar(award);
			UIPopupMsg.Create(msg, SuccessFind);
			
		}
		else if (mMsg.GetMsgType() == MsgType.inapp_recharge) {
			UIPopupMsg.Create(msg, SuccessFind);
			GameData.GetInstance().gem = mMsg.GetMsgData()["gem"].AsInt;
			GameData.GetInstance().firstCharge = 1;
		}
	}

	public void SuccessFind() {
		// Prefers the shop that created the good, then the one set with SetUIShop. mClickType came
		// from the good in StartPay or from SetShopType.
		if(mGoodInfo != null&&mGoodInfo.UIShopInstance != null ) {
			mGoodInfo.UIShopInstance.RefreshList(mClickType);
		}
		else if(mShopInstance != null) {
			mShopInstance.RefreshList(mClickType);
		}
		
		mGoodInfo = null;
		BundleManager.BundleCheck();
		if (mClickType == ShopType.car) {
			if (!BundleManager.CheckCtrlBundle("inventCar")) {
				UIPopupWarn.Create(ConfigManager.GetInstance().GetText("tip_Convert_car"), ConvertCar);
			}
			UIPopupIf.Create(ConfigManager.GetInstance().GetText("tip_choose_car"), ChooseCar);
		}
	}

	void ChooseCar() {
		string nodeStr = "car_select";
		JSONNode json = new JSONClass();
		json["carId"] = unlockCarId.ToString();
		NetManager.GetInstance().Send(nodeStr, json, GetChooseCar);
	}

	void ConvertCar() {
		string url = ConfigManager.GetInstance().GetText("url_entity");
		Application.OpenURL(url);
	}

	public void GetChooseCar(JSONNode data) {
		if (data["ret"].AsInt != 0) {
			return;
		}
		GameData.GetInstance().jsonBuildData["carId"] = unlockCarId.ToString();
		UIPopupInfo.Create(ConfigManager.GetInstance().GetText("info_already_up"));
	}
}
