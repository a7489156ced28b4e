/*
 * Reveals a panel by fading out the covering Quad at Speed and enabling Collider, either at once
 * or after Delay. Unassigned references are skipped.
 */
using UnityEngine;

public class TriggerActionRevealPanel : GenericTriggerAction
{
    public GameObject Quad;

    public Collider Collider;

    public float Delay = 0;

    public float Speed = 1f;

    public override void DoAction(TriggerBase b)
    {
        if (Delay <= 0)
        {
            if(Quad)
                Quad.FadeOut(null, Speed);

            if(Collider)
                Collider.enabled = true;
        }
        else
        {
            // The deferred branch repeats the immediate one so both paths behave alike.
            LAHelpers.ExecuteIn(this, Delay, () => {
                if (Quad)
                    Quad.FadeOut(null, Speed);

                if (Collider)
                    Collider.enabled = true;
            });
        }
        
        // Use runs at once, even when the reveal is still pending.
        b.Use();
    }
}
