/*
 * Drives a networked pet unit. The owning client steers its NavMeshAgent toward destinationPoint,
 * picks run, jump or idle animations from the agent's velocity and off-mesh links, and plays the
 * death sequence when hit points reach zero. Start sets it up: weapons are created only on the
 * owner or offline, the animator's FXAnimator event is hooked to Shoot, non-owners drop their
 * NavMeshAgent, and the pet is registered with GameController as the player's pet or another
 * unit's pet, then announced to other clients by a buffered RPC. An attack takes two steps: Attack
 * rate-limits the call, picks a weapon by weighted random choice and starts its animation, and the
 * animation event later calls Shoot, which fires that weapon at the stored target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BaseMOBMotor : Photon.MonoBehaviour
{
    public GameUnitInfo gameUnitInfo;

    public float NormalSpeed = 5f;
    public float JumpSpeed = 1.5f;
    public float TimeBetweenAttacks = 5f;

    public BaseMOBAnimation baseMOBAnimation;
    public NavMeshAgent navMeshAgent;
    public DamageReciver damageReciver;

    public Vector3 destinationPoint;
    public GameObject positionWeapon;
    public AddSettingsWeaponMod[] weapons;

    /// <summary>
    /// Sum of applyProbability over all weapons, built up in CreateAllWeapon. It is the exclusive
    /// upper bound of the roll in GetAddSettingsWeapon, and it stays 0 on clients that skip weapon
    /// creation.
    /// </summary>
    private int totalApplyProbability;

    public bool IsAddToOtherPokemonList = true;

    // данный отспуп необходим, если используется полет (для верменных летающих мобов)
    public float hudOffsetYForFlying = 1.5f;

    // используется, если пит летающий (временная типа переменная)
    public GameObject flyingBody;
    /// <summary>
    /// Extra height added to the root's y to form the flying body's target height. It is set to 0
    /// in Start and changed nowhere else in this class.
    /// </summary>
    private float curFlyOffsetY = 0f;
    /// <summary>
    /// Eased height of the flying body, or the root's y when there is none. LateUpdate places the
    /// HUD anchor from this value.
    /// </summary>
    private float curFlyHeight;
    private float curFlyTargetHeight;

    public float dealDamageTimeDelay = 1.5f;

    /// <summary>
    /// Time.time of the last accepted Attack call. Start initialises it, so even the first attack
    /// waits TimeBetweenAttacks.
    /// </summary>
    private float lastAttackTime;

    /// <summary>
    /// Lets Update call SetDestination only when destinationPoint has changed, rather than every
    /// frame.
    /// </summary>
    private Vector3 lastDestinationPoint;

    // текущее состояние
    private MotorState curState;

    // тип пета
    public TypeMON typeMON;

    public String pathToPref = string.Empty;

    /// <summary>
    /// Attack stores the target and the chosen weapon here, and Shoot reads them when the animation
    /// event fires. Shoot clears the weapon, so one Attack yields at most one shot.
    /// </summary>
    private GameUnit curTargetGameUnit;
    private AddSettingsWeaponMod curWeaponMod;
    private BaseMOBAI baseMOBAI;

    // точка из которой выущены файерболы (ранг)
    public Transform PointForShoot;

    public float timeDelayBeforeCreate = 2f;
    /// <summary>
    /// Gates the copy of hit and armor points from PetManager in SetSettingsPet.
    /// </summary>
    private bool isStartSetting = true;

    private FXAnimator fxAnimator;

    public int startLevel = 1;

    /// <summary>
    /// The attackedEnemy for which BuildLine last ran. UpdateLastAttackedUnit compares against it
    /// to notice a change of target.
    /// </summary>
    private GameObject enemy;

    /// <summary>
    /// View ID of the owning unit. It is matched against the player and enemyGameUnits to register
    /// the pet, and it is sent to other clients.
    /// </summary>
    public int masterPhotonViewId;
    public GameUnit masterGameUnit;

    void Start()
    {
        baseMOBAI = GetComponent<BaseMOBAI>();
        curState = MotorState.Idle;
        totalApplyProbability = 0;

        CreateAllWeapon();
        baseMOBAnimation.Idle();

        // This event is the only route into Shoot. OnDestroy unsubscribes from it.
        fxAnimator = baseMOBAnimation.animator.GetComponent<FXAnimator>();
        fxAnimator.onPlayAnimation += Shoot;

        lastAttackTime = Time.time;

        // Only the owner keeps the agent, which is why every use of navMeshAgent in Update sits
        // behind photonView.isMine.
        if (!photonView.isMine)
        {
            Destroy(navMeshAgent);
        }
        else if (MainMenuController.instance == null)
        {
            // Registration runs only when no MainMenuController instance exists. Online, pets are
            // matched by view ID; offline, they are matched by GameUnit reference.
            if (!PhotonNetwork.offlineMode)
            {
                if (GameController.player.photonView.viewID == masterPhotonViewId)
                {
                    //Мой пет
                    GameController.playerPet = new GameUnit(gameObject, GameUnitType.Pokemon, GameController.player);
                }
                else if (IsAddToOtherPokemonList && GameController.enemyGameUnits != null)
                {
                    for (int i = 0; i < GameController.enemyGameUnits.Count; i++)
                    {
                        if (GameController.enemyGameUnits[i].photonView.viewID == masterPhotonViewId)
                        {
                            GameController.AddOtherPokemon(gameObject, GameController.enemyGameUnits[i]);

                            break;
                        }
                    }
                }

                // OthersBuffered keeps this call in Photon's buffer, so clients that join later
                // also run ConnectPetWithMasterRPC and register the pet.
                photonView.RPC("ConnectPetWithMasterRPC", PhotonTargets.OthersBuffered, masterPhotonViewId);
            }
            else
            {
                ConnectPetOffline();
            }
        }

        if (flyingBody != null)
        {
            curFlyOffsetY = 0f;
            curFlyHeight = flyingBody.transform.position.y;
            curFlyTargetHeight = flyingBody.transform.position.y;
        }

        StartCoroutine(SetSettingsPet());
    }

    /// <summary>
    /// Runs on the other clients and repeats the matching from Start, with a null check on
    /// GameController.player. Because of the break, only the first enemy whose ID matches gets the
    /// pet.
    /// </summary>
    [RPC]
    void ConnectPetWithMasterRPC(int masterPVG)
    {
        masterPhotonViewId = masterPVG;

        if (GameController.player != null && GameController.player.photonView.viewID == masterPhotonViewId)
        {
            GameController.playerPet = new GameUnit(gameObject, GameUnitType.Pokemon, GameController.player);
        }
        else if (IsAddToOtherPokemonList && GameController.enemyGameUnits != null)
        {
            for (int i = 0; i < GameController.enemyGameUnits.Count; i++)
            {
                if (GameController.enemyGameUnits[i].photonView.viewID == masterPhotonViewId)
                {
                    GameController.AddOtherPokemon(gameObject, GameController.enemyGameUnits[i]);

                    break;
                }
            }
        }
    }

    /// <summary>
    /// Offline counterpart of the RPC. It matches by reference equality between masterGameUnit and
    /// each unit's gameUnitInfo.gameUnit.
    /// </summary>
    void ConnectPetOffline()
    {
        if (GameController.player != null && GameController.player.gameUnitInfo.gameUnit == masterGameUnit)
        {
            GameController.playerPet = new GameUnit(gameObject, GameUnitType.Pokemon, GameController.player);
        }
        else if (IsAddToOtherPokemonList && GameController.enemyGameUnits != null)
        {
            for (int i = 0; i < GameController.enemyGameUnits.Count; i++)
            {
                if (GameController.enemyGameUnits[i].gameUnitInfo.gameUnit == masterGameUnit)
                {
                    GameController.AddOtherPokemon(gameObject, GameController.enemyGameUnits[i]);

                    break;
                }
            }
        }
    }

    void OnDestroy()
    {

        if (fxAnimator != null)
        {
            fxAnimator.onPlayAnimation -= Shoot;
        }

        // Runs whatever the ownership, so every client drops the pet from its list.
        GameController.RemoveOtherPokemon(gameObject);

        // если это пэт игрока, то необходимо запомнить его HP
        if (photonView.isMine && GameController.player != null && masterPhotonViewId == GameController.player.photonView.viewID)
        {
            // Saves the current HP into the PetInfo found by gameObject.name; SetSettingsPet reads
            // the same entry back when a pet starts.
            if (PetManager.instance != null)
                PetManager.instance.GetPetInfoByName(gameObject.name).hitPoints = gameUnitInfo.HitPoints;
        }

    }

    void LateUpdate()
    {
        if (flyingBody != null)
        {
            curFlyTargetHeight = transform.position.y + curFlyOffsetY;
            // Eases at 2 units per second. If the root rises by 1 unit, the body catches up in 0.5
            // s.
            curFlyHeight = Mathf.MoveTowards(curFlyHeight, curFlyTargetHeight, 2f * Time.deltaTime);

            flyingBody.transform.position = new Vector3(flyingBody.transform.position.x, curFlyHeight, flyingBody.transform.position.z);
        }
        else
        {
            curFlyHeight = transform.position.y;
        }

        // The HUD anchor sits hudOffsetYForFlying above curFlyHeight. With no flying body and the
        // root at y 0, it lands at y 1.5.
        gameUnitInfo.topTransform.transform.position = new Vector3(gameUnitInfo.topTransform.transform.position.x, curFlyHeight + hudOffsetYForFlying, gameUnitInfo.topTransform.transform.position.z);
    }

    void Update()
    {
        if (MainMenuController.instance != null)
        {
            // While a MainMenuController exists, the pet is pinned to its parent's origin.
            transform.localPosition = Vector3.zero;
        }

        if (photonView.isMine)
        {
            UpdateLastAttackedUnit();

            if (lastDestinationPoint != destinationPoint)
            {
                lastDestinationPoint = destinationPoint;
                navMeshAgent.SetDestination(destinationPoint);
            }

            if (gameUnitInfo.HitPoints > 0 && navMeshAgent != null)
            {
                // A moving agent that is crossing an off-mesh link uses JumpSpeed and the jump
                // state; otherwise it uses NormalSpeed and runs.
                if (navMeshAgent.velocity.sqrMagnitude > 0f)
                {
                    if (navMeshAgent.currentOffMeshLinkData.activated)
                    {
                        navMeshAgent.speed = JumpSpeed;
                        Jump();
                    }
                    else
                    {
                        navMeshAgent.speed = NormalSpeed;
                        Run();
                    }
                }
                else
                {
                    // When the agent has stopped, idle is not forced during an off-mesh link, so
                    // the jump state is not cut short.
                    if (!navMeshAgent.currentOffMeshLinkData.activated)
                        Stop();
                }
            }

            UpdateDamageReciver();
        }

    }

    IEnumerator SetSettingsPet()
    {
        // Waits one frame before reading PetManager.
        yield return null;

        if (PhotonNetwork.offlineMode || photonView.isMine)
        {
            if (isStartSetting)
            {
                PetInfo petInfo = PetManager.instance.GetPetInfoByName(gameObject.name);

                gameUnitInfo.SetHitPoints(petInfo.hitPoints);
                gameUnitInfo.SetArmorPoints(petInfo.armorPoints);
            }
        }
        else
        {

            // Online non-owners first wait timeDelayBeforeCreate seconds, counting the field
            // itself down to zero.
            while (timeDelayBeforeCreate > 0)
            {
                timeDelayBeforeCreate -= Time.deltaTime;
                yield return null;
            }

            if (isStartSetting)
            {

                PetInfo petInfo = PetManager.instance.GetPetInfoByName(gameObject.name);

                gameUnitInfo.SetHitPoints(petInfo.hitPoints);
                gameUnitInfo.SetArmorPoints(petInfo.armorPoints);
            }
        }
    }

    /// <summary>
    /// If the target is gone, lastAttackedUnitID is reset to -1 and any pending BuildLine is
    /// cancelled. If the target has changed, BuildLine is scheduled 0.5 s later, with at most one
    /// call pending.
    /// </summary>
    private void UpdateLastAttackedUnit()
    {
        if (baseMOBAI == null || baseMOBAI.attackedEnemy == null)
        {
            baseMOBAnimation.lastAttackedUnitID = -1;
            enemy = null;
            if (IsInvoking("BuildLine"))
            {
                CancelInvoke("BuildLine");
            }

            return;
        }

        if (enemy == null || enemy != baseMOBAI.attackedEnemy)
        {
            if (!IsInvoking("BuildLine"))
            {
                Invoke("BuildLine", 0.5f);
            }
        }
    }

    private void BuildLine()
    {
        // The target may have cleared during the 0.5 s delay.
        if (baseMOBAI.attackedEnemy == null)
            return;

        // Recording the target here stops UpdateLastAttackedUnit from scheduling another BuildLine
        // for the same enemy.
        enemy = baseMOBAI.attackedEnemy;
        PhotonView PV = baseMOBAI.attackedEnemy.GetComponent<PhotonView>();

        if (PV != null)
        {
            baseMOBAnimation.lastAttackedUnitID = PV.viewID;
        }

    }


    private void CreateAllWeapon()
    {
        if (!PhotonNetwork.offlineMode && !photonView.isMine)
            return;

        foreach (AddSettingsWeaponMod weap in weapons)
        {
            weap.weapon = WeaponManager.instance.CreateWeapon(weap.weaponPref, gameObject);
            // Half of the pet's speedAttack: a speedAttack of 4 gives 2.
            weap.weapon.timeBetweenAttack = (PetManager.instance.GetPetInfoByName(gameObject.name).speedAttack * 0.5f);

            if (PointForShoot != null)
            {
                weap.weapon.transformPosForProjectile = PointForShoot;
            }

            totalApplyProbability += weap.applyProbability;
        }
    }

    void UpdateDamageReciver()
    {
        // Runs only while the animator's IsDeath flag is false. Once that flag is set, later
        // frames with zero HP start no further DestroyMOB coroutine.
        if (gameUnitInfo.HitPoints <= 0 && !baseMOBAnimation.animator.GetBool("IsDeath"))
        {
            navMeshAgent.Stop();
            baseMOBAnimation.Death();

            StartCoroutine(DestroyMOB());
        }
    }

    IEnumerator DestroyMOB()
    {
        // Leaves 3.5 s for the death animation before the object is removed.
        yield return new WaitForSeconds(3.5f);

        InstantDestroyMOB();
    }

    public void InstantDestroyMOB()
    {
        for (int i = 0; i < weapons.Length; i++)
        {
            if (weapons[i] == null)
                continue;

            if (weapons[i].weapon == null)
                continue;

            // Each weapon is unparented and removed through its own DestroyCurObj before the pet
            // object goes.
            weapons[i].weapon.gameObject.transform.parent = null;
            weapons[i].weapon.DestroyCurObj();
        }

        // Particle height is the larger of 1 and the local y of the animator's first grandchild:
        // 0.4 gives 1, and 2.2 gives 2.2.
        Vector3 particlePosition = transform.position + new Vector3(0, Mathf.Max(1, baseMOBAnimation.animator.gameObject.transform.GetChild(0).GetChild(0).localPosition.y), 0);
        if (!PhotonNetwork.offlineMode)
        {
            // Online, the network calls create the effect and remove the pet on every client;
            // offline, the local Unity calls do it.
            PhotonNetwork.Instantiate("Prefabs/Particles/ParticleDesummon", particlePosition, Quaternion.identity, 0);
            PhotonNetwork.Destroy(gameObject);
        }
        else
        {
            Instantiate(Resources.Load("Prefabs/Particles/ParticleDesummon"), particlePosition, Quaternion.identity);
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Turns fully to read the target's yaw, then applies a yaw interpolated from the old one with
    /// pitch and roll zeroed. LerpAngle clamps t, and deltaTime*180 reaches 1 for any frame longer
    /// than about 5.6 ms, which gives the full turn.
    /// </summary>
    public void LookAt(GameObject target)
    {
        Vector3 currentRotation = transform.eulerAngles;
        transform.LookAt(target.transform.position);

        float y = Mathf.LerpAngle(currentRotation.y, transform.eulerAngles.y, Time.deltaTime * 180);
        transform.eulerAngles = new Vector3(0, y, 0);
    }

    private void Stop()
    {
        curState = MotorState.Idle;
        baseMOBAnimation.Idle();
    }

    private void Run()
    {
        curState = MotorState.Run;
        baseMOBAnimation.Run();
    }

    private void Jump()
    {
        curState = MotorState.Jump;
        if (flyingBody == null)
        {
            baseMOBAnimation.Jump();
        }
    }

    public void Attack(GameUnit targetGameUnit)
    {
        // Calls that arrive within TimeBetweenAttacks (5 s by default) of the last accepted one
        // are ignored.
        if (Time.time - lastAttackTime < TimeBetweenAttacks)
            return;

        lastAttackTime = Time.time;

        curTargetGameUnit = targetGameUnit;
        curWeaponMod = GetAddSettingsWeapon();

        // If the picked weapon is missing or not ready, curWeaponMod is cleared so a later
        // animation event fires nothing. The attack timer is still used up.
        if (curWeaponMod != null && curWeaponMod.weapon != null && curWeaponMod.weapon.isCanPressToAttack)
        {
            baseMOBAnimation.lastAttackedUnitID = targetGameUnit.photonView.viewID;
            for (int i = 0; i < weapons.Length; i++)
            {
                if (weapons[i] == curWeaponMod)
                {
                    // The attack animation index is the weapon's 1-based position in weapons.
                    baseMOBAnimation.Attack(i + 1);
                }
            }
        }
        else
        {
            curWeaponMod = null;
        }
    }

    void Shoot()
    {
        // Fires only at a stored target that carries a DamageReciver.
        if (curTargetGameUnit == null)
            return;

        DamageReciver targetDR = curTargetGameUnit.gameObject.GetComponent<DamageReciver>();

        if (targetDR == null)
            return;


        if (curWeaponMod != null)
        {
            ApplyWeapon(curWeaponMod, curTargetGameUnit.gameObject, startLevel);
            curWeaponMod = null;

            if (GameTutorialController.instance != null)
            {
                GameTutorialController.instance.isPetAggro = true;
            }
        }
    }

    private AddSettingsWeaponMod GetAddSettingsWeapon()
    {
        // Weighted choice: weights 3 and 1 give a total of 4 and a roll of 0 to 3. A roll of 0 to
        // 2 picks the first weapon and a roll of 3 picks the second. With no weights, the result
        // is null.
        int randomValue = UnityEngine.Random.Range(0, totalApplyProbability);

        int weaponIterator = 0;

        if (weapons.Length > 0)
        {
            foreach (AddSettingsWeaponMod addSettingsWeapon in weapons)
            {
                if (addSettingsWeapon.applyProbability + weaponIterator > randomValue)
                {
                    return addSettingsWeapon;
                }
                else
                {
                    weaponIterator += addSettingsWeapon.applyProbability;
                }
            }
        }

        return null;
    }

    private void ApplyWeapon(AddSettingsWeaponMod weaponMod, GameObject targetGameUnitGO, int applyLevel)
    {
        if (weaponMod != null && weaponMod.weapon != null)
        {
            // Starts the cooldown and fires with this pet's view ID and the given level. A
            // DirectStrike weapon also plays the strike effect between the weapon position and the
            // target.
            weaponMod.weapon.StartCoolDown();
            weaponMod.weapon.ShootTo(targetGameUnitGO, photonView.viewID, applyLevel);

            if (weaponMod.weapon.howUse == HowUseWeapon.DirectStrike)
            {
                baseMOBAnimation.ShowStrikeFX(targetGameUnitGO.transform.position, positionWeapon.transform.position);
            }
        }
    }
}
