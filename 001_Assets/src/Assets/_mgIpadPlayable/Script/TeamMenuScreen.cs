/*
 * Shows one party member's portrait plus either a Stats or a Traits tab. SelectedCharacterIndex
 * picks the character from PlayerTeam, and every refresh reads it again through SelectedCharacter.
 */
using UnityEngine;

public class TeamMenuScreen : MonoBehaviour
{
	public NewMenuScreen StatsScreen, TraitsScreen;
	
	public UISprite CharacterSprite;
	
	public int SelectedCharacterIndex = 0;
	
	void Display()
	{
		ChangeTab("Stats");
		DisplayMenu();
	}	
	
	public void ChangeTab(string toTab)
	{        
		// Both tabs are hidden first, so a tab name other than "Traits" or "Stats" leaves no tab
		// shown.
		StatsScreen.Hide();
		TraitsScreen.Hide();
		
		switch(toTab)
		{
		case "Traits":
			TraitsScreen.Display(SelectedCharacter);
			break;
		case "Stats":
			StatsScreen.Display(SelectedCharacter);
			break;
		}
	}
	
	public void UpdateActiveTab()
	{
        // Redraws whichever tab is currently active, for example after the selected character
        // changes.
        if (TraitsScreen.gameObject.activeSelf)
        {
            TraitsScreen.Display(SelectedCharacter);
        }

        if (StatsScreen.gameObject.activeSelf)
        {
            StatsScreen.Display(SelectedCharacter);
        }
	}	
	
	public void DisplayMenu()
	{
		CharacterSprite.spriteName = SelectedCharacter.MenuPortrait;
		CharacterSprite.MakePixelPerfect();
		UpdateActiveTab();
	}	
	
	void SelectCharacter(string direction)
	{
		// The index wraps in both directions: with 3 characters, Next from 2 gives 0, and Previous
		// from 0 gives 2.
		if(direction == "Next")
			SelectedCharacterIndex = (SelectedCharacterIndex + 1) % InstancedMonoBehaviour<PlayerTeam>.Instance.GetAllCharacters().Length;
		else
		{
			SelectedCharacterIndex--;
			
			if(SelectedCharacterIndex < 0)
				SelectedCharacterIndex = InstancedMonoBehaviour<PlayerTeam>.Instance.GetAllCharacters().Length - 1;
		}
		
		DisplayMenu();
	}
	
	public PlayerCharacter SelectedCharacter
	{
		get
		{
			// This indexes the team array on every access, so the index must stay below the
			// current team size.
			return InstancedMonoBehaviour<PlayerTeam>.Instance.GetAllCharacters()[SelectedCharacterIndex];
		}
	}
}
