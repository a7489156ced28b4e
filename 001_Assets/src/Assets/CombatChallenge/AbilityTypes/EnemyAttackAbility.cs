/*
 * Runs an enemy melee attack on the legacy track. The caster's buffs are told it is moving, it
 * runs up to the first target and performs the hit sequence, then it runs back to its starting
 * point and the buffs are told it has returned, after which Finish is called. The hit sequence has
 * two paths. A caster that is neither IsAI nor has an AI slows its swing while a tap circle is
 * shown, and an inner hit doubles damage. Otherwise a tap circle appears only when the target is
 * defending, and an inner hit there cuts damage and stuns the caster.
 */
using System.Collections;
using UnityEngine;

public class EnemyAttackAbility : Ability
{
    public GameObject HitParticle;

    protected override IEnumerator CastChain(AbilityContext context)
    {
        yield return StartCoroutine(MeleeCastChain(context));
        Finish(context);
    }

    IEnumerator MeleeCastChain(AbilityContext context) {
        foreach (var buff in context.Caster.GetBuffs()) {
            buff.OwnerMovingToAttack();
        }
        // Captured before moving so that MoveToOriginal can bring the caster back to this exact
        // spot.
        var originalPos = context.Caster.transform.position;

        yield return StartCoroutine(MoveToTarget(context));
        yield return StartCoroutine(AbilityChain(context));
        yield return StartCoroutine(MoveToOriginal(originalPos, context));

    }
    protected virtual IEnumerator AbilityChain(AbilityContext context) {
        var caster = context.Caster;
        var target = context.GetTarget(0);
        caster.Animation.CrossFade("Idle",.2f);
        target.transform.LookAt(caster.transform.position);
        // With numHits at 1 the loop below runs once, using combo animation 1.
        var numHits = 1;
        for (int i = 1; i <= numHits; i++) {
            if (!target.IsAlive) {
                break;
            }
            string attackName = caster.GetComboAnimation(i);
            // A caster without that combo animation skips the hit entirely and goes straight to
            // the wind-down.
            if (caster.Animation[attackName] == null) {
                break;
            }
            if (!caster.IsAI && caster.AI == null) {
                caster.PlayAnimation(attackName, false, 0.1f, false);
                caster.BegunAttackAnimation();
                // Near-frozen playback holds the wind-up while the tap circle is answered.
                caster.Animation[attackName].speed = 0.05f;
                TapCircleResult freeSwingResult = TapCircleResult.FAILED;
                float attackLength = caster.Animation[attackName].length;
                float freeSwingStart = 0.0f;
                CombatChallengeEntityAnimationData animationData = caster.GetComponent<CombatChallengeEntityAnimationData>();
                if (animationData != null) {
                    freeSwingStart = animationData.GetAttackDelay(i - 1);
                }
                float freeSwingWait = 1.0f - freeSwingStart;
                // Timing example: a 1.0 s clip with an attack delay of 0.4 gives freeSwingTime 0.4
                // and tapWaitTime 0.6. The swing waits 0.8 s slowed and 0.4 s at full speed, deals
                // damage, then waits 0.6 s.
                float freeSwingTime = attackLength * freeSwingStart;
                float tapWaitTime = attackLength * freeSwingWait;
                var tapCircle = context.Challenge.CreateAttackTapCircle(target, caster.CombatStats.CalculateCritChance(), "ComboAttack" + i, delegate (QTETapCircle id, TapCircleResult result) {
                    // The callback only records the result, which is read after the waits below,
                    // so if the callback has not fired by then the result stays FAILED.
                    freeSwingResult = result;
                }, i, 1.0f);
                yield return new WaitForSeconds(1.0f - freeSwingTime + 0.2f);
                caster.Animation[attackName].speed = 1.0f;
                yield return new WaitForSeconds(freeSwingTime);
                caster.PlayAttackSound(i - 1);
                int damage = caster.CombatStats.CalculateDamage();
                switch (freeSwingResult) {
                    case TapCircleResult.INNER:
                        if (InstancedMonoBehaviour<ComicCamera>.Instance) {
                            InstancedMonoBehaviour<ComicCamera>.Instance.CameraShake(0.05f, 0.1f);
                        }
                        // An inner tap doubles damage, so 15 becomes 30. Any other result leaves
                        // damage unchanged.
                        damage = damage * 2;
                        break;
                }
                target.TakeDamage(caster, damage);
                Destroy(Instantiate(HitParticle, target.transform.position + Vector3.up * 0.5f, Quaternion.identity), 2.0f);
                yield return new WaitForSeconds(tapWaitTime);
                caster.EndedAttackAnimation();
            }
            else {
                // Stays FAILED unless the defending branch below creates a tap circle, so the stun
                // path can only happen against a defending target.
                TapCircleResult Result = TapCircleResult.FAILED;
                float attackLength = caster.Animation[attackName].length;
                float freeSwingStart = 0.0f;
                CombatChallengeEntityAnimationData animationData = caster.GetComponent<CombatChallengeEntityAnimationData>();
                if (animationData != null) {
                    freeSwingStart = animationData.GetAttackDelay(i - 1);
                }
                float freeSwingWait = 1.0f - freeSwingStart;
                float freeSwingTime = attackLength * freeSwingStart;
                float tapWaitTime = attackLength * freeSwingWait;
                caster.PlayAnimation(attackName, false, 0.1f, false);
                caster.BegunAttackAnimation();
                if (target.IsDefending) {
                    caster.Animation[attackName].speed = 0.05f;
                    // Here the tap circle is shown for the defending target. It passes a fixed 0.2
                    // where the other branch passes crit chance, and combo index 1.
                    var tapCircle = context.Challenge.CreateAttackTapCircle(target, 0.2f, "ComboAttack" + i, delegate (QTETapCircle id, TapCircleResult result) {
                        Result = result;
                    }, 1, 1.0f);
                    yield return new WaitForSeconds(1.0f - freeSwingTime + 0.2f);
                    caster.Animation[attackName].speed = 1.0f;
                }
                else {
                    // Without a tap prompt the swing plays at full speed. The extra 0.1 s is taken
                    // back from the final wait, so the total length matches.
                    yield return new WaitForSeconds(freeSwingTime + 0.1f);
                }
                caster.PlayAttackSound(i - 1);
                int damage = caster.CombatStats.CalculateDamage();
                if (target.IsDefending) {
                    // Defending cuts damage to about two thirds, truncated, so 30 becomes 20.
                    damage = (int)(damage * 0.666667f);
                }
                bool wasStunned = false;
                switch (Result) {
                    case TapCircleResult.INNER:
                        // An inner tap cuts it by two thirds again, so 30 against a defending
                        // target ends at 13, and the caster gets Stun(2).
                        damage = (int)(damage * 0.666667f);
                        wasStunned = true;
                        break;
                }
                if (wasStunned) {
                    caster.Stun(2);
                    target.TakeDamage(caster, damage);
                    Destroy(Instantiate(HitParticle, target.transform.position + Vector3.up * 0.5f, Quaternion.identity), 2.0f);
                }
                else {
                    target.TakeDamage(caster, damage);
                    Destroy(Instantiate(HitParticle, target.transform.position + Vector3.up * 0.5f, Quaternion.identity), 2.0f);
                }
                yield return new WaitForSeconds(tapWaitTime - 0.1f);
                caster.EndedAttackAnimation();
            }
            if (!target.IsAlive) {
                break;
            }
        }
        // After the loop the caster winds down to idle, even when the target died or the animation
        // was missing.
        caster.PlayAnimation("AttackToIdle1", false, 0.1f, false);
        caster.PlayIdleAnimation(true, 0.5f, false);
        yield return new WaitForSeconds(0.65f);
    }

    IEnumerator MoveToOriginal(Vector3 original, AbilityContext context) {
        yield return new WaitForSeconds(0.1f);

        {
            if (context.Caster.Animation["IdleToWithdraw"])
            {
                context.Caster.PlayAnimation("Withdraw", false, 0.05f);
            }
            else
            {
                context.Caster.PlayIdleAnimation(false, 0.2f, true);
            }
            context.Caster.MoveToPoint(original, 5f, false);
            // Polls every 0.05 s until the caster reports it has reached the point it was sent to.
            while (!context.Caster.IsAtTarget)
                yield return new WaitForSeconds(0.05f);
        }
        
        context.Caster.PlayIdleAnimation(false, 0.2f, true);
        // Pairs with the OwnerMovingToAttack calls made before the approach.
        foreach (var buff in context.Caster.GetBuffs())
        {
            buff.OwnerReturnedFromAttack();
        }
    }
    IEnumerator MoveToTarget(AbilityContext context) {
        var caster = context.Caster;
        var target = context.GetTarget(0);

        var originalPos = caster.transform.position;
        var dir = target.transform.position - originalPos;
        var dist = dir.magnitude;
        // Stops 1 unit short of the target: a target 5 units away gives a point 4 units along the
        // line. When the target is closer than 1 unit, the point falls behind the caster.
        var point = originalPos + dir.normalized * (dist - 1);
        {
            caster.MoveToPoint(point, 3f, true);
            caster.LookAtPoint(point);
            caster.PlayAnimation("Run", false, 0.05f);
            caster.PlayRunningSound();
            while (!caster.IsAtTarget)
                yield return new WaitForSeconds(0.1f);
        }

        // Stopped only after arrival, so the running sound covers the whole approach.
        caster.StopRunningSound();
    }

    private bool WasStunned(TapCircleResult tapResult, MinimumStunLevel minimumStunLevel) {
        if (tapResult == TapCircleResult.FAILED) {
            return false;
        }

        switch (minimumStunLevel) {
        case MinimumStunLevel.IMPOSSIBLE:
            return false;
        case MinimumStunLevel.ANY:
            return true;
        case MinimumStunLevel.CRIT:
            if (tapResult == TapCircleResult.MIDDLE) {
                return true;
            }
            break;
        case MinimumStunLevel.MID_OR_CRIT:
            return tapResult == TapCircleResult.MIDDLE || tapResult == TapCircleResult.INNER;

        }
        return false;
    }
}
