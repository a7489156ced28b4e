/*
 * Groups the ComicPanelEvent children of one object under one waypoint and runs them in stages as
 * the comic input handler reports arrival, taps and departure. Create gathers the events and
 * subscribes to the handler's ArrivedAtWaypoint and MovingFromWaypoint events. On arrival the
 * collection registers with the handler and runs its arrival events. Each later Execute call
 * advances tapIndex through the events' ExecuteIndex values, once the blocking events of the
 * current stage are finished. CheckRemove unregisters the collection when nothing blocking is left
 * unfinished, and departure runs the leave events. A conditional collection does not call Create
 * from Start and waits for an outside call.
 */
using System.Collections.Generic;
using UnityEngine;

public class ComicPanelEventCollection : MonoBehaviour {

    public List<ComicPanelEvent> Events;

    public ComicWaypoint Waypoint;

    public bool Conditional = false;

    /// <summary>
    /// Stage counter: -1 is the arrival stage, and Execute moves it to 0, 1 and so on as each
    /// stage's blocking events finish.
    /// </summary>
    private int tapIndex = -1;

    private void Start() {
        if ( !this.Conditional ) {
            this.Create();
        }

        // Covers a collection whose waypoint the camera already rests on, since no arrival event
        // will fire for it.
        if ( InstancedMonoBehaviour<ComicInputHandler>.Instance.CurrentWaypoint == this.Waypoint ) {
            this.ArrivedAtWaypoint(InstancedMonoBehaviour<ComicInputHandler>.Instance.CurrentWaypoint);
        }
    }

    public void Create() {
        if ( this.Conditional ) {
            Debug.Log("Starting conditional: " + this.name);
        }

        if ( this.Waypoint != null ) {
            // Without a handler instance the subscription is skipped silently.
            if ( InstancedMonoBehaviour<ComicInputHandler>.Instance ) {
				InstancedMonoBehaviour<ComicInputHandler>.Instance.ArrivedAtWaypoint += this.ArrivedAtWaypoint;
				InstancedMonoBehaviour<ComicInputHandler>.Instance.MovingFromWaypoint += this.MovingFromWaypoint;
            }
        } else {
            Debug.Log("Waypoint is null for event");
        }

        // Without includeInactive this returns only active components, this object included.
        // Children with PartOfCollection false are left out and get no Collection.
        foreach ( var panelevent in this.GetComponentsInChildren<ComicPanelEvent>() ) {
            if ( panelevent == null )
                continue;

            if ( !panelevent.PartOfCollection ) {
                continue;
            }


            panelevent.Collection = this;
            this.Events.Add(panelevent);
        }

        if ( this.Conditional ) {
            // Start does not call Create for a conditional collection, so Create checks the
            // current waypoint itself instead of only waiting for a later arrival.
            this.ArrivedAtWaypoint(InstancedMonoBehaviour<ComicInputHandler>.Instance.CurrentWaypoint);
        }
    }

    public void Stop() {
        if ( this.Conditional ) {
            Debug.Log("Stopping conditional: " + this.name);
        }

        // Removing a handler that was already removed on arrival or departure does nothing, so
        // Stop can be called at any stage.
        InstancedMonoBehaviour<ComicInputHandler>.Instance.ArrivedAtWaypoint -= this.ArrivedAtWaypoint;
        InstancedMonoBehaviour<ComicInputHandler>.Instance.MovingFromWaypoint -= this.MovingFromWaypoint;
    }

    #region CALLBACKS

    private void ArrivedAtWaypoint(ComicWaypoint wp) {
        if ( wp == this.Waypoint ) {
            InstancedMonoBehaviour<ComicInputHandler>.Instance.RegisterEvent(this);

            // Removed after the first match, so arrival events run once per subscription even if
            // the camera comes back to this waypoint.
            InstancedMonoBehaviour<ComicInputHandler>.Instance.ArrivedAtWaypoint -= this.ArrivedAtWaypoint;

            this.ExecuteArrivalEvents();
            this.CheckRemove();
        }
    }

    private void MovingFromWaypoint(ComicWaypoint wp) {
        if ( wp == this.Waypoint ) {
            // Likewise, leave events run only once per subscription.
            InstancedMonoBehaviour<ComicInputHandler>.Instance.MovingFromWaypoint -= this.MovingFromWaypoint;

            this.ExecuteLeaveEvents();
            this.CheckRemove();
        }
    }

    #endregion

    private void ExecuteIndex(int index) {
        // Index -1 runs the arrival events again. For example, a tap while an arrival speech
        // bubble is still typing re-executes it, and LanguageSpeechBubbleEvent then finishes its
        // text at once.
        if ( index == -1 ) {
            this.ExecuteArrivalEvents();
            return;
        }

        foreach ( var _event in this.Events ) {
            if ( _event == null ) {
                continue;
            }

            // Only execute events that are active
            if ( !_event.gameObject.activeInHierarchy ) {
                continue;
            }

            // Arrival and leave events never run at a numbered stage, even when their ExecuteIndex
            // matches.
            if ( _event.ExecuteIndex == index && !_event.ExecuteOnArrival && !_event.ExecuteOnLeave ) {
                if ( _event.DebugMessage != string.Empty ) {
                    Debug.Log(_event.DebugMessage);
                }

                _event.Execute();
            }
        }
    }

    private void ExecuteLeaveEvents() {
        foreach ( var ev in this.Events ) {
            if ( ev == null ) {
                continue;
            }

            if ( !ev.gameObject.activeInHierarchy ) {
                continue;
            }

            if ( ev.ExecuteOnLeave ) {
                if ( ev.DebugMessage != string.Empty ) {
                    Debug.Log(ev.DebugMessage);
                }


                ev.Execute();
            }
        }
    }

    private void ExecuteArrivalEvents() {
        foreach ( var _event in this.Events ) {
            if ( _event == null ) {
                continue;
            }

            if ( !_event.gameObject.activeInHierarchy ) {
                continue;
            }

            if ( _event.ExecuteOnArrival ) {
                if ( _event.DebugMessage != string.Empty ) {
                    Debug.Log(_event.DebugMessage, _event.gameObject);
                }


                _event.Execute();
            }
        }
    }

    public void CheckRemove() {
        var canBeRemoved = true;
        foreach ( var _event in this.Events ) {
            if ( _event == null ) {
                continue;
            }

            if ( !_event.gameObject.activeInHierarchy ) {
                continue;
            }

            // An event holds the collection only if it is active, is not a leave event and is
            // unfinished. A started non-blocking event never holds it, but an unstarted
            // non-blocking one does. Example: one finished blocking bubble plus one started
            // non-blocking event lets it unregister.
            if ( !_event.Blocks && _event.Started ) {
                continue;
            }

            if ( _event.ExecuteOnLeave ) {
                continue;
            }

            if ( !_event.Finished ) {
                canBeRemoved = false;
                break;
            }
        }

        if ( canBeRemoved ) {
            InstancedMonoBehaviour<ComicInputHandler>.Instance.UnregisterEvent(this);
        }
    }

    private bool IsTapIndexDone(int index) {
        foreach ( var _event in this.Events ) {
            if ( _event == null ) {
                continue;
            }

            if ( !_event.gameObject.activeInHierarchy ) {
                continue;
            }
            
            // Only active blocking events can hold a stage back, so with no blocking events every
            // stage reads as done.
            if ( !_event.Blocks ) {
                continue;
            }

            // At stage -1, both arrival events and events with ExecuteIndex -1 count.
            if ( index == -1 && _event.ExecuteOnArrival && !_event.Finished ) {
                return false;
            }

            if ( _event.ExecuteIndex == index && !_event.Finished ) {
                return false;
            }
        }

        return true;
    }



    public void Execute() {
        // Trace: with tapIndex -1 and an unfinished blocking arrival bubble, the index stays at -1
        // and the arrival events run again. After the bubble finishes, the next call moves to 0
        // and runs the stage-0 events. An empty stage still advances only one step per call.
        if ( this.IsTapIndexDone(this.tapIndex) ) {
            this.tapIndex++;
        }

        this.ExecuteIndex(this.tapIndex);
        this.CheckRemove();
    }

    #region Editor Stuff
    /// <summary>
    /// Editor menu entries. Each Add entry loads a prefab from Resources and parents it under this
    /// object at the local origin, so Create picks it up.
    /// </summary>
    [ContextMenu("Start (only for conditional testing)")]
    void ConditionalStart() {
        this.Create();
    }


    [ContextMenu("Add Black Quad Event")]
    void AddBlackQuadEvent() {
        var go = (GameObject)Instantiate(Resources.Load("Black Event"));
        go.transform.parent = transform;
        go.transform.localPosition = Vector3.zero;
    }

    [ContextMenu("Add Speech Bubble Event")]
    void CreateSB() {
        var go = (GameObject)Instantiate(Resources.Load("Bubble Event"));
        go.transform.parent = transform;
        go.transform.localPosition = Vector3.zero;
    }

    [ContextMenu("Add First Speech Bubble Event")]
    void CreateSBFirst() {
        var go = (GameObject)Instantiate(Resources.Load("Bubble Event"));
        // Flags the new bubble for arrival, so it runs in stage -1 rather than at a numbered
        // stage.
        go.GetComponent<SpeechBubbleEvent>().ExecuteOnArrival = true;
        go.name += "(First)";
        go.transform.parent = transform;
        go.transform.localPosition = Vector3.zero;
    }
    #endregion
}
