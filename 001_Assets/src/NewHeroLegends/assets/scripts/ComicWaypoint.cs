/*
 * Links comic panels into a forward chain. GetNextWaypoint picks the first active of Next and its
 * backups, and Awake points each of those back at this waypoint through Previous and sets its
 * local z to -2. MovementCurve drives the camera's move away from this waypoint. The context-menu
 * methods are editor helpers for building and renaming the chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class ComicWaypoint : MonoBehaviour
{
    public ComicWaypoint Next;
    public List<ComicWaypoint> BackupNextWaypoints; 
    public ComicWaypoint Previous;
    public AnimationCurve MovementCurve;

    public ComicWaypoint GetNextWaypoint()
    {
        // Falls back to the first active backup; if none is active, it still returns Next, which
        // may be inactive or null.
        if (Next != null && Next.gameObject.activeSelf)
        {
            return Next;
        }

        foreach (ComicWaypoint wp in BackupNextWaypoints)
        {
            if (wp.gameObject.activeSelf) return wp;
        }
        return Next;
    }

    void Awake()
    {
        if (Next != null)
        {
            Next.Previous = this;
        }
        foreach (ComicWaypoint wp in BackupNextWaypoints)
        {
            wp.Previous = this;
        }
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -2);
    }

    void OnDrawGizmos()
    {
        if (Next != null)
        {
            //move from MoveToNextWaypoint()
            if (MovementCurve.keys.Length < 2)
            {
                return;
            }
            // Previews the curve's second key value as the fraction of the way to Next, drawn from
            // a point one unit to the right.
            float val = MovementCurve.keys[1].value;
            Vector3 moveDirection = (Next.transform.position - transform.position);

            Gizmos.color = Color.red;
            Gizmos.DrawLine(transform.position + Vector3.right, transform.position + moveDirection.normalized * (moveDirection.magnitude * val));
        }
        Gizmos.color = Color.white;
    }

    [ContextMenu("Create Event Base")]
    void CreateEventBase()
    {
        ComicWaypoint parentWp = transform.parent.GetComponentInChildren<ComicWaypoint>();
        GameObject go = new GameObject("Comic Event - " + name);
        go.transform.parent = transform.parent;
        go.transform.localPosition = Vector3.zero;
        ComicPanelEventCollection eventBase = go.AddComponent<ComicPanelEventCollection>();
        eventBase.Waypoint = this;
    }

    [ContextMenu("Create Next Waypoint")]
    void CreateNextWaypoint()
    {
        // Instantiate copies this component's fields, so the clone keeps the old Next and is
        // spliced in between. Names must look like Prefix_N, so Waypoint_4 yields Waypoint_5.
        ComicWaypoint next = (ComicWaypoint) Instantiate(this, transform.position, transform.rotation);
        next.name = "Waypoint_" + (Int32.Parse(name.Split('_')[1]) + 1);
        next.transform.parent = transform.parent;
        Next = next;
    }

    [ContextMenu("Set as start")]
    void SetAsStart()
    {
        FindObjectOfType<ComicInputHandler>().CurrentWaypoint = this;
    }

    [ContextMenu("Fix Name")]
    void FixName()
    {
        transform.name = transform.parent.name;
    }

    [ContextMenu("Fix Names Forward")]
    void FixNamesForward()
    {
        List<ComicWaypoint> already = new List<ComicWaypoint>();
        int currentNumber = Convert.ToInt32(name.Split('_')[1]);
        ComicWaypoint next = Next;
        // Renumbers at most 10 following waypoints and their parent panels, stopping early at a
        // null link or at a waypoint already seen, so a loop cannot run forever.
        for (int i = 0; i < 10; i++) 
        {
            if (next == null) break;
            if (already.Contains(next)) break;
            ++currentNumber;
            already.Add(next);
            Debug.Log(currentNumber);
            next.name = "Waypoint_" + currentNumber;
            next.transform.parent.name = "Panel_" + currentNumber;
            next = next.Next;
        }
    }
}
