/*
 * Hands an order to a native Android payment activity for the AliPay channel and reports
 * completion to Purchase. Pay is subscribed to GamePlatform.payDel, so it receives every order
 * Purchase.GetPay forwards, but it acts only when AliPay is the active channel.
 */
using UnityEngine;
using SimpleJSON;

public class AliPay : MonoBehaviour {
	string mOrderId;

	void Awake() {
		GamePlatform.GetInstance().payDel += Pay;
	}

	public void PrePay(GoodInfo goodInfo) {
		Purchase.GetInstance().StartPay(goodInfo, PayChannel.AliPay);
	}

	public void Pay(JSONNode payJson) {
		mOrderId = payJson["id"];
		if(Purchase.GetInstance().GetPayChannel() == PayChannel.AliPay) {
			if(payJson["ret"].AsInt == 0) {
				mOrderId = payJson["id"];
				string payMsg = payJson["message"] + "&sign=" + payJson["sign"];
				AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");   
				AndroidJavaObject jo = player.GetStatic<AndroidJavaObject> ("currentActivity");
				AndroidJavaClass jc = new AndroidJavaClass("com.rennevan.alipay.PayDemoActivity"); 
				jc.CallStatic("startCharge", jo, payMsg);
			}
			// Closes the wait overlay even when ret is nonzero.
			Purchase.GetInstance().SetWait(false);
		}
	}

	public void SuccessAli(string message) {
		Purchase.GetInstance().EndPay(true);
	}
}
