/*
 * Drives a door animation and a pair of status lights. Open plays the clip forward, shows green
 * and hides red. Close plays the same clip backward and swaps the lights.
 */
using UnityEngine;

public class TechDoorOpenable : MonoBehaviour
{
	public string AnimationToPlay;
	public Animation PlayAnimationOn;
	public GameObject GreenLight;
	public GameObject RedLight;
	public bool StartsOpen;

	private void Start()
	{
		if (StartsOpen)
		{
            Open();
		}
	}

	public void Open()
	{
		if (PlayAnimationOn != null)
		{
		    // Close leaves the clip's speed at -1, so Open has to set it back to forward.
		    PlayAnimationOn[AnimationToPlay].speed = 1;

			PlayAnimationOn.Play(AnimationToPlay);
		}
		if (GreenLight)
		{
			GreenLight.SetActive(true);
		}
		if (RedLight)
		{
			RedLight.SetActive(false);
		}
	}

    public void Close()
    {
        if (PlayAnimationOn != null)
        {
            PlayAnimationOn[AnimationToPlay].speed = -1;
            // Starting at the clip's end with negative speed plays it in reverse toward the closed
            // pose.
            PlayAnimationOn[AnimationToPlay].normalizedTime = 1;

            PlayAnimationOn.Play(AnimationToPlay);
        }
        if (GreenLight)
        {
            GreenLight.SetActive(false);
        }
        if (RedLight)
        {
            RedLight.SetActive(true);
        }
    }
}
