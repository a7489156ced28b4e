/*
 * Groups the speech bubbles under one comic panel and plays them out tap by tap once the comic
 * reaches this group's waypoint. Awake gathers the child bubbles and listens for the arrival
 * message. The matching arrival locks comic input, shows the first bubbles and stops listening.
 * Each later tap in Update first completes bubbles still typing, then starts the bubbles of the
 * lowest unstarted tap index, and when none are left shows everything and releases the input lock.
 * Editor context-menu commands create numbered bubbles and wire up the waypoint.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpeechBubbleCollection : MonoBehaviour
{

    public List<SpeechBubbleScript> SpeechBubbles;
    public ComicWaypoint SpeechBubbleWaypoint;
    public bool Active;
    /// <summary>
    /// Tap index being shown; reset to -1 in Awake and only moved by taps, not by the first
    /// arrival.
    /// </summary>
    public int TapIndex;

    [ContextMenu("Rename and Set Waypoint")]
    void RenameAndSetWaypoint()
    {
        ComicWaypoint parWaypoint = transform.parent.GetComponentInChildren<ComicWaypoint>();
        // Takes the part of the parent's name after the first underscore, so a parent named
        // Panel_12 gives Waypoint_12; a name with no underscore throws an index error.
        string parWPName = transform.parent.name.Split('_')[1];
        parWaypoint.name = "Waypoint_" + parWPName;
        SpeechBubbleWaypoint = parWaypoint;
        transform.localPosition = Vector3.zero;
    }

    [ContextMenu("Create Bubble")]
    void CreateBubble()
    {
        // Finds the highest TapIndex among existing child bubbles, or -1 if there are none, so
        // bubbles at 0 and 2 make the new one Bubble_3 with index 3.
        SpeechBubbleScript[] bubbles = transform.GetComponentsInChildren<SpeechBubbleScript>();
        int Max = -1;
        for (int i = (bubbles.Length - 1); i >= 0; i--)
        {
            if (bubbles[i].TapIndex > Max)
            {
                Max = bubbles[i].TapIndex;
            }
        }

        // Instantiate fails if no Resources asset named Bubble exists.
        Object BubbleSrc = Resources.Load("Bubble");

        GameObject newBubble = (GameObject)Instantiate(BubbleSrc, Vector3.zero, Quaternion.identity);
        SpeechBubbleScript script = newBubble.GetComponent<SpeechBubbleScript>();
        // Parenting keeps the world transform, so local position, rotation and scale are reset
        // afterwards to sit the bubble at the collection's origin.
        newBubble.transform.parent = transform;
        newBubble.transform.localPosition = Vector3.zero;
        newBubble.transform.localRotation = Quaternion.identity;
        newBubble.transform.localScale = Vector3.one;
        newBubble.name = "Bubble_" + (Max + 1);

        script.TapIndex = Max + 1;
    }

    [ContextMenu("Create 2 Bubbles")]
    void CreateTwoBubble()
    {
        // Each call rescans the children, so the second bubble gets the index after the first.
        for (int i = 0; i < 2; i++)
        {
            CreateBubble();
        }
    }

    [ContextMenu("Create 3 Bubbles")]
    void CreateThreeBubbles()
    {
        for (int i = 0; i < 3; i++)
        {
            CreateBubble();
        }
    }

    void Awake()
    {
        // Appends to the list rather than replacing it, and gives each child bubble a
        // back-reference to this collection.
        SpeechBubbleScript[] Bubbles = GetComponentsInChildren<SpeechBubbleScript>();
        foreach (var bubble in Bubbles)
        {
            SpeechBubbles.Add(bubble);
            bubble.Collection = this;
        }
        TapIndex = -1;
        // Every collection listens for the same message; ArrivedAtWaypoint filters by waypoint.
        EventMessageSystem.MessageEventEventCustomEvent.RegisterHandler("Comic:ArrivedAtWaypoint", ArrivedAtWaypoint);
    }

    public void ArrivedAtWaypoint(object[] data)
    {
        // Arrivals at any other waypoint are ignored.
        if ((ComicWaypoint)data[0] != SpeechBubbleWaypoint)
        {
            return;
        }
        Active = true;
        // Stays set until DisplayAndFinishAll clears it.
        NewComicInputHandler.Instance.SpeechBubbleLock = true;
        // Only bubbles flagged IsFirst start on arrival; the rest wait for taps.
        ShowBubbles(b => b.IsFirst);
        // Unregistering means a later arrival at this waypoint does not restart the sequence.
        EventMessageSystem.MessageEventEventCustomEvent.UnregisterHandler("Comic:ArrivedAtWaypoint", ArrivedAtWaypoint);
    }

    void Update()
    {
        if (!Active)
        {
            return;
        }

        // a tap finishes the bubbles being typed, else shows the next tap index's bubbles, else ends the panel
        if (!Input.GetMouseButtonDown(0))
        {
            return;
        }
        List<SpeechBubbleScript> typing = SpeechBubbles.FindAll(b => b.Started && !b.IsFinished);
        List<SpeechBubbleScript> waiting = SpeechBubbles.FindAll(b => !b.Started);
        // A tap while text is still typing only completes it and does not advance.
        if (typing.Count > 0)
        {
            typing.ForEach(b => b.Finish());
        }
        else if (waiting.Count > 0)
        {
            // With waiting tap indexes 2, 1 and 1, the sort picks 1 and both index-1 bubbles start
            // together on this tap.
            waiting.Sort((a, b) => a.TapIndex.CompareTo(b.TapIndex));
            TapIndex = waiting[0].TapIndex;
            ShowBubbles(b => !b.Started && b.TapIndex == TapIndex);
        }
        else
        {
            // Nothing typing or waiting, so this tap closes the collection.
            DisplayAndFinishAll();
        }
    }

    void ShowBubbles(System.Predicate<SpeechBubbleScript> which)
    {
        foreach (var bubble in SpeechBubbles.FindAll(which))
        {
            // The coroutine runs on the bubble itself, so it stops if that bubble is disabled.
            bubble.StartCoroutine(bubble.ActivateSpeechBubble());
        }
    }

    /// <summary>
    /// Shows every unfinished bubble at once, releases the input lock and disables this component
    /// so Update no longer reacts to taps.
    /// </summary>
    public void DisplayAndFinishAll()
    {
        foreach (var bubble in SpeechBubbles)
        {
            if (!bubble.IsFinished)
                bubble.DisplayInstant();
        }
        NewComicInputHandler.Instance.SpeechBubbleLock = false;
        enabled = false;
    }



}
