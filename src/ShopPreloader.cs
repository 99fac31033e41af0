using UnityEngine;
using System.Collections.Generic;

public class ShopPreloader : MonoBehaviour
{
    public static ShopPreloader instance = null;

    public CategoryPreloader[] categoryPreloaders;

    public static Dictionary<string, string> primaryLookup = null;

    public static Dictionary<string, string> secondaryLookup = null;

    public static List<string> primaryList = null;

    public static List<string> secondaryList = null;

    private void Awake()
    {
        ShopPreloader.instance = this;
        ShopPreloader.primaryLookup = new Dictionary<string, string>();
        ShopPreloader.secondaryLookup = new Dictionary<string, string>();
        ShopPreloader.primaryList = new List<string>();
        ShopPreloader.secondaryList = new List<string>();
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

        return null;
    }
}
