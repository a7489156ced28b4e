/*
 * Melee swing, offered only to a Taltaren entity that has its sword summoned, that damages the
 * chosen target and every other entity the challenge returns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CleaveAbility: MeleeAbility
{
    public override bool NewIsAvailable(UpdatedCombatChallengeEntity caster)
    {
        var taltaren = caster as UpdatedCombatChallengeEntity_Taltaren;
        // For any other entity type the as-cast yields null, which fails this check.
        if (taltaren && taltaren.HasSwordSummoned())
        {
            return true;
        }

        return false;
    }

    protected override IEnumerator ExecuteAbilityChain(AbilityContext context)
    {
        var targets = ((UpdatedCombatChallenge) context.Challenge).GetEntities(false, true);
        context.NewCaster.PlayAttackAnimation1(false, 0.1f);
        yield return new WaitForSeconds(0.6f);
        foreach (UpdatedCombatChallengeEntity t in targets)
        {
            if (t == context.NewGetTarget(0))
            {
                context.NewCaster.Challenge.HandleDamage(context.NewCaster, t, context.NewCaster.EntityStats.BaseDamage,
                    true, DamageType.LIGHT);
            }
            else
            {
                // Non-primary targets take half the base damage with integer division, so a
                // BaseDamage of 7 deals 3.
                context.NewCaster.Challenge.HandleDamage(context.NewCaster, t,
                    context.NewCaster.EntityStats.BaseDamage / 2, true, DamageType.LIGHT);
            }
        }
        yield return new WaitForSeconds(0.6f);
        
    }
}
