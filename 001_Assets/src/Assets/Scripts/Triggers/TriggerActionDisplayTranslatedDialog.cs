/*
 * Starts a dialog tree when its trigger fires, using the inline entries or, when DialogName is a
 * localization key, first overwriting each entry's text from that key. After the first run, a set
 * Secondary action takes every later firing instead.
 */
using System.Collections.Generic;

using UnityEngine;

public class TriggerActionDisplayTranslatedDialog : GenericTriggerAction
{
    public string DialogName = string.Empty;

    public GenericTriggerAction Secondary;

    public float DialogDelay = 0.0f;

    public List<TriggerActionDisplayDialog.DialogEntry> DialogEntriesEnglish;

    public override void DoAction(TriggerBase b)
    {
        Debug.Log("LOL");
        // TriggerBase sets HasBeenExecuted only after DoAction returns, so the first firing always
        // shows the dialog and only later ones are forwarded.
        if (HasBeenExecuted && Secondary != null)
        {
            Secondary.DoAction(b);

            return;
        }

        if (DialogName != string.Empty && LocalizationData.HasKey(DialogName))
        {
            foreach (TriggerActionDisplayDialog.DialogEntry entry in DialogEntriesEnglish)
            {
                // A negative ExternalTextIndex keeps the entry's own Text. Otherwise Text is
                // overwritten in the stored entry, so the list keeps the localized text
                // afterwards.
                if(entry.ExternalTextIndex >= 0)
                    entry.Text = LocalizationData.GetIndexData(DialogName, entry.ExternalTextIndex);
            }

            InstancedMonoBehaviour<DialogSystem>.Instance.StartDialogTree(DialogEntriesEnglish, DialogDelay);
            base.DoAction(b);
            b.Use();
        }
        else
        {
            if (DialogName == string.Empty)
            {
                InstancedMonoBehaviour<DialogSystem>.Instance.StartDialogTree(DialogEntriesEnglish, DialogDelay);
            }
            else
            {
                // A name with no localization key is handed to the dialog system by name, and the
                // inline entries are ignored.
                InstancedMonoBehaviour<DialogSystem>.Instance.StartDialogTree(DialogName, null);
            }

            base.DoAction(b);

            b.Use();
        }
    }

    [ContextMenu("Fix String Lengths")]
    void FixStringLengths()
    {
        // Only the first entry is processed and the result is just logged, so an empty list throws
        // here.
        string result = DialogSystem.FixString(DialogEntriesEnglish[0].Text);
        Debug.Log(result);
    }
}
