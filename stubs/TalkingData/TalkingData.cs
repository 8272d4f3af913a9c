// Stand-in for the TalkingData game analytics SDK (TalkingDataGA, TDGAAccount, TDGAItem, TDGAVirtualCurrency): nothing is sent, calls are logged.
using System.Collections.Generic;
using UnityEngine;

public enum AccountType
{
    /// <summary>
    /// Only this one account type is defined here, while the real SDK's enum has more.
    /// </summary>
    TYPE1 = 11,
}

public class TalkingDataGA
{
    public static void OnStart(string appID, string channelId)
    {
        Debug.Log("[TalkingData] start app=" + appID + " channel=" + channelId);
    }

    public static void OnEnd()
    {
        Debug.Log("[TalkingData] end");
    }

    public static void OnEvent(string actionId, Dictionary<string, object> parameters)
    {
        List<string> pairs = new List<string>();
        if (parameters != null)
        {
            foreach (KeyValuePair<string, object> p in parameters)
                pairs.Add(p.Key + "=" + p.Value);
        }
        Debug.Log("[TalkingData] event " + actionId + " {" + string.Join(", ", pairs) + "}");
    }
}

public class TDGAAccount
{
    private string m_accountId;

    public static TDGAAccount SetAccount(string accountId)
    {
        Debug.Log("[TalkingData] account " + accountId);
        TDGAAccount account = new TDGAAccount();
        account.m_accountId = accountId;
        return account;
    }

    public void SetAccountName(string accountName)
    {
        Debug.Log("[TalkingData] account " + m_accountId + " name=" + accountName);
    }

    public void SetAccountType(AccountType type)
    {
        Debug.Log("[TalkingData] account " + m_accountId + " type=" + type);
    }

    public void SetLevel(int level)
    {
        Debug.Log("[TalkingData] account " + m_accountId + " level=" + level);
    }

    public void SetGameServer(string gameServer)
    {
        Debug.Log("[TalkingData] account " + m_accountId + " server=" + gameServer);
    }
}

public class TDGAItem
{
    public static void OnPurchase(string item, int itemNumber, double priceInVirtualCurrency)
    {
        Debug.Log("[TalkingData] purchase " + item + " x" + itemNumber + " price=" + priceInVirtualCurrency);
    }
}

public class TDGAVirtualCurrency
{
    public static void OnReward(double currencyAmount, string reason)
    {
        Debug.Log("[TalkingData] reward " + currencyAmount + " reason=" + reason);
    }
}
