/*
 * Fires a TriggerBase at once or after Delay seconds, then finishes straight away without waiting
 * for any delay.
 */
using UnityEngine;

public class ExecuteBaseTrigger : ComicPanelEvent {

    public TriggerBase Trigger;

    public float Delay;
    public bool OneTimeExecute = true;

    public override void Execute() {
        // When OneTimeExecute is false, every Execute fires the trigger again, even after
        // finishing.
        if (Finished && OneTimeExecute) {
            return;
        }
        Started = true;

        if (Delay > 0) {
            LAHelpers.ExecuteIn(Delay, delegate {
                
                // Trigger is checked for null again when the delay ends.
                if (Trigger != null) {
                    Trigger.Trigger();
                }
            }, null);
        } else {
            if (Trigger != null) {
                Trigger.Trigger();
            }
        }

        this.Finish();
    }
}
