/*
 * Forwards Trigger to LinkedTo when it is assigned, replacing this trigger's own behaviour;
 * otherwise the base behaviour runs.
 */
using UnityEngine;

public class TriggerBaseLink : TriggerBase
{
    public TriggerBase LinkedTo;

    public override void Trigger()
    {
        if (LinkedTo != null)
        {
            LinkedTo.Trigger();
        }
        else
        {
            base.Trigger();
        }
    }
}
