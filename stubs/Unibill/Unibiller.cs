// Stand-in for Unibill (Unibiller, PurchasableItem, UnibillState, UnibillError, Unibill.*): no store is
// reached and nothing is paid. The products given to Initialise (an id and a type each, no price) are listed
// with the price that the stand-in asks, 0, as their label ("0.00"), and a purchase fails on the next frame
// (billing unavailable): no purchase is ever paid.
using System;
using System.Collections.Generic;
using Unibill;
using Unibill.Impl;
using UnityEngine;

namespace Unibill
{
	public enum PurchaseType { Consumable }
	public enum PurchaseFailureReason { BillingUnavailable, UserCancelled }

	public class ProductDefinition
	{
		public ProductDefinition(string id, PurchaseType type) { Id = id; Type = type; }
		public string Id { get; }
		public PurchaseType Type { get; }
	}

	public class PurchaseEvent
	{
		internal PurchaseEvent(PurchasableItem item, string receipt) { PurchasedItem = item; Receipt = receipt; }
		public PurchasableItem PurchasedItem { get; }
		public string Receipt { get; }
	}

	public class PurchaseFailedEvent
	{
		internal PurchaseFailedEvent(PurchasableItem item, PurchaseFailureReason reason) { PurchasedItem = item; Reason = reason; }
		public PurchasableItem PurchasedItem { get; }
		public PurchaseFailureReason Reason { get; }
	}
}

namespace Unibill.Impl
{
	public enum BillingPlatform { UnityEditor, GooglePlay, AppleAppStore }

	// Hands the store's answers to the game on the frame after they were asked for.
	sealed class StandInStoreRunner : MonoBehaviour
	{
		void Update() => Unibiller.DeliverPending();
	}
}

public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS, CRITICAL_ERROR }

public enum UnibillError { BILLER_NOT_READY }

public class PurchasableItem
{
	internal PurchasableItem(string id) { Id = id; }
	public string Id { get; }
	public string LocalId => Id;
	public string name => Id;
	public string localizedPriceString => priceInLocalCurrency.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
	public float priceInLocalCurrency => 0f;
	public string isoCurrencySymbol => "";
}

public static class Unibiller
{
	static readonly List<PurchasableItem> s_Items = new List<PurchasableItem>();
	static readonly List<UnibillError> s_Errors = new List<UnibillError>();
	static readonly Queue<Action> s_Pending = new Queue<Action>();
	static bool s_Ready;

	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
	public static event Action<PurchaseFailedEvent> onPurchaseFailed;

	public static BillingPlatform BillingPlatform =>
		Application.platform == RuntimePlatform.Android ? BillingPlatform.GooglePlay :
		Application.platform == RuntimePlatform.IPhonePlayer ? BillingPlatform.AppleAppStore : BillingPlatform.UnityEditor;

	public static PurchasableItem[] AllPurchasableItems => s_Items.ToArray();
	public static UnibillError[] Errors => s_Errors.ToArray();

	public static void Initialise(List<ProductDefinition> products)
	{
		s_Items.Clear();
		if (products != null)
			foreach (ProductDefinition p in products)
				if (GetPurchasableItemById(p.Id) == null) s_Items.Add(new PurchasableItem(p.Id));
		if (!s_Ready)
		{
			var runner = new GameObject("Unibiller");
			runner.AddComponent<StandInStoreRunner>();
			UnityEngine.Object.DontDestroyOnLoad(runner);
			s_Ready = true;
		}
		onBillerReady?.Invoke(UnibillState.SUCCESS);
	}

	public static PurchasableItem GetPurchasableItemById(string id) => s_Items.Find(i => i.Id == id);

	public static void initiatePurchase(string purchasableId, string developerPayload)
	{
		PurchasableItem item = GetPurchasableItemById(purchasableId);
		if (!s_Ready || item == null)
		{
			if (!s_Ready) s_Errors.Add(UnibillError.BILLER_NOT_READY);
			Debug.LogError("Unibiller: cannot purchase " + purchasableId);
			return;
		}
		// The failure waits for the runner's next Update, so no handler runs inside
		// initiatePurchase; the runner is made once, at the first Initialise, and
		// DontDestroyOnLoad keeps it across scene loads, while the real Unibill asks the store
		// instead.
		s_Pending.Enqueue(() => onPurchaseFailed?.Invoke(new PurchaseFailedEvent(item, PurchaseFailureReason.BillingUnavailable)));
	}

	internal static void DeliverPending()
	{
		while (s_Pending.Count > 0) s_Pending.Dequeue()();
	}
}
