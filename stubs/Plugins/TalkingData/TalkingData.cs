// Stand-in for the TalkingData game analytics SDK (TDGA*), written for this project from the scripts' calls;
// not the real library: an analytics service is not rebuilt, nothing is recorded or sent.
public class TDGAAccount
{
    public static TDGAAccount SetAccount(string accountId) { return new TDGAAccount(); }

    public void SetAccountName(string accountName) { }
}

public static class TDGAItem
{
    public static void OnPurchase(string item, int number, double priceInVirtualCurrency) { }
}

public static class TDGAVirtualCurrency
{
    public static void OnReward(double amount, string reason) { }
}
