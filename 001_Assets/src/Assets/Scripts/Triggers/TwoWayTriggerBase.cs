/*
 * Pairs two triggers so that firing either one runs both. Trigger first calls the partner's
 * LinkedTrigger, which runs that partner's actions with linked=true. It then runs its own actions
 * with linked=false. TriggerActions stops if the UI is busy, then picks the blocked or normal
 * action set and advances the stage.
 */
using UnityEngine;

public class TwoWayTriggerBase : TriggerBase
{
    public TwoWayTriggerBase LinkedTo;

    public override void Trigger()
    {
        if(!Enabled)
        {
            return;
        }

        Debug.Log("Two way trigger start " + Stage, gameObject);
        if (LinkedTo != null)
        {
            // LinkedTrigger calls TriggerActions directly rather than Trigger, so the partner
            // never calls back here, even if both link to each other.
            LinkedTo.LinkedTrigger(this);
        }
        TriggerActions(false);
    }

    private void TriggerActions(bool linked)
    {
        Debug.Log("Two way trigger actions " + linked + " " + Stage, gameObject);
        if (!Enabled)
        {
            return;
        }

        // These checks drop the activation while a menu, the journal, a dialog, a selected UI
        // object or a tutorial box is active. In that case no stage update happens.
        if (InstancedMonoBehaviour<GameMenu>.Instance && InstancedMonoBehaviour<GameMenu>.Instance.AnyMenuDisplayed)
        {
            return;
        }

        if (Journal.Instance && Journal.Instance.JournalActive)
        {
            return;
        }

        if (InstancedMonoBehaviour<DialogSystem>.Instance.IsShown)
        {
            return;
        }

        if (UICamera.selectedObject != null)
        {
            return;
        }

        if (InstancedMonoBehaviour<TutorialBox>.Instance.Displaying)
        {
            return;
        }

        bool isBlocked = false;

        string message = string.Empty;

        string dialogName = string.Empty;

        if (Lock != null &&
            Lock.Blocks(this, out message, out dialogName))
        {
            isBlocked = true;
        }

        // Cheating clears the block, but the lock's message and dialog are then unused.
        if (LevelScript.TriggerCheating)
        {
            isBlocked = false;
        }

        if (isBlocked)
        {
            if (message != string.Empty)
            {
                InstancedMonoBehaviour<InfoBox>.Instance.AddMessageToQueue(message, true, 2f);
            }

            if (dialogName != string.Empty)
            {
                InstancedMonoBehaviour<DialogSystem>.Instance.StartDialogTree(dialogName, null);
            }

            // GetComponentsInChildren also includes this GameObject's own actions, and by default
            // skips inactive children.
            GenericTriggerAction[] actions = GetComponentsInChildren<GenericTriggerAction>();

            foreach (GenericTriggerAction action in actions)
            {
                // EXECUTE_ONLY_LINKED runs only when reached through the partner, and
                // EXECUTE_NEVER_LINKED only on a direct click.
                if(action.ExecuteOnLinked != GenericTriggerAction.ExecuteOnLinkedType.EXECUTE_ANYTIME)
                {
                    if (action.ExecuteOnLinked == GenericTriggerAction.ExecuteOnLinkedType.EXECUTE_ONLY_LINKED && !linked)
                        continue;

                    if (action.ExecuteOnLinked == GenericTriggerAction.ExecuteOnLinkedType.EXECUTE_NEVER_LINKED && linked)
                        continue;
                }

                // A Stage of -1 runs at every stage. For example, an action with Stage 2 is
                // skipped while this trigger is at Stage 1.
                if (action.Stage != -1 && action.Stage != Stage)
                    continue;

                // Only actions flagged ExecuteOnBlocked run on the blocked path; the normal path
                // below skips exactly those.
                if (!action.ExecuteOnBlocked)
                    continue;

                if (action.HasBeenExecuted && action.OneTimeExecute)
                    continue;

                action.DoAction(this);
                action.HasBeenExecuted = true;
            }

            // The stage still advances when the trigger is blocked.
            UpdateStage();

            return;
        }
        if (TriggerName != string.Empty)
        {
            // Only named triggers broadcast the click and notify LevelScript.
            EventMessageSystem.MessageEventEventTriggerClicked.Send(this);
            InstancedMonoBehaviour<LevelScript>.Instance.NamedTriggerClicked(this);
        }
        {
            GenericTriggerAction[] actions = GetComponentsInChildren<GenericTriggerAction>();

            foreach (GenericTriggerAction action in actions)
            {
                if (action.Stage != -1 && action.Stage != Stage)
                    continue;

                if (action.ExecuteOnLinked != GenericTriggerAction.ExecuteOnLinkedType.EXECUTE_ANYTIME)
                {
                    if (action.ExecuteOnLinked == GenericTriggerAction.ExecuteOnLinkedType.EXECUTE_ONLY_LINKED && !linked)
                        continue;

                    if (action.ExecuteOnLinked == GenericTriggerAction.ExecuteOnLinkedType.EXECUTE_NEVER_LINKED && linked)
                        continue;
                }

                if (action.ExecuteOnBlocked)
                    continue;

                if (action.HasBeenExecuted && action.OneTimeExecute)
                    continue;

                action.DoAction(this);
                Debug.Log("Executing " + action + " " + TriggerName, gameObject);

                // HasBeenExecuted is recorded for every action run, but only OneTimeExecute
                // actions are skipped because of it.
                action.HasBeenExecuted = true;
            }
        }

        UpdateStage();
    }

    public virtual void LinkedTrigger(TwoWayTriggerBase from) {
        Debug.Log("Two way linked trigger actions " + from + " " + Stage, gameObject);
        TriggerActions(true);
    }
}
