/*
 * Plays a shield attack toward the first target and, one second later, applies a HitWeakspotBuff
 * from the caster to it before finishing.
 */
using System.Collections;
using UnityEngine;

public class HitWeakspotAbility : Ability
{
    protected override IEnumerator CastChain(AbilityContext context)
    {
        context.NewCaster.LookAtPoint(context.NewGetTarget(0).transform.position);
        context.NewCaster.PlayAnimation("Attack2 (Shield)", false, 0.05f);
        context.NewCaster.PlayIdleAnimation(true, true, 0.1f, true);
        yield return new WaitForSeconds(1.0f);
        var buff = BaseBuff.ApplyBuff<HitWeakspotBuff>(context.NewGetTarget(0), context.NewCaster);

        Finish(context);
        yield return null;
    }
}
