/*
 * Restores 15 hitpoints to each living, wounded team member, ignoring the given target, then
 * returns the base item cast's result.
 */
using UnityEngine;

public class TeamHealPotion : Item
{
	public TeamHealPotion()
	{
		OverrideName = "Multi Healing Potion";
		IconName = "item_hp_potion_all";
		SecondaryIconName = "Heal All Potion";
		ItemParticleIndex = 0;
		TargetCount = 1;
	}
	
	public override bool InventoryCast (PlayerCharacter target)
	{
		foreach(var c in InstancedMonoBehaviour<PlayerTeam>.Instance.GetAllCharacters())
		{
			// Characters at zero hitpoints or below are skipped, so the potion never revives
			// anyone.
			if(c.Hitpoints > 0 && c.Hitpoints < c.MaxHitpoints)
			{
				c.Hitpoints = Mathf.Clamp(c.Hitpoints + 15, 0, c.MaxHitpoints);
			}
		}
		
		return base.InventoryCast (target);
	}
}
