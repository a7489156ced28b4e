/*
 * One-shot comic event that starts a music clip on the MUSIC manager, fading to it or switching at
 * once, then finishes.
 */
using UnityEngine;

public class SwitchSoundtrack : ComicPanelEvent
{
    public AudioClip Clip;
    public bool Fade;
    public float StartTime;
    public float Volume = SoundManager.MUSIC_VOLUME;

    public override void Execute()
    {
        if (Started) return;
        Started = true;
        if (Fade)
        {
            SoundManager.Instance.GetManager<MultiTrackSoundClipMananger>("MUSIC").FadeToClip(Clip, Volume);
        }
        else
        {
            SoundManager.Instance.GetManager<MultiTrackSoundClipMananger>("MUSIC").PlayClip(Clip, Volume);
        }

        // Seeks only when StartTime is positive, after the clip has started.
        if (StartTime > 0)
        {
            SoundManager.Instance.GetManager<MultiTrackSoundClipMananger>("MUSIC").SkipToTime(StartTime);
        }
        Finish();

    }
}
