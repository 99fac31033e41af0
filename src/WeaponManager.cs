/*
 * Finds the local player's WeaponPlayer, forwards weapon switching to it, and creates weapons
 * attached to a target object. Start waits only in a match, until GameController.player exists;
 * Init then reads WeaponPlayer from the menu player or the match player. CreateWeapon by name
 * loads a prefab and passes it to the prefab overload. That overload instantiates locally offline
 * or in the menu, and through Photon otherwise.
 */
using UnityEngine;
using System.Collections;

public class WeaponManager : MonoBehaviour
{
    public static WeaponManager instance;
    public WeaponPlayer testObjectWeaponPlayer;

    void Awake ()
    {
        instance = this;
    }

    IEnumerator Start()
    {
        // When the menu controller already exists this inner loop ends at once, so in the menu
        // Init runs on the first frame.
        if (MainMenuController.instance != null)
        {
            while (MainMenuController.instance == null)
            {
                yield return null;
            }
        }
        else
        {
            while (GameController.player == null)
            {
                yield return null;
            }
        }

        Init();
    }

    void Init()
    {
        if (MainMenuController.instance != null)
        {
            testObjectWeaponPlayer = MainMenuController.instance.ourPlayer.GetComponent<WeaponPlayer>();
        }
        else
        {
            testObjectWeaponPlayer = GameController.player.gameObject.GetComponent<WeaponPlayer>();
        }
    }

    void OnDestroy()
    {
        instance = null;
    }

	public void NextOurGameWeapon()
	{
		// Each switch method does nothing while no WeaponPlayer has been found.
		if(testObjectWeaponPlayer != null)
		{
            testObjectWeaponPlayer.SetNextGameWeapon(3);
		}
	}

    public void NextOurWeapon()
    {
		if(testObjectWeaponPlayer != null)
		{
        	testObjectWeaponPlayer.SetNextWeapon();
		}
    }

    public void PreviousOurWeapon()
    {
		if(testObjectWeaponPlayer != null)
		{
        	testObjectWeaponPlayer.SetPreviousWeapon();
		}
    }

    // Get Weapon from Resources and attach to NPC of GameObject
    public Weapon CreateWeapon(string namePrefabWeapon, GameObject attackGO)
    {
        GameObject prefabWeapon = Resources.Load(namePrefabWeapon) as GameObject;
        // Returns null when no resource has this path or the prefab lacks a Weapon component.
        if (prefabWeapon == null)
        {
            return null;
        }
        else
        {
            Weapon goPrefabWeoapon = prefabWeapon.GetComponent<Weapon>();
            if (goPrefabWeoapon != null)
            {
                return CreateWeapon(goPrefabWeoapon, attackGO);
            }
        }

        return null;
    }

    //создает оружие на определенном GameObject
    public Weapon CreateWeapon(Weapon prefabWeapon, GameObject targetCloin)
    {
        if (targetCloin == null)
            return null;

        Weapon weapon = null;

        if(PhotonNetwork.offlineMode || MainMenuController.instance != null)
        {
            weapon = (Instantiate(prefabWeapon.gameObject) as GameObject).GetComponent<Weapon>();
            weapon.AddAsChildToParentObj(targetCloin);
        }
		else
		{
			PhotonView netClone = targetCloin.GetComponent<PhotonView>();
		    // Only the client owning the target spawns the networked weapon; other clients, or a
		    // target without a PhotonView, get null.
		    if (netClone != null && netClone.isMine)
		    {
				string pathForWeaponFolder = string.Empty;
				string folderWeapon = string.Empty;
				switch (prefabWeapon.typeBot)
				{
					case TypeMaleBot.MaleMelee:
						folderWeapon = "Melee";
						break;
					case TypeMaleBot.MaleRange:
						folderWeapon = "Range";
						break;
					default:
						folderWeapon = "Pet";
						break;
				}

			    if (string.IsNullOrEmpty(folderWeapon))
			    {
				    Debug.LogError("Prefabs/Weapons/" + folderWeapon + "/" + prefabWeapon.gameObject.name);
			    }

			    // For example, a MaleMelee prefab named Axe gives Prefabs/Weapons/Melee/Axe; any
			    // type other than MaleMelee or MaleRange uses Pet.
			    pathForWeaponFolder = "Prefabs/Weapons/" + folderWeapon + "/" +
			                          prefabWeapon.gameObject.name;
		        weapon = PhotonNetwork.Instantiate(pathForWeaponFolder, Vector3.up * -1000, Quaternion.identity,0).GetComponent<Weapon>();
				// Buffered so that clients joining later also attach the weapon to the view with
				// this ID.
				weapon.photonView.RPC("AddAsChildToParentWithID", PhotonTargets.AllBuffered, netClone.viewID);
			}
        }

        return weapon;
    }
}
