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
				var text = 0;
				switch (Stat)
				{
				case StatToRead.STRENGTH:
					text = player.CombatChallengeData.Strength;
					break;
				case StatToRead.SPEED:
					text = player.CombatChallengeData.Speed;
					break;
				case StatToRead.INTELLIGENCE:
                    text = player.CombatChallengeData.Intellect;
					break;
				default:
					break;
				}
				
				GetComponent<UIStarLabel>().SetValue(text);
			}
		}
	}
}
