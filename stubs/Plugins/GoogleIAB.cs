// Stand-in for the Google in-app billing plug-in (GoogleIAB, GoogleIABManager, GooglePurchase,
// GoogleSkuInfo). Billing is supported and the store lists the "premium" item with a price, but it
// answers unpaid: no purchase goes through and nothing is owned. Only a test's own call to
// AnswerPaidForTest lets a purchase go through or makes the item already owned. Callbacks come on a
// later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePurchase {
	public enum GooglePurchaseState {
		Purchased, Canceled, Refunded
	}

	public string productId;
	public GooglePurchaseState purchaseState;

	public override string ToString() {
		return "purchase " + productId + " " + purchaseState;
	}
}

public class GoogleSkuInfo {
	public string productId;
	public string price;

	public override string ToString() {
		return "item " + productId + " at " + price;
	}
}

public static class GoogleIABManager {
	public static event Action billingSupportedEvent;
#pragma warning disable 414
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
#pragma warning restore 414
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;

	static GoogleIABManager() {
		EngineLoop.Resetting += () => {
			billingSupportedEvent = null;
			billingNotSupportedEvent = null;
			queryInventorySucceededEvent = null;
			queryInventoryFailedEvent = null;
			purchaseSucceededEvent = null;
			purchaseFailedEvent = null;
		};
	}

	internal static void BillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
	internal static void QueryInventorySucceeded(List<GooglePurchase> p, List<GoogleSkuInfo> s) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(p, s); }
	internal static void PurchaseSucceeded(GooglePurchase p) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }
	internal static void PurchaseFailed(string error) { if (purchaseFailedEvent != null) purchaseFailedEvent(error); }
}

public static class GoogleIAB {
	static readonly Dictionary<string, string> prices = new Dictionary<string, string> { { "premium", "$1.99" } };
	static bool paid;
	static bool owned;

	static GoogleIAB() {
		EngineLoop.Resetting += () => {
			paid = false;
			owned = false;
		};
	}

	/// <summary>For tests only: the store takes payment, and with alreadyOwned the item is owned now.</summary>
	public static void AnswerPaidForTest(bool alreadyOwned) {
		paid = true;
		owned = alreadyOwned;
	}

	public static void init(string publicKey) {
		EngineLoop.Later(1, GoogleIABManager.BillingSupported);
	}

	public static void queryInventory(string[] skus) {
		List<GooglePurchase> purchases = new List<GooglePurchase>();
		List<GoogleSkuInfo> items = new List<GoogleSkuInfo>();
		foreach (string sku in skus) {
			if (prices.ContainsKey(sku)) {
				items.Add(new GoogleSkuInfo { productId = sku, price = prices[sku] });
				if (owned) {
					purchases.Add(new GooglePurchase { productId = sku, purchaseState = GooglePurchase.GooglePurchaseState.Purchased });
				}
			}
		}
		EngineLoop.Later(1, () => GoogleIABManager.QueryInventorySucceeded(purchases, items));
	}

	public static void purchaseProduct(string sku) {
		EngineLoop.Later(1, () => {
			if (owned) {
				GoogleIABManager.PurchaseFailed("response 7: Item Already Owned");
			} else if (paid && prices.ContainsKey(sku)) {
				owned = true;
				GoogleIABManager.PurchaseSucceeded(new GooglePurchase { productId = sku, purchaseState = GooglePurchase.GooglePurchaseState.Purchased });
			} else {
				GoogleIABManager.PurchaseFailed("response 1: the billing stand-in takes no payment");
			}
		});
	}
}
