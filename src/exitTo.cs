/// <summary>
/// Where to exit to; its only value, menu, is also the default.
/// </summary>
public enum exitTo
{
	menu
}
