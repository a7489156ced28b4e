/*
 * Marks an object as open, then plays its optional animation and starts its optional particles,
 * which Start keeps silent until Open runs.
 */
using UnityEngine;

public class Openable : MonoBehaviour
{
	public string AnimationToPlay;
	public Animation PlayAnimationOn;
	public ParticleSystem OpenParticles;
	public bool PlayOpenOnAwake;
	public bool IsOpen;

	private void Start()
	{
		if (OpenParticles)
		{
			OpenParticles.enableEmission = false;
		}
		if (PlayOpenOnAwake)
		{
			Open();
		}
	}

	public void Open()
	{
		IsOpen = true;
		if (PlayAnimationOn != null)
		{
			PlayAnimationOn.Play(AnimationToPlay);
		}
		if (OpenParticles != null)
		{
			OpenParticles.enableEmission = true;
			OpenParticles.Play();
		}
	}
}
