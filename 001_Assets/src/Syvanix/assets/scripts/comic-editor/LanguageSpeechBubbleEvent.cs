/*
 * Shows a speech bubble in the current language. One sub-bubble per language is assigned, and
 * ActiveBubble picks the one matching LocalizationData.CurrentLanguage on each access. Execute
 * starts that bubble's typing chain on the first call and tells it to finish at once on a later
 * call.
 */
using UnityEngine;

public class LanguageSpeechBubbleEvent : ComicPanelEvent {

    public LanguageSpeechSubBubbleEvent BubbleEnglish;
    public LanguageSpeechSubBubbleEvent BubbleGerman;
    public LanguageSpeechSubBubbleEvent BubbleSpanish;
    public LanguageSpeechSubBubbleEvent BubbleItalian;
    public LanguageSpeechSubBubbleEvent BubbleFrench;


    private LanguageSpeechSubBubbleEvent ActiveBubble {
        get {
            // An unknown language code falls back to English.
            switch (LocalizationData.CurrentLanguage) {
                
                case "ENG":
                    return BubbleEnglish;
                case "GER":
                    return BubbleGerman;
                case "SPA":
                    return BubbleSpanish;
                case "ITA":
                    return BubbleItalian;
                case "FR":
                    return BubbleFrench;

                default:
                    return BubbleEnglish;
            }
        }
    }

	private void Start() {
		if (BubbleEnglish) {
            // Before the event has started every assigned bubble is hidden; once started, only the
            // bubbles for other languages are.
            if (!this.Started || this.ActiveBubble != this.BubbleEnglish) {
				BubbleEnglish.gameObject.SetActive(false);
			}
		}
		if (BubbleGerman) {
			if (!this.Started || this.ActiveBubble != this.BubbleGerman) {
				BubbleGerman.gameObject.SetActive(false);
			}
		}		
		if (BubbleSpanish) {
			if (!this.Started || this.ActiveBubble != this.BubbleSpanish) {
				BubbleSpanish.gameObject.SetActive(false);
			}
		}		
		if (BubbleItalian) {
			if (!this.Started || this.ActiveBubble != this.BubbleItalian) {
				BubbleItalian.gameObject.SetActive(false);
			}
		}		
		if (BubbleFrench) {
            if (!this.Started || this.ActiveBubble != this.BubbleFrench) {
				BubbleFrench.gameObject.SetActive(false);
			}
		}
	}

	public override void Execute() {
		if (this.ActiveBubble == null) {
			Debug.Log("Missing speechbubble for language: " + LocalizationData.CurrentLanguage);
			// With no bubble for the language, the event is finished at once so its collection is
			// not held back.
			this.Finish();
			return;
		}

		if (this.Finished) {
			return;
		}

        if (!this.Started) {
			this.Started = true;

			this.ActiveBubble.gameObject.SetActive(true);

			StartCoroutine(this.ActiveBubble.StartChain(this));
		} else {
			// Sets the flag the typing loop checks, which then shows the whole text and marks the
			// owner finished.
			this.ActiveBubble.finishInstantly = true;

		}
	}
}
