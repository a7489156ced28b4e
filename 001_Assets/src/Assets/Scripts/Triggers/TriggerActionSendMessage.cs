/*
 * Invokes Message on Target through Unity SendMessage, passing this action as the argument.
 */
using UnityEngine;

public class TriggerActionSendMessage : GenericTriggerAction
{
    public GameObject Target;
    public string Message;

    public override void DoAction(TriggerBase b)
    {
        if (Target != null)
        {
            // With DontRequireReceiver, a name no script handles is silently ignored.
            Target.SendMessage(Message, this, SendMessageOptions.DontRequireReceiver);
        }

        b.Use();
    }
}
