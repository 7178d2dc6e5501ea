// Stand-in for the TalkingData game analytics SDK (TalkingDataGA, TDGAAccount, TDGAItem, TDGAMission,
// TDGAVirtualCurrency, AccountType): nothing is sent; every call is recorded in TalkingDataGA.Recorded
// as "Name arg1 arg2 ...".
using System.Collections.Generic;
using System.Linq;

public enum AccountType { ANONYMOUS, TYPE1 }

public static class TalkingDataGA
{
	public static readonly List<string> Recorded = new List<string>();

	/// <summary>
	/// Each argument is written with ToString, null as "null", and a string-keyed dictionary as its
	/// pairs in braces, so OnEvent("buy", {gold=5}) records "OnEvent buy {gold=5}"; the real SDK
	/// sends events to its service and keeps no such list.
	/// </summary>
	internal static void Record(string name, params object[] args) =>
		Recorded.Add(string.Join(" ", new[] { name }.Concat(args.Select(a => a is IDictionary<string, object> d
			? "{" + string.Join(",", d.Select(kv => kv.Key + "=" + kv.Value)) + "}" : a?.ToString() ?? "null"))));

	public static void OnStart(string appId, string channelId) => Record("OnStart", appId, channelId);
	public static void OnEnd() => Record("OnEnd");
	public static void OnEvent(string actionId, Dictionary<string, object> parameters) => Record("OnEvent", actionId, parameters);
}

public class TDGAAccount
{
	readonly string m_AccountId;
	TDGAAccount(string accountId) { m_AccountId = accountId; }

	public static TDGAAccount SetAccount(string accountId) { TalkingDataGA.Record("SetAccount", accountId); return new TDGAAccount(accountId); }
	public void SetAccountType(AccountType type) => TalkingDataGA.Record("SetAccountType", m_AccountId, type);
	public void SetAccountName(string accountName) => TalkingDataGA.Record("SetAccountName", m_AccountId, accountName);
	public void SetGameServer(string gameServer) => TalkingDataGA.Record("SetGameServer", m_AccountId, gameServer);
	public void SetLevel(int level) => TalkingDataGA.Record("SetLevel", m_AccountId, level);
}

public static class TDGAVirtualCurrency
{
	public static void OnChargeRequest(string orderId, string iapId, double currencyAmount, string currencyType, double virtualCurrencyAmount, string paymentType) =>
		TalkingDataGA.Record("OnChargeRequest", orderId, iapId, currencyAmount, currencyType, virtualCurrencyAmount, paymentType);
	public static void OnChargeSuccess(string orderId) => TalkingDataGA.Record("OnChargeSuccess", orderId);
	public static void OnReward(double virtualCurrencyAmount, string reason) => TalkingDataGA.Record("OnReward", virtualCurrencyAmount, reason);
}

public static class TDGAItem
{
	public static void OnPurchase(string item, int itemNumber, double priceInVirtualCurrency) => TalkingDataGA.Record("OnPurchase", item, itemNumber, priceInVirtualCurrency);
	public static void OnUse(string item, int itemNumber) => TalkingDataGA.Record("OnUse", item, itemNumber);
}

public static class TDGAMission
{
	public static void OnBegin(string missionId) => TalkingDataGA.Record("OnBegin", missionId);
	public static void OnCompleted(string missionId) => TalkingDataGA.Record("OnCompleted", missionId);
	public static void OnFailed(string missionId, string cause) => TalkingDataGA.Record("OnFailed", missionId, cause);
}
