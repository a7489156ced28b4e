/*
 * Each time the object is enabled, looks up a character by name and shows one of its combat stats
 * on this object's UIStarLabel.
 */
using UnityEngine;

public class StarLabelReadStats : MonoBehaviour
{
	public enum StatToRead
	{
		STRENGTH,
		SPEED,
		INTELLIGENCE,
	}
	
	public string CharacterToUse;
	public StatToRead Stat;
	
	void OnEnable()
	{
		if (CharacterToUse != string.Empty)
		{
			PlayerCharacter player = PlayerTeam.Instance.GetCharacter(CharacterToUse);
			if (player != null)
			{
				var value = 0;
				switch (Stat)
				{
				case StatToRead.STRENGTH:
					value = player.CombatChallengeData.Strength;
					break;
				case StatToRead.SPEED:
					value = player.CombatChallengeData.Speed;
					break;
				case StatToRead.INTELLIGENCE:
                    value = player.CombatChallengeData.Intellect;
					break;
				default:
					break;
				}
				
				// SetValue clamps the stat to five points per available star.
				GetComponent<UIStarLabel>().SetValue(value);
			}
		}
	}
}
