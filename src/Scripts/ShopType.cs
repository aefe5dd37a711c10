/// <summary>
/// Three values, gold, gem and car, numbered 0 to 2 in order.
/// </summary>
public enum ShopType {
	gold,
	gem,
	car
}
