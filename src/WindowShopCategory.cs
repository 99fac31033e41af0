/// <summary>
/// Shop category menu: a click opens the item window for the clicked category, and BackToMenu
/// returns to the start window.
/// </summary>
public class WindowShopCategory : BaseWindow
{
	public static WindowShopCategory Instance;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		Instance = null;
	}

	// wired to each category's UIButton; its CategoryButton names the category
	public void OnCategoryClick()
	{
		// InitShop runs first so that the item window's OnShow reads the new category and its
		// products.
		ShopController.instance.InitShop(UIButton.current.GetComponent<CategoryButton>().shopItemType);
		WindowManager.instance.ShowWindow(typeof(WindowShopGun), new WindowShowParams(true));
	}

	public void BackToMenu()
	{
		WindowManager.instance.ShowWindow(typeof(StartGameWindow), new WindowShowParams(true));
	}
}
