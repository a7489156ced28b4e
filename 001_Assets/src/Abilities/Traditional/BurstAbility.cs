/*
 * Runs a burst spell as a coroutine: the caster faces its first target, plays particles, sound and
 * animation, waits a second, deals 50 damage, then finishes.
 */
using UnityEngine;
using System.Collections;

public class BurstAbility : Ability {
    #region Inspector
    public GameObject BurstEffect;
    #endregion

    protected override IEnumerator CastChain(AbilityContext context) {

        var caster = context.NewCaster;
        // Only target index 0 is read; any further targets in the context are ignored.
        var target = context.NewGetTarget(0);

        caster.LookAtPoint(target.transform.position);

        caster.DisplayCastingParticles();

        //Burst Effect
        GameObject burstEffect = (GameObject)GameObject.Instantiate(this.BurstEffect, caster.transform.position, caster.transform.rotation);
        Destroy(burstEffect, 5f);

        SoundManager.Instance.GetManager("SPELL").PlayClip("Tlob_Burst");

        caster.PlayAnimation("SpellBurst");
        caster.PlayIdleAnimation(true, true, 0f);
        yield return new WaitForSeconds(1f);

        caster.Challenge.HandleDamage(caster, target, 50);

        yield return new WaitForSeconds(0.5f);

        // Runs the context's finish callbacks in reverse, then the callback given to Cast.
        Finish(context);
    }
}
