// Stand-in for the Prime31 Google billing plugin: GoogleIAB, the calls to the store; its answers come as GoogleIABManager's events.
public static class GoogleIAB
{
	// Billing is reported supported; the licence key is not checked.
	public static void init(string publicKey)
	{
		GoogleIABManager.Answer(0, null);
	}

	public static void queryInventory(string[] skus)
	{
		GoogleIABManager.Answer(1, skus);
	}

	public static void purchaseProduct(string sku)
	{
		BillingAnswer.Later(() => GoogleIABManager.Answer(2, new string[] { sku }));
	}

	public static void consumeProduct(string sku)
	{
		GoogleIABManager.Answer(3, new string[] { sku });
	}
}
