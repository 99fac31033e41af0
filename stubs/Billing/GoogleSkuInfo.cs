// Stand-in for the Prime31 Google billing plugin: GoogleSkuInfo (a product the store offers).
public class GoogleSkuInfo
{
	public string productId;
	public string title;
	public string price;
}
