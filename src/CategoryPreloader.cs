/*
 * Loads every stored item of one shop category from Resources and registers its id, prefab name
 * and title in shared ShopPreloader lookups, granting flagged items at once. A coroutine per item
 * then waits a frame and lists its id as pet or general only if the player's level reaches the
 * item's minimum.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;


public class CategoryPreloader : MonoBehaviour
{
    public ShopItemTypes shopItemType;
    public BaseStoredItem[] baseStoredItems;

    public void Load()
    {
        string resourcePath = BaseStoredItem.GetShopCatagorySettings(shopItemType).resourcePatch;
        baseStoredItems = Resources.LoadAll<BaseStoredItem>(resourcePath);
        for (int i = 0; i < baseStoredItems.Length; i++)
        {
            // Dictionary Add throws if an id or prefab name was already registered.
            ShopPreloader.dictItemIdPrefabName.Add(baseStoredItems[i].idItem, baseStoredItems[i].prefab.name);
            // The key matches the name Unity gives instantiated prefab copies.
            ShopPreloader.dictionaryPrefabNameItemName.Add(baseStoredItems[i].prefab.name + "(Clone)", baseStoredItems[i].titleName);
            StartCoroutine(CheckItem(i));

            if (baseStoredItems[i].isGiveOnFirstStart == true)
            {
                BaseStoredItem.GiveOnFirstLoading(baseStoredItems[i].idItem, baseStoredItems[i].shopItemType);
            }
        }
    }
    IEnumerator CheckItem(int i)
    {
        yield return null;
        int level = GameUnitExp.GetLevelByExp(Settings.PlayerExp, ExpTableType.Player);
        if (level >= baseStoredItems[i].playerMinimumLevel) //Если уровень игрока недостаточен, то скипаем предмет
        {  
            if (baseStoredItems[i].shopItemType != ShopItemTypes.Pet)
                ShopPreloader.allStoreItemIds.Add(baseStoredItems[i].idItem);
            else
                ShopPreloader.allStorePetItemIds.Add(baseStoredItems[i].idItem);
        }
    }
}
