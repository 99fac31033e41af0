/*
 * Shows the default icon when Settings.selectedItems has no entry for this shopItemType. Otherwise
 * it hides the default icon and loads the selected item's texture from Resources asynchronously.
 */
using UnityEngine;
using System.Collections;

public partial class CategoryButton : MonoBehaviour {

    public ShopItemTypes shopItemType;
    public GameObject defaultIcon;

    void OnEnable()
    {   
        bool isCustomState = !string.IsNullOrEmpty(Settings.selectedItems[(int)shopItemType]);
        defaultIcon.SetActive(!isCustomState);
        if (isCustomState)
        {
            StartCoroutine(LoadIcon());
        }
    }

    private IEnumerator LoadIcon()
    {
        // Path is "UI/", then the category's resourcePatch, then the selected item name.
        string fullPath = "UI/" + BaseStoredItem.GetShopCatagorySettings(shopItemType).resourcePatch + "/" + Settings.selectedItems[(int)shopItemType];
        ResourceRequest request = Resources.LoadAsync<Texture2D>(fullPath);
        yield return request;

        if (request.isDone)
        {
            // A missing asset yields null, leaving itemIcon without a texture.
            itemIcon.mainTexture = request.asset as Texture2D;
        }
    }
}
