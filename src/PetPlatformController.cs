/*
 * Animates one pet platform in the menu. Each frame it bobs the child model and slides the
 * platform toward its slot, which is either a shop slot or the start position that
 * MainMenuController recorded. In the shop it also creates a pet or shows product info when its
 * slot index leaves or reaches 0. MainMenuController changes index and isShop and calls the hide
 * and show methods, which run its shared platform coroutine.
 */
using Holoville.HOTween;
using UnityEngine;

public class PetPlatformController : MonoBehaviour
{
    public Transform childObject;
    public int startIndex;
    private int previousIndex;
    public int index;
    
    public bool isMoving;

    private bool isVisible;
    
    public bool isShop;

    public GameObject instancePet;

    void Start()
    {
        isVisible = true;
    }

    void Update()
    {
        if (MainMenuController.instance == null)
            return;

        // Bobs by up to 0.05 units; adding index offsets the phase so the platforms do not move in
        // step.
        childObject.transform.localPosition = Vector3.up * Mathf.Sin(Time.time + index) * 0.05f; 

        isMoving = false;

        bool isInPlace = isShop ?
                         (transform.position - MainMenuController.petShopPos[index]).sqrMagnitude < 0.01f :
                         (transform.position - MainMenuController.instance.petStartPositions[index]).sqrMagnitude < 0.01f;

        // previousIndex is only updated in the move block below, so these leave-0 and reach-0
        // checks fire whenever index has changed since the platform last moved.
        if (index != previousIndex && previousIndex == 0 && isShop)
        {
            WindowShopGun.CreatePetOnPlatform(Settings.selectedPets[startIndex], startIndex);
        }

        if (index != previousIndex && index == 0 && isShop)
        {
            // If the pet in this platform's selected slot has no product entry, the chosen shop
            // item's pet is created unless it is already one of the selected pets; otherwise that
            // product's info is shown.
            int productIndex = ShopController.instance.listItemProducts.FindIndex(x => x.idItems == Settings.selectedPets[startIndex]);
            //Свист не найден - создаем заново
            if (productIndex < 0)
            {
                bool isFind = false;
                for (int i = 0; i < Settings.selectedPets.Length; i++)
                {
                    if (WindowShopGun.instance.chooseProductItem.idItems == Settings.selectedPets[i])
                    {
                        isFind = true;
                        break;
                    }
                }
                if (!isFind)
                {
                    WindowShopGun.CreatePetOnPlatform(WindowShopGun.instance.chooseProductItem.idItems, startIndex);
                }
            }
            else
            {
                WindowShopGun.instance.ShowInfoProductItem(ShopController.instance.listItemProducts[productIndex], 0);
            }
        }

        if (isVisible && !isInPlace)
        {
            previousIndex = index;

            if (isShop)
            {
                transform.position = Vector3.MoveTowards(transform.position, MainMenuController.petShopPos[index], Time.deltaTime * 10);
            }
            else
            {
                transform.position = Vector3.MoveTowards(transform.position, MainMenuController.instance.petStartPositions[index], Time.deltaTime * 10);
            }
            isMoving = true;
        }
    }

    public void HidePetPlatform()
    {
        MainMenuController.showPetPlatform = false;
        isVisible = false;

        // The delay grows with index, so the platforms drop one after another, 0.1 seconds apart.
        StartCoroutine(MainMenuController.ChangePlatformWithDelay(true, index, transform, MainMenuController.instance.petStartPositions[index], 7f, true));

    }

    public void ShowPetPlatform()
    {
        MainMenuController.showPetPlatform = true;
        StartCoroutine(MainMenuController.ChangePlatformWithDelay(false, index, transform, MainMenuController.instance.petStartPositions[index], 7f, true));

        // isVisible stays false for about as long as the rise takes, so Update does not also slide
        // the platform toward its slot while it rises.
        Invoke("SetVisibleTrue", 1f);
    }

    void SetVisibleTrue()
    {
        isVisible = true;
    }
}
