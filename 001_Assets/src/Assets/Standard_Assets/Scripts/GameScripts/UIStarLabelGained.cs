/*
 * Adds an overload that shows a base value in Stars and the total of value plus gained in
 * StarsGained, and lights the background of every star that total reaches. StarsGained and
 * StarBackgrounds need at least as many entries as Stars. The inherited SetValue(int) leaves them
 * untouched.
 */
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
		// With 3 stars, value 12 and gained 5, gained is cut to 3, so StarsGained shows three full
		// stars over star_5, star_5, star_2.
		gained = Mathf.Min(gained, Stars.Count*5 - value);

        for (int j = 0; j < value; ++j)
		{
            int starIndex = Mathf.FloorToInt(j / 5f);
            int pointsInStar = j - starIndex * 5 + 1;
		    Stars[starIndex].spriteName = "star_" + pointsInStar;
		}

	    for (int k = 0; k < value+gained; ++k)
	    {
	        int starIndex = Mathf.FloorToInt(k / 5f);
	        int pointsInStar = k - starIndex*5 + 1;
	        StarsGained[starIndex].spriteName = "star_" + pointsInStar;
	    }

	    for (int j = 0; j < value+gained; ++j)
		{
			int starIndex = Mathf.FloorToInt(j / 5f);
			StarBackgrounds[starIndex].spriteName = "star_empty";
		}
	}
}
