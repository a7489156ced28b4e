/*
 * Runs item use as an ability: the context names the item, whose own cast chain is started
 * alongside. The ability finishes after a fixed 2 seconds without waiting for that chain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemAbility : Ability
{
    public List<GameObject> ParticleEffects;

    protected override IEnumerator CastChain(AbilityContext context)
    {
        var ctx = (ItemAbilityContext) context;

        StartCoroutine(ctx.Item.CastChain(this, ctx));

        yield return new WaitForSeconds(2);
        Finish(context);
        yield return null;
    }

    public override AbilityContext GetContext(CombatChallengeEntity caster) {
        return new ItemAbilityContext("ITEM", caster);
    }
    /// <summary>
    /// Only the updated-entity context gets ItemValidation, while the legacy context accepts any
    /// target.
    /// </summary>
    public override AbilityContext GetContext(UpdatedCombatChallengeEntity caster) {
        return new ItemAbilityContext("ITEM", caster) { NewTargetValidator = ItemValidation };
    }

    public bool ItemValidation(AbilityContext abilityContext,
        UpdatedCombatChallengeEntity updatedCombatChallengeEntity) {
        // The item's extra check runs only when the base target check passes.
        return NewValidateTarget(abilityContext, updatedCombatChallengeEntity)
               && ((ItemAbilityContext) abilityContext).Item.ExtraValidation((ItemAbilityContext) abilityContext, updatedCombatChallengeEntity);
    }
}
