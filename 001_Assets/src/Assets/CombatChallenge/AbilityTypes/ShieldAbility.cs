/*
 * Applies a TlobShieldBuff from the caster to the first target, plays the burst sound and
 * animation, and finishes after one second.
 */
using System.Collections;
using UnityEngine;

public class ShieldAbility : Ability
{
    public GameObject ShieldParticle;

    protected override IEnumerator CastChain(AbilityContext context)
    {
        var caster = context.NewCaster;
        var target = context.NewGetTarget(0);

        caster.LookAtPoint(target.transform.position);
        caster.DisplayCastingParticles();
        var appliedNew = false;
        var tlobShieldBuff = BaseBuff.ApplyBuff<TlobShieldBuff>(target, caster, out appliedNew);
        // The shield particle is spawned and tied to the buff only when the buff is new, so
        // recasting on a shielded target adds no second particle. The particle takes only the
        // target's yaw.
        if (appliedNew)
        {
            var rot = Quaternion.Euler(0, target.transform.eulerAngles.y, 0);
            var particle = (GameObject)Instantiate(ShieldParticle, target.transform.position, rot);
                tlobShieldBuff.ShieldParticle = particle.GetComponent<GooShieldScript>();
        }
        InstancedMonoBehaviour<SoundManager>.Instance.GetManager("SPELL").PlayClip("Tlob_Burst");
        caster.PlayAnimation("SpellBurst", false, 0.05f);
        caster.PlayIdleAnimation(true, true, 0f, false);

        yield return new WaitForSeconds(1.0f);
        Finish(context);
    }
}
