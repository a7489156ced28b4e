/*
 * Plays the configured clip on the Animation, or stops it when Play is false, either at once or
 * after Delay seconds through a helper tied to this component. The trigger is marked used right
 * away, not when the delayed action runs.
 */
using UnityEngine;

public class TriggerActionPlayAnimation : GenericTriggerAction
{
    public Animation Animation;

    public AnimationClip Clip;

    public bool Play = true;

    public float Delay = 0f;

    public override void DoAction(TriggerBase b)
    {
        if (Play)
        {
            // Zero or negative Delay acts immediately.
            if (Delay <= 0)
            {
                Debug.Log("Playing animation");

                Animation.Play(Clip.name);
            }
            else
            {
                // Clip.name is read only when the delay elapses, so whatever Clip holds at that
                // moment is what plays.
                LAHelpers.ExecuteIn(this, Delay, () =>
                {
                    Animation.Play(Clip.name);
                });
            }
        }
        else
        {
            if (Delay <= 0)
            {
                Debug.Log("Playing animation");

                Animation.Stop();
            }
            else
            {
                LAHelpers.ExecuteIn(this, Delay, Animation.Stop);
            }
        }

        b.Use();
    }

    void PlayClip()
    {
        Animation.Play(Clip.name);
        return;
    }
}
