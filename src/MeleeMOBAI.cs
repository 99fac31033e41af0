/*
 * Melee offensive step: searches for a target around either the search object or itself, falls
 * back to a pending targetUnitInfo, then walks to just short of the target and attacks once in
 * range. Distances are sqrMagnitude values, so currentAttackDistance acts as a squared distance.
 */
using UnityEngine;

public class MeleeMOBAI : BaseMOBAI
{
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

        // With no chosen enemy, a pending targetUnitInfo is adopted and consumed. Without one, the
        // unit drops to defensive mode (only after its own search) and stops forcing selection.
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
        // The unit also moves when closer than squared distance 2 (about 1.41 units). The
        // destination is 0.9 × stopping distance short of the target, on the unit's side, so a
        // unit hugging its target backs off.
        if (currentDistanceToTarget > currentAttackDistance || currentDistanceToTarget < (2f))
        {
            Vector3 direction = (attackedEnemy.transform.position - transform.position).normalized;
            baseMOBMotor.destinationPoint = attackedEnemy.transform.position - (direction * currentStoppingDistance * 0.9f);
        }
        else
        {
            baseMOBMotor.destinationPoint = transform.position;
            // Inside the attack band the unit halts where it stands.
            baseMOBMotor.navMeshAgent.Stop();
        }


        // This check is separate from movement, so an attack still runs in the too-close case
        // while the unit repositions.
        if (currentDistanceToTarget <= currentAttackDistance)
        {
            LookAtOffensiveTarget();
            baseMOBMotor.Attack(attackedGameObject);
        }
    }
}
