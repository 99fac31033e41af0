/*
 * Drives a shop button that either buys the selected pet or assigns it to the current pet slot.
 * CheckSetButtonState picks the label, price visibility and enabled state from the shop's current
 * selection and the saved pet slots. OnClick either buys or equips, then calls CheckSetButtonState
 * again so the label moves to its new state.
 */
using UnityEngine;

public partial class PetSetButton : MonoBehaviour 
{
	public UIButton setButton;
	public GameObject priceObject;

	public string textBuy;
	public string textSet;
	public string textEquipped;

	public void CheckSetButtonState()
	{
		int slotCur = GetCurrentPetSlot();
		
		// A false result from this check puts the button in set or equipped mode; a true result
		// shows the price and buy text.
		if(!ShopController.instance.VerificationBuyProductItem(ShopController.instance.chooseProdObj))
		{
			bool equip = false;
			for(int i = 0; i < Settings.selectedPets.Length; i++)
			{
				if(Settings.selectedPets[i] == ShopController.instance.chooseProdObj.idItems)
				{
					equip = true;
					break;
				}
			}
			
			// Disabled when the item is locked or already sits in any pet slot.
			setButton.isEnabled = !(ShopController.instance.chooseProdObj.lockSign.activeSelf || equip);
			priceObject.SetActive(false);
			labelText.text = equip ? textEquipped : textSet;
			labelText.alignment = NGUIText.Alignment.Center;
		}
		else
		{
			priceObject.SetActive(true);
			labelText.text = textBuy;
			labelText.alignment = NGUIText.Alignment.Left;
			setButton.isEnabled = !ShopController.instance.chooseProdObj.lockSign.activeSelf;
		}
	}

	public void OnClick()
	{		
		// Clicks do nothing for non-pet items or while the button is disabled.
		if(ShopController.instance.chooseProdObj.shopItemType != ShopItemTypes.Pet || !setButton.isEnabled)
		{
			return;
		}
		
		if(!ShopController.instance.VerificationBuyProductItem(ShopController.instance.chooseProdObj))
		{
			int slotCur = GetCurrentPetSlot();
			
			Settings.selectedPets[slotCur] = ShopController.instance.chooseProdObj.idItems;
			// The slot's choice is also saved under a per-slot key, so slot 2 writes
			// "PetSlotNumber2".
			ProtectedPrefs.SaveString("PetSlotNumber" + slotCur, ShopController.instance.chooseProdObj.idItems);
			
			PetManager.instance.UpdatePetInfos();
		}
		else
		{
			ShopController.instance.BuyChooseProductItem();
		}
		
		CheckSetButtonState();
	}
	
	/// <summary>
	/// Returns the startIndex of the first platform whose index is 0, or slot 0 if none matches.
	/// </summary>
	int GetCurrentPetSlot()
	{
		for(int i = 0; i < MainMenuController.instance.petPlatforms.Length; i++)
		{
			if(MainMenuController.instance.petPlatforms[i].index == 0)
			{
				return MainMenuController.instance.petPlatforms[i].startIndex;
			}
		}
		return 0;
	}
}
