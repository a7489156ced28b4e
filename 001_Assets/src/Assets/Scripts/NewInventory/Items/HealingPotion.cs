/*
 * Defines a consumable that restores 40 hit points, with one path for combat and two for the
 * inventory screen. In combat, CastChain heals every living target through that target's
 * challenge, plays the particle, animation and sound, and reports through the context's WasUsed
 * flag whether anything was healed. On the inventory screen, NewInventoryUseSelected first shows
 * each party member's hit points; NewInventoryCast then counts the chosen character up one point
 * per frame and signals its caller when done. InventoryCast applies the same 40 points at once and
 * returns whether the potion took effect.
 */
using UnityEngine;
using System.Collections;

public class HealingPotion : Item
{
	public HealingPotion()
	{
		TargetingType = global::TargetingType.FRIENDLY | global::TargetingType.ALIVE | global::TargetingType.SELF;
		LocalizationNameId = "Item_GreenPotion";
		IconName = "item_hp_potion_single";
		SecondaryIconName = "potion_green";
		UseButtonText = "Drink";
		UsedOnSelected = false;
		ItemParticleIndex = 0;
		TargetCount = 1;
	}

	public override bool ExtraValidation(ItemAbilityContext context, UpdatedCombatChallengeEntity updatedCombatChallengeEntity)
	{
		// Only wounded targets pass: a unit at full health gives 1.0, which fails the strict <
		// test.
		return updatedCombatChallengeEntity.HealthPercent < 1.0f;
	}
	
	public override IEnumerator CastChain(ItemAbility itemab, ItemAbilityContext itemAbilityContext)
	{
		bool used = false;
		foreach (var combatChallengeEntity in itemAbilityContext.NewAllTargets())
		{
			// Dead targets are skipped, so a selection made only of dead units leaves used false.
			if(!combatChallengeEntity.Alive)
				continue;
			
			used = true;
			// The prefab is picked from the ability's list by ItemParticleIndex (0 here), and the
			// spawned copy is destroyed 5 seconds later.
			GameObject.DestroyObject (GameObject.Instantiate (itemab.ParticleEffects[itemAbilityContext.Item.ItemParticleIndex], combatChallengeEntity.transform.position, Quaternion.identity), 5);
			
			// The heal amount is a fixed 40; the caster and a text label are passed along with the
			// target.
			combatChallengeEntity.Challenge.HandleHeal(itemAbilityContext.NewCaster, combatChallengeEntity, 40, "Healing Potion:", string.Empty);

			combatChallengeEntity.PlayAnimation("UseItem", false, 0.1f, false, false,
			                                    PlayMode.StopAll, QueueMode.CompleteOthers);
			SoundManager.PlaySound("SPELL", "potion", 1f);
			
			// The idle animation is queued behind the item animation, so the unit returns to idle
			// once it finishes.
			combatChallengeEntity.PlayIdleAnimation(true, true, 0.0f, false, PlayMode.StopSameLayer, QueueMode.CompleteOthers);
		}
		
		// The 2-second wait runs only when at least one target was healed; with none, the
		// coroutine ends at once with WasUsed false.
		if(used)
		{
			itemAbilityContext.WasUsed = true;
			yield return new WaitForSeconds(2);
		}
		else
		{
			itemAbilityContext.WasUsed = false;
		}
		
		yield break;
	}
	
	
	public override void NewInventoryUseSelected (InventoryIcon[] icons)
	{
		foreach(var icon in icons)
		{
			var ch = InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter(icon.CharacterName);
			icon.TextLabel.text = ch.Hitpoints + "/" + ch.MaxHitpoints;
			icon.TextLabel.gameObject.SetActive(true);
		}
	}

	public override IEnumerator NewInventoryCast (InventoryPartyIcon icon, System.Action castFinished)
	{
		Debug.Log ("Castinga a");
		var target = InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter(icon.CharacterName);
		icon.HealthLabel.text = target.Hitpoints + "/" + target.MaxHitpoints;
		icon.HealthLabel.gameObject.SetActive(true);
		SoundManager.PlaySound("SPELL", "potion", 1f);
		// At most 40 steps of one point each, matching the 40 used in combat; the loop stops early
		// at the maximum, so 90/100 reaches 100 after 10 steps.
		for(int i = 0; i < 40; i++)
		{
			target.Hitpoints = Mathf.Clamp(target.Hitpoints + 1, 0, target.MaxHitpoints);
			icon.HealthLabel.text = target.Hitpoints + "/" + target.MaxHitpoints;
			icon.HealthLabel.gameObject.SetActive(true);
			if(target.Hitpoints == target.MaxHitpoints)
			{
				break;
			}
			yield return new WaitForEndOfFrame();
		}

		yield return new WaitForSeconds(0.5f);
		Debug.Log ("Casting b");

		// Called only after the count-up and a half-second pause; a null callback is allowed.
		if(castFinished != null)
			castFinished();

		yield break;
	}

	public override bool InventoryCast (PlayerCharacter target)
	{
		// A character at full health gets nothing and false is returned without calling the base
		// method. Example: 80/100 becomes min(120, 100) = 100.
		if(target.Hitpoints < target.MaxHitpoints)
		{
			target.Hitpoints = Mathf.Clamp(target.Hitpoints + 40, 0, target.MaxHitpoints);
			InstancedMonoBehaviour<SoundManager>.Instance.GetManager("SPELL").PlayClip("potion");
			return base.InventoryCast (target);
		}
		return false;
	}
}
