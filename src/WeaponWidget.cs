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
        this.weaponNameLabel.bar = string.Empty;
        this.damageLabel.bar = string.Empty;
        this.speedLabel.bar = string.Empty;
        this.mobilityLabel.bar = string.Empty;
        this.distanceLabel.bar = string.Empty;
    }

    void Update()
    {
        if (WindowShopGun.avo == null || WindowShopGun.avo.chooseProductItem == null)
        {
            return;
        }

        if (WindowShopGun.avo.chooseProductItem != this.equippedItem)
        {
            this.UpdateInfo();
        }
    }

    public void UpdateInfo()
    {
        if (WindowShopGun.avo == null || WindowShopGun.avo.chooseProductItem == null)
        {
            return;
        }

        if (!string.IsNullOrEmpty(Settings.aps[(int)ShopController.instance.currentShopItemType]))
        {
            for (int i = 0; i < ShopController.instance.listItemProducts.Count; i++)
            {
                if (ShopController.instance.listItemProducts[i].idItems == Settings.aps[(int)ShopController.instance.currentShopItemType])
                {
                    this.equippedItem = ShopController.instance.listItemProducts[i];
                    break;
                }
            }
        }
        else
        {
            this.equippedItem = WindowShopGun.avo.chooseProductItem;
        }

        Weapon weapon = MainMenuController.aln.ourPlayer.gameObject.GetComponentInChildren<Weapon>();
        if (weapon == null)
        {
            return;
        }

        // Weapon Name
        this.weaponNameLabel.bar = this.equippedItem.titleName;

        // Damage
        int minDamage = 0;
        int maxDamage = 0;

        if (weapon.apw != Weapon.State.Instance)
        {
            float valueKf = AbilityModification.GetValueKf(weapon.ࡹ.arrConfigAbility[0], weapon.aqj, 0);
            minDamage = Mathf.RoundToInt(weapon.ࡹ.arrConfigAbility[0].minValue * valueKf);
            maxDamage = Mathf.RoundToInt(weapon.ࡹ.arrConfigAbility[0].maxValue * valueKf);
        }
        else
        {
            float valueKf = AbilityModification.GetValueKf(weapon.apy.ࡹ.arrConfigAbility[0], weapon.aqj, 0);
            minDamage = Mathf.RoundToInt(weapon.apy.ࡹ.arrConfigAbility[0].minValue * valueKf);
            maxDamage = Mathf.RoundToInt(weapon.apy.ࡹ.arrConfigAbility[0].maxValue * valueKf);
        }

        this.damageLabel.bar = "DAMAGE: " + minDamage + "-" + maxDamage;

        // Speed
        this.speedLabel.bar = "SPEED: " + Mathf.RoundToInt(20f / weapon.aqe);

        // Mobility
        this.mobilityLabel.bar = "MOBILITY: " + Mathf.RoundToInt(5f * weapon.ࢹ);

        // Distance
        this.distanceLabel.bar = "DISTANCE: " + Mathf.RoundToInt(weapon.ࡿ);

        this.weaponSetButton.CheckSetButtonState();
    }
}
