// Stand-in for the Prime31 Amazon billing plugin: AmazonIAPManager's static events, raised as the store's answers (a purchase's a second later).
// Every purchase fails as unpaid unless a test sets payForTest.
using System;
using System.Collections.Generic;
using System.Linq;

public static class AmazonIAPManager
{
	public static bool payForTest;
	static int receipts;

	public static event Action<bool> onSdkAvailableEvent;
	public static event Action<string> onGetUserIdResponseEvent;
	public static event Action<List<string>, List<AmazonItem>> itemDataRequestFinishedEvent;
	public static event Action itemDataRequestFailedEvent;
	public static event Action<AmazonReceipt> purchaseSuccessfulEvent;
	public static event Action<string> purchaseFailedEvent;

	internal static void Answer(bool purchase, string[] skus)
	{
		if (!purchase)
		{
			List<AmazonItem> items = skus.Select((s, i) => new AmazonItem { sku = s, title = s, price = "$" + (i + 1) + ".99" }).ToList();
			if (itemDataRequestFinishedEvent != null) itemDataRequestFinishedEvent(new List<string>(), items);
		}
		else if (!payForTest)
		{
			if (purchaseFailedEvent != null) purchaseFailedEvent("unpaid: the purchase of " + skus[0] + " was not paid");
		}
		else if (purchaseSuccessfulEvent != null)
		{
			purchaseSuccessfulEvent(new AmazonReceipt { sku = skus[0], token = "test." + ++receipts });
		}
	}
}
