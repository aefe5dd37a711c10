/// <summary>
/// Three values, GO, AliPay and WXPay, numbered 0 to 2 in order.
/// </summary>
public enum PayChannel {
	GO,
	AliPay,
	WXPay
}
