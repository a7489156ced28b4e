/*
 * Shows or hides the top menu bar and its buttons by tweening them, and records both states in
 * public flags. All menu screens are hidden on every top menu change and whenever the buttons
 * collapse. The new-journal-entry button appears only while the buttons are collapsed and the
 * journal is not open.
 */
using UnityEngine;
using System.Collections.Generic;

public class TopMenuHandler : InstancedMonoBehaviour<TopMenuHandler>
{
	
	public bool TopMenuShown = false, TopMenuButtonsShown = false;
	
	public List<GameObject> TopMenuButtons;
	
	public NewJournalEntryButton NewJournalEntryButton;
	
	public void ShowHideTopMenu(bool show)
	{
		TopMenuShown = show;
		
		
		GetComponent<TweenPosition>().Play(TopMenuShown);
		// Any top menu change collapses the buttons, so callers who want them open must call
		// ShowHideTopMenuButtons afterward.
		ShowHideTopMenuButtons(false);
		InstancedMonoBehaviour<MenuScreenHandler>.Instance.HideAllScreens();
	}
	
	public void ToggleTopMenu()
	{
		ShowHideTopMenu(!TopMenuShown);
	}
	
	public void ShowHideTopMenuButtons(bool show)
	{
		TopMenuButtonsShown = show;
		
		foreach(GameObject go in TopMenuButtons)
		{
			go.GetComponent<TweenPosition>().Play(show);
		}
		
		if(!TopMenuButtonsShown)
		{
			InstancedMonoBehaviour<MenuScreenHandler>.Instance.HideAllScreens();
			if(!Journal.Instance.JournalActive)
				NewJournalEntryButton.ShowIfUnread();
		}
		else
		{
			NewJournalEntryButton.Hide();
		}
	}
	
	void NewEntryButton(GameObject from)
	{
		NewJournalEntryButton button = from.GetComponent<NewJournalEntryButton>();
		// Takes the entry ID from the pressed object's button component, opens the journal at that
		// entry, then marks it read.
		InstancedMonoBehaviour<JournalMenuScreen>.Instance.ShowJournalAtEntry(button.JournalId);
		button.MarkAsRead();
	}
	
	public void ToggleTopMenuButtons()
	{
		ShowHideTopMenuButtons(!TopMenuButtonsShown);
	}
	
	public void DisplayNewJournalEntryButton(string journalId)
	{
		NewJournalEntryButton.DisplayUnlockedEntry(journalId);
		NewJournalEntryButton.Show();
	}
}
