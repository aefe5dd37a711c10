/*
 * Answers prePayDel by opening a payment menu for the chosen good.
 */
using UnityEngine;
using SimpleJSON;

public class YMPaySession : MonoBehaviour {
	void Awake() {
		GamePlatform.GetInstance().prePayDel += PrePay;
	}

	public void PrePay(GoodInfo goodInfo) {
		UIPayMenu.CreatePayMenu(goodInfo);
	}
}
