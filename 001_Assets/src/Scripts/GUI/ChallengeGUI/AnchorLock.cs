/*
 * Each frame, keeps a UIAnchor following a target transform plus an offset, or parks it off-screen
 * when the target is gone.
 */
using UnityEngine;

public class AnchorLock : MonoBehaviour
{
	public UIAnchor Anchor;
	public Transform Target;
	public bool HideIfNoTarget;
	public Vector2 Offset;
    
	void Update()
	{
		if(Target != null && Anchor != null)
		{
            Anchor.UpdateRelativeIfNeeded(ChallengeGUI.GetCenterAnchorPositionFromLock(Target) + Offset);
		}

		// The x > -1000 check makes the off-screen move happen once, since parking sets x to
		// -1001.
		if (HideIfNoTarget && Target == null && Anchor != null && Anchor.relativeOffset.x > -1000)
		{
			Anchor.relativeOffset = new Vector2(-1001, -1000);
			Anchor.enabled = true;
		}
	}
}
