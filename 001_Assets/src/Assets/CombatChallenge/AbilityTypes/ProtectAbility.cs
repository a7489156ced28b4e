/*
 * Applies a ProtectBuff from the caster to the first target and finishes in the same frame.
 */
using System.Collections;

public class ProtectAbility: Ability
{
    protected override IEnumerator CastChain(AbilityContext context)
    {
        var caster = context.NewCaster;
        var target = context.NewGetTarget(0);

        var buff = BaseBuff.ApplyBuff<ProtectBuff>(target, caster);
        Finish(context);
        yield return null;
    }
}
