/*
 * Builds a row of shop buttons for one item category and removes it again. Load first calls
 * Unload, then fetches the category's items from ShopPreloader, sorts them in place by orderNumber
 * with the recursive Sorting, and spawns one button per item, copying the item's fields into its
 * ProductItem. productItemlist is the shared state: Load fills it, and Unload destroys every
 * listed button and empties it. FindByItemId is static and works on its own, searching the
 * category's Resources folder directly.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemLoader : MonoBehaviour
{	
	public UIGrid 					grid;
	public UIPanel					panel;
	public GameObject				buttonItemPrefab;
	
	public List<ProductItem>		productItemlist;

	public void Load(ShopItemTypes type)
	{
		Unload();
		
		BaseStoredItem[] items = ShopPreloader.instance.GetItems(type);
		
		// The guard keeps an empty array from reaching Sorting with an end index of -1.
		if (items.Length > 0)
			Sorting(items,0,items.Length - 1);
		for(int i = 0; i < items.Length; i++)
		{
			GameObject go = Instantiate(buttonItemPrefab) as GameObject;
			go.transform.parent = transform;
			// Buttons are laid out left to right by index. With cellWidth 120, the third item (i =
			// 2) sits at x = 240.
			go.transform.localPosition = new Vector3(grid.cellWidth * i, 0f, 0f);
			go.transform.localScale = Vector3.one;
			
			ProductItem curItem = go.GetComponent<ProductItem>();
			curItem.idItems					= items[i].idItem;
			curItem.titleName 				= items[i].titleName;
			curItem.typePrice					= items[i].typePrice;
			curItem.price						= items[i].price;
			curItem.showDialogBeforeBuy		= items[i].showDialogBeforeBuy;
			curItem.showInfoText				= items[i].showInfoText;
			curItem.playerMinimumLevel			= items[i].playerMinimumLevel;
			curItem.prefab						= items[i].prefab;
			curItem.shopItemType				= items[i].shopItemType;
			curItem.baseStoredItem				= items[i];
			
			productItemlist.Add(curItem);
		}
	}
	
	/// <summary>
	/// Quicksort by ascending orderNumber, using the middle element as pivot. For start 0 and end 4
	/// the pivot is index 2. Items with equal orderNumber may end up in either relative order.
	/// </summary>
	void Sorting(BaseStoredItem[] baseStoredItems,int start_index, int end_index)
	{
		int count_massive = end_index - start_index;
		int temp_index = (count_massive/2)+start_index;
		
		int numBasic = baseStoredItems[temp_index].orderNumber;
		
	    int first = start_index;
	    int last = end_index;
		
	    while (first <= last)
	    {
	        while (baseStoredItems[first].orderNumber < numBasic && first <= end_index )
	            ++first;
	 
	        while (baseStoredItems[last].orderNumber > numBasic && last >= start_index )
	            --last;
			
	        if (first <= last)
	        {
				BaseStoredItem temp = baseStoredItems[first];
	            baseStoredItems[first] = baseStoredItems[last];
	            baseStoredItems[last] = temp;
	            first++;
	            last--;
	        }
	    }
		
	    if (last > start_index)
	        Sorting(baseStoredItems, start_index, last);
	    if (first < end_index)
	        Sorting(baseStoredItems, first, end_index);
	}

	public void Unload()
	{
		if(productItemlist == null)
		{
			productItemlist = new List<ProductItem>();
		}
		if(productItemlist.Count > 0)
		{
			for (int i = 0; i < productItemlist.Count; i++) 
			{
				// Destroy only takes effect later in the frame, so detaching first removes the old
				// buttons from this object's children at once.
				productItemlist[i].transform.parent = null;
				Destroy(productItemlist[i].gameObject);
			}
			productItemlist.Clear();
		}
	}
	
	public static BaseStoredItem FindByItemId(string itemId, ShopItemTypes t)
	{
		string set = BaseStoredItem.GetShopCatagorySettings(t).resourcePatch;
		BaseStoredItem[] items = Resources.LoadAll<BaseStoredItem>(set);
		BaseStoredItem storedItem = null;
		for(int i = 0; i < items.Length; i++)
		{
			if(items[i].idItem == itemId)
			{
				storedItem = items[i];
				break;
			}
		}
		// Dropping the array leaves only the matched item referenced when unused assets are
		// unloaded below.
		items = new BaseStoredItem[0];
	
		Resources.UnloadUnusedAssets();
	
		return storedItem;
	}
}
