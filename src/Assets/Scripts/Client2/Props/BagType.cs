/// <summary>Bag item keys, parsed by name.</summary>
public enum BagType {
    /// <summary>
    /// Renaming a member changes the bag key it is parsed from.
    /// </summary>
    none,
    gold,
    gem,
    nameCard,
    weekGold,
    glory,
    car,
    girl,
    ticket,
    rmb,
    matchCount
}
