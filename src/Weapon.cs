/*
 * Acts both as a held weapon and as the projectile it fires: ShootTo routes to ShootToTarget,
 * which either applies the ability at once for a direct strike or spawns a projectile copy through
 * CreateProjectile, arms it with StartProjectile and sends its target to remote copies by RPC. The
 * armed copy moves itself each frame in Update, with straight or homing flight, until it reaches
 * the target radius, outruns reactionDistance or loses its target. Damage is dealt only offline or
 * with test bots, and DestroyCurObj picks the removal path for the same modes. Update also counts
 * down the attack cooldown started by StartCoolDown.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using BrarevelAssets;
using Object = UnityEngine.Object;

public enum HowUseWeapon {
	DirectStrike,
	SendProjectile
};

public class Weapon : Photon.MonoBehaviour {

	/// <summary>
	/// Stands for "no point chosen": targets are passed either as an object with this point, or as
	/// a real point with a null object.
	/// </summary>
	public static Vector3 NOT_SELECT_POINT = new Vector3 (0, 1000, 0);

	public WeaponAnimation weaponAnimation;
	#region for direct strike
	public Ability ability;
	public HowUseWeapon howUse;
	public TypeCountTarget countTarget;
	public TypeActivationDamage typeActiovationDamage;
	public float maxRaduisAttack = 2f;
	public bool isCanPressToAttack = true;

	public EffectTypes effectTypes;
	//member for only raycast 
	public float maxRaduisRaycast = 1f;
	public LayerMask mask;
	public LayerMask obstacles;

	#endregion

	#region for update projectile
	public TypeShootProjectile typeShootProjectile;
	public TypeTrackingProjectile typeTrackingProjectile;
	public Weapon projectilePrefab;
	public Transform transformPosForProjectile;
	public TypeMaleBot typeBot;

	//member for non-tracking bullet
	public float speedProjectile = 1f;
	public bool isContinuallyMovementForProjectile;
	public bool isCanKillColorOrClothesOwner;
	public float reactionDistance = 20f;
	#endregion
	public float timeBetweenAttack = 1f;
	public float heightFire;
	public int weaponId;
	public int upgradeLevel;
	public BaseWeaponOption baseWeaponOption;
	public MelleWeaponOption melleWeaponOption;
	public float factorWeaponToCharacterPosition = 1f;

	public GameObject myTarget = null;
	public Vector3 lastTargetPos;

	private Weapon aWeapon;

	private SphereCollider radusCollider;

	private float distance = 0.0f;
	private GameUnitInfo targetGameUnitInfo;
	private float timeSinceLastTacked;

	public int ownerIdForProjectile;
	public int chargeLevelOwner;
	public Transform fxMuzzle;

	public ParticleSystem stateOfShootingFX;
	public EffectTypes despawnEffectType = EffectTypes.StoneBoom;


	// Use this for initialization
	void Start () {
		// Without a SphereCollider, Update treats the projectile as already inside its target, so
		// it never moves.
		radusCollider = GetComponent<SphereCollider>();

			CharacterMotor cMotor = NGUITools.FindInParents<CharacterMotor>(transform);
			// Registers itself as the parent motor's current weapon, except when test bots are
			// active.
			if(cMotor != null && !BotController.isTestBotsInGame)
			{
				cMotor.curWeaponPlayer = this;
			}

	}
	
	// Update is called once per frame
	void Update () {

		// Only an armed projectile runs this block; StartProjectile sets the movement flag, so a
		// projectile prefab is expected to use DirectStrike.
		if(howUse == HowUseWeapon.DirectStrike && isContinuallyMovementForProjectile)
		{
			bool isInsideTarget = false;
			#region check destroying

			// No target object and no chosen point means there is nothing to fly to.
			if(myTarget == null && lastTargetPos == NOT_SELECT_POINT)
			{
				DestroyCurObj();
				return;
			}

			if(targetGameUnitInfo != null && targetGameUnitInfo.HitPoints <= 0)
			{
				DestroyCurObj();
				return;
			}
			#endregion

			Vector3 really_target_pos;
			if(myTarget != null)
			{
				really_target_pos = myTarget.transform.position;
				really_target_pos.y += heightFire;
			}
			else
			{
				really_target_pos = lastTargetPos;
			}

			// Inside once within the collider radius of the aim point; the aim point is raised by
			// heightFire only for object targets.
			if(radusCollider != null && Vector3.Distance(transform.position, really_target_pos) > radusCollider.radius)
			{
				isInsideTarget = false;
			}
			else
			{
				isInsideTarget = true;
			}

			#region for non tracking projectile
			if(typeShootProjectile == TypeShootProjectile.Standart && 
				!isInsideTarget)
			{
				// Distance per frame is speed times frame time, e.g. speed 10 at 0.02 s gives 0.2
				// units, so with reactionDistance 20 the projectile is removed after about 100
				// frames if it never arrives.
				float dist = speedProjectile * Time.deltaTime;
				transform.position = transform.position + transform.forward * dist;
				distance += dist;
			}
			#endregion

			if(typeShootProjectile == TypeShootProjectile.ShootWithTracking && 
				!isInsideTarget)
			{
				float dist = speedProjectile * Time.deltaTime;
				// Homing re-aims at the current target position every frame before stepping
				// forward.
				transform.LookAt(really_target_pos);
				transform.position = transform.position +  transform.forward*dist;
				distance += dist;
			}

			#region for tracking projectile
			// Only tracking modes deal damage on arrival; other modes just fly until
			// reactionDistance or a destroy condition.
			if(typeTrackingProjectile == TypeTrackingProjectile.TrackUpdate ||
					typeTrackingProjectile == TypeTrackingProjectile.TrackUpdateAndTrigger
				)
			{

				if(isInsideTarget)
				{
					if(countTarget == TypeCountTarget.Single)
					{
						if(myTarget != null)
							ApplyAbilityForTarget(myTarget, ownerIdForProjectile);
						else DestroyCurObj();
					}

					if(countTarget == TypeCountTarget.AllInRadius)
					{
						DamageAllInRadius(ownerIdForProjectile);
					}
				}
			}
			#endregion


			if(distance >= reactionDistance)
			{
				DestroyCurObj();
			}
		}



		// The cooldown counts down from timeBetweenAttack; attacking is re-enabled on the first
		// frame after the timer reaches zero or below.
		if(!isCanPressToAttack)
		{
			if(timeSinceLastTacked > 0)
			{
				timeSinceLastTacked -= Time.deltaTime;
				isCanPressToAttack = false;
			}
			else 
			{
				isCanPressToAttack = true;
			}
		}


	}


	#region show FX
	public void ShowStrikeFX(Vector3 posEnemy)
	{
		// A zero position is treated as "no enemy", and only direct strikes show this effect.
		if(posEnemy == Vector3.zero || howUse != HowUseWeapon.DirectStrike)
			return;
		
		Vector3 posIn;
		if(fxMuzzle != null)
		{
			posIn = fxMuzzle.position;
		}
		else posIn = transform.position;
		
		// The effect plays halfway between the muzzle and one unit above the enemy, e.g. muzzle
		// (0,1,0) and enemy (4,0,0) give (2,1,0).
		Vector3 posOut = posEnemy + Vector3.up;
		
		ManagerFX.instance.PlayEffect(effectTypes, (posIn + posOut)*0.5f, Vector3.zero);
	}
	#endregion

	#region redefine parent's on all clients
	[RPC]
	public void AddAsChildToParentWithID(int parentID)
	{
		// Offline there are no remote copies to re-parent.
		if(PhotonNetwork.offlineMode)
		
			return;
		PhotonView parentView = PhotonView.Find(parentID);
		if(parentView != null)
		{
			AddAsChildToParentObj(parentView.gameObject);
		}
	}

	/// <summary>
	/// Attaches to the weapon slot of a BaseMOBMotor first, else of a CharacterMotor, and resets
	/// the local pose so the weapon sits exactly on that slot; with neither, the parent is left
	/// unchanged.
	/// </summary>
	public void AddAsChildToParentObj(GameObject parentObj)
	{

		GameObject parentForWeapon = null;

		if(parentForWeapon == null && parentObj.GetComponent<BaseMOBMotor>() != null)
		{
			parentForWeapon = parentObj.GetComponent<BaseMOBMotor>().positionWeapon;
		}

		if(parentForWeapon == null && parentObj.GetComponent<CharacterMotor>() != null)
		{
			parentForWeapon = parentObj.GetComponent<CharacterMotor>().positionWeapon;
		}

		if (parentForWeapon != null)
		{
			transform.parent = parentForWeapon.transform;
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
		}
	}
	#endregion

	#region shooting
	/// <summary>
	/// Point target: the object stays null so flight and damage use the point.
	/// </summary>
	public void ShootTo(Vector3 targetPos, int ownerID, int chargeLevelOwner)
	{
		ShootToTarget(null, targetPos, ownerID, chargeLevelOwner);
	}

	public void ShootTo(GameObject target, int ownerID, int chargeLevelOwner)
	{
		ShootToTarget(target, NOT_SELECT_POINT, ownerID, chargeLevelOwner);
	}


	/// <summary>
	/// Arms the cooldown that Update counts down and plays the attack animation when one is
	/// assigned.
	/// </summary>
	public void StartCoolDown()
	{
		isCanPressToAttack = false;
		timeSinceLastTacked = timeBetweenAttack;

		if(weaponAnimation != null) //test if bot don't have a weapon animation
		{
			weaponAnimation.Attack();
		}
	}


	private void ShootToTarget(GameObject target, Vector3 sendTargetPos, int ownerID, int chargeLevelOwner)
	{
		if(stateOfShootingFX != null)
		{
			stateOfShootingFX.gameObject.SetActive(true);
			stateOfShootingFX.Stop();
			stateOfShootingFX.Play();
		}
		// The charge level is taken only while it is still zero, so later shots keep the first
		// value.
		if(this.chargeLevelOwner == 0)
		{
			this.chargeLevelOwner = chargeLevelOwner;
		}
		myTarget = target;
		lastTargetPos = sendTargetPos;

		if(myTarget != null)
		{
			targetGameUnitInfo = myTarget.GetComponent<GameUnitInfo>();
		}

		if(howUse == HowUseWeapon.SendProjectile && projectilePrefab != null )
		{
			if(typeShootProjectile == TypeShootProjectile.ShootWithTracking ||
				typeShootProjectile == TypeShootProjectile.Standart)
			{
				// Must run before StartProjectile and StartShootOtherDuplicate, since both use the
				// aWeapon it creates.
				CreateProjectile(ownerID);
				StartProjectile(aWeapon, myTarget, lastTargetPos, this.chargeLevelOwner);


				if(myTarget != null)
				{
					StartShootOtherDuplicate(myTarget);
				}
				else
				{
					StartShootOtherDuplicate(lastTargetPos);
				}
			}
		}

		if(howUse == HowUseWeapon.DirectStrike)
		{
			// A single-target strike applies the ability immediately to myTarget, which is null
			// when the shot was given a point.
			if(countTarget == TypeCountTarget.Single && ability != null)
			{
				ability.isRegeneration = false;
				ability.ApplyAbility(myTarget, ownerID, this.chargeLevelOwner);
			}
		}

	}

	#region tools for testing bot's position
	/// <summary>
	/// Keeps units whose aim point, the capsule center offset or one unit up, lies within
	/// maxRaduisRaycast and whose line is clear; any hit on an object not tagged Player, Pokemon or
	/// Projectile blocks that unit.
	/// </summary>
	private List<GameUnit> GetDamageUnitList(List<GameUnit> listUnits)
	{
		
		List<GameUnit> enemyForDamageList = new List<GameUnit>();
		
		if(listUnits != null)
		{
			for(int i = 0; i < listUnits.Count; i++)
			{
				if(listUnits[i] == null || listUnits[i].gameObject == null)
					continue;
				CapsuleCollider colUnit = listUnits[i].gameObject.GetComponent<CapsuleCollider>();
				Vector3 posOffset;
				if(colUnit != null)
				{
					posOffset = colUnit.center;
				}
				else posOffset = Vector3.up;
				float dist = (listUnits[i].gameObject.transform.position + posOffset - transform.position).magnitude;
				if(dist > maxRaduisRaycast)
					continue;
				Ray ray = new Ray(transform.position, (listUnits[i].gameObject.transform.position + posOffset) - transform.position);
				RaycastHit[] raycasthit = Physics.RaycastAll(ray, Mathf.Min(maxRaduisRaycast, dist));
				bool isFreeWay = true;
				for(int k = 0; k < raycasthit.Length; k++)
				{
					if(raycasthit[k].collider.gameObject.CompareTag("Player") || raycasthit[k].collider.gameObject.CompareTag("Pokemon") ||
					    raycasthit[k].collider.gameObject.CompareTag("Projectile"))
					{
						continue;
					}
					
					isFreeWay = false;
					break;
				}
				if(isFreeWay)
				{
					enemyForDamageList.Add(listUnits[i]);
				}
			}
		}
		
		return enemyForDamageList;
	}

	private void DamageAllInRadius(int ownerID)
	{
		// Online, damage is applied only in test-bot mode.
		if(!PhotonNetwork.offlineMode && !BotController.isTestBotsInGame)
			return;

		List<GameUnit> all_list = new List<GameUnit>();

		all_list.AddRange(GetDamageUnitList(GameController.enemyGameUnits));
		all_list.AddRange(GetDamageUnitList(GameController.enemyPokemonGameUnits));

		// The local player and pet are skipped when their view ID matches the owner, so a
		// projectile never hits the unit that fired it.
		if(GameController.player != null && GameController.player.photonView.viewID != ownerID)
		{
			List<GameUnit> uList = new List<GameUnit>();
			uList.Add(GameController.player);
			all_list.AddRange(GetDamageUnitList(uList));
		}

		if(GameController.playerPet != null && GameController.playerPet.photonView.viewID != ownerID)
		{
			List<GameUnit> uList = new List<GameUnit>();
			uList.Add(GameController.playerPet);
			all_list.AddRange(GetDamageUnitList(uList));
		}



		for(int i = 0; i < all_list.Count; i++)
		{
			ability.ApplyAbility(all_list[i].gameObject, ownerID, this.chargeLevelOwner);
		}


		// After damaging every unit found, the projectile plays its despawn effect and removes
		// itself, so an area projectile acts once.
		ManagerFX.instance.PlayEffect(despawnEffectType, transform.position, Vector3.zero);

		DestroyCurObj();
	}

	#endregion

	public void CreateProjectile(int ownerId)

	{
		if (PhotonNetwork.offlineMode)
		{
			aWeapon = (Instantiate(projectilePrefab.gameObject) as GameObject).GetComponent<Weapon>();
		}
		else
		{
			string folderWeapon = string.Empty;
			// The network prefab folder follows the bot type, with any type other than melee or
			// ranged using "Pet".
			switch (typeBot)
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
	     
			string pathResForInstantiate = "Prefabs/Weapons/" + folderWeapon + "/" + projectilePrefab.name;
			
			// The online path needs transformPosForProjectile; the offline copy appears at the
			// prefab's own position until StartProjectile moves it.
			aWeapon = PhotonNetwork.Instantiate(pathResForInstantiate, transformPosForProjectile.position, transformPosForProjectile.rotation, 0).GetComponent<Weapon>();
		}



		aWeapon.ownerIdForProjectile = ownerId;

	}

	/// <summary>
	/// Places the projectile at the launch point when there is one and sets the movement flag that
	/// makes its Update fly it.
	/// </summary>
	public void StartProjectile(Weapon aProjectile, GameObject aTarget, Vector3 aTargetPos, int chargeLevelOwner)
	{

		if(transformPosForProjectile != null)
		{
			aProjectile.transform.position = transformPosForProjectile.position;
			aProjectile.transform.rotation = transformPosForProjectile.rotation;
		}

		aProjectile.myTarget = aTarget;
		aProjectile.lastTargetPos = aTargetPos;
		aProjectile.isContinuallyMovementForProjectile = true;
		aProjectile.chargeLevelOwner = chargeLevelOwner;
	}

	//use multiplayer
	public void StartShootOtherDuplicate(GameObject enemyGameObject)
	{
		if(PhotonNetwork.offlineMode)
			return;

		if(enemyGameObject != null)
		{
			PhotonView enemyPhotonView = enemyGameObject.GetComponent<PhotonView>();
			
			if(enemyPhotonView != null)
			{
				// Sent on the new projectile's view to the other clients; passing an int view ID
				// selects the object overload of ShootToTargetOnline.
				aWeapon.photonView.RPC("ShootToTargetOnline", PhotonTargets.Others, enemyPhotonView.viewID);
			}
		}
	}

	public void StartShootOtherDuplicate(Vector3 targetPos)
	{
		if(PhotonNetwork.offlineMode)
			return;

		if(targetPos != NOT_SELECT_POINT)
		{
			// A Vector3 argument selects the point overload; an unchosen point is not sent.
			aWeapon.photonView.RPC("ShootToTargetOnline", PhotonTargets.Others, targetPos);
		}
		
		
		
	}


	[RPC]
	private void ShootToTargetOnline(int enemyGObjid)
	{
		PhotonView enemyPhotonView = PhotonView.Find(enemyGObjid);
		if(enemyPhotonView != null)
		{
			// Remote copies arm themselves with their own charge level, not the shooter's.
			StartProjectile(this, enemyPhotonView.gameObject, NOT_SELECT_POINT, chargeLevelOwner);
		}
	}


	[RPC]
	private void ShootToTargetOnline(Vector3 posShoot)
	{
		if(posShoot != NOT_SELECT_POINT)
		{
			StartProjectile(this, null, posShoot, chargeLevelOwner);
		}
		
	}




	/// <summary>
	/// With isCanKillColorOrClothesOwner set, damage goes on only when both the hit object and its
	/// DamageReciver are myTarget itself; otherwise the projectile is removed whether or not a
	/// receiver was found.
	/// </summary>
	public void ApplyAbilityForTarget(GameObject target, int ownerID)
	{
		if(!PhotonNetwork.offlineMode && !BotController.isTestBotsInGame)
			return;


		DamageReciver dmgRec = NGUITools.FindInParents<DamageReciver>(target.transform);

		if(isCanKillColorOrClothesOwner)
		{
			if(dmgRec != null && dmgRec.gameObject != myTarget)
			{
				return;
			}

			if(target.gameObject != myTarget)
			{
				return;
			}
		}
		if(dmgRec != null)
		{
			ability.isRegeneration = false;
			ability.ApplyAbility(dmgRec.gameObject, ownerID, this.chargeLevelOwner);
		}
		DestroyCurObj();
	}

	/// <summary>
	/// Offline the object is destroyed locally and test bots destroy it over the network; in other
	/// online play it is only moved 1000 units below the origin.
	/// </summary>
	public void DestroyCurObj()
	{
		if(PhotonNetwork.offlineMode)
		{
			GameObject.Destroy(gameObject);
		}
		else if(BotController.isTestBotsInGame)
		{
			PhotonNetwork.Destroy(gameObject);
		}
		else
		{
			transform.position = Vector3.up * -1000;
		}
	}


	void  OnCollisionEnter( Collision collision  )
	{
		if(!PhotonNetwork.offlineMode && !BotController.isTestBotsInGame)
			return;
	}
	#endregion

	#region search target

	/// <summary>
	/// Returns the DamageReciver owner of the first obstacles-mask hit straight ahead within
	/// maxRaduisAttack, or null.
	/// </summary>
	private GameObject FindSingleTargetByRaycast()
	{
		Ray ray = new Ray(transform.position, transform.forward);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, maxRaduisAttack, obstacles.value))
		{
			Debug.DrawLine(ray.origin, hit.point);
			DamageReciver dmgRec = NGUITools.FindInParents<DamageReciver>(hit.transform);
			if(dmgRec != null)
			{
				return dmgRec.gameObject;
			}
		}
		return null;
	}

	private GameObject[] FindAllTargetInRadius()
	{
		List<GameObject> targets = new List<GameObject>();
		return targets.ToArray();
	}

	#endregion
}
