public partial class ProductInfo
{
	/// <summary>
	/// Label that shows the product amount.
	/// </summary>
	public UILabel LabelAmount;
}
