/*
 * Runs one tutorial attack as a coroutine, with one branch for a player caster and one for an AI
 * caster. Both branches split the clip length into a pre-hit wait and a post-hit wait. The split
 * uses the delay from an optional animation-data component, and damage lands between the two
 * waits. The player branch freezes the attack clip until a tap circle on the target reports a
 * result, and an inner tap doubles the damage. The AI branch shows a tap circle only when the
 * target is defending, where the tap reduces damage and an inner tap stuns the caster.
 */
using System.Collections;
using UnityEngine;

public class TutorialAttackAbility : EnemyAttackAbility
{
    /// <summary>
    ///     Ability Chain
    /// </summary>
    /// <param name="context">AbilityContext</param>
    /// <returns>IEnumerator</returns>
    protected override IEnumerator AbilityChain(AbilityContext context)
    {
        CombatChallengeEntity caster = context.Caster;
        CombatChallengeEntity target = context.GetTarget(0);
        caster.Animation.CrossFade("Idle", 0.2f);
        target.transform.LookAt(caster.transform.position);
        string attackAnimation = caster.GetComboAnimation(1);
        if (!caster.IsAI) //player
        {
            #region Player

            //play attack animation
            caster.PlayAnimation(attackAnimation, false, 0.1f, false);
            caster.BegunAttackAnimation();

            // Speed 0 holds the clip in place, so the swing waits for the tap result; speed goes
            // back to 1 once a result arrives.
            caster.Animation[attackAnimation].speed = 0.0f;
            //tap circle
            TapCircleResult tapResult = TapCircleResult.FAILED;

            float totalAnimationTime = caster.Animation[attackAnimation].length;

            // This defaults to zero, so without the animation-data component the whole clip
            // becomes post-hit time and damage lands right after the tap.
            float preHitPercent = 0f;
            //if it has a HitEvent-timing component apply its-time
            CombatChallengeEntityAnimationData animationData = caster.GetComponent<CombatChallengeEntityAnimationData>();
            if (animationData != null)
            {
                preHitPercent = animationData.GetAttackDelay(0);
            }
            float postHitPercent = 1f - preHitPercent;

            // For example, a 1.2 s clip with a 0.25 delay gives 0.3 s before the hit and 0.9 s
            // after it.
            float preHitTime = totalAnimationTime * preHitPercent;
            float postHitTime = totalAnimationTime * postHitPercent;

            //Create Attack Tap Circle

            NewTapCircle attackTapCircle = context.Challenge.CreateAttackTapCircle(target,
                caster.CombatStats.CalculateCritChance(),
                "ComboAttack" + 1, delegate(QTETapCircle id, TapCircleResult result) { tapResult = result; }, 1, 1f);

            // Polls every 0.1 s. The callback writes into the captured local, and the loop exits
            // only when the stored result is something other than FAILED.
            while (tapResult == TapCircleResult.FAILED)
            {
                yield return new WaitForSeconds(0.1f);
            }
            caster.Animation[attackAnimation].speed = 1f;


            yield return new WaitForSeconds(preHitTime);

            caster.PlayAttackSound(0);
            int damage = caster.CombatStats.CalculateDamage();

            switch (tapResult)
            {
                case TapCircleResult.INNER:
                    if (InstancedMonoBehaviour<ComicCamera>.Instance != null)
                    {
                        InstancedMonoBehaviour<ComicCamera>.Instance.CameraShake(0.1f, 0.1f);
                    }
                    // An inner tap doubles the rolled damage, so 20 becomes 40, and it shakes the
                    // comic camera when one exists.
                    damage *= 2;
                    break;
                default:
                    break;
            }

            target.TakeDamage(caster, damage, string.Empty, DamageType.NORMAL);
            Destroy(Instantiate(HitParticle, target.transform.position + Vector3.up * 0.5f, Quaternion.identity), 2f);
            yield return new WaitForSeconds(postHitTime);
            caster.EndedAttackAnimation();


            caster.PlayAnimation("AttackToIdle1", false, 0.1f, false);
            caster.PlayIdleAnimation(true, 0.5f, false);
            // The 0.65 s wait lets the return-to-idle blend play before the coroutine ends.
            yield return new WaitForSeconds(0.65f);

            #endregion
        }
        else //enemy
        {
            #region AI

            //play attack animation
            caster.PlayAnimation(attackAnimation, false, 0.1f, false);
            caster.BegunAttackAnimation();

            float totalAnimationTime = caster.Animation[attackAnimation].length;

            float preHitPercent = 0f;
            //if it has a HitEvent-timing component apply its-time
            CombatChallengeEntityAnimationData animationData = caster.GetComponent<CombatChallengeEntityAnimationData>();
            if (animationData != null)
            {
                preHitPercent = animationData.GetAttackDelay(0);
            }
            float postHitPercent = 1f - preHitPercent;

            float preHitTime = totalAnimationTime * preHitPercent;
            float postHitTime = totalAnimationTime * postHitPercent;


            //calculate damage
            int damage = caster.CombatStats.CalculateDamage();
            // Only a defending target gets a tap circle; otherwise full damage is dealt after the
            // pre-hit wait.
            if (target.IsDefending)
            {
                #region Target Countered
                //tap circle
                TapCircleResult tapResult = TapCircleResult.FAILED;
                 caster.Animation[attackAnimation].speed = 0.0f;
                //Create Attack Tap Circle
                NewTapCircle attackTapCircle = context.Challenge.CreateAttackTapCircle(target,
                    caster.CombatStats.CalculateCritChance(),
                    "ComboAttack" + 1, delegate(QTETapCircle id, TapCircleResult result) { tapResult = result; }, 1, 1f);

                while (tapResult == TapCircleResult.FAILED)
                {
                    yield return new WaitForSeconds(0.1f);
                }
                caster.Animation[attackAnimation].speed = 1f;

                //wait the pre-animation hit time
                yield return new WaitForSeconds(preHitTime);

                caster.PlayAttackSound(0);

                //take damage
                damage = (int)(damage * 0.75f);
                bool stunned = false;

                switch (tapResult)
                {
                    case TapCircleResult.INNER:
                        // An inner tap scales the damage again by about two thirds and stuns the
                        // caster. For example, 20 becomes 15 and then 10, while 10 becomes 7 and
                        // then 4.
                        damage = (int)(damage * 0.666667f);
                        stunned = true;
                        break;
                }
                if (stunned)
                {
                    // When the caster is stunned, the hit is applied whatever the reduced amount,
                    // even zero.
                    caster.Stun(2);
                    target.TakeDamage(caster, damage, string.Empty, DamageType.NORMAL);
                    Destroy(Instantiate(HitParticle, target.transform.position + Vector3.up * 0.5f, Quaternion.identity), 2f);
                }
                else if (damage > 0)
                {
                    // Without a stun, a hit truncated to zero is skipped, with no damage call and
                    // no particle.
                    target.TakeDamage(caster, damage, string.Empty, DamageType.NORMAL);
                    Destroy(Instantiate(HitParticle, target.transform.position + Vector3.up * 0.5f, Quaternion.identity), 2f);
                }
                #endregion
            }
            else
            {
                //wait the pre-animation hit time
                yield return new WaitForSeconds(preHitTime);

                //take damage
                target.TakeDamage(caster, damage, string.Empty, DamageType.NORMAL);
                Destroy(Instantiate(HitParticle, target.transform.position + Vector3.up * 0.5f, Quaternion.identity), 2f);
            }


            // Both AI paths share this post-hit wait, so the clip finishes before the return to
            // idle.
            yield return new WaitForSeconds(postHitTime);




            caster.EndedAttackAnimation();
            caster.PlayAnimation("AttackToIdle1", false, 0.1f, false);
            caster.PlayIdleAnimation(true, 0.5f, false);
            yield return new WaitForSeconds(0.65f);

            #endregion
        }
    }
}
