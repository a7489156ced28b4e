/*
 * Crossfades between two AudioSources. A FadeToClip call starts the new clip on the idle
 * SecondSource and then swaps the pair, so the new clip becomes CurrentMainSource. Update then
 * eases the main source toward MainSourceVolume and the other toward silence. The base class's
 * ActiveSource is kept on the main source, so inherited PlayClip, SkipToTime and Stop act on the
 * track that is fading in.
 */
using UnityEngine;

public class MultiTrackSoundClipMananger : SoundClipManager {

    public AudioSource CurrentMainSource;
    public AudioSource SecondSource;
	public float MainSourceVolume = 1.0f;

    void SwapSources()
    {
        AudioSource temp = CurrentMainSource;
        CurrentMainSource = SecondSource;
        SecondSource = temp;
        ActiveSource = CurrentMainSource;
    }
	
	void Start()
    {
        // Unlike the base Start, an ActiveSource already assigned in the scene is kept.
        if (ActiveSource == null)
            ActiveSource = GetComponent<AudioSource>();
        CurrentMainSource = ActiveSource;
        SoundClipMananger = InstancedMonoBehaviour<SoundManager>.Instance;
	}

    public void FadeToClip(string clipName, float toVolume = 1.0f)
    {
        Debug.Log(clipName);

        if (string.IsNullOrEmpty(clipName))
            return;

		MainSourceVolume = toVolume;
        AudioSource source = SecondSource;
        // The match ignores case; when no clip matches, Find yields null and the source's clip
        // becomes null.
        source.clip = SoundClipMananger.Clips.Find((x) => { return x.name.ToLower() == clipName.ToLower(); });

        source.Play();

        SwapSources();
    }

    public void FadeToClip(AudioClip clip, float toVolume = 1.0f, float startPoint = 0)
    {
        MainSourceVolume = toVolume;
        AudioSource source = SecondSource;
        source.clip = clip;
        
        source.time = startPoint;

        source.Play();

        SwapSources();
    }
	
	// Update is called once per frame
	void Update () {
		// With t = Time.deltaTime, each frame closes that fraction of the remaining gap: at 60 fps
		// a source at 0 heading to 1 reaches about 0.017 after one frame and about 0.63 after one
		// second.
		CurrentMainSource.volume = Mathf.Lerp(CurrentMainSource.volume, MainSourceVolume, Time.deltaTime);
        SecondSource.volume = Mathf.Lerp(SecondSource.volume, 0, Time.deltaTime);
	}
}
