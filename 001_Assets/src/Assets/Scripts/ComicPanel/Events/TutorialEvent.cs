/*
 * Opens the tutorial entry with the given id once, then finishes straight away.
 */
using UnityEngine;

public class TutorialEvent : ComicPanelEvent
{
    public string TutorialId;

    public override void Execute()
    {
        if (Started) return;
        Started = true;
        TutorialBox.Instance.StartTutorialEntry(TutorialId);
        Finish();
    }
}
