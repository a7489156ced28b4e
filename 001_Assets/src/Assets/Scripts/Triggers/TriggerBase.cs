/*
 * Handles a clickable trigger. Trigger first refuses while a menu, the journal, a dialog, a UI
 * selection or a tutorial is active, then asks the optional TriggerLock whether access is blocked.
 * When blocked, it shows the block message or dialog and runs only child actions flagged
 * ExecuteOnBlocked. Otherwise it announces named triggers and runs the other child actions. Either
 * path filters actions by Stage and one-time state, then copies NewStage into Stage. Actions call
 * Use to disable one-time triggers, and FixedUpdate enables the collider only at the configured
 * waypoint.
 */
using UnityEngine;

public class TriggerBase : MonoBehaviour
{
    [System.Serializable]
    public class TriggerLock
    {
        public string RequiredInventory;
        public GameObject BlockingUnit;

        public string BlockedMessage;

        public bool PermanentUnlock = false;
        public string DialogToPlay;

        public bool Unlocked = false;

        /// <summary>
        /// Returns false when access is allowed, checking in order: already unlocked, no
        /// requirement at all (latched open), quest item held, blocking unit inactive. The last two
        /// latch Unlocked only with PermanentUnlock. If none applies, the configured message and
        /// dialog are returned.
        /// </summary>
        public bool Blocks(TriggerBase triggerBase, out string blockMessage, out string dialogName)
        {
            blockMessage = string.Empty;
            dialogName = string.Empty;

            if(Unlocked)
            {
                return false;
            }

            if (RequiredInventory == string.Empty && BlockingUnit == null)
            {
                Unlocked = true;
                return false; // no requirement set
            }

            // With RequiredInventory "Key" and PermanentUnlock false, access is allowed only while
            // HasQuestItem("Key") is true. Once that stops being true, the trigger blocks again.
            if(RequiredInventory != string.Empty && InstancedMonoBehaviour<PlayerInventory>.Instance.HasQuestItem(RequiredInventory))
            {
                if(PermanentUnlock)
                {
                    Unlocked = true;
                }

                return false; // item requirement cleared
            }

            // activeInHierarchy becomes false when the unit or any of its parents is deactivated.
            if(BlockingUnit != null && !BlockingUnit.gameObject.activeInHierarchy)
            {
                if (PermanentUnlock)
                {
                    Unlocked = true;
                }

                return false; // blocking unit is removed
            }

            dialogName = DialogToPlay;

            blockMessage = BlockedMessage;

            return true;
        }
    }

    public string TriggerName;
    public bool DisabledByDefault = false;
    public bool OneTimeUse = false;

    public ComicWaypoint ActiveAtWaypoint;

    /// <summary>
    /// An action runs only when its Stage equals this value or is -1.
    /// </summary>
    public int Stage = 0;

    /// <summary>
    /// Stage is overwritten with this value at the end of every Trigger pass, blocked or not. For
    /// example, Stage 2 with NewStage left at 0 becomes 0 after one click. Changing it mid-pass
    /// does not alter which actions run in that pass.
    /// </summary>
    [HideInInspector]
    public int NewStage = 0;

    public TriggerLock Lock;

    public bool Enabled = true;

    public bool DisplayMessageIfBlocked = true;

    /// <summary>
    /// With no waypoint the collider is never touched. Otherwise, every physics step the collider
    /// is enabled only while the player's current waypoint is this one.
    /// </summary>
    void FixedUpdate()
    {
        if (ActiveAtWaypoint == null)
        {
            return;
        }

        if (ActiveAtWaypoint != null
            && InstancedMonoBehaviour<ComicInputHandler>.Instance.CurrentWaypoint != ActiveAtWaypoint)
        {
            collider.enabled = false;
        }
        else
        {
            collider.enabled = true;
        }
    }

    public virtual void Trigger()
    {
        if (!Enabled)
        {
            return;
        }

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

        // A selected UI object means input is going to the interface, so the click is not treated
        // as a trigger.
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

        // The cheat flag overrides the lock result, but Blocks has already run and may have
        // latched Unlocked.
        if (LevelScript.TriggerCheating)
        {
            isBlocked = false;
        }


        if (isBlocked)
        {
            // An empty lock message falls back to the BlockedMessage localization key.
            if(DisplayMessageIfBlocked)
                InstancedMonoBehaviour<InfoBox>.Instance.AddLocalizedMessageToQueue(string.IsNullOrEmpty(message) ? "BlockedMessage" : message, true, 2f);

            if(dialogName != string.Empty)
            {
                InstancedMonoBehaviour<DialogSystem>.Instance.StartDialogTree(dialogName, null);
            }

            // GetComponentsInChildren includes this GameObject and its active children. Only
            // actions flagged ExecuteOnBlocked run on this path.
            GenericTriggerAction[] actions = GetComponentsInChildren<GenericTriggerAction>();

            foreach (GenericTriggerAction action in actions)
            {
                if (action.Stage != -1 && action.Stage != Stage)
                    continue;

                if (!action.ExecuteOnBlocked)
                    continue;

                if (action.HasBeenExecuted && action.OneTimeExecute)
                    continue;

                action.DoAction(this);
                // The flag is set after DoAction, so a OneTimeExecute action runs once and is then
                // skipped on later passes.
                action.HasBeenExecuted = true;
            }

            UpdateStage();

            return;
        }
        // Named triggers notify the event system and the level script before any action runs.
        if (TriggerName != string.Empty)
        {
            EventMessageSystem.MessageEventEventTriggerClicked.Send(this);
            InstancedMonoBehaviour<LevelScript>.Instance.NamedTriggerClicked(this);
        }
        {
            // This scope runs for every unblocked trigger, named or not, and picks the actions
            // without ExecuteOnBlocked.
            GenericTriggerAction[] actions = GetComponentsInChildren<GenericTriggerAction>();

            foreach (GenericTriggerAction action in actions)
            {
                if (action.Stage != -1 && action.Stage != Stage)
                    continue;

                if (action.ExecuteOnBlocked)
                    continue;

                if (action.HasBeenExecuted && action.OneTimeExecute)
                    continue;

                action.DoAction(this);
                action.HasBeenExecuted = true;
            }
        }

        UpdateStage();
    }

    protected void UpdateStage()
    {
        Stage = NewStage;
    }

    /// <summary>
    /// Actions call this through their TriggerBase argument. With OneTimeUse the trigger is
    /// disabled, so later Trigger calls return at the Enabled check. Repeated calls have the same
    /// effect as one.
    /// </summary>
    public void Use()
    {
        if (OneTimeUse)
        {
            Disable();
        }
    }

    public void Disable()
    {
        Enabled = false;
    }

    public static void CloseOnAnyHandler(object arg1, string arg2)
    {
    }
}
