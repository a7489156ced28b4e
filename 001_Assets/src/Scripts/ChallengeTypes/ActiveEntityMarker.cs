/*
 * Keeps a marker hovering at Offset above one combat entity. It repositions the marker in
 * LateUpdate, after that frame's Update calls have run.
 */
using UnityEngine;

/// <summary>
/// Marker shown over the entity whose turn it is.
/// </summary>
public class ActiveEntityMarker : MonoBehaviour
{
    public Vector3 Offset = new Vector3(0f, 2f, 0f);

    private CombatChallengeEntity entity;

    public void Enable(CombatChallengeEntity entity)
    {
        this.entity = entity;
        gameObject.SetActive(true);
        FollowEntity();
    }

    public void Disable()
    {
        entity = null;
        gameObject.SetActive(false);
    }

    void LateUpdate()
    {
        FollowEntity();
    }

    private void FollowEntity()
    {
        // Uses Unity's object test, so a destroyed entity simply stops the follow.
        if (entity)
        {
            transform.position = entity.transform.position + Offset;
        }
    }
}
