using System.Collections.Generic;
using UnityEngine;

public class UIStarLabelGained : UIStarLabel
{
	public List<UISprite> StarBackgrounds;
	public List<UISprite> StarsGained;

	public void SetValue(int value, int gained)
	{
		for (int i = 0; i < Stars.Count; i++)
		{
			Stars[i].spriteName = "empty";
		    StarsGained[i].spriteName = "empty";
			StarBackgrounds[i].spriteName = "empty";
		}
		value = Mathf.Clamp(value, 0, Stars.Count*5);
		gained = Mathf.Min(gained, Stars.Count*5 - value);

        for (int j = 0; j < value; ++j)
		{
            int fon = Mathf.FloorToInt((float)j / 5f);
            int num2 = j - fon * 5 + 1;
		    Stars[fon].spriteName = "star_" + num2;
		}

	    for (int k = 0; k < value+gained; ++k)
	    {
	        int fon = Mathf.FloorToInt((float) k/5f);
	        int num2 = k - fon*5 + 1;
	        StarsGained[fon].spriteName = "star_" + num2;
	    }

	    for (int j = 0; j < value+gained; ++j)
		{
			int fon = Mathf.FloorToInt((float) j/5f);
			StarBackgrounds[fon].spriteName = "star_empty";
		}
	}
}
