using UnityEngine;

/// <summary>
/// Badge of the journal entry unlocked last: shown until the player reads it.
/// </summary>
public class NewJournalEntryButton : MonoBehaviour
{
    public string JournalId;
    public bool Unread;

    public void DisplayUnlockedEntry(string journalId)
    {
        JournalId = journalId;
        Unread = true;
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void ShowIfUnread()
    {
        if (Unread)
        {
            Show();
        }
    }

    public void MarkAsRead()
    {
        Unread = false;
        Hide();
    }
}
