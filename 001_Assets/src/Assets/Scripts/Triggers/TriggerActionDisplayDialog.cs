/*
 * Starts a dialog when the trigger fires, then runs the base action and marks the trigger used.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class TriggerActionDisplayDialog : GenericTriggerAction
{
    [Serializable]
    public class DialogEntry
    {
        public string SpeakerIcon;
        public bool Left;
        public string Text;
        public bool ScriptedEvent;
        public bool ClearLeft;
        public bool ClearRight;

        public int ExternalTextIndex = -1;
    }

    public List<DialogEntry> DialogEntries;

    public string DialogName = string.Empty;

    public override void DoAction(TriggerBase b)
    {
        // An empty DialogName plays the inline DialogEntries list. Any other value starts the
        // named dialog tree, and the list is ignored.
        if (DialogName == string.Empty)
        {
            InstancedMonoBehaviour<DialogSystem>.Instance.StartDialogTree(DialogEntries, 0f);
        }
        else
        {
            InstancedMonoBehaviour<DialogSystem>.Instance.StartDialogTree(DialogName, null);
        }

        base.DoAction(b);

        b.Use();
    }
}
