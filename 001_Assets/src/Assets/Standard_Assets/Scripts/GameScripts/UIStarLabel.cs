/*
 * Clears every star to "empty" and then fills five points per star after clamping the value, so 12
 * shows star_5, star_5, star_2.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIStarLabel : MonoBehaviour
{
	private int value;
	public List<UISprite> Stars;

	public virtual void SetValue(int value)
	{
		for (int i = 0; i < Stars.Count; i++)
		{
			Stars[i].spriteName = "empty";
		}
		value = Mathf.Clamp(value, 0, Stars.Count*5);

		for (int j = 0; j < value; j++)
		{
			int starIndex = Mathf.FloorToInt(j / 5f);
			int pointsInStar = j - starIndex*5 + 1;
			Stars[starIndex].spriteName = "star_" + pointsInStar;
		}
	}
}
