/*
 * Plays named or given clips on one AudioSource, ActiveSource, and resolves names against the clip
 * list of the SoundManager instance fetched in Start. The public overloads forward to two private
 * PlayClip methods, which set clip and volume and then play, so each call replaces whatever the
 * source was playing.
 */
using UnityEngine;

public class SoundClipManager : MonoBehaviour {

    public AudioSource ActiveSource;
    public SoundManager SoundClipMananger;

	// Use this for initialization
	void Start () {
        ActiveSource = GetComponent<AudioSource>();
        SoundClipMananger = InstancedMonoBehaviour<SoundManager>.Instance;
	}

    public void PlayClip(string clipname, float volume)
    {
        PlayClip(ActiveSource, clipname, volume);
    }

    public void PlayClip(string clipname)
    {
        PlayClip(ActiveSource, clipname, 1.0f);
    }

    public void PlayClip(AudioClip clip, float volume)
    {
        PlayClip(ActiveSource, clip, volume);
    }

    public void PlayRandomClip(float volume, params string[] clipNames)
    {
        // Random.Range with int bounds excludes the upper bound, so the index is 0..Length-1. An
        // empty array gives index 0, and the access throws.
        string clipName = clipNames[Random.Range(0, clipNames.Length)];

        PlayClip(clipName, volume);
    }

    public void PlayRandomClip(params string[] clipNames)
    {
        string clipName = clipNames[Random.Range(0, clipNames.Length)];

        this.PlayClip(clipName);
    }

    void PlayClip(AudioSource source, string clipname, float volume = 1.0f)
    {
        // The name match ignores case; when nothing matches, Find yields null and the clip becomes
        // null.
        source.clip = SoundClipMananger.Clips.Find((x)=>{ return x.name.ToLower() == clipname.ToLower();});
        source.volume = volume;
        source.Play();
    }

    void PlayClip(AudioSource source, AudioClip clip, float volume = 1.0f)
    {
        source.clip = clip;
        source.volume = volume;
        source.Play();
    }

    public void SkipToTime(float time)
    {
        ActiveSource.time = time;
    }

    public void Stop()
    {
        Debug.Log("stopping " + ActiveSource);
        ActiveSource.Stop();
    }
}
