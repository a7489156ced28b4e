/*
 * Shows one buff icon, clearing it once its buff leaves the list and otherwise fading it in over
 * two seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChallengeGUIBuffIcon : MonoBehaviour 
{
	public UISprite Icon;
	public BaseBuff Buff;
	
	public void DoUpdate(List<BaseBuff> baseBuffs)
	{
		int index = baseBuffs.IndexOf(Buff);
		if(index < 0)
		{
			Buff = null;
			Icon.alpha = 0;
		}
		else
		{
			Icon.alpha = Mathf.MoveTowards(Icon.alpha, 1, Time.deltaTime * .5f);
			// Icons sit 45 units apart by list position, so index 2 gives x = 90.
			transform.localPosition = new Vector3(index * 45, 0, 0);
		}
	}
}
