/*
 * Puts the camera at a fixed point, or follows an entity each frame at a fixed offset and
 * rotation.
 */
using UnityEngine;

public class ChallengeCameraPather : MonoBehaviour 
{
	UpdatedCombatChallengeEntity taltaren;

	public void MoveToPoint(Transform point)
	{
		// Clearing the target keeps Update from overwriting this new position on the next frame.
		taltaren = null;
		
		transform.position = point.position;
		transform.rotation = point.rotation;
	}

	public void MoveToPoint(Vector3 point, Quaternion r)
	{
		taltaren = null;
		transform.position = point;
		transform.rotation = r;
	}

	Vector3 offset;

	Quaternion rot;

	public void FollowTarget(CombatChallengeEntity taltaren, Vector3 offset, Quaternion rot)
	{
	}

	public void FollowTarget(UpdatedCombatChallengeEntity taltaren, Vector3 offset, Quaternion rot)
	{
		this.rot = rot;
		this.offset = offset;
		this.taltaren = taltaren;
	}

	/// <summary>
	/// Rotation is the stored one and is not relative to the target.
	/// </summary>
	void Update()
	{
		if(taltaren != null)
		{
			transform.position = taltaren.transform.position + offset;
			transform.rotation = rot;
		}
	}
}
