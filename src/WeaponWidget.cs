/*
 * Shows the stats of the weapon currently on the player in the main menu, named after the item
 * selected for the shop's current category. UpdateInfo looks for that item in
 * ShopController.listItemProducts by matching the id in Settings.selectedItems. When that slot is
 * empty, it uses WindowShopGun's chosen item instead. It then reads the Weapon under the player
 * and updates weaponSetButton. Update runs it again whenever the chosen item differs from
 * equippedItem.
 */
using UnityEngine;

public partial class WeaponWidget : MonoBehaviour
{
    public static WeaponWidget instance;

    public WeaponSetButton weaponSetButton;

    private ProductItem equippedItem;

    void Start()
    {
        WeaponWidget.instance = this;
    }

    void OnEnable()
    {
        this.UpdateInfo();
    }

    void OnDisable()
    {
        this.weaponNameLabel.text = string.Empty;
        this.damageLabel.text = string.Empty;
        this.speedLabel.text = string.Empty;
        this.mobilityLabel.text = string.Empty;
        this.distanceLabel.text = string.Empty;
    }

    void Update()
    {
        if (WindowShopGun.instance == null || WindowShopGun.instance.chooseProductItem == null)
        {
            return;
        }

        if (WindowShopGun.instance.chooseProductItem != this.equippedItem)
        {
            this.UpdateInfo();
        }
    }

    public void UpdateInfo()
    {
        if (WindowShopGun.instance == null || WindowShopGun.instance.chooseProductItem == null)
        {
            return;
        }

        // If the selected id is not in the list, equippedItem keeps whatever it held before.
        if (!string.IsNullOrEmpty(Settings.selectedItems[(int)ShopController.instance.currentShopItemType]))
        {
            for (int i = 0; i < ShopController.instance.listItemProducts.Count; i++)
            {
                if (ShopController.instance.listItemProducts[i].idItems == Settings.selectedItems[(int)ShopController.instance.currentShopItemType])
                {
                    this.equippedItem = ShopController.instance.listItemProducts[i];
                    break;
                }
            }
        }
        else
        {
            this.equippedItem = WindowShopGun.instance.chooseProductItem;
        }

        // Stats come from the Weapon instance under the player, not from the item's prefab as in
        // WeaponUpgradeWidget, so they follow what is actually equipped.
        Weapon weapon = MainMenuController.instance.ourPlayer.gameObject.GetComponentInChildren<Weapon>();
        if (weapon == null)
        {
            return;
        }

        // Weapon Name
        this.weaponNameLabel.text = this.equippedItem.titleName;

        // Damage
        int minDamage = 0;
        int maxDamage = 0;

        if (weapon.howUse != HowUseWeapon.DirectStrike)
        {
            // This is the same damage formula as WeaponUpgradeWidget uses, with the level argument
            // fixed at 0.
            float valueKf = AbilityModification.GetValueKf(weapon.baseWeaponOption.arrConfigAbility[0], weapon.upgradeLevel, 0);
            minDamage = Mathf.RoundToInt(weapon.baseWeaponOption.arrConfigAbility[0].minValue * valueKf);
            maxDamage = Mathf.RoundToInt(weapon.baseWeaponOption.arrConfigAbility[0].maxValue * valueKf);
        }
        else
        {
            float valueKf = AbilityModification.GetValueKf(weapon.melleWeaponOption.baseWeaponOption.arrConfigAbility[0], weapon.upgradeLevel, 0);
            minDamage = Mathf.RoundToInt(weapon.melleWeaponOption.baseWeaponOption.arrConfigAbility[0].minValue * valueKf);
            maxDamage = Mathf.RoundToInt(weapon.melleWeaponOption.baseWeaponOption.arrConfigAbility[0].maxValue * valueKf);
        }

        this.damageLabel.text = "DAMAGE: " + minDamage + "-" + maxDamage;

        // Speed
        this.speedLabel.text = "SPEED: " + Mathf.RoundToInt(20f / weapon.timeBetweenAttack);

        // Mobility
        this.mobilityLabel.text = "MOBILITY: " + Mathf.RoundToInt(5f * weapon.factorWeaponToCharacterPosition);

        // Distance
        this.distanceLabel.text = "DISTANCE: " + Mathf.RoundToInt(weapon.maxRaduisAttack);

        // Keeps the equip button in step with the selection; WeaponSetButton.OnClick calls this
        // method after equipping.
        this.weaponSetButton.CheckSetButtonState();
    }
}
