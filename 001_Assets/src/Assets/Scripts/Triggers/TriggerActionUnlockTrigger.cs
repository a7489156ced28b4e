/*
 * Sets the target trigger's lock state from Unlock; false locks it again.
 */
using UnityEngine;

public class TriggerActionUnlockTrigger : GenericTriggerAction
{
    public TriggerBase Trigger;
    public bool Unlock = true;

    public override void DoAction(TriggerBase b)
    {
        Trigger.Lock.Unlocked = Unlock;
        b.Use();
    }
}
