/*
 * Shows one character's stats. Each time the screen is enabled it displays a fixed character,
 * filling in the name, level, star ratings and hitpoints after the base screen's own Display.
 */
using UnityEngine;


public class NewStatusScreen : NewMenuScreen
{
	public UILabel 	Hitpoints, 
					PlayerName, 
					PlayerDescription, 
					PlayerLevel, 
					XpToNext, 
					StatCrit, 
					StatArmor, 
					StatEvade;
	
	public UIStarLabel 	StrengthStars,
						SpeedStars,
						IntelligenceStars,
						ArmorStars;
	
	void OnEnable()
	{
		
		Display(InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren"));
		
	}
	
	public override void Display (PlayerCharacter pc)
	{
		base.Display(pc);
		
		PlayerName.text = pc.Name;
		PlayerDescription.text = pc.Description;
		PlayerLevel.text = pc.Level.ToString();
		// Shows the XP still needed, found by subtraction: 500 required with 320 earned shows 180.
		XpToNext.text = (pc.XPRequiredForLevelUp - pc.CurrentXp).ToString();
		
		StrengthStars.SetValue(pc.CombatChallengeData.Strength);
		SpeedStars.SetValue(pc.CombatChallengeData.Speed);
		IntelligenceStars.SetValue(pc.CombatChallengeData.Intellect);
		ArmorStars.SetValue(pc.CombatChallengeData.Defense);
		
		Hitpoints.text = pc.Hitpoints + "/" + pc.MaxHitpoints;
	}
}
