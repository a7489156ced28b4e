/*
 * Plays Clip at the SoundManager instance's position, at once or, when Delay is positive, through
 * LAHelpers.ExecuteIn; Use is called on the trigger either way.
 */
using UnityEngine;

public class PlaySoundEffect : GenericTriggerAction
{

    public AudioClip Clip;
    public float Delay;
    public float Volume = 1;
    public bool UseEffectVolume = false;

    public override void DoAction(TriggerBase b)
    {
        if (Delay > 0)
        {
            LAHelpers.ExecuteIn(this.Delay, PlaySound);
        }
        else
        {
            PlaySound();
        }
        b.Use();
    }

    void PlaySound()
    {
        // With UseEffectVolume, Volume scales EFFECT_SOUND: 0.5 times 0.8 gives 0.4.
        AudioSource.PlayClipAtPoint(this.Clip, InstancedMonoBehaviour<SoundManager>.Instance.transform.position, UseEffectVolume ? SoundManager.EFFECT_SOUND * Volume : Volume);
    }
}
