// Stand-in for the TalkingData game analytics SDK (TDGA*), written for this project from the scripts' calls;
// not the real library. Nothing is sent: each call only keeps what it was given, to be read back.
using System.Collections.Generic;

public class TDGAAccount
{
    public static TDGAAccount Current { get; private set; }

    public string AccountId { get; private set; }
    public string AccountName { get; private set; }

    public static TDGAAccount SetAccount(string accountId)
    {
        Current = new TDGAAccount { AccountId = accountId };
        return Current;
    }

    public void SetAccountName(string accountName) { AccountName = accountName; }
}

public static class TDGAItem
{
    // (item, number, price in virtual currency) of each purchase reported.
    public static readonly List<(string item, int number, double price)> Purchases = new List<(string, int, double)>();

    public static void OnPurchase(string item, int number, double priceInVirtualCurrency)
    {
        Purchases.Add((item, number, priceInVirtualCurrency));
    }
}

public static class TDGAVirtualCurrency
{
    // (amount, reason) of each reward reported.
    public static readonly List<(double amount, string reason)> Rewards = new List<(double, string)>();

    public static void OnReward(double amount, string reason) { Rewards.Add((amount, reason)); }
}
