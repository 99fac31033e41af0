// Stand-in for the Prime31 Amazon billing plugin: AmazonReceipt (a bought product).
public class AmazonReceipt
{
	public string sku;
	public string token;

	public override string ToString()
	{
		return "<AmazonReceipt> sku: " + sku + ", token: " + token;
	}
}
