/*
 * Lists up to five of a character's traits, each with a whole-number percent.
 */
using UnityEngine;
using System.Collections.Generic;

public class NewTraitsScreen : NewMenuScreen
{
	
	public List<TraitDisplay> TraitDisplays;
	
	public override void Display (PlayerCharacter pc)
	{
		base.Display (pc);
		for(int i = 0; i < 5; i++)
		{
			// Slots past the trait count are hidden, and traits beyond the fifth are never shown.
			if(i >= pc.Traits.Count)
			{
				TraitDisplays[i].gameObject.SetActive(false);
			}
			else
			{
				float percent = pc.GetTraitPercent(i);
				
				// A percent of 0.456 becomes 46.
				TraitDisplays[i].SetTrait(pc.Traits[i], Mathf.RoundToInt((100f * percent)));
				TraitDisplays[i].gameObject.SetActive(true);
			}
		}
	}
}
