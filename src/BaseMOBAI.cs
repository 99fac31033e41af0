using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// MON brain. Defensive mode: follows the master and attacks who attacks him (within modeRadius).
/// Offensive mode: attacks the target the master ordered (SetTarget), else the nearest enemy in detectionRadius.
/// Runs only on the owner of the MON.
/// </summary>
public abstract class BaseMOBAI : Photon.MonoBehaviour
{
	// master's motor (null for a MON without master)
	public CharacterMotor motor;
	public BaseMOBMotor baseMOBMotor;

	public bool isOffensiveMode;
	// squared radius around the master within which the MON defends him (CharacterMotor sets it per mode)
	public float modeRadius = 100f;

	public GameObject attackedEnemy;
	public GameUnit attackedGameObject;
	public GameUnitInfo attackedGameUnitInfo;
	// target ordered by the master, taken over by UpdateOffensiveMode
	public GameUnit targetUnitInfo;

	public bool isForceSelectTarget;
	/// <summary>
	/// Plain distance; SelectTarget squares it.
	/// </summary>
	public float detectionRadius = 15f;
	public GameObject targetGameObjectForSearch;

	// squared distances, except the stopping distance
	public float currentDistanceToTarget;
	public float currentAttackDistance;
	public float currentStoppingDistance;

	void Awake()
	{
		if (baseMOBMotor == null)
		{
			baseMOBMotor = GetComponent<BaseMOBMotor>();
		}
	}

	protected virtual void Start()
	{
		// attack distance: the longest reach of the MON's weapons
		currentStoppingDistance = 2f;
		foreach (AddSettingsWeaponMod weaponMod in baseMOBMotor.weapons)
		{
			if (weaponMod.weaponPref != null)
			{
				currentStoppingDistance = Mathf.Max(currentStoppingDistance, weaponMod.weaponPref.maxRaduisAttack);
			}
		}
		// Worked example: reach 15 gives stopping distance 15 and attack distance 225. Never below
		// 2, or 4 squared.
		currentAttackDistance = currentStoppingDistance * currentStoppingDistance;

		if (motor != null)
		{
			// Searches centre on the master when there is one.
			targetGameObjectForSearch = motor.gameObject;
		}
	}

	protected virtual void Update()
	{
		// Only the owning client drives a live MON while a game runs.
		if (!photonView.isMine || GameController.instance == null || baseMOBMotor.gameUnitInfo.HitPoints <= 0)
		{
			return;
		}

		// A target that is gone, dead or no longer attackable is dropped before the mode is
		// chosen.
		if (attackedEnemy == null || attackedGameUnitInfo == null || attackedGameUnitInfo.HitPoints <= 0 || !attackedGameUnitInfo.isAttackable)
		{
			SetAttackedTarget(null);
		}

		// A forced target selection also runs the offensive routine.
		if (isOffensiveMode || isForceSelectTarget)
		{
			UpdateOffensiveMode();
		}
		else
		{
			UpdateDefensiveMode();
		}
	}

	public void SetTarget(GameUnit target)
	{
		targetUnitInfo = target;
		isOffensiveMode = true;
	}

	protected virtual void UpdateDefensiveMode(bool isAlreadyHasTarget = false)
	{
		GameUnit master = GetMaster();
		if (master == null || master.gameObject == null)
		{
			// Without a master the MON holds its place.
			baseMOBMotor.destinationPoint = transform.position;
			return;
		}

		Vector3 masterPosition = master.gameObject.transform.position;
		if (!isAlreadyHasTarget)
		{
			// stay by the master: a target too far from him is left
			if (attackedEnemy != null && (attackedEnemy.transform.position - masterPosition).sqrMagnitude > modeRadius)
			{
				SetAttackedTarget(null);
			}

			FindDefencePet();
			if (attackedEnemy != null)
			{
				// True tells the offensive routine a target is already chosen.
				UpdateOffensiveMode(true);
				return;
			}
		}

		// follow the master
		Vector3 toMaster = masterPosition - transform.position;
		// 9 is 3 units squared. Farther away, the MON heads for a point 2 units short of the
		// master. Closer and still moving, it stops.
		if (toMaster.sqrMagnitude > 9f)
		{
			baseMOBMotor.destinationPoint = masterPosition - toMaster.normalized * 2f;
		}
		else if (baseMOBMotor.navMeshAgent != null && baseMOBMotor.navMeshAgent.velocity.sqrMagnitude > 0f)
		{
			baseMOBMotor.destinationPoint = transform.position;
			baseMOBMotor.navMeshAgent.Stop();
		}
	}

	protected abstract void UpdateOffensiveMode(bool isAlreadyHasTarget = false);

	// the master's order first (it replaces the current target), else a search when there is no target
	protected void SelectTargetByPlayer(float detectionRadius, Vector3 position)
	{
		// While an order is pending no search runs. An ordered unit that is no longer an enemy is
		// dropped.
		if (targetUnitInfo != null)
		{
			if (IsEnemy(targetUnitInfo))
			{
				SetAttackedTarget(null);
			}
			else
			{
				targetUnitInfo = null;
			}
			return;
		}

		if (attackedEnemy == null || isForceSelectTarget)
		{
			SelectTarget(detectionRadius, position);
		}
	}

	// the nearest enemy within detectionRadius of position
	protected virtual void SelectTarget(float detectionRadius, Vector3 position)
	{
		// Worked example: the default 15 becomes 225 squared.
		SelectNearest(true, true, detectionRadius * detectionRadius, position);
	}

	protected void SelectFromAllPokemons()
	{
		SelectNearest(true, false, Mathf.Infinity, transform.position);
	}

	protected void SelectFromAllPlayers()
	{
		SelectNearest(false, true, Mathf.Infinity, transform.position);
	}

	// defensive mode: the unit that attacks the master, when it is within modeRadius of him
	protected void FindDefencePet()
	{
		GameUnit master = GetMaster();
		// Only in defensive mode, and only once the master has a recorded attacker; view id 0
		// means none.
		if (isOffensiveMode || master == null || master.gameObject == null || master.gameUnitInfo.lastAttackerViewId == 0)
		{
			return;
		}

		PhotonView attackerView = PhotonView.Find(master.gameUnitInfo.lastAttackerViewId);
		GameUnitInfo attacker = attackerView != null ? attackerView.GetComponent<GameUnitInfo>() : null;
		// The current target is skipped so it is not set again.
		if (attacker != null && attacker.gameUnit != attackedGameObject && IsEnemy(attacker.gameUnit)
			&& (attacker.transform.position - master.gameObject.transform.position).sqrMagnitude <= modeRadius)
		{
			SetAttackedTarget(attacker.gameUnit);
		}
	}

	// nothing of the environment (GameController.LayerCastForMOBAI) between the MON and its target
	protected bool IsTargetVisible(float sqrDistance)
	{
		if (attackedEnemy == null)
		{
			return false;
		}

		// The ray runs 1 unit above both ends, as long as the square root of the squared distance.
		Vector3 origin = transform.position + Vector3.up;
		Vector3 direction = attackedEnemy.transform.position + Vector3.up - origin;
		return !Physics.Raycast(origin, direction, Mathf.Sqrt(sqrDistance), GameController.instance.LayerCastForMOBAI);
	}

	protected void LookAtOffensiveTarget()
	{
		baseMOBMotor.LookAt(attackedEnemy);
	}

	private GameUnit GetMaster()
	{
		// With a master motor its unit is the master, else the motor's masterGameUnit.
		return motor != null ? motor.gameUnitInfo.gameUnit : baseMOBMotor.masterGameUnit;
	}

	private bool IsEnemy(GameUnit unit)
	{
		// Never the MON itself, its master or the master's other units. Only live, attackable
		// units count.
		if (unit == null || unit.gameObject == null || unit.gameObject == gameObject || unit.gameUnitInfo == null)
		{
			return false;
		}

		GameUnit master = GetMaster();
		if (master != null && (unit == master || unit.parentGameUnit == master))
		{
			return false;
		}

		return unit.gameUnitInfo.HitPoints > 0 && unit.gameUnitInfo.isAttackable;
	}

	private void SelectNearest(bool pets, bool players, float sqrRadius, Vector3 position)
	{
		List<GameUnit> units = new List<GameUnit>();
		if (pets)
		{
			if (GameController.enemyPokemonGameUnits != null)
			{
				units.AddRange(GameController.enemyPokemonGameUnits);
			}
			// The player and its pet may be null here; IsEnemy skips them.
			units.Add(GameController.playerPet);
		}
		if (players)
		{
			if (GameController.enemyGameUnits != null)
			{
				units.AddRange(GameController.enemyGameUnits);
			}
			units.Add(GameController.player);
		}

		GameUnit nearest = null;
		// Starting from the radius keeps farther units out; Infinity accepts any distance. On a
		// tie the later unit in the list wins.
		float nearestDistance = sqrRadius;
		foreach (GameUnit unit in units)
		{
			if (!IsEnemy(unit))
			{
				continue;
			}

			float distance = (unit.gameObject.transform.position - position).sqrMagnitude;
			if (distance <= nearestDistance)
			{
				nearestDistance = distance;
				nearest = unit;
			}
		}

		// Finding nobody keeps the current target.
		if (nearest != null)
		{
			SetAttackedTarget(nearest);
		}
	}

	private void SetAttackedTarget(GameUnit unit)
	{
		// All three target fields change together; null clears them all.
		attackedGameObject = unit;
		attackedEnemy = unit != null ? unit.gameObject : null;
		attackedGameUnitInfo = unit != null ? unit.gameUnitInfo : null;
	}
}
