/*
 * Runs another action for this trigger, marks that action executed, then calls Use on the trigger.
 */
using UnityEngine;


public class ExternalTriggerAction : GenericTriggerAction
{
    public GenericTriggerAction ExternalAction;

    public override void DoAction(TriggerBase b)
    {
        ExternalAction.DoAction(b);
        ExternalAction.HasBeenExecuted = true;
        b.Use();
    }
}
