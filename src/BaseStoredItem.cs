/*
 * Holds the shop data for one item, set in the Inspector on the item's prefab. It also holds two
 * static tables the shop shares: combat class names and the category settings for each shop item
 * type. GetShopCatagorySettings looks a category up by the numeric value of its ShopItemTypes.
 * GiveOnFirstLoading grants a starter item during the first run by marking it owned and equipping
 * it in an empty slot.
 */
using System;
using UnityEngine;

public class BaseStoredItem : MonoBehaviour
{
    public ShopItemTypes shopItemType;

    [Tooltip("ПРЕФАБ АЙТЕМА")]
    public GameObject prefab;

    [Tooltip("ИД ЧТОБЫ ПОСТОЯННО ОБРАЩАТСЯ")]
    public string idItem;

    [Tooltip("НАЗВАНИЕ АЙТЕМА ПОЯВЛЯЕТСЯ ЕСЛИ ВЫБРАН")]
    public string titleName;

    [TextArea]
    public string infoText;

    [Tooltip("Покупается за валюту (монеты или гемы)")]
    public TypePrice typePrice;

    [Tooltip("Цена в валюте или в гемах")]
    public int price;

    [Tooltip("Минимальный уровень игрока, чтобы открыть покупку предмета")]
    public int playerMinimumLevel;

    [Tooltip("Диалог перед покупкой объекта")]
    public bool showDialogBeforeBuy;

    [Tooltip("Показать информацию о покупаемом объекте")]
    public bool showInfoText;

    [Tooltip("НОМЕР ЭЛЕМЕНТА В ИЕРАРХИИ (позиция в списке)")]
    public int orderNumber;

    [Tooltip("Выдается бесплатно при первом запуске игры")]
    public bool isGiveOnFirstStart;
    public bool isDisableInShop;

    [Tooltip("Позиция предмета в магазине")]
    public Vector3 shopLocalPosition = Vector3.zero;

    [Tooltip("Поворот предмета в магазине")]
    public Vector3 shopLocalRotation = Vector3.zero;

    [Tooltip("Маштаб предмета в магазине")]
    public Vector3 shopLocalScale = Vector3.one;

    public static string[] combatClassNames = new string[3]
    {
    "Close",
    "Range",
    "Tank"
    };

    /// <summary>
    /// This table is indexed by the integer value of ShopItemTypes, so the order of these seven
    /// entries must match the order of that enum.
    /// </summary>
    public static ShopCategorySettings[] shopCategorySettings = new ShopCategorySettings[7]
    {
    new ShopCategorySettings
    {
    title = "MELEE",
    resourcePatch = "Shop/WeaponMelee",
    targetTypeName = "Melee",
    isWeapon = true
    },
    new ShopCategorySettings
    {
    title = "STAFFS",
    resourcePatch = "Shop/WeaponRange",
    targetTypeName = "Range",
    isWeapon = true
    },
    new ShopCategorySettings
    {
    title = "GUNS",
    resourcePatch = "Shop/WeaponPremium",
    targetTypeName = "Range",
    isWeapon = true
    },
    new ShopCategorySettings
    {
    title = "Armors",
    resourcePatch = "Shop/Armor"
    },
    new ShopCategorySettings
    {
    title = "Skins",
    resourcePatch = "Shop/Skin"
    },
    new ShopCategorySettings
    {
    title = "Pets",
    resourcePatch = "Shop/Pet",
    isPet = true
    },
    new ShopCategorySettings
    {
    title = "All",
    resourcePatch = "Shop"
    }
    };

    public static ShopCategorySettings GetShopCatagorySettings(ShopItemTypes shopItemType)
    {
        // A type value outside 0 to 6 throws IndexOutOfRangeException.
        return BaseStoredItem.shopCategorySettings[(int)shopItemType];
    }

    public static void GiveOnFirstLoading(string itemKey, ShopItemTypes needShopItemType)
    {
        // Once the tutorial is done this call does nothing, so starter items are granted only
        // while the tutorial is still pending.
        if (Settings.isGameTutorialDone())
        {
            return;
        }

        // Ownership is a ProtectedPrefs bool stored under the item key itself, and it is written
        // only when it is not already set.
        if (!ProtectedPrefs.LoadBool(itemKey))
        {
            ProtectedPrefs.SaveBool(itemKey, true);
        }

        if (needShopItemType != ShopItemTypes.Pet)
        {
            // The item is equipped only if the slot for its type is empty, so an earlier choice is
            // never overwritten. The slot index is the type's integer value; for example, type
            // value 2 is saved under "SlotNumber2".
            if (string.IsNullOrEmpty(Settings.selectedItems[(int)needShopItemType]))
            {
                Settings.selectedItems[(int)needShopItemType] = itemKey;
                ProtectedPrefs.SaveString("SlotNumber" + (int)needShopItemType, itemKey);
            }

            return;
        }

        // Pets only ever fill pet slot 0, which is saved under "PetSlotNumber0".
        if (string.IsNullOrEmpty(Settings.selectedPets[0]))
        {
            Settings.selectedPets[0] = itemKey;
            ProtectedPrefs.SaveString("PetSlotNumber" + 0, itemKey);
        }
    }
}
