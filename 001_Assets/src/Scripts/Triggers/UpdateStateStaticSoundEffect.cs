/*
 * Activates or deactivates the AudioSource's GameObject to match Enable, then marks the trigger
 * used.
 */
using UnityEngine;

public class UpdateStateStaticSoundEffect : GenericTriggerAction
{
    public AudioSource Source;
    public bool Enable = true;

    public override void DoAction(TriggerBase b)
    {
        Source.gameObject.SetActive(Enable);

        b.Use();

    }
}
