/*
 * Flips the light's on state each call and shows the green object when on and the red object when
 * off.
 */
using UnityEngine;

public class FuseBoxPuzzleLight : MonoBehaviour {

	public bool Enabled;
	public bool Finished;
	public GameObject LightRed;
	public GameObject LightGreen;

	public void Toggle()
	{
		Enabled = ! (Enabled);
		if(Enabled)
		{
			LightRed.SetActive(false);
			LightGreen.SetActive(true);
		}
		if(!Enabled)
		{
			LightRed.SetActive(true);
			LightGreen.SetActive(false);
		}
	}
}
