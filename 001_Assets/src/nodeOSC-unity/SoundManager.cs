/*
 * Plays sounds by manager name. At Start it gathers the child sound managers into one list. The
 * static PlaySound calls then use the singleton Instance to find a manager by GameObject name and
 * pass it a clip and volume.
 */
using UnityEngine;

public class SoundManager : InstancedMonoBehaviour<SoundManager>
{
    public static float MUSIC_VOLUME = 0.1f;
    public static float EFFECT_SOUND = 0.25f;

	public System.Collections.Generic.List<SoundClipManager> managers;
    public System.Collections.Generic.List<AudioClip> Clips;
    
	// Use this for initialization
	void Start () {
		foreach (SoundClipManager manager in GetComponentsInChildren<SoundClipManager>())
		{
			// Appends rather than replaces, so managers must already be non-null.
			managers.Add(manager);
		}
        foreach (MultiTrackSoundClipMananger manager in GetComponentsInChildren<MultiTrackSoundClipMananger>())
        {
            managers.Add(manager);
        }
    }

    public SoundClipManager GetManager(string name)
    {
        return managers.Find(x => x.name == name);
    }

    public T GetManager<T>(string name) where T : SoundClipManager
    {
        // No match casts null to null; a match of another type throws InvalidCastException.
        return (T)managers.Find(x => x.name == name);
    }

	public static void PlaySound(string managerName, string audioClipName, float volume)
	{
        Debug.Log("PLAYING SOUND ON " + managerName  + " " + audioClipName);
        // Only an empty name stops here; a null name still reaches the lookup.
        if (audioClipName == string.Empty)
            return;

		var manager = Instance.GetManager(managerName);
		
		// An unknown manager name is silently ignored.
		if (manager != null)
		{
			manager.PlayClip(audioClipName, volume);
		}
	}
   
	public static void PlaySound(string managerName, AudioClip clip, float volume)
	{
		if (clip == null)
			return;

		var manager = Instance.GetManager(managerName);
		
		if (manager != null)
		{
			manager.PlayClip(clip, volume);
		}
	}
}
