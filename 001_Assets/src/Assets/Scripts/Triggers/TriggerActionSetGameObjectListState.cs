/*
 * Sets every listed GameObject active or inactive to match Enabled.
 */
using System.Collections.Generic;

using UnityEngine;

public class TriggerActionSetGameObjectListState : GenericTriggerAction
{
    public List<GameObject> Objects;

    public bool Enabled = false;

    public override void DoAction(TriggerBase b)
    {
        foreach (GameObject o in Objects)
        {
            // Unity's bool check skips null and destroyed entries.
            if(o)
                o.SetActive(Enabled);
        }

        b.Use();
    }
}
