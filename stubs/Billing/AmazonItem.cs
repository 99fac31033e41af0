// Stand-in for the Prime31 Amazon billing plugin: AmazonItem (a product the store offers).
public class AmazonItem
{
	public string sku;
	public string title;
	public string price;
}
