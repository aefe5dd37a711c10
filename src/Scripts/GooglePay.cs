/*
 * Sends the selected commodity to a native Android charge helper for the GO channel. PrePay,
 * subscribed to GamePlatform.prePayDel, stores the GoodInfo and asks Purchase for an order. Pay,
 * subscribed to payDel, later packs that GoodInfo and the order id into a JSON string and passes
 * it to the helper.
 */
using UnityEngine;
using SimpleJSON;

public class GooglePay : MonoBehaviour {
	string mOrderId;
	GoodInfo mGoodInfo;

	void Awake() {
		GamePlatform.GetInstance().prePayDel += PrePay;
		GamePlatform.GetInstance().payDel += Pay;
	}

	void Pay(JSONNode payJson) {
		if (payJson != null) {
			mOrderId = payJson["id"];
			Debug.Log("payjson:"+ payJson + "ID:" + mOrderId);
		}
		// Runs for every payDel broadcast without checking the channel, and relies on mGoodInfo
		// having been stored by PrePay.
		Debug.Log("pid:" + mGoodInfo.pid + " fee:" + mGoodInfo.fee + " commodityId:" + mGoodInfo.productName);
		JSONNode chargeData = new JSONClass();
		chargeData["pid"] = new JSONData(mOrderId);
		chargeData["fee"] = new JSONData(mGoodInfo.fee);
		chargeData["CommodityId"] = new JSONData(mGoodInfo.CommodityId);
		chargeData["productName"] = new JSONData(mGoodInfo.productName);
		chargeData["diaNum"] = new JSONData(mGoodInfo.diaNum);
		chargeData["awardId"] = new JSONData(mGoodInfo.awardId);
		chargeData["awardNum"] = new JSONData(mGoodInfo.awardNum);
		chargeData["appleId"] = new JSONData(mGoodInfo.pid);
		chargeData["payUrl"] = new JSONData(NetManager.GetInstance().payUrl);
		string chargeDataStr = chargeData.ToString();
		try {
			AndroidJavaClass player = new AndroidJavaClass("com.rennevan.toy.en.racecar.GoogleChargeHelper");  
			AndroidJavaObject obj = player.CallStatic<AndroidJavaObject>("getInstance");
			if (obj != null) {
				obj.Call<string>("startChargeImpl",chargeDataStr);
			}
			else {
				UIPopupWarn.Create("unknow error", null, null);
			}
		} catch {
			UIPopupWarn.Create(ConfigManager.GetInstance().GetText("connection_exception"), null, null);
		}
		// The wait overlay opened by Purchase.GetPay is closed whether or not the native call
		// succeeded.
		Purchase.GetInstance().SetWait(false);
	}

	public void PrePay(GoodInfo goodInfo) {
		mGoodInfo = goodInfo;
		Purchase.GetInstance().StartPay(goodInfo, PayChannel.GO);
	}
}
