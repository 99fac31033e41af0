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
            this.setButton.ࢧ = (Settings.aps[(int)ShopController.instance.chooseProdObj.shopItemType] != ShopController.instance.chooseProdObj.idItems);
            this.label.bar = (!this.setButton.ࢧ ? this.equippedText : this.equipText);
            return;
        }

        this.setButton.gameObject.SetActive(false);
        this.label.bar = string.Empty;
        this.setButton.ࢧ = false;
    }

    public void OnClick()
    {
        if (!this.setButton.ࢧ || (ShopController.instance.chooseProdObj.shopItemType != ShopItemTypes.WeaponMelee && ShopController.instance.chooseProdObj.shopItemType != ShopItemTypes.WeaponRange
            && ShopController.instance.chooseProdObj.shopItemType != ShopItemTypes.WeaponPremium) )
        {
            return;
        }

        Settings.aps[(int)ShopController.instance.chooseProdObj.shopItemType] = ShopController.instance.chooseProdObj.idItems;
        ProtectedPrefs.SaveString("SlotNumber" + (int)ShopController.instance.chooseProdObj.shopItemType, ShopController.instance.chooseProdObj.idItems);
        MainMenuController.aln.ourPlayer.GetComponent<WeaponPlayer>().CreateWeapon(ShopController.instance.chooseProdObj.idItems, ShopController.instance.chooseProdObj.shopItemType);
        WeaponWidget.instance.UpdateInfo();
        this.CheckSetButtonState();
    }
}
