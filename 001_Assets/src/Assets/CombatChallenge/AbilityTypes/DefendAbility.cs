/*
 * Marks the caster as defending, settles it into idle and finishes one frame later.
 */
using System.Collections;

public class DefendAbility : Ability
{
    protected override IEnumerator CastChain(AbilityContext context)
    {
        context.NewCaster.IsDefending = true;
        context.NewCaster.PlayIdleAnimation(true, false, 0.1f, false);
        yield return null;
        Finish(context);
    }
}
