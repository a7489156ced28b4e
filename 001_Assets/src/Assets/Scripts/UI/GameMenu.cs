/*
 * Controls the in-game menu. Active slides the whole menu in or out, ButtonsDisplayed tweens the
 * button row, and the three panels are shown one at a time through ToggleMenu. Closing the menu
 * hides the buttons, and hiding the buttons closes every panel. ChallengeHide and ChallengeShow
 * bracket a challenge and restore the state saved before it.
 */
using UnityEngine;

public class GameMenu : InstancedMonoBehaviour<GameMenu>
{
    public GameObject MenuParent;
	public GameObject ButtonsParent;
    public GameObject InventoryMenu;
    public GameObject StatsMenu;
    public GameObject ExitMenu;

    /// <summary>
    /// Holds Active as it was when ChallengeHide ran. Because it starts false, calling
    /// ChallengeShow without a prior ChallengeHide turns the menu off.
    /// </summary>
    bool valueBeforeChallenge = false;
    bool buttonsDisplayed = false;
    private bool menuActive = true;
    public bool Active
    {
        get { return menuActive; }
        set { 
            menuActive = value;
            if(!menuActive)
            {
                // This goes through the property, not the field, so its setter also tweens the
                // buttons away and closes any open panel.
                ButtonsDisplayed = false;
            }

            //we use localPosition so it matters for how we will take into account out 
            //buttons position
            
            MenuParent.transform.localPosition = menuActive ? new Vector3(0, 0, 0) : new Vector3(0, 75, 0);
        }
    }
	public bool AnyMenuDisplayed
	{
		get{
			return InventoryMenu.activeSelf || StatsMenu.activeSelf || ExitMenu.activeSelf;
		}
	}

    public void ChallengeHide()
    {
        valueBeforeChallenge = Active;
        Active = false;
    }

    public void ChallengeShow()
    {
        Active = valueBeforeChallenge;
    }

	public bool ButtonsDisplayed
	{
		get { return buttonsDisplayed; }
		set
		{
			buttonsDisplayed = value;
			if(buttonsDisplayed)
			{
				//move buttons parent
				iTween.MoveTo(ButtonsParent, iTween.Hash("position", Vector3.zero, "time", 0.5f, "islocal", true));
			}
			else
			{
			    HideAllMenus();


				iTween.MoveTo(ButtonsParent, iTween.Hash("position", new Vector3(0, 120, 0), "time", 0.5f, "islocal", true));
			}
		}
	}

    private void HideAllMenus()
    {
        InventoryMenu.SetActive(false);
        StatsMenu.SetActive(false);
        ExitMenu.SetActive(false);
    }

	public void ToggleInventory()
	{
		ToggleMenu(InventoryMenu);
	}

	public void ToggleMenu(GameObject menu)
	{
        if (InstancedMonoBehaviour<TutorialBox>.Instance.Displaying)
            return;

		// Clicking the open panel closes it. Clicking another panel closes them all and opens only
		// that one, so at most one panel is ever visible.
		bool hide = menu.activeSelf;
		if(hide)
		{
            HideAllMenus();
		}
		else
		{
            HideAllMenus();
			
			menu.SetActive(true);
			menu.SendMessage("Display", SendMessageOptions.DontRequireReceiver);
		}
		
	}

    public void ToggleStats()
    {
		ToggleMenu(StatsMenu);
    }

    

	public void ToggleMenuButtons()
	{
		ButtonsDisplayed = !ButtonsDisplayed;
	}

    public void ToggleExit()
    {
        ToggleMenu(ExitMenu);
    }
 
}
