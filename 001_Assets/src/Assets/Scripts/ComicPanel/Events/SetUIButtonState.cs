/*
 * Enables or disables one UI button the first time the event runs, then finishes.
 */
using UnityEngine;

public class SetUIButtonState : ComicPanelEvent
{
    public UIButton Button;
    public bool State;
    public override void Execute()
    {
        if(Started) return;
        Started = true;
        Button.isEnabled = State;
        Finish();
    }
}
