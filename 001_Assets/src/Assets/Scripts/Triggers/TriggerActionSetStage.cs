/*
 * Writes NewStage onto OnBase, or onto the firing trigger when OnBase is unset.
 */
using UnityEngine;

public class TriggerActionSetStage : GenericTriggerAction
{
    public TriggerBase OnBase;

    public int NewStage;

    public override void DoAction(TriggerBase b)
    {
        if (OnBase == null)
        {
            // Falling back to b lets one action advance its own trigger without extra wiring.
            b.NewStage = NewStage;
        }
        else
        {
            OnBase.NewStage = NewStage;
        }

        b.Use();
    }
}
