/*
 * Moves the comic camera between ComicWaypoint objects and keeps the current waypoint, a page
 * count and several movement locks. Each move sets IsMoving and sends a leaving message through
 * EventMessageSystem. It then starts a coroutine that moves the camera to 3.5 units above the
 * target and sets CurrentWaypoint to the target right away. The coroutine sends
 * "Comic:ArrivedAtWaypoint" and clears IsMoving when it gets there. The C# events are raised only
 * through the On… methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class for moving the comic camera between waypoints and announcing when it leaves and arrives.
/// </summary>
public class NewComicInputHandler : InstancedMonoBehaviour<NewComicInputHandler> {
    public int Page;
    public Camera ComicCamera;
    public ComicWaypoint CurrentWaypoint;
    public bool IsMoving = false;
    public bool SpeechBubbleLock = false;
    /// <summary>
    /// Kept between 0 and 1 by LockMovement and UnlockMovement.
    /// </summary>
    public int movementLockCount = 0;
	public bool IsAdventureLocked = false;

    public delegate void ComicWaypointHandler(ComicWaypoint wp);

    public event ComicWaypointHandler ArrivedAtWaypoint;
    
    public event ComicWaypointHandler MovingFromWaypoint;
    public event ComicWaypointHandler MovingToWaypoint;

    /// <summary>
    /// Prevent movement until UnlockMovement() is called.
    /// </summary>
    public void LockMovement() {
        movementLockCount++;
        // Capped at 1, so locks don't stack. Two LockMovement calls are released by a single
        // UnlockMovement.
        if (movementLockCount > 1) {
            movementLockCount = 1;
        }
    }

    /// <summary>
    /// Unlock movement.
    /// </summary>
    public void UnlockMovement() {
        movementLockCount--;
        // Surplus unlocks stop at 0 instead of going negative.
        movementLockCount = Mathf.Clamp(movementLockCount, 0, 10000);
    }

    public void OnArrivedAtWaypoint(ComicWaypoint wp) {
        if (ArrivedAtWaypoint != null) {
            ArrivedAtWaypoint(wp);
        }
    }

    public void OnMovingFromWaypoint(ComicWaypoint wp) {
        if (MovingFromWaypoint != null) {
            MovingFromWaypoint(wp);
        }
    }

    public void OnMovingToWaypoint(ComicWaypoint wp) {
        if (MovingToWaypoint != null) {
            MovingToWaypoint(wp);
        }
    }

    public bool IsMovementLocked {
        // Any one of moving, a held lock, a shown dialog or SpeechBubbleLock blocks input.
        get { return (IsMoving || this.movementLockCount > 0 || InstancedMonoBehaviour<DialogSystem>.Instance.IsShown || this.SpeechBubbleLock); }
    }

    public bool IsMovementLockedIgnoreLock {
        // Leaves out the lock count and SpeechBubbleLock, so only an active move or a shown dialog
        // counts.
        get { return this.IsMoving || InstancedMonoBehaviour<DialogSystem>.Instance.IsShown; }
    }

    void Start() {
        Debug.Log(CurrentWaypoint);
        if ( this.CurrentWaypoint != null ) {
            // Every move targets the same 3.5-unit upward offset, so the camera's rest height
            // matches its starting height.
            this.ComicCamera.transform.position = this.CurrentWaypoint.transform.position + Vector3.up * 3.5f;
        }
    }

    void Update() {

    }

    public bool MoveToNext(float speed) {
        Debug.Log("A");
        // At the end of the chain, or during a move, this returns false without sending any
        // message.
        if (IsMoving || CurrentWaypoint.Next == null) {
            return false;
        }
        IsMoving = true;

        EventMessageSystem.MessageEventEventCustomEvent.Send("Comic:MovingFromWaypoint", CurrentWaypoint);
        // Next is read before CurrentWaypoint is replaced, so the coroutine gets the target.
        // During the move CurrentWaypoint already names the destination.
        StartCoroutine(MoveToPoint(CurrentWaypoint.Next, CurrentWaypoint.MovementCurve, null));
        CurrentWaypoint = CurrentWaypoint.Next;
        Page++;
        return true;
    }

    public bool MoveToNext(Action OnFinishedMoving = null) {
        Debug.Log("A");
        if (IsMoving || CurrentWaypoint.Next == null) {
            return false;
        }
        IsMoving = true;

        EventMessageSystem.MessageEventEventCustomEvent.Send("Comic:MovingFromWaypoint", CurrentWaypoint);
        StartCoroutine(MoveToPoint(CurrentWaypoint.Next, CurrentWaypoint.MovementCurve, OnFinishedMoving));
        CurrentWaypoint = CurrentWaypoint.Next;
        Page++;
        return true;
    }

    public bool MoveToPrevious(Action OnFinishedMoving = null) {
        Debug.Log("A");
        if (IsMoving) {
            return false;
        }

        // Waypoints keep only a Next link on this path, so the previous one is found by searching
        // every ComicWaypoint under the handler's parent for the first whose Next is the current
        // waypoint.
        ComicWaypoint prev = Array.Find(this.transform.parent.gameObject.GetComponentsInChildren<ComicWaypoint>(),
            x => x.Next == this.CurrentWaypoint);

        if (prev != null) {
            IsMoving = true;
            EventMessageSystem.MessageEventEventCustomEvent.Send("Comic:MovingBackFromWaypoint", CurrentWaypoint);
            StartCoroutine(MoveToPreviousPoint(prev, prev.MovementCurve, OnFinishedMoving));
            this.CurrentWaypoint = prev;

            // Page goes down by one but never below 0; a negative count is reset to 0.
            if (Page > 0) {
                Page--;
            } else if (Page < 0) {
                Page = 0;
            }
        }

        return (prev != null);
    }

    private IEnumerator MoveToPreviousPoint(ComicWaypoint point, AnimationCurve curve, Action onFinishedMoving) {
        Debug.Log("A");
        // The start position is read after this 0.2 s pause, so it reflects wherever the camera is
        // at that moment.
        yield return new WaitForSeconds(0.2f);
        float time = 0;
        Vector3 startPos = this.ComicCamera.transform.position;
        Vector3 endPos = point.transform.position + (Vector3.up * 3.5f);
        Vector3 moveDirection = endPos - startPos;
        while (true) {
            time += Time.deltaTime;
            // The curve value is the fraction of the path covered. For example, with keys (0,0)
            // and (1,1), at time 0.5 the camera is halfway.
            float value = curve.Evaluate(time);
            Vector3 pos = startPos + (moveDirection * value);
            this.ComicCamera.transform.position = pos;
            // The move ends once time passes the last key's time. The final frame uses the curve's
            // value at that time, so a last key value of 1 lands exactly on endPos.
            if (time >= curve[curve.length - 1].time) {
                EventMessageSystem.MessageEventEventCustomEvent.Send("Comic:ArrivedAtWaypoint", point);
                break;
            }
            yield return new WaitForEndOfFrame();
        }
        IsMoving = false;

        // Called after IsMoving is cleared, so the callback can start another move.
        if (onFinishedMoving != null) {
            onFinishedMoving();
        }
        yield return null;
    }

    public ComicWaypoint GetCurrentWaypoint() {
        return (CurrentWaypoint);
    }

    public void MoveToPrevious(float speed) {
        Debug.Log("A");
        Page--;
    }

    public void MoveToPoint(string name) {
        Debug.Log("A");
        if (IsMoving) {
            return;
        }

        Debug.Log("Moving to " + name);
        // A sibling of the current waypoint with that name is tried first. Otherwise the first
        // loaded ComicWaypoint with a matching name is used.
        Transform t = this.CurrentWaypoint.transform.parent.FindChild(name);
        ComicWaypoint wp = null;
        if (t == null) {
            ComicWaypoint[] wps = (ComicWaypoint[])UnityEngine.Object.FindObjectsOfType(typeof(ComicWaypoint));
            foreach (ComicWaypoint w in wps) {
                if (w.name == name) {
                    wp = w;
                    break;
                }
            }
        } else {
            wp = this.CurrentWaypoint.transform.parent.FindChild(name).GetComponent<ComicWaypoint>();
        }


        if (wp == null) {
            // An unknown name leaves IsMoving and CurrentWaypoint unchanged.
            Debug.Log("Could not find waypoint " + name);
            return;
        }

        IsMoving = true;
        EventMessageSystem.MessageEventEventCustomEvent.Send("Comic:MovingFromWaypoint", CurrentWaypoint);
        // Uses the fixed-speed lerp variant with speed 4. Page is not changed and no callback is
        // taken.
        StartCoroutine(MoveToPoint(wp, 4));
        CurrentWaypoint = wp;
    }

    public void MoveToPoint(ComicWaypoint wp) {
        Debug.Log("A");
        Debug.Log("Moving to " + wp);
        if (IsMoving) {
            return;
        }
        if (wp == null) {
            Debug.Log("wp nulL!");
            return;
        }
        IsMoving = true;
        EventMessageSystem.MessageEventEventCustomEvent.Send("Comic:MovingFromWaypoint", CurrentWaypoint);
        StartCoroutine(MoveToPoint(wp, 4));
        CurrentWaypoint = wp;
    }

    public void MoveToPoint(int pageIndex) {

    }

    private IEnumerator MoveToPoint(ComicWaypoint point, float speed) {
        Debug.Log("A");
        yield return new WaitForSeconds(0.2f);

        while (true) {
            // Each frame covers speed × deltaTime of the remaining distance. With speed 4 at 60
            // fps that is about 6.7%, so 10 units shrink to about 9.33 after one frame. The
            // approach is asymptotic and relies on the 0.01 threshold below to end.
            ComicCamera.transform.position = Vector3.Lerp(this.ComicCamera.transform.position, point.transform.position + Vector3.up * 3.5f, speed * Time.deltaTime);


            if (Vector3.Distance(this.ComicCamera.transform.position, point.transform.position + Vector3.up * 3.5f) <= 0.01f) {
                EventMessageSystem.MessageEventEventCustomEvent.Send("Comic:ArrivedAtWaypoint", point);
                break;
            }

            yield return new WaitForEndOfFrame();
        }
        IsMoving = false;

    }

    private IEnumerator MoveToPoint(ComicWaypoint point, AnimationCurve curve, Action onFinishedMoving) {
        Debug.Log("A");
        if (point == null) {
            yield break;
        }
        yield return new WaitForSeconds(0.2f);
        float time = 0;
        Vector3 startPos = this.ComicCamera.transform.position;
        Vector3 endPos = point.transform.position + (Vector3.up * 3.5f);
        Vector3 moveDirection = endPos - startPos;
        while (true) {
            time += Time.deltaTime;
            float value = curve.Evaluate(time);
            Vector3 pos = startPos + (moveDirection * value);
            this.ComicCamera.transform.position = pos;
            if (time >= curve[curve.length - 1].time) {
                EventMessageSystem.MessageEventEventCustomEvent.Send("Comic:ArrivedAtWaypoint", point);
                break;
            }
            yield return new WaitForEndOfFrame();
        }
        IsMoving = false;

        if (onFinishedMoving != null) {
            onFinishedMoving();
        }
        yield return null;
    }

    #region Adventure lock
	/// <summary>
	/// ONLY ONE LOCK LEVEL FOR NOW, cannot stack multiple separately
	/// </summary>
	public void LockAdventureMovement() {
		// IsMovementLocked does not read this flag; this class only sets and exposes it.
		IsAdventureLocked = true;
    }

	        public void UnlockAdventureMovement() {
		IsAdventureLocked = false;
    }
    #endregion
}
