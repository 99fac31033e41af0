/*
 * Keeps track of which weapon a player character holds, as an index into the shared path list, and
 * rebuilds the Weapon object whenever that index changes. Shop selections enter through
 * CreateWeapon(itemId, type), which maps the item to a path index; the parameterless CreateWeapon
 * destroys the old weapon, spawns the new one and SetWeapon pushes it into the CharacterMotor.
 * Game weapon switching cycles melee, range and premium categories through Settings.selectedItems,
 * skipping empty slots, while SetNextWeapon and SetPreviousWeapon step through the raw list
 * offline or with test bots. The current category is static, so all instances share it.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponPlayer : Photon.MonoBehaviour
{
    /// <summary>
    /// Entries are "&lt;category folder&gt;/&lt;prefab name&gt;" below Prefabs/Weapons/, and
    /// positions in this list are what IDStaffCurrent indexes.
    /// </summary>
    public static List<string> weaponPaths = new List<string> {
        "Range/staff_teslagun",
        "Range/staff_freezer",
        "Range/staff_mortira",
        "Range/staff_healgun",
        "Range/staff_Sphere_flame",
            "Range/staff_stone",
        "Melee/Axe_ice" ,
        "Range/staff_electro" ,
        "Melee/Cudgel" ,
        "Range/staff_fire" ,
        "Melee/Fire_Sword" ,
        "Range/staff_ice" ,
        "Melee/Kirka" ,
        "Range/staff_nature" ,
        "Melee/Sword_Scourge"
    };
    private static ShopItemTypes currentWeaponType;

    private Weapon curWeapon;
    public int IDStaffCurrent;
    public string idWeapon = weaponPaths[0];
    public Weapon weaponPrefab;

    private CharacterMotor characterMotor;

    private bool isInitWeaponOurPlayer;

    public string NameWeapon()
    {
        return weaponPaths[IDStaffCurrent];
    }

    void Awake()
    {
        Debug.Log("PhotonNetwork.offlineMode = " + PhotonNetwork.offlineMode);
        if (PhotonNetwork.offlineMode)
        {
            isInitWeaponOurPlayer = true;
        }
    }

    void Start()
    {
        if (characterMotor == null)
        {
            characterMotor = GetComponent<CharacterMotor>();
        }

        // Only the locally owned character, offline or test-bot players, gets a weapon set up;
        // bots and tutorial bots are skipped.
        if (isInitWeaponOurPlayer || PhotonNetwork.offlineMode || BotController.isTestBotsInGame || (PhotonNetwork.inRoom && photonView.isMine))
        {
            if (!characterMotor.isTutorialBot && !characterMotor.isBot)
            {
                InitWeaponOurPlayer();
            }
        }
        else
        {
            Debug.Log("request weapon on base character");
        }
    }

    void InitWeaponOurPlayer()
    {
        IDStaffCurrent = 0;
        currentWeaponType = ShopItemTypes.WeaponPremium;
        // Starting from premium, the next-step order tries melee first, then range, then premium,
        // taking the first category with a selected item.
        SetNextGameWeapon(3);
        ScrollEvents.NeedsRefresh = true;
    }

    /// <summary>
    /// Recieve command to create weapon type of current magazin
    /// </summary>
    public void CreateWeapon()
    {
        if (curWeapon != null)
        {
            // Detached before destruction so it leaves the character's hierarchy at once.
            curWeapon.gameObject.transform.parent = null;
            // Network destruction is used online outside the main menu; otherwise the weapon is
            // destroyed locally.
            if (!PhotonNetwork.offlineMode && MainMenuController.instance == null)
            {
                PhotonNetwork.Destroy(curWeapon.gameObject);
            }
            else
            {
                GameObject.Destroy(curWeapon.gameObject);
            }
        }

        string weaponFolderPath = "Prefabs/Weapons/";
        curWeapon = WeaponManager.instance.CreateWeapon(weaponFolderPath + weaponPaths[IDStaffCurrent], gameObject);
        SetWeapon();
    }

    public static string GetWeaponGameName()
    {
        var weaponItemId = Settings.selectedItems[(int)currentWeaponType];
        Debug.Log(weaponItemId);
        return weaponItemId;
    }

    /// <summary>
    /// Loads a new weapon (cloned)
    /// </summary>
    /// <param name="itemId"></param>
    public void CreateWeapon(string itemId, ShopItemTypes weap_type)
    {
        // Non-weapon shop types are ignored.
        if (weap_type != ShopItemTypes.WeaponMelee && weap_type != ShopItemTypes.WeaponRange && weap_type != ShopItemTypes.WeaponPremium)
        {
            return;
        }
        // Bots do not change the shared static category.
        if (!GetComponent<CharacterMotor>().isBot) currentWeaponType = weap_type;

        //Find Weapon
        BaseStoredItem targetItem = ItemLoader.FindByItemId(itemId, weap_type);
        if (targetItem == null)
        {
            return;
        }

        //Check targetItemName
        ShopCategorySettings catSettings = BaseStoredItem.GetShopCatagorySettings(targetItem.shopItemType);

        for (int i = 0; i < weaponPaths.Count; i++)
        {
            // When no path matches, IDStaffCurrent keeps its old value and the previous weapon is
            // rebuilt.
            if (weaponPaths[i] == catSettings.targetTypeName + "/" + targetItem.prefab.name)
            {
                IDStaffCurrent = i;
                break;
            }
        }

        CreateWeapon();
    }

    private void SetWeapon()
    {
        if (characterMotor == null)
        {
            characterMotor = GetComponent<CharacterMotor>();
        }

        if (characterMotor == null || curWeapon == null)
            return;
        characterMotor.curWeaponPlayer = curWeapon;
        // Pushes the new weapon, its animation ID and its mobility factor into the motor so both
        // stay in step with the held weapon.
        characterMotor.CharacterAnimation.SetWeaponId(curWeapon.weaponId);

        characterMotor.factorMobility = curWeapon.factorWeaponToCharacterPosition;
    }

    // go to next weapon
    public void SetNextWeapon()
    {
        if (PhotonNetwork.offlineMode || BotController.isTestBotsInGame)
        {
            IDStaffCurrent++;
            // Wraps around the 15 entries: index 14 steps to 0.
            if (IDStaffCurrent > weaponPaths.Count - 1)
            {
                IDStaffCurrent = 0;
            }
            CreateWeapon();
        }
    }

    //same as we set just NCC weapon
    public void SetPreviousGameWeapon(int ncc)
    {
        if (ncc <= 0)
        {
            return;
        }

        if(GameTutorialController.instance != null)
        {
            GameTutorialController.instance.isWeaponSwipe = true;
        }

        int nextWeaponIndex = -1;
        // Steps backward through premium, range and melee, the reverse of SetNextGameWeapon.
        switch (currentWeaponType)
        {
            case ShopItemTypes.WeaponMelee:
                nextWeaponIndex = (int)ShopItemTypes.WeaponPremium;
                break;
            case ShopItemTypes.WeaponRange:
                nextWeaponIndex = (int)ShopItemTypes.WeaponMelee;
                break;
            case ShopItemTypes.WeaponPremium:
                nextWeaponIndex = (int)ShopItemTypes.WeaponRange;
                break;
        }

        if (nextWeaponIndex >= 0)
        {
            if (!string.IsNullOrEmpty(Settings.selectedItems[nextWeaponIndex]))
            {
                CreateWeapon(Settings.selectedItems[nextWeaponIndex], (ShopItemTypes)nextWeaponIndex);
            }
            else
            {
                // An empty slot makes that category current and tries the next one; ncc caps
                // attempts, e.g. 3 covers all three categories once, then stops without a change.
                currentWeaponType = (ShopItemTypes)nextWeaponIndex;
                SetPreviousGameWeapon(ncc - 1);
            }

        }
    }

    //go to next game weapon
    public void SetNextGameWeapon(int ncc)
    {
        if (ncc <= 0)
        {
            return;
        }

        if(GameTutorialController.instance != null)
        {
            GameTutorialController.instance.isWeaponSwipe = true;
        }

        int nextWeaponIndex = -1;
        switch (currentWeaponType)
        {
            case ShopItemTypes.WeaponMelee:
                nextWeaponIndex = (int)ShopItemTypes.WeaponRange;
                break;
            case ShopItemTypes.WeaponRange:
                nextWeaponIndex = (int)ShopItemTypes.WeaponPremium;
                break;
            case ShopItemTypes.WeaponPremium:
                nextWeaponIndex = (int)ShopItemTypes.WeaponMelee;
                break;
        }

        if (nextWeaponIndex >= 0)
        {
            if (!string.IsNullOrEmpty(Settings.selectedItems[nextWeaponIndex]))
            {
                CreateWeapon(Settings.selectedItems[nextWeaponIndex], (ShopItemTypes)nextWeaponIndex);
            }
            else
            {
                currentWeaponType = (ShopItemTypes)nextWeaponIndex;
                SetNextGameWeapon(ncc - 1);
            }

        }
    }

    // go to previous weapon
    public void SetPreviousWeapon()
    {
        if (PhotonNetwork.offlineMode || BotController.isTestBotsInGame)
        {
            IDStaffCurrent--;
            if (IDStaffCurrent < 0)
            {
                // Stepping back from 0 wraps to the last entry, index 14.
                IDStaffCurrent = weaponPaths.Count - 1;
            }
            CreateWeapon();
        }
    }
}
