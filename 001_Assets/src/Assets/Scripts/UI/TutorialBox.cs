/*
 * Shows multi-page tutorials, one at a time, picked by id from the serialized Entries list.
 * StartTutorialEntry finds the entry and skips it if it is one-time and already shown. Otherwise
 * it fills the first page and fades the panel in. NextPage and PreviousPage move through the
 * pages. Close is reached by paging past the last page; it fades the panel out, notifies
 * LevelScript and runs the stored callback. Displaying is true while currentEntry is set, and that
 * same field stops a second tutorial from starting.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TutorialBox : InstancedMonoBehaviour<TutorialBox>
{
    [Serializable]
    public class TutorialEntryPage
    {
        [HideInInspector]
        public string PageName = "Page";
        [TextAreaT(25, "")]
        public string TutorialText;
        [TextAreaT(25, "")]
        public string TutorialTextFrench;
        [TextAreaT(25, "")]
        public string TutorialTextGerman;
        [TextAreaT(25, "")]
        public string TutorialTextItalian;
        [TextAreaT(25, "")]
        public string TutorialTextSpanish;

        public Texture Image;

        public string GetTutorialText(string currentLanguage)
        {
            // Language codes other than the five listed fall back to the English text.
            switch (currentLanguage)
            {
                case "ENG":
                    return TutorialText;
                case "FR":
                    return TutorialTextFrench;
                case "GER":
                    return TutorialTextGerman;
                case "ITA":
                    return TutorialTextItalian;
                case "SPA":
                    return TutorialTextSpanish;
                default:
                    return TutorialText;
            }
        }
    }


    [Serializable]
    public class TutorialEntry
    {
        public string Id;
        public bool HasBeenShown;
        public List<TutorialEntryPage> Entries;
        /// <summary>
        /// With OneTimeShow set, HasBeenShown blocks the entry from starting again once it has been
        /// shown.
        /// </summary>
        public bool OneTimeShow = true;
    }


    public UIPanel Panel;
    public UILabel Label;
    public UILabel PageLabel;

    public string TestEntry = "Welcome";
    public List<TutorialEntry> Entries;

    private TutorialEntry currentEntry;
    public UITexture Image;
    private int currentPage = 0;

    public GameObject PrevButton = null;
    public GameObject NextButton = null;

    public Action OnFinished;

    public bool Displaying
    {
        get
        {
            return currentEntry != null;
        }
    }

    public AudioClip PlaySoundOnOpen;


	// Use this for initialization
	void Start () 
    {
        Panel.alpha = 0;
        currentEntry = null;
        currentPage = 0;
	}

    public void NextPage()
    {
        if(currentEntry == null)
            return;

        currentPage++;

        // Paging past the last page closes the tutorial instead of showing a page.
        if (currentPage >= currentEntry.Entries.Count)
        {
            Close();
        }
        else
        {
            Set();
            UpdateButtons();
        }
    }

    public void PreviousPage()
    {
        currentPage--;
        // Clamps at the first page, so going back from page 0 re-sets the same page.
        if (currentPage <= 0)
            currentPage = 0;
        
        Set();
        UpdateButtons();
    }

    /// <summary>
    /// Only the previous button is toggled; it is hidden on the first page.
    /// </summary>
    private void UpdateButtons()
    {
        if (currentPage == 0)
            PrevButton.SetActive(false);
        else
            PrevButton.SetActive(true);
    }

    public void Close()
    {
        if (currentEntry == null)
            return;
        LevelScript.Instance.SendMessage("TutorialFinished", currentEntry.Id);
        currentEntry = null;
        // The callback is copied and cleared before it runs. A callback that starts a new tutorial
        // with its own onFinished is therefore not wiped by this Close.
        Action finished = OnFinished;
        OnFinished = null; 
        TweenAlpha.Begin(Panel.gameObject, 0.2f, 0);
        if (finished != null)
        {
            finished();
        }
    }

    void Set()
    {
        Label.text = currentEntry.Entries[currentPage].GetTutorialText(LocalizationData.CurrentLanguage);
        // The page label is one-based, e.g. "2/5" for currentPage 1 of five pages.
        PageLabel.text = (currentPage + 1) + "/" + currentEntry.Entries.Count;
        Image.mainTexture = currentEntry.Entries[currentPage].Image;
    }

    public void StartTutorialEntry(string id, Action onFinished = null)
    {
        if (currentEntry != null)
            return;

        currentEntry = Entries.Find(x => x.Id == id);

        if (currentEntry.OneTimeShow && currentEntry.HasBeenShown)
        {

            currentEntry = null;
            return;
        }

        OnFinished = onFinished;

        currentPage = 0;
        // The entry is marked shown as soon as it opens, not when it closes.
        currentEntry.HasBeenShown = true;
        Set();
        UpdateButtons();
        TweenAlpha.Begin(Panel.gameObject, 0.5f, 1);

        InstancedMonoBehaviour<SoundManager>.Instance.GetManager("UI").PlayClip(PlaySoundOnOpen, SoundManager.EFFECT_SOUND);
    }

    /// <summary>
    /// Works like the other overload, but reports through played whether the tutorial started, and
    /// leaves OnFinished unchanged.
    /// </summary>
    public void StartTutorialEntry(string id, out bool played)
    {
        played = true;

        if (currentEntry != null)
        {
            played = false;
            return;
        }

        currentEntry = Entries.Find(x => x.Id == id);

        if (currentEntry.OneTimeShow && currentEntry.HasBeenShown)
        {

            currentEntry = null;
            played = false;
            return;
        }

        currentPage = 0;
        currentEntry.HasBeenShown = true;
        Set();
        UpdateButtons();
        TweenAlpha.Begin(Panel.gameObject, 0.5f, 1);

        InstancedMonoBehaviour<SoundManager>.Instance.GetManager("UI").PlayClip(PlaySoundOnOpen, SoundManager.EFFECT_SOUND);
    }

    void UpdateWidth(float value)
    {
    }

    public TutorialBox.TutorialEntry GetTutorialById(string id)
    {
        return Entries.Find(x => x.Id == id);
    }
}
