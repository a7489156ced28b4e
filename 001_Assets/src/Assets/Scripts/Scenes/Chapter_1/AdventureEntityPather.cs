using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Walks this object along Path (e.g. a creature coming out of a door), facing where it goes.
/// </summary>
public class AdventureEntityPather : MonoBehaviour
{
    public List<Transform> Path = new List<Transform>();
    public float Speed = 2f;

    public Animation Animation;
    public string RunAnimation = "Run";
    public string IdleAnimation = "Idle";

    public bool IsPathing;

    public void StartPathing()
    {
        StopAllCoroutines();
        StartCoroutine(Pathing());
    }

    private IEnumerator Pathing()
    {
        IsPathing = true;
        if (Animation)
        {
            Animation.CrossFade(RunAnimation, 0.1f);
        }

        foreach (Transform point in Path)
        {
            if (point == null)
            {
                continue;
            }

            if (point.position != transform.position)
            {
                transform.LookAt(point.position);
            }

            while (Vector3.Distance(transform.position, point.position) > 0.01f)
            {
                transform.position = Vector3.MoveTowards(transform.position, point.position, Speed * Time.deltaTime);
                yield return null;
            }
        }

        if (Animation)
        {
            Animation.CrossFade(IdleAnimation, 0.1f);
        }
        IsPathing = false;
    }
}
