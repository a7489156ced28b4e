/*
 * Counts a release as a tap only if the button moved less than 0.01 units and was held under 0.2
 * seconds. A tap marks the entry read, hides its unread sprite and opens the entry in the journal.
 */
using UnityEngine;

public class JournalEntryButton : MonoBehaviour
{
    public JournalEntry entry;

    public UILabel buttonLabel;


    public UISprite ReadSPrite;


    private Vector3 _pressDownPos;
    private float _pressDownTime;

    private void OnPress(bool isDown)
    {
        if (isDown == false &&  Vector3.Distance(_pressDownPos, transform.position) < 0.01f && Time.time - _pressDownTime < 0.2f)
        {
            ReadSPrite.enabled = false;
            entry.Read = true;
            Journal.Instance.ShowEntry(entry);
        }
        else
        {
            _pressDownPos = transform.position;
            _pressDownTime = Time.time;
        }

    }
}
