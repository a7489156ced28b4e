/*
 * Keeps at most one of four menu screens open, and fades a shared background in while any screen
 * or the journal is showing. Each Toggle call walks through all four screens: the chosen one flips
 * its active state, and the others are hidden. Screens get "Hide" and "Display" through
 * SendMessage, so a screen without those methods is still toggled.
 */
using UnityEngine;

public class MenuScreenHandler : InstancedMonoBehaviour<MenuScreenHandler>
{

	public bool AnyScreenActive
	{
		get
		{
			return (TeamMenu.activeSelf || InventoryMenu.activeSelf || JournalMenu.activeSelf || ExitMenu.activeSelf || Journal.Instance.JournalActive);
		}
	}
	
	public GameObject TeamMenu, InventoryMenu, JournalMenu, ExitMenu;
	
	public UISprite Background;
	
	public void ToggleInventoryMenu()
	{
		Toggle(InventoryMenu);
	}
	
	public void ToggleTeamMenu()
	{
		Toggle(TeamMenu);
	}
	
	public void ToggleJournalMenu()
	{
		Toggle(JournalMenu);
	}
	
	public void ToggleExitMenu()
	{
		Toggle(ExitMenu);
	}
	
	void Toggle(GameObject menu)
	{
		// When the top menu is hidden, a toggle request closes everything and opens nothing.
		if(!TopMenuHandler.Instance.TopMenuShown)
		{
			HideAllScreens();
			return;
		}
		
		ToggleOrHideMenu(menu, TeamMenu);
		ToggleOrHideMenu(menu, InventoryMenu);
		ToggleOrHideMenu(menu, JournalMenu);
		ToggleOrHideMenu(menu, ExitMenu);
	}
	
	void ToggleOrHideMenu(GameObject menu, GameObject screen)
	{
		// "Hide" is sent while the screen is still active, and "Display" after it becomes active,
		// so the receiver runs in an active object.
		if(menu == screen)
		{
			if(menu.gameObject.activeSelf)
				screen.SendMessage("Hide", SendMessageOptions.DontRequireReceiver);	
			
			screen.gameObject.SetActive(!screen.gameObject.activeSelf);
			
			if(menu.gameObject.activeSelf)
				screen.SendMessage("Display", SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			screen.SendMessage("Hide", SendMessageOptions.DontRequireReceiver);
			screen.gameObject.SetActive(false);
		}
		
		
		// The background fades over 0.5s to full alpha if any screen or the journal remains open,
		// otherwise to zero.
		if(AnyScreenActive)
		{
			TweenAlpha.Begin(Background.gameObject, 0.5f, 1f);
		}
		else
		{
			TweenAlpha.Begin(Background.gameObject, 0.5f, 0f);
		}
	}
	
	void ExitYes()
	{
		Application.LoadLevel("mgIpadPlayable_ChapterSelection");
	}
	
	void ExitNo()
	{
		HideAllScreens();
	}
	
	public void HideAllScreens()
	{
		// Passing null matches no screen, so each one takes the hide branch.
		ToggleOrHideMenu(null, TeamMenu);
		ToggleOrHideMenu(null, InventoryMenu);
		ToggleOrHideMenu(null, JournalMenu);
		ToggleOrHideMenu(null, ExitMenu);
		
		TweenAlpha.Begin(Background.gameObject, 0.5f, 0f);
	}
}
