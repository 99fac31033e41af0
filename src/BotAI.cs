/*
 * Drives a computer-controlled unit through a three-state loop that runs every frame: find a
 * living target, walk to it with the navigation agent until it is in weapon range and a ray check
 * passes, then fire at it on a timer. When the unit respawns, which shows as health rising from
 * zero, a random store weapon and pet are picked again. The pet can be summoned once per life
 * while a target exists. The component removes itself at start when bots may not act or the motor
 * is not a bot, and destroys the nav agent along with itself.
 */
using System;
using UnityEngine;

public class BotAI : Photon.MonoBehaviour
{
	public CharacterMotor motor;
	public GameUnitInfo unitInfo;
	public NavMeshAgent navAgent;
	public WeaponPlayer weaponPlayer;
	private BotAIModes mode;
	private GameUnit target;
	/// <summary>
	/// Time of the last path request; the attack phase also ends 30 seconds after it.
	/// </summary>
	private float lastPathTime;
	private float lastFireTime;
	private PetInfo petInfo;
	/// <summary>
	/// Health seen on the previous frame; a change from 0 to above 0 marks a respawn.
	/// </summary>
	private int previousHealth;
	/// <summary>
	/// Pet summons allowed before the next respawn; SelectRandomPetAndWeapon resets it to 1.
	/// </summary>
	private int summonsLeft;
	/// <summary>
	/// Pet retargeting is throttled to once per 15 seconds from this time.
	/// </summary>
	private float lastPetCommandTime;

	private void Start()
	{
		// Only this component is removed, so the motor is untouched; OnDestroy still runs and
		// destroys the nav agent.
		if (!AppManager.botsMayAct || !this.motor.isBot)
		{
			UnityEngine.Object.Destroy(this);
			return;
		}
		this.SelectRandomPetAndWeapon();
		this.mode = BotAIModes.LookingForTarget;
		// Seeded so CheckForPetChange compares against the starting health; the default 0 would
		// look like a respawn on the first frame.
		this.previousHealth = this.unitInfo.HitPoints;
		this.lastPetCommandTime = Time.time;
	}
	
	private void SelectRandomPetAndWeapon()
	{
		// The same random item id is offered as each of the first three shop item types, and the
		// loop stops at the first type for which CreateWeapon leaves a weapon on the motor.
		int index = UnityEngine.Random.Range(0, ShopPreloader.allStoreItemIds.Count);
		// Cleared first so the check after each attempt reflects only this selection.
		this.motor.curWeaponPlayer = null;
		for (int i = 0; i < 3; i++)
		{
			this.weaponPlayer.CreateWeapon(ShopPreloader.allStoreItemIds[index], (ShopItemTypes)i);
			if (this.motor.curWeaponPlayer != null)
			{
				break;
			}
		}
		if (this.motor.curWeaponPlayer == null)
		{
			Debug.LogError("Weapon problem=" + ShopPreloader.allStoreItemIds[index]);
		}
		this.petInfo = null;
		this.summonsLeft = 1;
		index = UnityEngine.Random.Range(0, ShopPreloader.allStorePetItemIds.Count);
		// The pet is looked up by its prefab name plus the "(Clone)" suffix that Unity appends to
		// instantiated objects.
		this.petInfo = PetManager.instance.GetPetInfoByName(ShopPreloader.dictItemIdPrefabName[ShopPreloader.allStorePetItemIds[index]] + "(Clone)");
	}
	
	private void OnDestroy()
	{
		UnityEngine.Object.Destroy(this.navAgent);
	}
	
	private void Update()
	{
		if (!AppManager.botsMayAct)
		{
			return;
		}
		if (GameController.instance != null && GameController.instance.isGameOver)
		{
			return;
		}
		// Runs before the state step, so a respawned bot re-equips before it picks a target.
		this.CheckForPetChange();
		switch (this.mode)
		{
		case BotAIModes.LookingForTarget:
			this.LookingForTarget();
			break;
		case BotAIModes.MovingToTarget:
			this.MovingToTarget();
			break;
		case BotAIModes.AttackingTarget:
			this.AttackingTarget();
			break;
		}
	}
	
	private void CheckForPetChange()
	{
		if (this.previousHealth == 0 && this.unitInfo.HitPoints > 0)
		{
			this.SelectRandomPetAndWeapon();
		}
		this.previousHealth = this.unitInfo.HitPoints;
	}
	
	private void CheckForPetState()
	{
		if (this.target == null)
		{
			return;
		}
		// No live child unit means there is no pet. Only summonsLeft summons are made, so a pet
		// lost after the one summon per life is not replaced until respawn.
		if (this.motor.gameUnitInfo.gameUnit.childGameUnit == null || this.motor.gameUnitInfo.gameUnit.childGameUnit.gameObject == null)
		{
			if (this.summonsLeft > 0)
			{
				PetManager.instance.StartSummon(this.petInfo, this.motor);
				this.summonsLeft--;
			}
		}
		else
		{
			this.SendPetToAttack();
		}
	}
	
	private void SendPetToAttack()
	{
		if (this.target == null || this.target.gameUnitInfo.HitPoints == 0)
		{
			return;
		}
		// Reissues the target only when the pet is attacking something else and 15 seconds have
		// passed since the last command.
		if (this.motor.gameUnitInfo.gameUnit.childGameUnit.baseMOBAI.attackedEnemy != this.target.gameObject && this.lastPetCommandTime + 15f < Time.time)
		{
			this.lastPetCommandTime = Time.time;
			this.motor.gameUnitInfo.gameUnit.childGameUnit.baseMOBAI.SetTarget(this.target);
		}
	}
	
	private void LookingForTarget()
	{
		if (this.unitInfo.HitPoints == 0)
		{
			return;
		}
		// One slot per enemy unit plus one for the player, which is placed last.
		int count = 0;
		if (GameController.player != null)
		{
			count++;
		}
		if (GameController.enemyGameUnits != null)
		{
			count += GameController.enemyGameUnits.Count;
		}
		if (count == 0)
		{
			return;
		}
		GameUnit[] candidates = new GameUnit[count];
		if (GameController.enemyGameUnits != null)
		{
			for (int i = 0; i < GameController.enemyGameUnits.Count; i++)
			{
				candidates[i] = GameController.enemyGameUnits[i];
			}
		}
		if (GameController.player != null)
		{
			candidates[candidates.Length - 1] = GameController.player;
		}
		// Scans from a random index and wraps around: with 4 candidates and a start of 2, the
		// order is 2, 3, 0, 1. The bot's own unit and dead units are skipped. If none qualify, the
		// mode stays unchanged and the next frame tries again.
		int startIndex = UnityEngine.Random.Range(0, candidates.Length);
		this.target = null;
		for (int j = 0; j < candidates.Length; j++)
		{
			int candidateIndex = startIndex + j;
			if (candidateIndex >= candidates.Length)
			{
				candidateIndex -= candidates.Length;
			}
			if (candidates[candidateIndex] != this.unitInfo.gameUnit && candidates[candidateIndex].gameUnitInfo.HitPoints > 0)
			{
				this.target = candidates[candidateIndex];
				break;
			}
		}
		if (this.target != null)
		{
			this.mode = BotAIModes.MovingToTarget;
		}
	}
	
	private void MovingToTarget()
	{
		if (this.target == null || this.target.gameObject == null || this.target.gameUnitInfo.HitPoints == 0)
		{
			this.mode = BotAIModes.LookingForTarget;
			this.target = null;
			return;
		}
		// A dead bot stops moving but keeps its target.
		if (this.unitInfo.HitPoints == 0)
		{
			this.navAgent.Stop();
			return;
		}
		float sqrMagnitude = (this.target.gameObject.transform.position - base.transform.position).sqrMagnitude;
		// Squared values avoid a square root; a range of 10 admits sqrMagnitude up to 100. Both
		// the range test and the motor's ray check must pass.
		if (sqrMagnitude <= this.motor.curWeaponPlayer.maxRaduisAttack * this.motor.curWeaponPlayer.maxRaduisAttack && this.motor.IsRayCast(this.target.gameObject, sqrMagnitude + 1f))
		{
			this.mode = BotAIModes.AttackingTarget;
			this.navAgent.Stop();
			return;
		}
		// Repaths at most every 2 seconds, and the pet check runs only on those ticks.
		if (this.lastPathTime + 2f > Time.time)
		{
			return;
		}
		this.lastPathTime = Time.time;
		this.navAgent.SetDestination(this.target.gameObject.transform.position);
		this.CheckForPetState();
	}
	
	private void AttackingTarget()
	{
		// Gives up after 30 seconds without a new path request, or when the target is gone or
		// dead.
		if (this.lastPathTime + 30f < Time.time || this.target == null || this.target.gameObject == null || this.target.gameUnitInfo.HitPoints == 0)
		{
			this.mode = BotAIModes.LookingForTarget;
			this.target = null;
			return;
		}
		if (this.unitInfo.HitPoints == 0)
		{
			this.mode = BotAIModes.LookingForTarget;
			return;
		}
		float sqrMagnitude = (this.target.gameObject.transform.position - base.transform.position).sqrMagnitude;
		// When the target is out of range or the ray check fails, the bot goes back to moving and
		// keeps the same target.
		if (sqrMagnitude > this.motor.curWeaponPlayer.maxRaduisAttack * this.motor.curWeaponPlayer.maxRaduisAttack || !this.motor.IsRayCast(this.target.gameObject, sqrMagnitude + 1f))
		{
			this.mode = BotAIModes.MovingToTarget;
			return;
		}
		this.CheckForPetState();
		// Fires at a third of the weapon's rate: a timeBetweenAttack of 0.5 fires every 1.5
		// seconds.
		if (this.lastFireTime + this.motor.curWeaponPlayer.timeBetweenAttack * 3f > Time.time)
		{
			return;
		}
		this.lastFireTime = Time.time;
		this.motor.LookAt(this.target.gameObject.transform.position);
		// The motor is aimed and given the target before Fire.
		this.motor.lastTargetProp = this.target;
		this.motor.Fire();
	}
}
