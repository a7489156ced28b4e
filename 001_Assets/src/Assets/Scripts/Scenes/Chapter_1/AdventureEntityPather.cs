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

    public void StartPathing()
    {
        StopAllCoroutines();
        StartCoroutine(Pathing());
    }

    private IEnumerator Pathing()
    {
        foreach (Transform point in Path)
        {
            transform.LookAt(point.position);

            while (Vector3.Distance(transform.position, point.position) > 0.01f)
            {
                transform.position = Vector3.MoveTowards(transform.position, point.position, Speed * Time.deltaTime);
                yield return null;
            }
        }
    }
}
