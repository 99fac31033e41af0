/*
 * Controls the equip button for the item chosen in ShopController. The button is shown only for
 * owned items and enabled only while that item is not already selected for its type. Pressing it
 * equips a melee, range or premium weapon on the player.
 */
using UnityEngine;

public partial class WeaponSetButton : MonoBehaviour
{
    public UIButton setButton;

    public string equipText;

    public string equippedText;

    public void CheckSetButtonState()
    {
        if (!ShopController.instance.VerificationBuyProductItem(ShopController.instance.chooseProdObj))
        {
            this.setButton.gameObject.SetActive(true);
            this.setButton.isEnabled = (Settings.selectedItems[(int)ShopController.instance.chooseProdObj.shopItemType] != ShopController.instance.chooseProdObj.idItems);
            // A disabled button means the item is already equipped, so the label shows
            // equippedText.
            this.label.text = (!this.setButton.isEnabled ? this.equippedText : this.equipText);
            return;
        }

        this.setButton.gameObject.SetActive(false);
        this.label.text = string.Empty;
        this.setButton.isEnabled = false;
    }

    public void OnClick()
    {
        if (!this.setButton.isEnabled || (ShopController.instance.chooseProdObj.shopItemType != ShopItemTypes.WeaponMelee && ShopController.instance.chooseProdObj.shopItemType != ShopItemTypes.WeaponRange
            && ShopController.instance.chooseProdObj.shopItemType != ShopItemTypes.WeaponPremium) )
        {
            return;
        }

        // The selection is stored in memory and saved under "SlotNumber" plus the type value. Then
        // the player's weapon is rebuilt and WeaponWidget is refreshed. The final state check
        // disables the button because the item is now selected.
        Settings.selectedItems[(int)ShopController.instance.chooseProdObj.shopItemType] = ShopController.instance.chooseProdObj.idItems;
        ProtectedPrefs.SaveString("SlotNumber" + (int)ShopController.instance.chooseProdObj.shopItemType, ShopController.instance.chooseProdObj.idItems);
        MainMenuController.instance.ourPlayer.GetComponent<WeaponPlayer>().CreateWeapon(ShopController.instance.chooseProdObj.idItems, ShopController.instance.chooseProdObj.shopItemType);
        WeaponWidget.instance.UpdateInfo();
        this.CheckSetButtonState();
    }
}
