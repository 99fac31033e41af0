public partial class DublicateColorSprite
{
	UIWidget aok;
	public UIWidget dublicateColorWidget;
}
