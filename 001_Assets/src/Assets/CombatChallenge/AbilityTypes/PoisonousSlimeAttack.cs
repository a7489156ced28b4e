/*
 * Basic attack that, after the base handling, poisons the first target with a PoisonousAttackBuff
 * only on a hit.
 */
using UnityEngine;

public class PoisonousSlimeAttack : BaseAttackAbility
{

    protected override void OnAttackExecuted(AbilityContext context, bool hit = true)
    {
        base.OnAttackExecuted(context, hit);

        if (hit)
        {
            BaseBuff.ApplyBuff<PoisonousAttackBuff>(context.NewGetTarget(0), context.NewCaster);
        }
    }
}
