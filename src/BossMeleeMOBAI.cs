/*
 * Melee boss that forces target selection every frame, does nothing in defensive mode, and
 * replaces its target only once it is gone or at zero hit points.
 */
using UnityEngine;

public class BossMeleeMOBAI : MeleeMOBAI
{
    protected override void Update()
    {
        isForceSelectTarget = true;
        base.Update();
    }

    protected override void UpdateDefensiveMode(bool isAlreadyHasTarget = false)
    {
    }

    protected override void SelectTarget(float detectionRadius, Vector3 position)
    {
        bool isTargetNullOrDead = attackedEnemy == null;
        // A zero hit point target counts as dead; this check is skipped when attackedGameObject is
        // null.
        isTargetNullOrDead = isTargetNullOrDead || attackedGameObject != null && attackedGameObject.gameUnitInfo.HitPoints == 0;

        if (isTargetNullOrDead)
        {
            SelectFromAllPokemons();

            if (attackedEnemy == null)
            {
                SelectFromAllPlayers();
            }

            // Clearing attackedGameObject stops it pointing at a stale target when both searches
            // find nothing.
            if (attackedEnemy == null)
            {
                attackedGameObject = null;
            }
        }
    }
}
