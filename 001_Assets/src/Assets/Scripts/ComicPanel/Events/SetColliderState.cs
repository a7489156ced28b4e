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
            var tag = Collider.gameObject.GetComponent<UIButton>();
            if (tag) tag.SendMessage("OnEnable", SendMessageOptions.DontRequireReceiver);
        }
        Finish();
    }
}
