/*
 * Moves the player into and out of the journal. Entering closes the category drop-down, slides the
 * top menu away and hands the category or entry to the Journal. Leaving brings the top menu and
 * its buttons back.
 */
using UnityEngine;

public class JournalMenuScreen : InstancedMonoBehaviour<JournalMenuScreen>
{
	void Display()
	{
		Debug.Log("Show j");
		JournalDropDownMenu.Instance.OpenCategoryList();
	}
	
	void Hide()
	{
		Debug.Log("Hide j");
		JournalDropDownMenu.Instance.CloseCategoryList();
	}
	
	
	public void LeaveJournal()
	{
		// The order matters: ShowHideTopMenu collapses the buttons, so they must be reopened after
		// it.
		InstancedMonoBehaviour<TopMenuHandler>.Instance.ShowHideTopMenu(true);
		InstancedMonoBehaviour<TopMenuHandler>.Instance.ShowHideTopMenuButtons(true);
	}
	
	public void ShowJournal(JournalCategory category)
	{
		JournalDropDownMenu.Instance.CloseCategoryList();
		InstancedMonoBehaviour<TopMenuHandler>.Instance.ShowHideTopMenu(false);
		Journal.Instance.ShowCategory(category);
		InstancedMonoBehaviour<TopMenuHandler>.Instance.NewJournalEntryButton.MarkAsRead();
	}
	
	public void ShowJournalAtEntry(string journalId)
	{
		JournalDropDownMenu.Instance.CloseCategoryList();
		InstancedMonoBehaviour<TopMenuHandler>.Instance.ShowHideTopMenu(false);
		Journal.Instance.ShowJournalAtEntry(journalId);
	}
}
