// Stand-in for the Prime31 Amazon billing plugin: AmazonIAP, the calls to the store; its answers come as AmazonIAPManager's events.
public static class AmazonIAP
{
	public static void initiateItemDataRequest(string[] items)
	{
		AmazonIAPManager.Answer(false, items);
	}

	public static void initiatePurchaseRequest(string sku)
	{
		BillingAnswer.Later(() => AmazonIAPManager.Answer(true, new string[] { sku }));
	}
}
