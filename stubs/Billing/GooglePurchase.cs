// Stand-in for the Prime31 Google billing plugin: GooglePurchase (a bought product).
public class GooglePurchase
{
	public string productId;
	public string orderId;

	public override string ToString()
	{
		return "<GooglePurchase> productId: " + productId + ", orderId: " + orderId;
	}
}
