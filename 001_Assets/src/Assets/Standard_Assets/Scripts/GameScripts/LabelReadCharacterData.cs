/*
 * When enabled, looks up a team character by name and writes one chosen stat into this object's
 * UILabel as text. The enum picks the value: a combat stat, hit points, level or name. If the name
 * is empty or no character matches, nothing is written and the label keeps its earlier text.
 */
using UnityEngine;

public class LabelReadCharacterData : MonoBehaviour
{
	public enum StatToRead
	{
		STRENGTH,
		SPEED,
		INTELLIGENCE,
		DEFENSE,
		CURRENT_HITPOINTS,
		MAX_HITPOINTS,
		FULL_HITPOINTS,
		LEVEL,
		NAME
	}

	public string CharacterToUse;
	public StatToRead Stat;
	
	void OnEnable()
	{
		// An empty name skips the lookup, but a null name is not equal to empty and still goes to
		// GetCharacter.
		if (CharacterToUse != string.Empty)
		{
			PlayerCharacter player = PlayerTeam.Instance.GetCharacter(CharacterToUse);

            if (player != null)
            {
                string text = string.Empty;
                switch (Stat)
                {
                    case StatToRead.STRENGTH:
                        text = player.CombatChallengeData.Strength.ToString();
                        break;
                    case StatToRead.SPEED:
                        text = player.CombatChallengeData.Speed.ToString();
                        break;
                    case StatToRead.INTELLIGENCE:
                        text = player.CombatChallengeData.Intellect.ToString();
                        break;
                    case StatToRead.DEFENSE:
                        text = player.CombatChallengeData.Defense.ToString();
                        break;
                    case StatToRead.CURRENT_HITPOINTS:
                        text = player.Hitpoints.ToString();
                        break;
                    case StatToRead.MAX_HITPOINTS:
                        text = player.MaxHitpoints.ToString();
                        break;
                    case StatToRead.FULL_HITPOINTS:
                        // Shows both values with a separator, so 40 current of 50 maximum gives
                        // "40 / 50".
                        text = player.Hitpoints + " / " + player.MaxHitpoints;
                        break;
                    case StatToRead.LEVEL:
                        text = player.Level.ToString();
                        break;
                    case StatToRead.NAME:
                        text = player.Name;
                        break;
                    default:
                        text = string.Empty;
                        break;
                }

                // Set only on enable, so later stat changes do not appear until the object is
                // enabled again.
                GetComponent<UILabel>().text = text;
            }
		}
	}
}
