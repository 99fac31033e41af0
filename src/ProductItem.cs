/*
 * Holds one shop button's data and drives its look. ItemLoader fills the fields right after
 * instantiation, and Start runs later, so it already sees them: it locks the button by player
 * level and starts loading the icon asynchronously. Each frame, Update mirrors the equipped state
 * from Settings and toggles ownerObject. ActivateBut spawns a preview into prefabInstance under
 * PlatformWeapon's child, which the pet widgets read. DeactivateBut and OnDestroy remove it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class ProductItem : MonoBehaviour 
{	
	public 		string 		idItems;
	public 		string		titleName = string.Empty;
	
	public 		GameObject 	but;
	public 		GameObject	butNoActiv;
	
	public 		whatDoAfterBuy deistvAfterBuy;
	
	public 		TypePrice			typePrice;
	public 		int					price;
		
	public 		bool				addToShop = true;
	public 		bool				showByKey;
	public 		bool				showToMenu;
	public 		bool				showDialogBeforeBuy;
	public 		bool				showButSet;
	
	public 		bool				showInfoGun;
	public 		int					procentDamage;
	public 		int					procentFireRate;
	public 		int					procentAmmo;
	public 		int					procentMobility;
	
	public 		bool				showInfoText;
	public 		string				infoText = string.Empty;
	
	//min lvl info
	public 		int					playerMinimumLevel;
	
	public 		GameObject 			prefab;
	public 		GameObject 			prefabInstance;		
	
	public 		string 				namePreview = string.Empty;
	
	public 		ShopItemTypes 		shopItemType;
	
	public 		GameObject 			equippedSign;
	public 		GameObject 			lockSign;
	
	public GameObject ownerObject;
	/// <summary>
	/// Starts true, so ownerObject is first evaluated on the first frame the item is seen
	/// unequipped.
	/// </summary>
	bool wasEquipped = true;
	
	public BaseStoredItem baseStoredItem;
	
	void Start()
	{		
		int level = GameUnitExp.GetLevelByExp(Settings.PlayerExp, ExpTableType.Player);
		if(level < playerMinimumLevel)
		{
			lockSign.SetActive(true);
			lockLevel.text = playerMinimumLevel.ToString() + "LVL";
		}
		else
		{
			lockSign.SetActive(false);
		}
		
		StartCoroutine ( LoadIcon() );
	}
	
	IEnumerator LoadIcon()
	{
		string namePreview;
		
		// Pet icons are named after the prefab with an "Icon_" prefix. Other items use idItems.
		// This local shadows the namePreview field.
		if(shopItemType == ShopItemTypes.Pet)
		{
			namePreview = "Icon_" + prefab.name;
		}
		else
		{			
			namePreview = idItems;
		}
		
		// For example, idItems "gun01" with resourcePatch "Guns" loads "UI/Guns/gun01".
		string path = "UI/" + BaseStoredItem.GetShopCatagorySettings(shopItemType).resourcePatch+"/"+namePreview;
		
		ResourceRequest resR = Resources.LoadAsync<Texture2D>(path);
		
		yield return resR;
		
		if(resR.isDone)
		{
			// A missing texture gives a null asset, which leaves the icon without a texture.
			itemIcon.mainTexture = resR.asset as Texture2D;
		}
	}
	
	void Update()
	{
		if(shopItemType != ShopItemTypes.Pet)
		{
			equippedSign.SetActive(Settings.selectedItems[(int)shopItemType] == idItems);
		}
		else
		{
			bool equip = false;
			// A pet can sit in any of several selection slots, so a match in any slot marks it
			// equipped.
			for(int i = 0; i < Settings.selectedPets.Length; i++)
			{
				if(Settings.selectedPets[i] == idItems)
				{
					equip = true;
					break;
				}
			}
			
			equippedSign.SetActive(equip);
		}
		
		// The ownership marker changes only when the equipped state flips on an unlocked item. It
		// is shown when the stored flag for idItems is true and the item is not equipped.
		if(wasEquipped != equippedSign.activeSelf && !lockSign.activeSelf)
			ownerObject.SetActive( ProtectedPrefs.LoadBool(idItems) && !equippedSign.activeSelf );
		wasEquipped = equippedSign.activeSelf;
	}
	
	public void ActivateBut()
	{
		if(but != null)		but.SetActive(true);
		if(butNoActiv != null)	butNoActiv.SetActive(false);
				
		prefabInstance = Instantiate(prefab) as GameObject;
		
		if(shopItemType == ShopItemTypes.Pet)
		{
			// Pet previews are spawned inactive and keep the prefab's own local placement. Other
			// items take the shop offsets stored on baseStoredItem.
			prefabInstance.SetActive(false);
		}
		
		prefabInstance.transform.parent = PlatformWeapon.instance.child.transform;
		if(shopItemType != ShopItemTypes.Pet)
		{
			prefabInstance.transform.localPosition = baseStoredItem.shopLocalPosition;
			prefabInstance.transform.localEulerAngles = baseStoredItem.shopLocalRotation;
		}
		
		//Upgrade
		if(shopItemType != ShopItemTypes.Pet)
		{
			if(WeaponWidget.instance != null)
			{
				WeaponWidget.instance.weaponSetButton.CheckSetButtonState();
				WeaponUpgradeWidget.instance.UpdateInfo(true);
			}
		}
	}
	
	public void DeactivateBut()
	{
		if(but != null)		but.SetActive(false);
		if(butNoActiv != null)	butNoActiv.SetActive(true);
		
		if(prefabInstance != null)
		{			
			Destroy(prefabInstance);
		}
	}
	
	/// <summary>
	/// This also removes the preview when ItemLoader.Unload destroys the button.
	/// </summary>
	void OnDestroy()
	{
		if(prefabInstance != null)
		{
			Destroy(prefabInstance);
		}
	}
}
