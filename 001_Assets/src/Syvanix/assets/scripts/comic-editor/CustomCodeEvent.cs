/*
 * Sends MethodName as a Unity message to Target, or to the LevelScript instance's object, with
 * this event as argument; the event never calls Finish itself.
 */
using UnityEngine;

public class CustomCodeEvent : ComicPanelEvent {

    public string MethodName;
    public GameObject Target;

    public override void Execute() {
        if (Started) {
            return;
        }
        Started = true;

        if (Target == null) {
            Target = InstancedMonoBehaviour<LevelScript>.Instance.gameObject;
        }
        
        Target.SendMessage(this.MethodName, this, SendMessageOptions.DontRequireReceiver);
    }
}
