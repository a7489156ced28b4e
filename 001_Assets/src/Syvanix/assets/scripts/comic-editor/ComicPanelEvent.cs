/*
 * Base for comic panel events. Subclasses override Execute, and Finish marks the event done and
 * asks its Collection to check for removal.
 */
using UnityEngine;

public abstract class ComicPanelEvent : MonoBehaviour {
    public int ExecuteIndex;
    public bool ExecuteOnArrival;
    public bool ExecuteOnLeave;
    public bool Blocks = true;
    public bool PartOfCollection = true;
    public bool Finished = false;   // Whether the animation is finished
    public bool Started = false;    // Whether the animation has started
    public ComicPanelEventCollection Collection;

    public string DebugMessage;

    public virtual void Execute() {
        
    }

    public void Finish() {
        this.Finished = true;
        // Collection must be assigned before Finish is called.
        this.Collection.CheckRemove();
    }
}
