/*
 * Plays the charge animation on start, and Play restarts it from the beginning together with the
 * particles.
 */
using UnityEngine;

public class SpellCastEffect : MonoBehaviour
{
	[SerializeField]
    protected Animation Animation;
	[SerializeField]
	protected ParticleSystem Particles;
	
	void Start()
	{
		Animation.Play("SpellCharge");
	}

	public void Play()
	{
		Animation.Rewind();
		Animation.Play("SpellCharge");
		Particles.Play();
	}
}
