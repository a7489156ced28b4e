/*
 * Holds one journal entry's lock and read flags, its picture and three texts. SetText replaces the
 * texts with localized strings looked up under localizationID plus the suffixes B, E and T. When
 * localizationID is empty, the texts stay as set.
 */
using UnityEngine;

public class JournalEntry : MonoBehaviour
{
    public string entryID;

    public string picture;
    public UIAtlas atlas;

    public string localizationID;

    public bool locked = true;

    public bool Read;

    [TextAreaT(50, "")]
    public string leftText;
    [TextAreaT(250, "")]
    public string bottomText;
    public string topicText;

    public void SetText()
    {
        if (localizationID != string.Empty)
        {
            leftText = LocalizationManager.Instance.GetText(localizationID + "B");
            bottomText = LocalizationManager.Instance.GetText(localizationID + "E");
            topicText = LocalizationManager.Instance.GetText(localizationID + "T");
        }
    }


}
