/*
 * Defines a potion item whose cast chain adds spirit through the shared player inventory instance,
 * then waits before the chain finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class SpiritPotion : Item
{
    public SpiritPotion()
    {
        OverrideName = "Spirit Potion";
        IconName = "item_mp_potion_single";
        SecondaryIconName = "potion_blue";
        OverrideDescription = "Restores 5 Spirit";
        ItemParticleIndex = 0;
        TargetCount = 0;
        CanBeUsedInInventory = false;
    }

    public override IEnumerator CastChain(ItemAbility itemab, ItemAbilityContext itemAbilityContext)
    {
        InstancedMonoBehaviour<PlayerInventory>.Instance.GainSpirit(3);
        // Holds the coroutine for two seconds after the spirit gain before it ends.
        yield return new WaitForSeconds(2f);
    }
}
