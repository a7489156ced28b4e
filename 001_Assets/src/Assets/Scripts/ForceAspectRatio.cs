/*
 * Sets the camera aspect to the target's x/y local scale, or to 1 without a target.
 */
using UnityEngine;

public class ForceAspectRatio : MonoBehaviour {

	public GameObject To;

	void Start()
	{
		Do();
	}

	[ContextMenu("Execute")]
	void Do()
	{
		if (!To)
		{
			camera.aspect = 1;
		}
		else
		{
			camera.aspect = To.transform.localScale.x / To.transform.localScale.y;
		}
		camera.enabled = true;
	}
}
