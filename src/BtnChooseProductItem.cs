using UnityEngine;

public class BtnChooseProductItem : MonoBehaviour {

    private ProductItem _productItem;

    private void Start()
    {
        _productItem = NGUITools.FindInParents<ProductItem>(transform);
    }

    private void OnClick()
    {
        if (3 < TutorialMenu.currentStepTutorial)
        {
            TutorialMenu.currentTypeTutorial = 8;
        }
        else
        {
            TutorialMenu.currentTypeTutorial = 3;
        }
        WindowShopGun.instance.ShowInfoProductItem(_productItem, 0);
    }
}
