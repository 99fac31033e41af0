/*
 * Runs the item shop. It is the static instance other widgets call, keeps the list of ProductItem
 * entries shown, and handles purchases and equipping. Buying finds items only in listItemProducts,
 * which InitShop rebuilds for one category after itemLoader loads it. A purchase passes balance
 * and ownership checks in BuyProductItemWithId, then goes to OnProductItemBuySuccess. That method
 * records ownership, may equip the item, deducts the price and refreshes the currency labels. An
 * item counts as owned when ProtectedPrefs holds true under its idItems key.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class ShopController : MonoBehaviour
{
    public static ShopController instance = null;
    public ItemLoader itemLoader;

    public static bool isShopOpened = false;

    public AudioClip soundBuyCoins;

    public exitTo exitTarget = exitTo.menu;

    public ProductItem chooseProdObj;

    public ShopItemTypes currentShopItemType;

    public UIPanel scrollPanel;

    private float startScrollPositionX;

    private List<string> itemIds = new List<string>();

    public List<ProductItem> listItemProducts = new List<ProductItem>();

    private bool isFirstOpen = true;

    public static string pendingProductId = null;

    private void Awake()
    {
        ShopController.instance = this;
        this.listItemProducts.Clear();
        this.startScrollPositionX = this.scrollPanel.transform.localPosition.x;
    }

    private void Start()
    {
        HOTween.Init(false, false, false);
    }

    public void InitShop(ShopItemTypes needShopItemType)
    {
        // Each time a category opens, the scroll panel goes back to a fixed start position and
        // clip offset, so a new list does not keep the old scroll.
        this.scrollPanel.transform.localPosition = new Vector3(167f, this.scrollPanel.transform.localPosition.y, 0f);
        this.scrollPanel.clipOffset = new Vector2(-198f, 0f);
        this.listItemProducts.Clear();
        this.currentShopItemType = needShopItemType;
        this.itemLoader.Load(needShopItemType);
        // Collects every ProductItem child, inactive ones included; because the list was cleared
        // above, it holds only what exists after this load.
        this.listItemProducts.AddRange(base.GetComponentsInChildren<ProductItem>(true));
    }

    public void AddProdItemToList(ProductItem unit)
    {
        if (!this.listItemProducts.Contains(unit))
        {
            this.listItemProducts.Add(unit);
        }
    }

    public bool VerificationBuyProductItem(ProductItem prodItem)
    {
        // Returns true when the item is not yet owned and can still be bought; callers treat false
        // as owned.
        return !ProtectedPrefs.LoadBool(prodItem.idItems);
    }

    public void BuyChooseProductItem()
    {
        // Tutorial steps above 4 move to the enter state and earlier steps to the click state;
        // this happens even when no item is chosen.
        if (4 < TutorialMenu.currentStepTutorial)
        {
            TutorialMenu.currentTypeTutorial = TutorialStates.ENTER_NEW_WEAPON_MELEE_STATE;
        }
        else
        {
            TutorialMenu.currentTypeTutorial = TutorialStates.CLICK_NEW_WEAPON_MELEE_STATE;
        }

        if (this.chooseProdObj != null)
        {
            this.BuyProductItemWithId(this.chooseProdObj.idItems);
        }
    }

    public void BuyProductItemWithId(string id)
    {
        // Only the first item with a matching id is handled, because every path through the body
        // breaks after it. An unknown id buys nothing.
        foreach (ProductItem prodItem in this.listItemProducts)
        {
            if (!(prodItem.idItems == id))
            {
                continue;
            }

            // flag stays false for any price type other than Coins or Crystal, so such items are
            // not bought here.
            bool flag = false;
            if (prodItem.typePrice == TypePrice.Coins)
            {
                // The price is compared by its absolute value; for example, a price of -50 needs
                // at least 50 coins. Too few coins ends the search with no purchase.
                if (ProtectedPrefs.LoadInt("CoinsCount_") >= Mathf.Abs(prodItem.price))
                {
                    flag = true;
                }
                else
                {
                    flag = false;
                    break;
                }
            }

            if (prodItem.typePrice == TypePrice.Crystal)
            {
                if (ProtectedPrefs.LoadInt("CrystalCount_") >= Mathf.Abs(prodItem.price))
                {
                    flag = true;
                }
                else
                {
                    flag = false;
                    break;
                }
            }

            if (flag)
            {
                // Even with enough money, an item that is already owned is not bought again.
                flag = this.VerificationBuyProductItem(prodItem);
            }

            if (flag)
            {
                this.OnProductItemBuySuccess(prodItem);
            }

            break;
        }
    }

    public void SaveItem(ProductItem prodItem, int number)
    {
        // For non-pet items, number is an index into Settings.selectedItems; for pets, it is an
        // index into Settings.selectedPets.
        if (prodItem.shopItemType != ShopItemTypes.Pet)
        {
            this.SaveCommonItem(prodItem, number);
        }
        else
        {
            this.SavePetItem(prodItem, number);
        }
    }

    private void SaveCommonItem(ProductItem prodItem, int numButtonWeaponWidget)
    {
        Settings.selectedItems[numButtonWeaponWidget] = prodItem.idItems;
        ProtectedPrefs.SaveString("SlotNumber" + numButtonWeaponWidget, prodItem.idItems);
    }

    private void SavePetItem(ProductItem prodItem, int petSlotNumber)
    {
        Settings.selectedPets[petSlotNumber] = prodItem.idItems;
        ProtectedPrefs.SaveString("PetSlotNumber" + petSlotNumber, prodItem.idItems);
        PetManager.instance.UpdatePetInfos();
    }

    private void OnProductItemBuySuccess(ProductItem buyedProductItem)
    {
        Debug.Log("buy product item : " + buyedProductItem.titleName);

        // Ownership is recorded only when showByKey is set, but the currency below is deducted
        // either way.
        if (buyedProductItem.deistvAfterBuy == whatDoAfterBuy.buyNewItemWithAbilities && buyedProductItem.showByKey)
        {
            ProtectedPrefs.SaveBool(buyedProductItem.idItems, true);
        }

        if (buyedProductItem.deistvAfterBuy == whatDoAfterBuy.buyGun && buyedProductItem.showByKey)
        {
            ProtectedPrefs.SaveBool(buyedProductItem.idItems, true);
            // This stays 0 for non-pet items and is still passed to ShowInfoProductItem below.
            int numButtonWeaponWidget = 0;
            if (buyedProductItem.shopItemType != ShopItemTypes.Pet)
            {
                // Non-pet items are equipped in the slot whose index is their own type value.
                this.SaveItem(buyedProductItem, (int)buyedProductItem.shopItemType);
            }
            else
            {
                // Set pet number from index 0
                for (int index = 0; index < MainMenuController.instance.petPlatforms.Length; ++index)
                {
                    // The pet slot is the startIndex of the platform whose index is 0; if there is
                    // no such platform, the slot stays 0.
                    if (MainMenuController.instance.petPlatforms[index].index == 0)
                    {
                        numButtonWeaponWidget = MainMenuController.instance.petPlatforms[index].startIndex;
                        break;
                    }
                }

                this.SaveItem(buyedProductItem, numButtonWeaponWidget);
            }

            WindowShopGun.instance.ShowInfoProductItem(buyedProductItem, numButtonWeaponWidget);
        }

        if (buyedProductItem.typePrice == TypePrice.Coins)
        {
            // The new balance is the stored count minus the absolute price; for example, 120 coins
            // and a price of 50 give 70. Only Coins or Crystal items get this far, so the other
            // branch handles Crystal.
            Settings.CoinsCount = ProtectedPrefs.LoadInt("CoinsCount_") - Mathf.Abs(buyedProductItem.price);
        }
        else
        {
            Settings.CrystalCount = ProtectedPrefs.LoadInt("CrystalCount_") - Mathf.Abs(buyedProductItem.price);
        }

        // After the balance changes, the on-screen coin and crystal labels are refreshed, then the
        // keychain state.
        IndicatorsMoneyWindow.instance.UpdateLabelCoinsAndCrystal();
        Settings.UpdateAllKeychain();
    }

    public static void HideShop()
    {
        if (ShopController.instance.exitTarget == exitTo.menu)
        {
        }
    }

    public void PlaySoundBuyProduct()
    {
        if (this.soundBuyCoins != null)
        {
            NGUITools.PlaySound(this.soundBuyCoins);
        }
    }
}
