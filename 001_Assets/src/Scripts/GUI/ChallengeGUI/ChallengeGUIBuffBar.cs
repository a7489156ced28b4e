/*
 * Keeps a fixed pool of buff icons in step with the buffs of the health bar's target entity. Each
 * fixed step, every icon first refreshes against the current buff list, which clears icons whose
 * buff ended. Then each buff with an icon name but no icon takes the first free icon, in list
 * order. Buffs left over when no icon is free stay unshown.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChallengeFinishedScreen : MonoBehaviour
{
}

public class ChallengeGUIBuffBar : MonoBehaviour 
{
	public ChallengeGUIHealthBar HealthBar;
	
	public List<ChallengeGUIBuffIcon> Icons;
	
	void FixedUpdate()
	{
		if(HealthBar.TargetEntity == null)
		{
			foreach (ChallengeGUIBuffIcon icon in Icons)
			{
				icon.Buff = null;
			}
			return;
		}
		var baseBuffs = HealthBar.TargetEntity.GetBuffs();
		for (int i = 0; i < Icons.Count; ++i)
		{
			Icons[i].DoUpdate(baseBuffs);
		}

        List<BaseBuff> notShown = new List<BaseBuff>();
		foreach (BaseBuff entityBuff in baseBuffs)
		{
            // Buffs with an empty icon name never get an icon.
            if (entityBuff.IconName == string.Empty)
            {
                continue;
            }
			ChallengeGUIBuffIcon icon = Icons.Find(x => x.Buff == entityBuff);
			if(icon == null)
			{
				notShown.Add(entityBuff);
			}
			
		}

		foreach (BaseBuff entityBuff in notShown)
		{
			ChallengeGUIBuffIcon icon = Icons.Find(x => x.Buff == null);
			if (icon != null)
			{
				icon.Buff = entityBuff;
				icon.Icon.spriteName = entityBuff.IconName;
				icon.DoUpdate(baseBuffs);
			}
		}
	}
}
