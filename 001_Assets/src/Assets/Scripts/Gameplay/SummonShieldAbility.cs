/*
 * Summons the crystal shield for a Taltaren caster. The ability is refused for other casters and
 * while either crystal weapon is active. Casting switches the weapon state, plays the summon clip
 * and applies the shield buff, which carries the stat changes.
 */
using System.Collections;
using UnityEngine;

/// <summary>
///     Summons the crystal shield
/// </summary>
public class SummonShieldAbility : Ability
{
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
			// Blocking both crystal states keeps the shield and sword stances from overlapping,
			// since each buff sets the weapon back to basic when removed.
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
		UpdatedCombatChallengeEntity_Taltaren taltarenEntity = (UpdatedCombatChallengeEntity_Taltaren)combatChallengeEntity;

		if (taltarenEntity)
		{
			taltarenEntity.EnableSword(TaltarenEntity.TaltarenWeaponState.CRYSTAL_SHIELD);
			combatChallengeEntity.PlayAnimation("Summon(Shield)", false, 0f, false, false, PlayMode.StopSameLayer, QueueMode.CompleteOthers);
			
			CrystalShieldBuff crystalShieldBuff =
				BaseBuff.ApplyBuff<CrystalShieldBuff>(combatChallengeEntity, combatChallengeEntity);
			
			combatChallengeEntity.PlayIdleAnimation(true, true, .1f, false, PlayMode.StopSameLayer, QueueMode.CompleteOthers);
		}

		// Finish is called before the single yield, so the whole chain completes in one frame.
		Finish(context);
		yield return null;
	}
	#endregion
}
