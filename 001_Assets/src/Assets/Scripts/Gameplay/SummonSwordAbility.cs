/*
 * Summons the crystal sword for a Taltaren caster. It is unavailable for any other caster type, or
 * while the weapon is already in the crystal sword or crystal shield state. Casting sets the
 * sword, plays the summon animation and spawns an effect that is destroyed after three seconds. It
 * then has the caster apply a CrystalSwordBuff to itself and returns to idle.
 */
using System.Collections;
using UnityEngine;

/// <summary>
///     Summons the crystal sword
/// </summary>
public class SummonSwordAbility : Ability
{
    public GameObject EffectPrefab;

    #region Ability Chains

    public override bool NewIsAvailable(UpdatedCombatChallengeEntity caster)
    {
        UpdatedCombatChallengeEntity_Taltaren taltaren = caster as UpdatedCombatChallengeEntity_Taltaren;

        if (taltaren == null)
        {
            return false;
        }

        if (taltaren)
        {
            if (taltaren.WeaponState == TaltarenEntity.TaltarenWeaponState.CRYSTAL_SWORD ||
                taltaren.WeaponState == TaltarenEntity.TaltarenWeaponState.CRYSTAL_SHIELD)
            {
                return false;
            }
        }

        return true;
    }

    protected override IEnumerator CastChain(AbilityContext context)
    {
        UpdatedCombatChallengeEntity combatChallengeEntity = context.NewCaster;
        // A direct cast throws for any other caster type, so this chain depends on NewIsAvailable
        // having rejected such casters.
        UpdatedCombatChallengeEntity_Taltaren taltarenEntity = (UpdatedCombatChallengeEntity_Taltaren)combatChallengeEntity;

        if (taltarenEntity)
        {
            taltarenEntity.EnableSword(TaltarenEntity.TaltarenWeaponState.NORMAL_SWORD_1);
            combatChallengeEntity.PlayAnimation("SummonCrystalSword", false, 0f, false, false, PlayMode.StopSameLayer, QueueMode.CompleteOthers);
            Destroy(Instantiate(EffectPrefab, taltarenEntity.transform.position, taltarenEntity.transform.rotation), 3);
            CrystalSwordBuff crystalSwordBuff =
                BaseBuff.ApplyBuff<CrystalSwordBuff>(combatChallengeEntity, combatChallengeEntity);
            Debug.Log(crystalSwordBuff.AppliedTo);
            combatChallengeEntity.PlayIdleAnimation(true, true, .1f, false, PlayMode.StopAll, QueueMode.PlayNow);
        }

        // Finish runs before the only yield, so the whole cast completes in the coroutine's first
        // step.
        Finish(context);
        yield return null;
    }

    #endregion
}
