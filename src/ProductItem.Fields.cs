public partial class ProductItem
{
	/// <summary>
	/// The lockLevel label and the item's icon texture.
	/// </summary>
	public UILabel lockLevel;
	public UITexture itemIcon;
}
