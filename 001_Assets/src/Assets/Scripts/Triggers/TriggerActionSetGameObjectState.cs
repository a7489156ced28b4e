/*
 * Sets one GameObject active or inactive to match Enabled, skipping it when unassigned.
 */
using UnityEngine;

public class TriggerActionSetGameObjectState : GenericTriggerAction
{
    public GameObject Object;

    public bool Enabled = false;

    public override void DoAction(TriggerBase b)
    {
        if (Object)
        {
            Object.SetActive(Enabled);
        }

        b.Use();
    }
}
