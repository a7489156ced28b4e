/*
 * A shield strike offered only while Taltaren has the shield summoned. It plays the shield attack,
 * deals light damage equal to the caster's base damage to the first target, then stuns that
 * target.
 */
#region

using System.Collections;
using UnityEngine;

#endregion

/// <summary>
///     Basic MeleeAbility Script
/// </summary>
public class ShieldBash : MeleeAbility
{
	#region Ability Chains

	public override bool NewIsAvailable(UpdatedCombatChallengeEntity caster)
	{
		UpdatedCombatChallengeEntity_Taltaren taltaren = caster as UpdatedCombatChallengeEntity_Taltaren;
		
		if (taltaren && taltaren.HasShieldSummoned())
		{
			return true;
		}
		
		return false;
	}
	protected override IEnumerator ExecuteAbilityChain(AbilityContext context)
	{
		context.NewCaster.PlayAnimation("Attack1(Shield)", false, .1f, false, false, PlayMode.StopSameLayer, QueueMode.CompleteOthers);
		// The 0.4 s wait lines the damage up with the swing, and the 0.6 s wait after the stun
		// lets the clip finish.
		yield return new WaitForSeconds(.4f);

		context.NewCaster.Challenge.HandleDamage(context.NewCaster, context.NewGetTarget(0), context.NewCaster.EntityStats.BaseDamage,
			true, DamageType.LIGHT, string.Empty, string.Empty, default(Color));

		context.NewGetTarget(0).UpdateStun(2);
		yield return new WaitForSeconds(.6f);
	}
	
	
	#endregion
}
