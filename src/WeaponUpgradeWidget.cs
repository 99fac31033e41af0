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
        this.weaponNameLabel.bar = string.Empty;
        this.damageLabel.bar = string.Empty;
        this.speedLabel.bar = string.Empty;
        this.mobilityLabel.bar = string.Empty;
        this.distanceLabel.bar = string.Empty;
        this.priceLabel.bar = string.Empty;
    }

    void Update()
    {
        if (WindowShopGun.avo == null || WindowShopGun.avo.chooseProductItem == null)
        {
            return;
        }

        if (WindowShopGun.avo.chooseProductItem != this.shownItem)
        {
            this.UpdateInfo();
        }
    }

    public void UpdateInfo(bool isUpdateBuyButton = true)
    {
        if (WindowShopGun.avo == null || WindowShopGun.avo.chooseProductItem == null)
        {
            return;
        }

        this.shownItem = WindowShopGun.avo.chooseProductItem;
        Weapon weapon = this.shownItem.prefabInstance.GetComponent<Weapon>();
        if (weapon == null)
        {
            return;
        }

        // Weapon Name
        this.weaponNameLabel.bar = this.shownItem.titleName;

        // Damage
        int minDamage = 0;
        int maxDamage = 0;
        int level = 0;

        if (weapon.apw != Weapon.State.Instance)
        {
            float valueKf = AbilityModification.GetValueKf(weapon.ࡹ.arrConfigAbility[0], weapon.aqj, level);
            minDamage = Mathf.RoundToInt(weapon.ࡹ.arrConfigAbility[0].minValue * valueKf);
            maxDamage = Mathf.RoundToInt(weapon.ࡹ.arrConfigAbility[0].maxValue * valueKf);
        }
        else
        {
            float valueKf = AbilityModification.GetValueKf(weapon.apy.ࡹ.arrConfigAbility[0], weapon.aqj, level);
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

        if (isUpdateBuyButton)
        {
            this.CheckBuyButtonState();
        }
    }

    public void CheckBuyButtonState()
    {
        if (ShopController.instance.VerificationBuyProductItem(this.shownItem))
        {
            this.buyOrUpgradeButton.gameObject.SetActive(true);
            this.buyOrUpgradeButton.ࢧ = !ShopController.instance.chooseProdObj.lockSign.activeSelf;
            this.buyOrUpgradeLabel.bar = this.textBuy;
            this.priceLabel.bar = this.shownItem.price.ToString();
            this.coinPic.SetActive(this.shownItem.typePrice == TypePrice.Coins);
            this.crystalPic.SetActive(this.shownItem.typePrice == TypePrice.Crystal);
        }
        else
        {
            this.buyOrUpgradeButton.gameObject.SetActive(false);
            this.buyOrUpgradeButton.ࢧ = false;
            this.buyOrUpgradeLabel.bar = string.Empty;
            this.coinPic.SetActive(false);
            this.crystalPic.SetActive(false);
            this.priceLabel.bar = string.Empty;
        }

        this.UpdateInfo(false);
    }

    public void OnBtnBuyOrUpgrade()
    {
        ShopController.instance.BuyChooseProductItem();
        this.CheckBuyButtonState();
    }
}
