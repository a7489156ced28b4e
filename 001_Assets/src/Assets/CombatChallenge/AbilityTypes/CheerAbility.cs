/*
 * Casts a cheer: the caster plays an animation and a sound, then a TaltarenCheerBuff from the
 * caster is applied to the first target with a particle effect there. The chain then waits 2
 * seconds before finishing.
 */
using System.Collections;
using UnityEngine;

public class CheerAbility : Ability
{
    public GameObject CheerReceiveParticles;

    public int Duration = 3;

    protected override IEnumerator CastChain(AbilityContext context)
    {
        var caster = context.NewCaster;
        var target = context.NewGetTarget(0);
          
        yield return new WaitForSeconds(0.2f);
        Debug.Log("CASTING CHEER");
        caster.PlayAnimation("SpellCheer", false, 0.1f);
        InstancedMonoBehaviour<SoundManager>.Instance.GetManager("SPELL").PlayClip("taltaren_cheer");
        yield return new WaitForSeconds(0.35f);
        caster.PlayIdleAnimation(true, true, 0.1f, true);

        var appliedNew = false;
        var buff = BaseBuff.ApplyBuff<TaltarenCheerBuff>(target, caster, out appliedNew);
        var particle = (GameObject) Instantiate(CheerReceiveParticles, target.transform.position, Quaternion.identity);
        // The particle removes itself after 5 seconds, so it outlives the 2-second wait below.
        Destroy(particle, 5);
        yield return new WaitForSeconds(2f);
        Finish(context);
    }
}
