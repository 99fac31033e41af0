/*
 * Forwards a click to the main menu as the negated index of the enclosing pet platform.
 */
using UnityEngine;

public class PetPlatformTouchZone : MonoBehaviour
{
    private PetPlatformController ourPetPlatform;

    void Start()
    {
        // The search starts at the parent, so it skips this object itself.
        ourPetPlatform = NGUITools.FindInParents<PetPlatformController>(transform.parent);
    }

    public void Click()
    {
        MainMenuController.instance.ChangePetPlatformIndex(-ourPetPlatform.index);
    }
}
