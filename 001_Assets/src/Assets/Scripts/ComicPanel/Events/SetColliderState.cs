/*
 * One-shot comic event: sets a collider's enabled flag, then finishes; later calls return early.
 */
using UnityEngine;

public class SetColliderState : ComicPanelEvent
{
    public Collider Collider;
    public bool State;
    public override void Execute()
    {
        if(Started) return;
        Started = true;
        Collider.enabled = State;
        if (State)
        {
            var button = Collider.gameObject.GetComponent<UIButton>();
            // Resends OnEnable to the object's UIButton after enabling; a missing handler is
            // ignored.
            if (button) button.SendMessage("OnEnable", SendMessageOptions.DontRequireReceiver);
        }
        Finish();
    }
}
