/*
 * Unlocks the journal entry with the given id, optionally shows the top menu's new-entry button
 * for it, and finishes; the unlock is skipped once Started is true.
 */
using UnityEngine;

public class UnlockJournalEntryEvent : ComicPanelEvent
{
    public string JournalEntryId;
    public bool ShowNewEntryButton;
    public override void Execute()
    {
        if (!Started)
        {
            Journal.Instance.UnlockEntries(JournalEntryId);
            if (ShowNewEntryButton)
            {
                TopMenuHandler.Instance.DisplayNewJournalEntryButton(JournalEntryId);
            }
        }
        Finish();
    }
}
