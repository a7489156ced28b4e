/*
 * A comic panel event that locks or unlocks one input type on the shared input handler, then
 * finishes straight away.
 */
using UnityEngine;

public class LockEvent : ComicPanelEvent
{
    public ComicInputHandler.LockType LockType;
    public bool Lock;
    public override void Execute()
    {
        Started = true;
        if (Finished) return;

        if (Lock)
        {
            ComicInputHandler.Instance.Lock(LockType);
        }
        else
        {
            ComicInputHandler.Instance.Unlock(LockType);
        }
        Finish();
    }
}
