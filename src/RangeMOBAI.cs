/*
 * Ranged offensive step: finds and adopts a target the same way as the melee step. It fires only
 * when the target is within squared distance 9 (3 units) or IsTargetVisible allows it; otherwise
 * it heads for a slightly jittered point at the target.
 */
using UnityEngine;

public class RangeMOBAI : BaseMOBAI
{
    /// <summary>
    /// Set in world units; Start squares it into curRangeAttackDistance.
    /// </summary>
    public float rangeAttackDistance;

    private float curRangeAttackDistance;

    private bool isAlreadyRangeAttack;

    protected override void Start()
    {
        base.Start();
        // Squared so it can be compared with sqrMagnitude values; e.g. 5 becomes 25.
        curRangeAttackDistance = rangeAttackDistance * rangeAttackDistance;
    }

    protected override void UpdateOffensiveMode(bool isAlreadyHasTarget = false)
    {
        if (!isAlreadyHasTarget)
        {
            float currentDetectionRadius = detectionRadius;
            Vector3 targetSearchingPosition;

            if (targetGameObjectForSearch != null)
            {
                targetSearchingPosition = targetGameObjectForSearch.transform.position;
            }
            else
            {
                targetSearchingPosition = transform.position;
            }

            SelectTargetByPlayer(currentDetectionRadius, targetSearchingPosition);
        }

        if (attackedEnemy == null)
        {
            if (targetUnitInfo == null)
            {
                if (!isAlreadyHasTarget)
                {
                    UpdateDefensiveMode(true);
                }
                isForceSelectTarget = false;

                return;
            }
            else
            {
                attackedEnemy = targetUnitInfo.gameObject;
                attackedGameObject = targetUnitInfo;
                attackedGameUnitInfo = targetUnitInfo.gameUnitInfo;
                targetUnitInfo = null;
            }
        }

        FindDefencePet();


        currentDistanceToTarget = (attackedEnemy.transform.position - transform.position).sqrMagnitude;
        // Within 3 units firing is always allowed; farther out, the visibility check decides
        // whether the unit may fire from where it stands.
        isAlreadyRangeAttack = currentDistanceToTarget <= 9f || IsTargetVisible(currentDistanceToTarget);

        // to attack position
        if (!isAlreadyRangeAttack)
        {
            // Random.value lies in [0, 1], so xPos lies in [-0.25, 0.25]. It is used for both x
            // and z, so the offset runs along a diagonal.
            float xPos = Random.value * 0.5f - 0.25f;

            baseMOBMotor.destinationPoint = attackedEnemy.transform.position + new Vector3(xPos, 0f, xPos);
        }
        else
        {
            baseMOBMotor.navMeshAgent.Stop();
        }


        if (currentDistanceToTarget <= currentAttackDistance)
        {
            LookAtOffensiveTarget();

            // In attack range but not cleared to fire, the unit only turns to face the target and
            // keeps moving.
            if (isAlreadyRangeAttack)
            {
                baseMOBMotor.Attack(attackedGameObject);
            }
        }
    }
}
