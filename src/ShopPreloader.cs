/*
 * Builds shared shop lookup tables at startup. Awake publishes this instance, creates the empty
 * static dictionaries and id lists, then has each category preloader run Load. GetItems returns
 * the stored items of the first preloader whose type matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopPreloader : MonoBehaviour
{
    public static ShopPreloader instance = null;

    public CategoryPreloader[] categoryPreloaders;

    public static Dictionary<string, string> dictItemIdPrefabName = null;

    public static Dictionary<string, string> dictionaryPrefabNameItemName = null;

    public static List<string> allStoreItemIds = null;

    public static List<string> allStorePetItemIds = null;

    private void Awake()
    {
        ShopPreloader.instance = this;
        // Awake replaces these statics with new objects, so a second instance discards whatever
        // earlier preloaders added.
        ShopPreloader.dictItemIdPrefabName = new Dictionary<string, string>();
        ShopPreloader.dictionaryPrefabNameItemName = new Dictionary<string, string>();
        ShopPreloader.allStoreItemIds = new List<string>();
        ShopPreloader.allStorePetItemIds = new List<string>();
        for (int i = 0; i < this.categoryPreloaders.Length; ++i)
        {
            this.categoryPreloaders[i].Load();
        }
    }

    public BaseStoredItem[] GetItems(ShopItemTypes needShopItemType)
    {
        for (int i = 0; i < this.categoryPreloaders.Length; ++i)
        {
            if (this.categoryPreloaders[i].shopItemType == needShopItemType)
            {
                return this.categoryPreloaders[i].baseStoredItems;
            }
        }

        // Null rather than an empty array when no preloader has the type, so callers must check.
        return null;
    }
}
