/*
 * Switches rooms by calling SetState(false) on To and SetState(true) on From.
 */
using UnityEngine;

public class TriggerActionSwitchRoom : GenericTriggerAction
{
    public ExplorationCameraForceAspect From;
    public ExplorationCameraForceAspect To;

    public float Delay = 0;

    public override void DoAction(TriggerBase b)
    {
        // A Delay of zero or less runs the switch in the same call. A positive Delay defers both
        // calls together.
        if (Delay > 0)
        {
            LAHelpers.ExecuteIn(Delay, () => {
                To.SetState(false);
                From.SetState(true);
            });
        }
        else
        {
            To.SetState(false);
            From.SetState(true);
        }
    }
}
