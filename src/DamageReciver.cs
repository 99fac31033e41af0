/*
 * Queues damage and healing for one unit and applies them to its GameUnitInfo once per frame.
 * ApplyDamage scales the amount while the child unit is alive and invulnerability is on. It then
 * sends the amount by RPC to every client, or calls the handler directly offline. ApplyDamageRPC
 * plays a hit animation and appends an entry. Update drains the queue in arrival order.
 */
using System.Collections.Generic;
using UnityEngine;

public class DamageReciver : Photon.MonoBehaviour
{
    public GameUnitInfo gameUnitInfo;

    public bool ignoreDamage;

    private List<DamageUnit> damageQueue;

    /// <summary>
    /// In the main menu the component is disabled, so Update never drains the queue there.
    /// </summary>
    private void Start()
    {
        if (MainMenuController.instance != null)
        {
            base.enabled = false;
        }
        if (damageQueue == null)
        {
            damageQueue = new List<DamageUnit>();
        }
    }

    /// <summary>
    /// Healing is passed on as negative damage, which Update sends straight to hit points.
    /// </summary>
    public void Heal(int amount, int attackerViewId)
    {
        ApplyDamage(-amount, attackerViewId);
    }

    public void ApplyDamage(int damage, int attackerViewId)
    {
        int finalDamage = damage;
        // For example, damage 40 with valueInvul 0.5 becomes 20; the int cast truncates fractions
        // toward zero.
        if (gameUnitInfo.gameUnit.childGameUnit != null && gameUnitInfo.gameUnit.childGameUnit.gameUnitInfo.HitPoints > 0 && GameController.instance.isInvul)
        {
            finalDamage = (int)(damage * GameController.instance.valueInvul);
        }
        // A unit already at 0 hit points gets nothing queued, not even healing.
        if (gameUnitInfo.HitPoints > 0)
        {
            if (!PhotonNetwork.offlineMode)
            {
                // Targets All, so the sender queues the same entry as every other client.
                photonView.RPC("ApplyDamageRPC", PhotonTargets.All, finalDamage, attackerViewId);
            }
            else
            {
                ApplyDamageRPC(finalDamage, attackerViewId);
            }
        }
    }

    private void Update()
    {
        while (IsPresentDamage())
        {
            DamageUnit damageUnit = GetDamageUnit();
            if (damageUnit.damage > 0)
            {
                // Positive damage goes to armor while any armor remains; the excess does not spill
                // over. With armor 5 and damage 20, armor drops to 0 and hit points stay the same.
                if (!ignoreDamage)
                {
                    gameUnitInfo.lastAttackerViewId = damageUnit.attackerViewId;
                    if (gameUnitInfo.ArmorPoints > 0)
                    {
                        gameUnitInfo.ArmorPoints -= damageUnit.damage;
                    }
                    else
                    {
                        gameUnitInfo.HitPoints -= damageUnit.damage;
                    }
                }
            }
            else
            {
                // Zero or negative amounts (heals) skip ignoreDamage and the armor check. Zero
                // changes nothing because the HitPoints setter ignores equal values.
                gameUnitInfo.HitPoints -= damageUnit.damage;
            }
        }
    }

    [RPC]
    private void ApplyDamageRPC(int damage, int attackerViewId)
    {
        if (damage > 0)
        {
            if (gameUnitInfo.characterAnimation != null)
            {
                gameUnitInfo.characterAnimation.GetDamage();
            }
            else if (gameUnitInfo.mobAnimation != null)
            {
                gameUnitInfo.mobAnimation.GetDamage();
            }
        }
        if (!ignoreDamage)
        {
            DamageUnit damageUnit = new DamageUnit();
            damageUnit.damage = damage;
            damageUnit.attackerViewId = attackerViewId;
            // The RPC can arrive before Start has created the list.
            if (damageQueue == null)
            {
                damageQueue = new List<DamageUnit>();
            }
            damageQueue.Add(damageUnit);
        }
    }

    public bool IsPresentDamage()
    {
        return damageQueue.Count > 0;
    }

    /// <summary>
    /// Returns null when the queue is empty; Update calls this only after IsPresentDamage.
    /// </summary>
    public DamageUnit GetDamageUnit()
    {
        if (damageQueue.Count == 0)
        {
            return null;
        }
        DamageUnit result = damageQueue[0];
        damageQueue.RemoveAt(0);
        return result;
    }

    public void Clear()
    {
        damageQueue.Clear();
    }
}
