/*
 * Builds a catalogue of pet data at startup from every GameUnitInfo under the MOB/MON resources
 * folder. Hit points and mobility are scaled by TypeMON and by the prefab's startLevel. Start
 * fills the petInfos slots with catalogue entries for the pets picked in Settings.selectedPets,
 * matched through the shop items. StartSummon spawns a summon particle, and half a second later
 * creates the pet through the motor, then applies the stored attack interval, speed and hit points
 * to it. For the local player it also binds the pet to its HUD slot and can spend a spare life to
 * revive a dead pet.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class SettingsTypePet
{
    public int HP = 100;
    public float speedAttack = 1f;
    /// <summary>
    /// These are base values for one pet type. HP and mobility are scaled by level in Awake, while
    /// speedAttack is copied unscaled.
    /// </summary>
    public float mobility = 1f;
}

public class PetManager : MonoBehaviour
{
    public const string pathToParticleSummon = "Prefabs/Particles/ParticleSummon";
    public const string pathToParticleDesummon = "Prefabs/Particles/ParticleDesummon";
    /// <summary>
    /// The first PetManager to wake becomes the instance. OnDestroy clears it only if the instance
    /// is the one being destroyed.
    /// </summary>
    public static PetManager instance;

    public List<PetInfo> listPetInfoAll = new List<PetInfo>();
    public PetInfo[] petInfos = new PetInfo[5];
    public PetInfo petInfoCurrentPet;

    public SettingsTypePet sCloseDD;
    public SettingsTypePet sRangeDD;
    public SettingsTypePet sTank;

    /// <summary>
    /// This is static, so every PetManager shares it. It starts at 5 and UpdatePetInfos overwrites
    /// it with the number of non-empty selections.
    /// </summary>
    public static int LengthPetInfo = 5;
    public int curPetInfoIdx;

    int currentOldSet = -1;
    int currentNewSet = -1;
    int reaminZeroSet = -1;

    /// <summary>
    /// Holds the summon position used for the local player. The bot branch uses a local variable
    /// instead.
    /// </summary>
    Vector3 posSummon;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        GameUnitInfo[] MobsInfo = Resources.LoadAll<GameUnitInfo>("MOB/MON");

        foreach (GameUnitInfo curMon in MobsInfo)
        {
            PetInfo petInfo = new PetInfo();

            BaseMOBMotor baseMotor = curMon.GetComponent<BaseMOBMotor>();

            // Without a BaseMOBMotor, the path, type and summon time keep their PetInfo defaults.
            if (baseMotor != null)
            {
                petInfo.pathToPet = baseMotor.pathToPref + "/" + curMon.gameObject.name;
                petInfo.typePet = baseMotor.typeMON;
                petInfo.timeSummon = baseMotor.timeDelayBeforeCreate;
            }

            // The "(Clone)" suffix is the name Unity gives instantiated copies. This is how
            // SetSettingsTypePet finds the entry again from a spawned pet's name.
            petInfo.namePet = curMon.gameObject.name + "(Clone)";
            petInfo.unitName = curMon.displayName;

            // The type checks are separate ifs. A type that matches none of them keeps the
            // prefab's own maxHitPoints and the PetInfo defaults for mobility and speedAttack.
            if (petInfo.typePet == TypeMON.CloseDD)
            {
                // The scaled hit points are also written into the loaded prefab's GameUnitInfo,
                // not only into the PetInfo.
                curMon.maxHitPoints = GameUnitInfo.CalcLevelParams(this.sCloseDD.HP, baseMotor.startLevel);
                petInfo.maxHitPoints = GameUnitInfo.CalcLevelParams(this.sCloseDD.HP, baseMotor.startLevel);
                // Mobility is cast to int before scaling, so any fraction is dropped. For example,
                // 1.5 becomes 1.
                petInfo.mobility = GameUnitInfo.CalcLevelParams((int)this.sCloseDD.mobility, baseMotor.startLevel);
                petInfo.speedAttack = this.sCloseDD.speedAttack;
            }

            if (petInfo.typePet == TypeMON.RangeDD)
            {
                curMon.maxHitPoints = GameUnitInfo.CalcLevelParams(this.sRangeDD.HP, baseMotor.startLevel);
                petInfo.maxHitPoints = GameUnitInfo.CalcLevelParams(this.sRangeDD.HP, baseMotor.startLevel);
                petInfo.mobility = GameUnitInfo.CalcLevelParams((int)this.sRangeDD.mobility, baseMotor.startLevel);
                petInfo.speedAttack = this.sRangeDD.speedAttack;
            }

            if (petInfo.typePet == TypeMON.Tank)
            {
                curMon.maxHitPoints = GameUnitInfo.CalcLevelParams(this.sTank.HP, baseMotor.startLevel);
                petInfo.maxHitPoints = GameUnitInfo.CalcLevelParams(this.sTank.HP, baseMotor.startLevel);
                petInfo.mobility = GameUnitInfo.CalcLevelParams((int)this.sTank.mobility, baseMotor.startLevel);
                petInfo.speedAttack = this.sTank.speedAttack;
            }

            // hitPoints is read back from the prefab, which for the three handled types now holds
            // the scaled value written above.
            petInfo.hitPoints = curMon.maxHitPoints;
            petInfo.armorPoints = curMon.maxArmorPoints;
            // The height is the world y of the first grandchild under the animator's object, but
            // never below 1. StartSummon uses it as the summon particle's offset.
            petInfo.height = Mathf.Max(1f, curMon.mobAnimation.animator.gameObject.transform.GetChild(0).GetChild(0).position.y);

            this.listPetInfoAll.Add(petInfo);
        }

        // This runs before Start calls UpdatePetInfos, so it resets whatever the first
        // LengthPetInfo slots hold at this point.
        SetNewPet();

        // Asks Unity to unload assets that are no longer referenced after the scan.
        Resources.UnloadUnusedAssets();
    }

    public void UpdatePetInfos()
    {
        List<string> items = new List<string>();

        // Empty selections are skipped, so slot indexes follow the compacted list, not the
        // positions in Settings.selectedPets. For example, {"a", "", "b"} gives items {"a","b"}
        // and LengthPetInfo 2.
        for (int i = 0; i < Settings.selectedPets.Length; i++)
        {
            if (string.IsNullOrEmpty(Settings.selectedPets[i])) continue;

            items.Add(Settings.selectedPets[i]);
        }

        LengthPetInfo = items.Count;

        BaseStoredItem[] pets = ShopPreloader.instance.GetItems(ShopItemTypes.Pet);

        for (int i = 0; i < LengthPetInfo; i++)
        {
            string petPath = string.Empty;

            for (int j = 0; j < pets.Length; j++)
            {
                // A selection is matched first to a shop item by idItem, then to a catalogue entry
                // through that item's prefab name plus "(Clone)".
                if (pets[j].idItem == items[i])
                {
                    petPath = pets[j].prefab.name + "(Clone)";
                    break;
                }
            }

            // An id with no matching shop item leaves its slot as it was.
            if (string.IsNullOrEmpty(petPath))
                continue;

            for (int j = 0; j < listPetInfoAll.Count; j++)
            {
                // There is no break, so when several entries share the name, the last one wins.
                // PetInfo is a reference type, so the slot is the catalogue entry itself, and
                // Reset changes that entry.
                if (listPetInfoAll[j].namePet == petPath)
                {
                    petInfos[i] = listPetInfoAll[j];
                    petInfos[i].Reset();
                }
            }
        }
    }

    public void SetNewPet()
    {
        // Only the first LengthPetInfo slots are reset.
        for (int i = 0; i < LengthPetInfo; i++)
        {
            petInfos[i].Reset();
        }
    }

    void Start()
    {
        UpdatePetInfos();
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    void Update()
    {
        if (GameController.instance == null)
            return;
    }

    /// <summary>
    /// Uses a linear search that returns the first match, or null when there is none.
    /// GetPetInfoByName works the same way.
    /// </summary>
    public PetInfo GetPetInfoByPath(string path)
    {
        foreach (PetInfo pI in this.listPetInfoAll)
        {
            if (pI.pathToPet == path)
            {
                return pI;
            }
        }

        return null;
    }

    public PetInfo GetPetInfoByName(string name)
    {
        foreach (PetInfo pI in this.listPetInfoAll)
        {
            if (pI.namePet == name)
            {
                return pI;
            }
        }

        return null;
    }

    public void StartSummon(int idx, CharacterMotor motor)
    {
        // curPetInfoIdx has to be set first, because the PetInfo overload reads it to pick the HUD
        // indicator and button for the local player.
        this.curPetInfoIdx = idx;
        StartSummon(petInfos[idx], motor);
    }

    public void StartSummon(PetInfo selectedPet, CharacterMotor motor)
    {
        if (motor.isBot == false)
        {
            posSummon = motor.GetPetSummonPosition();
            this.petInfoCurrentPet = selectedPet;
            // Calling the PetInfo overload directly binds the HUD slot from whichever index was
            // set last.
            this.petInfoCurrentPet.indicatorHP = GameWindow.instance.PetHPBacks[curPetInfoIdx];
            this.petInfoCurrentPet.petActiveSprite = GameWindow.instance.PetButtonBg[curPetInfoIdx];

            // A dead pet with spare lives is revived with full hit points at the cost of one life.
            // For example, hitPoints 0 and lifeCount 2 become maxHitPoints and 1. With lifeCount 0
            // the pet stays at 0 and nothing is summoned.
            if (this.petInfoCurrentPet.hitPoints == 0 && this.petInfoCurrentPet.lifeCount > 0)
            {
                this.petInfoCurrentPet.hitPoints = this.petInfoCurrentPet.maxHitPoints;
                this.petInfoCurrentPet.lifeCount--;
            }

            if (this.petInfoCurrentPet.hitPoints > 0)
            {
                // A zero summon position skips only the particle. The creation coroutine still
                // starts, using that position.
                if (posSummon != Vector3.zero)
                {
                    GameObject particle;

                    // Online, the particle is spawned through Photon so the room shares it.
                    // Offline, the prefab is loaded from Resources and instantiated locally.
                    if (!PhotonNetwork.offlineMode)
                        particle = PhotonNetwork.Instantiate(pathToParticleSummon, posSummon, Quaternion.identity, 0);
                    else
                    {
                        particle = Resources.Load(pathToParticleSummon) as GameObject;
                        particle = Instantiate(particle, posSummon, Quaternion.identity) as GameObject;
                    }

                    particle.GetComponent<SummonSettings>().offset = selectedPet.height;
                }

                StartCoroutine(CreatePetAfterSummon(selectedPet, motor, posSummon));
            }
        }

        else
        {
            // Bots skip the life and hit point checks and the HUD binding. The local variable
            // leaves the posSummon field holding the local player's value.
            Vector3 posSummon = motor.GetPetSummonPosition();

            if (posSummon != Vector3.zero)
            {
                GameObject particle;

                if (!PhotonNetwork.offlineMode)
                    particle = PhotonNetwork.Instantiate(pathToParticleSummon, posSummon, Quaternion.identity, 0);
                else
                {
                    particle = Resources.Load(pathToParticleSummon) as GameObject;
                    particle = Instantiate(particle, posSummon, Quaternion.identity) as GameObject;
                }

                particle.GetComponent<SummonSettings>().offset = selectedPet.height;
            }

            StartCoroutine(CreatePetAfterSummon(selectedPet, motor, posSummon));
        }
    }

    IEnumerator CreatePetAfterSummon(PetInfo curPetInfo, CharacterMotor motor, Vector3 posSummon)
    {
        // The summoner's hit points are checked both before and after the half-second wait. A
        // summoner at zero hit points at either check creates no pet.
        if (motor.gameUnitInfo.HitPoints != 0)
        {
            yield return new WaitForSeconds(0.5f);

            if (motor.gameUnitInfo.HitPoints != 0)
            {
                GameObject go = motor.CreateMON(curPetInfo.pathToPet, posSummon);
                // SetSettingsTypePet finds the catalogue entry by the spawned object's name.
                SetSettingsTypePet(go);
            }
        }
    }

    public void SetSettingsTypePet(GameObject petGameObject)
    {
        // This relies on the spawned object's name matching a namePet value, which is in the
        // "(Clone)" form.
        PetInfo petInfo = GetPetInfoByName(petGameObject.name);
        // The attack interval is the type's speedAttack plus 0.05, so for example 1 becomes 1.05.
        petGameObject.GetComponent<BaseMOBMotor>().TimeBetweenAttacks = petInfo.speedAttack + 0.05f;
        petGameObject.GetComponent<BaseMOBMotor>().NormalSpeed = petInfo.mobility;
        // The same mobility value drives both the motor's NormalSpeed and the NavMeshAgent's
        // speed.
        petGameObject.GetComponent<NavMeshAgent>().speed = petInfo.mobility;
        petGameObject.GetComponent<GameUnitInfo>().maxHitPoints = petInfo.maxHitPoints;
    }
}
