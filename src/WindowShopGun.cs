/*
 * Item window for the category chosen in ShopController. On show, it switches the menu scene to
 * pet or weapon display and selects the first product. Selecting a product highlights only that
 * product and, for a pet, puts its model on the front platform. BackToMenu restores the equipped
 * pets or the player's start position, then reshows the scene and the start window.
 */
using UnityEngine;

public class WindowShopGun : BaseWindow
{
	public static WindowShopGun instance;

	public ProductItem chooseProductItem;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		instance = null;
	}

	public override void OnShow(object showParams)
	{
		bool isPet = ShopController.instance.currentShopItemType == ShopItemTypes.Pet;
		MainMenuController.instance.SetPetsForShop(isPet);
		GetComponentInChildren<WeaponWidget>(true).gameObject.SetActive(!isPet);
		GetComponentInChildren<PetWidget>(true).gameObject.SetActive(isPet);
		if (isPet)
		{
			MainMenuController.instance.HidePlayerPlatforms();
		}
		else
		{
			MainMenuController.instance.HidePetPlatforms();
			MainMenuController.instance.MovePlayerToShopPosition();
		}

		// An empty category selects nothing and leaves chooseProductItem as it was.
		if (ShopController.instance.listItemProducts.Count > 0)
		{
			ShowInfoProductItem(ShopController.instance.listItemProducts[0], 0);
		}
	}

	// a pet is previewed on the front pet platform (index 0), whatever the slot number
	public void ShowInfoProductItem(ProductItem item, int numButton)
	{
		if (chooseProductItem != null)
		{
			chooseProductItem.DeactivateBut();
		}

		chooseProductItem = item;
		ShopController.instance.chooseProdObj = item;
		item.ActivateBut();

		if (item.shopItemType == ShopItemTypes.Pet)
		{
			foreach (PetPlatformController platform in MainMenuController.instance.petPlatforms)
			{
				if (platform.index == 0)
				{
					CreatePetOnPlatform(item.idItems, platform.startIndex);
				}
			}
		}
	}

	// slot: the pet slot, also the platform's place in MainMenuController.petPlatforms
	public static void CreatePetOnPlatform(string id, int slot)
	{
		PetPlatformController platform = MainMenuController.instance.petPlatforms[slot];
		// The platform's old pet is removed first, so an empty id simply clears the platform.
		if (platform.instancePet != null)
		{
			Destroy(platform.instancePet);
		}

		if (string.IsNullOrEmpty(id))
		{
			return;
		}

		// Parented to the platform's childObject at its local origin so that it moves with the
		// platform.
		platform.instancePet = Instantiate(ItemLoader.FindByItemId(id, ShopItemTypes.Pet).prefab) as GameObject;
		platform.instancePet.transform.parent = platform.childObject;
		platform.instancePet.transform.localPosition = Vector3.zero;
	}

	public void BackToMenu()
	{
		if (chooseProductItem != null)
		{
			chooseProductItem.DeactivateBut();
		}

		if (ShopController.instance.currentShopItemType == ShopItemTypes.Pet)
		{
			// Platform i shows pet slot i, so this expects no more platforms than the five entries
			// of selectedPets.
			for (int i = 0; i < MainMenuController.instance.petPlatforms.Length; i++)
			{
				CreatePetOnPlatform(Settings.selectedPets[i], i);
			}
		}
		else
		{
			MainMenuController.instance.MovePlayerToStartPosition();
		}

		MainMenuController.instance.SetPetsForShop(false);
		MainMenuController.instance.ShowPetsAndPlayer();
		WindowManager.instance.ShowWindow(typeof(StartGameWindow), new WindowShowParams(true));
	}
}
