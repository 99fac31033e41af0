/*
 * Shows the stats and buy button for the item chosen in WindowShopGun. Each frame, Update checks
 * the chosen item and calls UpdateInfo when it differs from shownItem. UpdateInfo reads the Weapon
 * on the item's prefabInstance and fills the name, damage, speed, mobility and distance labels.
 * UpdateInfo and CheckBuyButtonState call each other, and the isUpdateBuyButton flag stops that
 * loop after one round.
 */
using UnityEngine;

public partial class WeaponUpgradeWidget : MonoBehaviour
{
    public static WeaponUpgradeWidget instance;

    public UIButton buyOrUpgradeButton;

    public GameObject coinPic;

    public GameObject crystalPic;

    public string textBuy;

    public string textUpgrade;

    private ProductItem shownItem;

    void Awake()
    {
        WeaponUpgradeWidget.instance = this;
    }

    void OnEnable()
    {
        this.UpdateInfo();
    }

    void OnDisable()
    {
        // Labels are cleared on disable, so no old stats show if the widget is enabled again with
        // nothing chosen.
        this.weaponNameLabel.text = string.Empty;
        this.damageLabel.text = string.Empty;
        this.speedLabel.text = string.Empty;
        this.mobilityLabel.text = string.Empty;
        this.distanceLabel.text = string.Empty;
        this.priceLabel.text = string.Empty;
    }

    void Update()
    {
        if (WindowShopGun.instance == null || WindowShopGun.instance.chooseProductItem == null)
        {
            return;
        }

        if (WindowShopGun.instance.chooseProductItem != this.shownItem)
        {
            this.UpdateInfo();
        }
    }

    public void UpdateInfo(bool isUpdateBuyButton = true)
    {
        if (WindowShopGun.instance == null || WindowShopGun.instance.chooseProductItem == null)
        {
            return;
        }

        // shownItem is set before the Weapon check, so Update does not retry an item without a
        // Weapon, and the labels stay unchanged.
        this.shownItem = WindowShopGun.instance.chooseProductItem;
        Weapon weapon = this.shownItem.prefabInstance.GetComponent<Weapon>();
        if (weapon == null)
        {
            return;
        }

        // Weapon Name
        this.weaponNameLabel.text = this.shownItem.titleName;

        // Damage
        int minDamage = 0;
        int maxDamage = 0;
        // level is always 0 here and is passed to GetValueKf together with weapon.upgradeLevel.
        int level = 0;

        // DirectStrike weapons keep their damage config under melleWeaponOption, and all others
        // use baseWeaponOption. Both scale the first ability's min and max by the same factor; for
        // example, 10 and 15 with a factor of 1.2 give DAMAGE: 12-18.
        if (weapon.howUse != HowUseWeapon.DirectStrike)
        {
            float valueKf = AbilityModification.GetValueKf(weapon.baseWeaponOption.arrConfigAbility[0], weapon.upgradeLevel, level);
            minDamage = Mathf.RoundToInt(weapon.baseWeaponOption.arrConfigAbility[0].minValue * valueKf);
            maxDamage = Mathf.RoundToInt(weapon.baseWeaponOption.arrConfigAbility[0].maxValue * valueKf);
        }
        else
        {
            float valueKf = AbilityModification.GetValueKf(weapon.melleWeaponOption.baseWeaponOption.arrConfigAbility[0], weapon.upgradeLevel, level);
            minDamage = Mathf.RoundToInt(weapon.melleWeaponOption.baseWeaponOption.arrConfigAbility[0].minValue * valueKf);
            maxDamage = Mathf.RoundToInt(weapon.melleWeaponOption.baseWeaponOption.arrConfigAbility[0].maxValue * valueKf);
        }

        // The labels after this one are rounded to whole numbers. Speed is 20 divided by
        // timeBetweenAttack, so 0.5 gives 40. Mobility is 5 times factorWeaponToCharacterPosition,
        // so 0.8 gives 4.
        this.damageLabel.text = "DAMAGE: " + minDamage + "-" + maxDamage;

        // Speed
        this.speedLabel.text = "SPEED: " + Mathf.RoundToInt(20f / weapon.timeBetweenAttack);

        // Mobility
        this.mobilityLabel.text = "MOBILITY: " + Mathf.RoundToInt(5f * weapon.factorWeaponToCharacterPosition);

        // Distance
        this.distanceLabel.text = "DISTANCE: " + Mathf.RoundToInt(weapon.maxRaduisAttack);

        if (isUpdateBuyButton)
        {
            // This goes through CheckBuyButtonState, which calls UpdateInfo(false) back, and the
            // recursion ends there.
            this.CheckBuyButtonState();
        }
    }

    public void CheckBuyButtonState()
    {
        if (ShopController.instance.VerificationBuyProductItem(this.shownItem))
        {
            this.buyOrUpgradeButton.gameObject.SetActive(true);
            // The buy button is shown for items not yet owned, but it stays disabled while
            // ShopController's chosen item shows its lock sign.
            this.buyOrUpgradeButton.isEnabled = !ShopController.instance.chooseProdObj.lockSign.activeSelf;
            this.buyOrUpgradeLabel.text = this.textBuy;
            this.priceLabel.text = this.shownItem.price.ToString();
            this.coinPic.SetActive(this.shownItem.typePrice == TypePrice.Coins);
            this.crystalPic.SetActive(this.shownItem.typePrice == TypePrice.Crystal);
        }
        else
        {
            this.buyOrUpgradeButton.gameObject.SetActive(false);
            this.buyOrUpgradeButton.isEnabled = false;
            this.buyOrUpgradeLabel.text = string.Empty;
            this.coinPic.SetActive(false);
            this.crystalPic.SetActive(false);
            this.priceLabel.text = string.Empty;
        }

        // Refreshes the stats without entering this method again.
        this.UpdateInfo(false);
    }

    public void OnBtnBuyOrUpgrade()
    {
        ShopController.instance.BuyChooseProductItem();
        // The state is checked again after buying, so a just-bought item hides the buy button.
        this.CheckBuyButtonState();
    }
}
