/// <summary>
/// Plain settings of one shop category: its title, resourcePatch, targetTypeName, and whether it
/// holds weapons or pets.
/// </summary>
public class ShopCategorySettings
{
	public string title;
	public string resourcePatch;
	public string targetTypeName;
	public bool isWeapon;
	public bool isPet;
}
