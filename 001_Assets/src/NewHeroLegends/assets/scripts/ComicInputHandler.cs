/*
 * Steers a comic reader. The camera steps from waypoint to waypoint and rests 3.5 units above the
 * current one, and a click advances it, runs the registered panel events, or steps a
 * caller-supplied coroutine. LateUpdate reads input only after a series of guards, and the
 * per-LockType counters in lockCounts decide what input is allowed, so every Lock needs one
 * matching Unlock. The movement coroutines take a lock, raise MovingFrom and MovingTo, and animate
 * the camera along the origin waypoint's curve. They then call OnMoveFinished, which updates
 * CurrentWaypoint, raises ArrivedAtWaypoint and releases the lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ComicInputHandler : InstancedMonoBehaviour<ComicInputHandler>
{
    public ComicWaypoint CurrentWaypoint;
    public ComicWaypoint ToWaypoint;

    public GameObject ComicCamera;
    public Vector3 StartedSwipePoint;
    public bool IsSwiping;

    /// <summary>
    /// Highest y the camera may be swiped to; it is captured from the camera in Start.
    /// </summary>
    public float TopSwipeClamp;

    /// <summary>
    /// Nesting counters indexed by (int)LockType; Start replaces the array with a fresh one, which
    /// clears any counts set before it ran.
    /// </summary>
    public int[] lockCounts = new int[10];

    public List<ComicPanelEventCollection> EventCollection;

    public delegate void ComicWaypointHandler(ComicWaypoint wp);

    public enum LockType
    {
        ADVENTURE,
        COMIC_EVENT,
        COMIC_MOVEMENT,
        COMIC_MOVEMENT_ALLOW_EVENTS,
        ANY,
        ALL,
        ADVENTURE_MOVEMENT,
    }

    public event ComicWaypointHandler ArrivedAtWaypoint;
    public event ComicWaypointHandler MovingFromWaypoint;
    public event ComicWaypointHandler MovingToWaypoint;
    public event ComicWaypointHandler ComicEventFinished;

    public void OnArrivedAtWaypoint(ComicWaypoint wp)
    {
        // Copying the delegate to a local before the null check stops an unsubscribe between the
        // check and the call from invoking null.
        var handler = ArrivedAtWaypoint;
        if (handler != null) handler(wp);
    }

    public void OnMovingFromWaypoint(ComicWaypoint wp)
    {
        var handler = MovingFromWaypoint;
        if (handler != null) handler(wp);
    }

    public void OnMovingToWaypoint(ComicWaypoint wp)
    {
        var handler = MovingToWaypoint;
        if (handler != null) handler(wp);
    }

    public void OnComicEventFinished(ComicWaypoint wp)
    {
        var handler = ComicEventFinished;
        if (handler != null) handler(wp);
    }

    public Delegate[] GetSubscribersMovingFrom()
    {
        // Returns an empty array rather than null when nobody is subscribed.
        return MovingFromWaypoint == null ? new Delegate[0] : MovingFromWaypoint.GetInvocationList();
    }

    // Use this for initialization
    void Start()
    {
        TopSwipeClamp = ComicCamera.transform.position.y;
        lockCounts = new int[10];

        // The 0.5 s delay matches the guard at the top of LateUpdate, so input stays ignored until
        // the camera has been placed at the start waypoint.
        LAHelpers.ExecuteIn(0.5f, () =>
        {
            if (CurrentWaypoint != null)
            {
                OnArrivedAtWaypoint(CurrentWaypoint);
                ComicCamera.transform.position = CurrentWaypoint.transform.position + Vector3.up*3.5f;
            }
        }); 
    }

    // Update is called once per frame
    void LateUpdate()
    {
        if (Time.timeSinceLevelLoad <= 0.5f)
        {
            return;
        }
        if (InstancedMonoBehaviour<GameMenu>.Instance && InstancedMonoBehaviour<GameMenu>.Instance.AnyMenuDisplayed)
        {
            return;
        }
        // Clearing the start point drops any pending press, so releasing the lock mid-drag cannot
        // begin a swipe from a stale point.
        if (IsLocked(LockType.COMIC_MOVEMENT))
        {
            StartedSwipePoint = Vector3.zero;
            return;
        }

        // Presses on the UI cancel swiping so that they never reach the comic.
        if (UICamera.selectedObject != null)
        {
            IsSwiping = false;
            StartedSwipePoint = Vector3.zero;
            return;
        }
        
        if (UICamera.hoveredObject != null)
        {
            IsSwiping = false;
            StartedSwipePoint = Vector3.zero;
            return;
        }

        // This lock blocks movement but not events: a click at the current panel still runs events
        // or steps the overwrite coroutine, but never moves on or tweens back.
        if (IsLocked(LockType.COMIC_MOVEMENT_ALLOW_EVENTS))
        {
            if (Input.GetMouseButtonUp(0) && IsAtNewestWaypoint)
            {
                if (overwriteMethod == null)
                {
                    Debug.Log(EventCollection.Count);
                    if (EventCollection.Count > 0)
                    {
                        // Walking the list from the end keeps the indices valid if an Execute call
                        // removes its own entry through UnregisterEvent.
                        for (int i = EventCollection.Count - 1; i >= 0; i--)
                        {
                            EventCollection[i].Execute();
                        }
                    }
                }
                else
                {
                    bool finished = !overwriteMethod.MoveNext();
                    if (finished) overwriteMethod = null;
                }
            }
            IsSwiping = false;
            StartedSwipePoint = Vector3.zero;
            return;
        }

        if (!IsSwiping)
        {
            if (Input.GetMouseButtonUp(0))
            {
                if (UICamera.hoveredObject == null) //clicked not on panel
                {
                    //move back up
                    if (!IsAtNewestWaypoint)
                    {
                        Lock(LockType.COMIC_MOVEMENT);
                        iTween.MoveTo(ComicCamera.gameObject,
                            iTween.Hash("time", 1f, "position",
                                new Vector3(transform.position.x,
                                    BottomSwipeClamp, transform.position.z), 
                                    "oncomplete", "tweenDone",
                                    "oncompletetarget", gameObject));
                    }
                    else //clicked on center of panel
                    {
                        // An overwrite coroutine takes over clicks: each click advances it one
                        // step, and once MoveNext returns false it is dropped and normal clicks
                        // resume.
                        if (overwriteMethod == null)
                        {
                            if (EventCollection.Count > 0)
                            {
                                for (int i = EventCollection.Count - 1; i >= 0; i--)
                                {
                                    EventCollection[i].Execute();
                                }
                            }
                            else
                            {
                                // With no pending events, the click advances to the next waypoint.
                                StartCoroutine(MoveToNextWaypoint(CurrentWaypoint, OnMoveFinished));
                            }
                        }
                        else
                        {
                            bool finished = !overwriteMethod.MoveNext();
                            if (finished) overwriteMethod = null;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called by name through iTween's oncomplete; it releases the lock taken before the tween
    /// back.
    /// </summary>
    public void tweenDone()
    {
        Unlock(LockType.COMIC_MOVEMENT);
    }

    protected bool IsAtNewestWaypoint
    {
        get {
            // True when the camera is within 2 units vertically of the resting height. For
            // example, waypoint y 10 gives a rest height of 13.5, so camera y 15 counts (diff 1.5)
            // and y 16 does not (diff 2.5).
            float diff = Mathf.Abs(ComicCamera.transform.position.y - (CurrentWaypoint.transform.position.y + 3.5f));
            return diff <= 2;
        }
    }

    /// <summary>
    /// Lowest y the camera may reach while swiping, equal to the current panel's resting height.
    /// </summary>
    protected float BottomSwipeClamp
    {
        get
        {
            return CurrentWaypoint.transform.position.y + 3.5f;
        }
    }

    void HandleSwipe()
    {
        if (IsSwiping)
        {
            // Any press or release ends a swipe.
            if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonDown(0))
            {
                IsSwiping = false;
                StartedSwipePoint = Vector3.zero;
                Debug.Log("Stopped swigin");
                return;
            }

            // Only the vertical mouse difference moves the camera, and the start point then moves
            // 95% of the way to the mouse, so the motion eases out. Example: start y 300 and mouse
            // y 200 give diff 100, which moves the camera up by 50*deltaTime, and the start point
            // becomes 205.
            Vector3 diff = StartedSwipePoint - Input.mousePosition;
            diff.x = diff.z = 0;
            ComicCamera.transform.position += diff * Time.deltaTime * 0.5f;
            StartedSwipePoint -= diff*0.95f;

            //clamp
            if (ComicCamera.transform.position.y < BottomSwipeClamp)
            {
                ComicCamera.transform.position = new Vector3(ComicCamera.transform.position.x,
                    BottomSwipeClamp, ComicCamera.transform.position.z);
            }
            if (ComicCamera.transform.position.y > TopSwipeClamp)
            {
                ComicCamera.transform.position = new Vector3(ComicCamera.transform.position.x,
                    TopSwipeClamp, ComicCamera.transform.position.z);
            }
        }
        else
        {
            // A zero StartedSwipePoint means no press is being tracked; a drag of 40 pixels or
            // more turns the tracked press into a swipe.
            if (Input.GetMouseButtonDown(0) && !ComicMovementLocked)
            {
                StartedSwipePoint = Input.mousePosition;
            }
            if (Input.GetMouseButton(0) && StartedSwipePoint != Vector3.zero)
            {
                float diff = Vector3.Distance(StartedSwipePoint, Input.mousePosition);
                if (diff >= 40)
                {
                    Debug.Log("Started swipe");
                    StartedSwipePoint = Input.mousePosition;
                    IsSwiping = true;
                    return;
                }
            }
        }
    }

    void OnMoveFinished(ComicWaypoint obj, LockType type)
    {
        CurrentWaypoint = obj;
        OnArrivedAtWaypoint(obj);
        Unlock(type);
    }

    /// <summary>
    /// Returns without taking a lock when the origin has no next waypoint. The curve needs at least
    /// one key: its last key's time is the duration, and its value is the fraction of the path
    /// covered, so 0 is the start, 1 the target and values above 1 overshoot.
    /// </summary>
    private IEnumerator MoveToNextWaypoint(ComicWaypoint from, Action<ComicWaypoint, LockType> onFinished, ComicInputHandler.LockType lockToUse = ComicInputHandler.LockType.COMIC_MOVEMENT)
    {
        //set new camera settings
        if (from.GetNextWaypoint() == null)
        {
            Debug.Log("NEXT WAYPOINT NULL");
            yield break;
        }
        Lock(lockToUse);
        ToWaypoint = from.GetNextWaypoint();
        OnMovingFromWaypoint(from);
        OnMovingToWaypoint(from.GetNextWaypoint());
        // Listeners get 0.2 s after the Moving events before the camera starts to move.
        yield return new WaitForSeconds(0.2f);
        float time = 0;
        // GetNextWaypoint is queried again here and at the end, so each query reflects which
        // waypoints are active at that moment.
        Transform point = from.GetNextWaypoint().transform;
        AnimationCurve curve = from.MovementCurve;

        Vector3 startPos = ComicCamera.transform.position;
        Vector3 endPos = point.transform.position + Vector3.up*3.5f;
        // Example: with curve keys (0,0) and (1,1), start y 10 and end y 3.5, after 0.5 s the
        // value is 0.5 and the camera is at y 6.75.
        Vector3 moveDirection = endPos - startPos;

        float value;
        Vector3 pos;
        while(true)
        {
            // With TriggerCheating set, the time jumps to the last key and the move finishes in
            // one step.
            if (LevelScript.TriggerCheating)
            {
                time = curve[curve.length - 1].time;
            }
            else
            {
                time += Time.deltaTime;
            }
            value = curve.Evaluate(time);
            pos = startPos + moveDirection*value;
            ComicCamera.transform.position = pos;
            if (time >= curve[curve.length - 1].time)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }
        ToWaypoint = null;
        // With OnMoveFinished as the callback, this sets CurrentWaypoint and releases lockToUse,
        // balancing the Lock above.
        if (onFinished != null)
        {
            onFinished(from.GetNextWaypoint(), lockToUse);
        }
        yield return null;
    }

    /// <summary>
    /// Same animation as MoveToNextWaypoint, but toward a given waypoint, still using the origin's
    /// curve and without the TriggerCheating skip.
    /// </summary>
    private IEnumerator MoveToCustomWaypoint(ComicWaypoint from, ComicWaypoint to, Action<ComicWaypoint, LockType> onFinished, ComicInputHandler.LockType lockToUse = ComicInputHandler.LockType.COMIC_MOVEMENT)
    {
        //set new camera settings
        if (to == null)
        {
            Debug.Log("NEXT WAYPOINT NULL");
            yield break;
        }
        Lock(lockToUse);
        ToWaypoint = to;
        OnMovingFromWaypoint(from);
        OnMovingToWaypoint(to);
        yield return new WaitForSeconds(0.2f);
        float time = 0;
        Transform point = to.transform;
        AnimationCurve curve = from.MovementCurve;

        Vector3 startPos = ComicCamera.transform.position;
        Vector3 endPos = point.transform.position + Vector3.up*3.5f;
        Vector3 moveDirection = endPos - startPos;

        float value;
        Vector3 pos;
        while(true)
        {
            time += Time.deltaTime;
            value = curve.Evaluate(time);
            pos = startPos + moveDirection*value;
            ComicCamera.transform.position = pos;
            if (time >= curve[curve.length - 1].time)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }
        ToWaypoint = null;
        if (onFinished != null)
        {
            onFinished(to, lockToUse);
        }

        yield return null;
    }

    public void RegisterEvent(ComicPanelEventCollection comicPanelEventCollection)
    {
        // Each registration adds one COMIC_EVENT count and each UnregisterEvent removes one; a
        // duplicate registration adds a second entry, and Remove drops one per call.
        EventCollection.Add(comicPanelEventCollection);
        Lock(LockType.COMIC_EVENT);
    }

    public void UnregisterEvent(ComicPanelEventCollection comicPanelEventCollection)
    {
        EventCollection.Remove(comicPanelEventCollection);
        Unlock(LockType.COMIC_EVENT);
        OnComicEventFinished(comicPanelEventCollection.Waypoint);
    }

    /// <summary>
    /// Independent of lockCounts; HandleSwipe checks it before recording a press.
    /// </summary>
    public bool ComicMovementLocked
    {
        get; set;
    }

    public bool AdventureInputLocked
    {
        get; set;
    }

    public bool IsLocked(LockType type)
    {
        // Any ALL count locks every type.
        if (lockCounts[(int) LockType.ALL] > 0)
        {
            return true;
        }

        // ANY is true if any slot has a count, including the spare slots past the enum values.
        if (type == LockType.ANY)
        {
            foreach (int count in lockCounts)
            {
                if (count > 0)
                {
                    return true;
                }
            }
            return false;
        }
        return lockCounts[(int)type] > 0;
    }

    public bool IsLocked(params LockType[] type)
    {
        foreach (LockType t in type)
        {
            if (IsLocked(t)) return true;
        }

        return false;
    }

    public void Lock(LockType type)
    {
        // Counts nest, so two Locks need two Unlocks; an Unlock at zero stays at zero.
        lockCounts[(int) type] = Mathf.Clamp(lockCounts[(int) type] + 1, 0, Int32.MaxValue);
    }

    public void Unlock(LockType type)
    {
        lockCounts[(int) type] = Mathf.Clamp(lockCounts[(int) type] - 1, 0, Int32.MaxValue);
    }

    public void AdventureMoveToPoint(ComicWaypoint waypoint)
    {
        // While a move holds ADVENTURE_MOVEMENT, a new request is dropped rather than queued.
        // StartCoroutine runs the coroutine up to its first yield at once, so the lock is taken
        // before this method returns.
        if (IsLocked(LockType.ADVENTURE_MOVEMENT)) return;
        if (waypoint == null)
        {
            Debug.Log("wp nulL!");
            return;
        }
        StartCoroutine(MoveToCustomWaypoint(CurrentWaypoint, waypoint, OnMoveFinished, LockType.ADVENTURE_MOVEMENT));
    }

    public void AdventureMoveToPoint(string wpName)
    {
        if (IsLocked(LockType.ADVENTURE_MOVEMENT)) return;
        // Looks first among the current waypoint's siblings by name, then falls back to the first
        // ComicWaypoint anywhere in the scene whose object has that name.
        Transform t = CurrentWaypoint.transform.parent.FindChild(wpName);
        ComicWaypoint wp = null;
        if (t == null)
        {
            foreach (ComicWaypoint candidate in FindObjectsOfType(typeof(ComicWaypoint)))
            {
                if (candidate.name == wpName)
                {
                    wp = candidate; break;
                }
            }
        }
        else
        {
            wp = CurrentWaypoint.transform.parent.FindChild(wpName).GetComponent<ComicWaypoint>();
        }

        if (wp == null)
        {
            Debug.Log("Could not find waypoint " + wpName);
            return;
        }

        AdventureMoveToPoint(wp);
    }

    /// <summary>
    /// The factory runs immediately, but the enumerator is not advanced; its first step happens on
    /// the next qualifying click. A new call replaces any unfinished one.
    /// </summary>
    public void OverwriteComicClick(Func<IEnumerator> method)
    {
        Debug.Log("OVERWRITE!");
        overwriteMethod = method.Invoke();
    }

    private IEnumerator overwriteMethod = null;
}
