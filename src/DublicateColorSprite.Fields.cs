public partial class DublicateColorSprite
{
	/// <summary>
	/// Private and not marked SerializeField, so Unity does not serialize this widget.
	/// </summary>
	UIWidget widget;
	public UIWidget dublicateColorWidget;
}
