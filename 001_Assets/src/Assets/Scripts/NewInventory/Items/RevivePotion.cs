/*
 * Defines a single-target potion that brings a dead friendly unit back in combat and cannot be
 * used from the inventory screen. CastChain revives the first target with a quarter of its maximum
 * health, then resets its pose and turn state before waiting for the effects.
 */
using UnityEngine;
using System.Collections;

public class RevivePotion : Item
{
	public RevivePotion()
	{
		LocalizationNameId = "Item_PurplePotion";
		IconName = "item_revive_potion_single";
		SecondaryIconName = "potion_purple";
		ItemParticleIndex = 1;
		TargetCount = 1;
		CanBeUsedInInventory = false;
		TargetingType = global::TargetingType.FRIENDLY | global::TargetingType.DEAD;
	}
	
	public override IEnumerator CastChain(ItemAbility itemab, ItemAbilityContext itemAbilityContext)
	{
		// Only the first target is used, matching TargetCount = 1.
		var target = itemAbilityContext.NewGetTarget(0);

		// A target that is already alive is not revived; WasUsed is set false and the coroutine
		// ends after one frame.
		if(target.Alive)
		{
			itemAbilityContext.WasUsed = false;
			yield return null;
		}
		else
		{
			GameObject.DestroyObject (GameObject.Instantiate (itemab.ParticleEffects[itemAbilityContext.Item.ItemParticleIndex], target.transform.position, Quaternion.identity), 5);
			// The cast to int truncates: MaxHealth 130 gives 32.5, so 32 health is restored.
			target.Challenge.HandleRevive(itemAbilityContext.NewCaster, target, (int)(target.MaxHealth * 0.25f), "Revive Potion:", "- Revived!");

			// Freezing the death clip on its last frame holds the fallen pose, and the idle
			// animation queued below then raises the unit from it.
			var anim = target.Animation["Death"];
			anim.speed = 0;
			anim.time = anim.length;
			
			target.Animation.Play ("Death");
			// The revived unit gets one action this turn and loses any defending stance.
			target.ActionsLeft = 1;
			target.IsDefending = false;
			target.PlayIdleAnimation(true, false, 0.2f, true, PlayMode.StopSameLayer, QueueMode.CompleteOthers);

			yield return new WaitForSeconds(2);
		}
	}
}
