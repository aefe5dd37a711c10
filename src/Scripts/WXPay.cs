/*
 * Launches the native Android payment activity for the WXPay channel and reports its result to
 * Purchase. Pay, subscribed to GamePlatform.payDel, acts only when WXPay is the active channel. It
 * passes the order's gen field to the activity, or shows the server's info text when ret is
 * nonzero. SuccessWX and FailWX end the payment.
 */
using UnityEngine;
using System;
using SimpleJSON;

public class WXPay : MonoBehaviour {
	string mOrderId;

	void Awake() {
		GamePlatform.GetInstance().payDel += Pay;
	}

	public void PrePay(GoodInfo goodInfo) {
		Purchase.GetInstance().StartPay(goodInfo, PayChannel.WXPay);
	}

	public void Pay(JSONNode payJson) {
		mOrderId = payJson["id"];
		if(Purchase.GetInstance().GetPayChannel() == PayChannel.WXPay) {
			if(payJson["ret"].AsInt == 0) {
				mOrderId = payJson["id"];
				string payMsg = payJson["gen"];
				AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");   
				AndroidJavaObject jo = player.GetStatic<AndroidJavaObject> ("currentActivity");
				AndroidJavaClass jc = new AndroidJavaClass("com.rennevan.wx.PayActivity"); 
				jc.CallStatic("startCharge", jo, payMsg);
			}
			else{
				UIPopupWarn.Create(payJson["info"],null);
			}
			Purchase.GetInstance().SetWait(false);
		}
	}
		
	public string GetPackageName() {
		// Asks the native activity for the application name. The literal is returned off Android
		// or when the call throws.
		if(Application.platform == RuntimePlatform.Android) {
			string pkgName = "AR飞车";
			try {
				AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject jo = player.GetStatic<AndroidJavaObject> ("currentActivity");
				AndroidJavaClass jc = new AndroidJavaClass("com.rennevan.wx.PayActivity");
				pkgName = jc.CallStatic<string>("getApplicationName", jo);
			}
			catch(Exception ex) {
				Debug.LogException(ex);
			}
			return pkgName;
		}
		return "AR飞车";
		
	}

	public void SuccessWX(string message) {
		Purchase.GetInstance().EndPay(true);
		
	}

	public void FailWX(string message) {
		Purchase.GetInstance().EndPay(false);
	}
}
