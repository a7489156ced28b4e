/*
 * Template for melee abilities. CastChain records the caster's position and moves it to the first
 * target, or to the protector when the ability can be protected and that target is protected. It
 * then runs the subclass hit in ExecuteAbilityChain, jumps back to the recorded point and calls
 * Finish.
 */
using System.Collections;
using UnityEngine;

public abstract class MeleeAbility : Ability
{
    public bool CanBeProtected;
    protected override IEnumerator CastChain(AbilityContext context)
    {
        // Must be set first, because the return jump heads back to this point.
        context.OriginPoint = context.NewCaster.transform.position;

        if (CanBeProtected && context.NewGetTarget(0).IsProtected)
        {
            yield return StartCoroutine(MoveToProtectedTargetChain(context));
        }
        else
        {
            yield return StartCoroutine(MoveToTargetChain(context));
        }

        yield return StartCoroutine(ExecuteAbilityChain(context));
        yield return StartCoroutine(MoveToOriginalChain(context));
        Finish(context);
    }

    protected virtual IEnumerator MoveToProtectedTargetChain(AbilityContext context)
    {    
        var caster = context.NewCaster;
        var target = context.NewGetTarget(0);

        foreach (var buff in caster.GetBuffs()) {
            buff.OwnerMovingToAttack();
        }
        foreach (var buff in caster.GetBuffs())
        {
            buff.OwnerMovingToAttack();
        }
        var dir = target.transform.position - context.OriginPoint;
        var dist = dir.magnitude;
        var point = context.OriginPoint + dir.normalized * (dist - 1);
        caster.MovingToAttack();
        // From here the protector stands in as target 0, so ExecuteAbilityChain hits it. The
        // protector's starting position is kept in Data and the protection's Revert is queued in
        // OnFinished.
        var protection = context.NewGetTarget(0).GetProtection();
        // Dictionary.Add throws if this key is already present, so this path expects a context
        // used for only one cast.
        context.Data.Add("Vector3_ProtectorOriginal", protection.AppliedBy.transform.position);
        Debug.Log("PROTECT LOL");
        context.ReplaceTarget(0, protection.AppliedBy);
        protection.ExecuteProtect(context.OriginPoint);
        context.OnFinished.Add(()=>protection.Revert(context));
        dir = target.transform.position - context.OriginPoint;
        dist = dir.magnitude;
        point = context.OriginPoint + dir.normalized * (dist - 1);
        yield return StartCoroutine(caster.RunTo(context.NewGetTarget(0).transform, 3f, 1, true, "MoveToAttack"));
    }
 
    protected virtual IEnumerator MoveToTargetChain(AbilityContext context)
    {
        var caster = context.NewCaster;
        var target = context.NewGetTarget(0);
        
        caster.MovingToAttack();
        yield return StartCoroutine(caster.RunTo(target.transform, 3f, 1,true, "MoveToAttack"));
    }

    protected virtual IEnumerator MoveToOriginalChain(AbilityContext context) {
        var caster = context.NewCaster;
        yield return StartCoroutine(caster.JumpToPoint(context.OriginPoint, 6, 0, true, "ReturnFromAttack"));
        caster.ReturnedFromAttack();
    }
    /// <summary>
    /// The default hit does nothing for one frame; subclasses such as CleaveAbility override it.
    /// </summary>
    protected virtual IEnumerator ExecuteAbilityChain(AbilityContext context) {
        yield return null;
    }
}
