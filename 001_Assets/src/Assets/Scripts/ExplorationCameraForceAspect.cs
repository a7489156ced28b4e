/*
 * Variant of ExplorationCamera that is switched on and off explicitly and sets its own aspect
 * ratio from the scale of a chosen object; with no object, the aspect falls back to 1.
 */
using UnityEngine;

public class ExplorationCameraForceAspect : ExplorationCamera 
{

	public GameObject ForceAspectTo;

	void Start()
	{
		Do();
	}

	public void SetState(bool state)
	{
		ForceDisabled = state;
		if (!state)
		{
			Do();
		}
		// The camera ends up enabled exactly when ForceDisabled is false.
		camera.enabled = !state;
	}


	[ContextMenu("Execute")]
	void Do()
	{
		if (ForceDisabled)
		{
			camera.enabled = false;
			return;
		}

		if (!ForceAspectTo)
		{
			camera.aspect = 1;
		}
		else
		{
			// For example, a target scaled 4 by 3 gives an aspect of about 1.333.
			camera.aspect = ForceAspectTo.transform.localScale.x / ForceAspectTo.transform.localScale.y;
		}
		camera.enabled = true;
	}

	[ContextMenu("Copy Render To Input")]
	void CRTI()
	{
		// Appends each render waypoint that is not already in the input list, so existing entries
		// are neither duplicated nor removed.
		foreach(ComicWaypoint w in RenderActiveAtWaypoints)
		{
			if(InputActiveAtWaypoints.Contains(w))
			{
				continue;
			}
			InputActiveAtWaypoints.Add(w);
		}
	}
}
