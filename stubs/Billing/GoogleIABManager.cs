// Stand-in for the Prime31 Google billing plugin: GoogleIABManager's static events, raised as the store's answers (a purchase's a second later).
// Every purchase fails as unpaid unless a test sets payForTest.
using System;
using System.Collections.Generic;
using System.Linq;

public static class GoogleIABManager
{
	public static bool payForTest;
	static readonly List<string> owned = new List<string>();

	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	// 0 init, 1 inventory query, 2 purchase, 3 consume.
	internal static void Answer(int call, string[] skus)
	{
		string sku = skus != null && skus.Length > 0 ? skus[0] : null;
		switch (call)
		{
			case 0:
				if (billingSupportedEvent != null) billingSupportedEvent();
				break;
			case 1:
				// Prices come from each SKU's position ($1.99, $2.99, and so on), unlike Google
				// Play, which returns the prices set for the store.
				List<GoogleSkuInfo> infos = skus.Select((s, i) => new GoogleSkuInfo { productId = s, title = s, price = "$" + (i + 1) + ".99" }).ToList();
				if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(owned.Select(s => new GooglePurchase { productId = s }).ToList(), infos);
				break;
			case 2:
				if (!payForTest)
				{
					if (purchaseFailedEvent != null) purchaseFailedEvent("unpaid: the purchase of " + sku + " was not paid");
					break;
				}
				// Ownership lives only in this process's memory, whereas Google Play keeps
				// purchases on the account.
				owned.Add(sku);
				GooglePurchase p = new GooglePurchase { productId = sku, orderId = "test." + owned.Count };
				if (purchaseCompleteAwaitingVerificationEvent != null) purchaseCompleteAwaitingVerificationEvent(p.ToString(), string.Empty);
				if (purchaseSucceededEvent != null) purchaseSucceededEvent(p);
				break;
			default:
				if (!owned.Remove(sku))
				{
					if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent("Item not owned: " + sku);
				}
				else if (consumePurchaseSucceededEvent != null)
				{
					consumePurchaseSucceededEvent(new GooglePurchase { productId = sku });
				}
				break;
		}
	}
}
