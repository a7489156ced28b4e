/*
 * Shows a base stat as stars holding five points each, and a pending new value as spikes. Spikes
 * turn green for each point above the base and red for each point below it. Both setters clamp and
 * then redraw everything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIMenuStarLabel : MonoBehaviour
{
	private int baseValue;
	private int newValue;
	public List<UISprite> Spikes = new List<UISprite>();
	public List<UISprite> Stars;
	public List<UISprite> StarBackgrounds;

	public int BaseValue
	{
		get
		{
			return baseValue;
		}
		set
		{
			baseValue = Mathf.Clamp(value, 0, Stars.Count * 5);
			UpdateDisplay();
		}
	}

	public int NewValue
	{
		get
		{
			return newValue;
		}
		set
		{
			// NewValue is capped at Spikes.Count, so the gain loop never indexes past the spikes.
			newValue = Mathf.Clamp(value, 0, Spikes.Count);
			UpdateDisplay();
		}
	}

	public void UpdateDisplay()
	{
		for (int i = 0; i < Spikes.Count; i++)
		{
			Spikes[i].gameObject.SetActive(false);
		}
		for (int j = 0; j < Stars.Count; j++)
		{
			Stars[j].spriteName = string.Empty;
            StarBackgrounds[j].spriteName = string.Empty;
		}
		// Base 7 leaves star 0 as star_5 and star 1 as star_2, because later points overwrite
		// earlier sprites in the same star.
		for (int k = 0; k < BaseValue; k++)
		{
			int starIndex = Mathf.FloorToInt(k / 5f);
			int pointsInStar = k - starIndex * 5 + 1;
		    StarBackgrounds[starIndex].spriteName = "star_empty";   
			Stars[starIndex].spriteName = "star_" + pointsInStar;
		}
		if (NewValue == BaseValue)
		{
			return;
		}


		//We have gained a star
		int difference = NewValue - BaseValue;
		// Base 7 and new 9 light spikes 7 and 8 green and give star 1 its background.
		if (difference > 0)
		{
			for (int l = 0; l < difference; l++)
			{
				int starIndex = Mathf.FloorToInt((BaseValue + l) / 5f);
                StarBackgrounds[starIndex].spriteName = "star_empty";
                Spikes[BaseValue + l].color = Color.green;
				Spikes[BaseValue + l].gameObject.SetActive(true);
			}
		}
		else
		{
			// Base 7 and new 5 light spikes 6 and 5 red, both within star 1.
			for (int m = 0; m < -difference; m++)
			{
				if (BaseValue - m < 0)
				{
					break;
				}
				int starIndex = Mathf.FloorToInt((BaseValue - m - 1) / 5f);
			    StarBackgrounds[starIndex].spriteName = "star_empty";
                Spikes[BaseValue - m - 1].color = Color.red;
				Spikes[BaseValue - m - 1].gameObject.SetActive(true);
			}
		}
	}
}
