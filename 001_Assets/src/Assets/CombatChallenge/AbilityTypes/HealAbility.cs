/*
 * Casts a heal from the caster onto the first target. The caster faces the target, particles and a
 * sound play along with the cure animation, and after 0.5 s the challenge heals the target by a
 * fixed 55. The chain finishes 1.5 s later.
 */
using System.Collections;

using UnityEngine;

public class HealAbility : Ability
{
    public GameObject HealParticles;

    protected override IEnumerator CastChain(AbilityContext context)
    {
        var caster = context.NewCaster;
        var target = context.NewGetTarget(0);
          
        caster.LookAtPoint(target.transform.position);
        caster.DisplayCastingParticles();

        yield return new WaitForSeconds(0.2f);
        var particle = Instantiate(HealParticles, target.transform.position, Quaternion.identity);
        InstancedMonoBehaviour<SoundManager>.Instance.GetManager("SPELL").PlayClip("tlob_Heal");
        // The particle is destroyed after 5 s, independent of the chain's own waits.
        DestroyObject(particle,5f);
        caster.Animation.Play("SpellCure");
        caster.PlayIdleAnimation(true, true, 0.1f, false);
        yield return new WaitForSeconds(0.5f);
        ((UpdatedCombatChallenge) context.Challenge).HandleHeal(caster, target, 55);
        yield return new WaitForSeconds(1.5f);
        Finish(context);
        yield return null;
    }
}
