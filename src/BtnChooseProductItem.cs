/*
 * Clicking this button sets the melee-weapon tutorial state and opens shop details for the product
 * item found among its parents.
 */
using UnityEngine;

public class BtnChooseProductItem : MonoBehaviour {

    private ProductItem _productItem;

    private void Start()
    {
        _productItem = NGUITools.FindInParents<ProductItem>(transform);
    }

    private void OnClick()
    {
        // Steps above 3 choose the enter state; steps up to 3 choose the click state.
        if (3 < TutorialMenu.currentStepTutorial)
        {
            TutorialMenu.currentTypeTutorial = TutorialStates.ENTER_NEW_WEAPON_MELEE_STATE;
        }
        else
        {
            TutorialMenu.currentTypeTutorial = TutorialStates.CLICK_NEW_WEAPON_MELEE_STATE;
        }
        WindowShopGun.instance.ShowInfoProductItem(_productItem, 0);
    }
}
