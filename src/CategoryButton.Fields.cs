public partial class CategoryButton
{
	/// <summary>
	/// The icon texture of this category button's item.
	/// </summary>
	public UITexture itemIcon;
}
