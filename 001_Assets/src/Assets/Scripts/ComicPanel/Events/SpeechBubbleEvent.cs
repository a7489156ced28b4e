/*
 * Comic event that fades in an NGUI panel and types its label's text out with a tick sound. The
 * first Execute starts the fade-and-type chain, a second one during it shows the full text at the
 * next step, and later calls return early. When typing ends it sets Finished and, inside a
 * collection, asks the collection to check removal. Two editor commands swap this component for a
 * language-switching parent with per-language sub-bubbles.
 */
using UnityEngine;
using System.Collections;

public class SpeechBubbleEvent : ComicPanelEvent
{
    public UILabel TextLabel;

    /// <summary>
    /// Hides the panel at zero alpha until StartChain enables it and fades it in.
    /// </summary>
    void Awake()
    {
        var panel = GetComponent<UIPanel>();
        if(panel)
        {
            panel.enabled = false;
            panel.alpha = 0;
        }
    }

    public override void Execute()
    {
        if (Finished) return;

        if(!Started)
        {
            Started = true;
            finishInstantly = false;
            StartCoroutine(StartChain());
        }
        else
        {
            // A second call while the chain runs skips the rest of the typing; this also works
            // during the 0.2 s fade, because StartDisplayText never clears the flag.
            finishInstantly = true;
        }
    }

    private IEnumerator StartChain()
    {
        var text = TextLabel.text;
        TextLabel.text = string.Empty;
        GetComponent<UIPanel>().enabled = true;
        TweenAlpha.Begin(gameObject, 0.2f, 1f);
        // Waits out the 0.2 s alpha tween before typing starts.
        yield return new WaitForSeconds(0.2f);
        StartCoroutine(StartDisplayText(text));
        yield return null;
    }

    public bool finishInstantly;
    private IEnumerator StartDisplayText(string text)
    {
        TextLabel.text = text.Substring(0, 0);
        for (var i = 0; i <= text.Length; i++)
        {
            if (finishInstantly) break;

            // A tick plays on every third index, including i == text.Length; e.g. a 6-character
            // text ticks at 0, 3 and 6.
            if (i % 3 == 0) SoundManager.Instance.GetManager("TEXT").PlayClip("text_loop", SoundManager.EFFECT_SOUND);
            if(i >= text.Length) break;

            // A space gets no step or wait of its own, so the letter before it appears together
            // with the space.
            if (text[i] == ' ') continue;
            // A bracketed run is jumped over in one step, so its characters up to and including
            // ']' appear at once rather than one by one.
            if (text[i] == '[')
            {
                while(true)
                {
                    if (text[i] == ']')
                    {
                        i++;
                        TextLabel.text = text.Substring(0, i);
                        break;
                    }
                    i++;
                }
            }

            TextLabel.text = text.Substring(0, i);
            yield return new WaitForSeconds(.03f);
        }
        TextLabel.text = text;
        Finished = true;
        if (PartOfCollection) Collection.CheckRemove();
    }


    /// <summary>
    /// Editor command: moves this object under a new LanguageSpeechBubbleEvent parent carrying this
    /// event's settings, and swaps this component for a LanguageSpeechSubBubbleEvent that keeps the
    /// same label as the English bubble.
    /// </summary>
    [ContextMenu("Convert To Translated Bubbles")]
    public void ConvertToTranslatedBubbles()
    {
        GameObject newBubble = new GameObject("Translated: " + gameObject.name);
        LanguageSpeechBubbleEvent newParent = newBubble.AddComponent<LanguageSpeechBubbleEvent>();
        newBubble.transform.parent = transform.parent;
        newBubble.transform.position = transform.position;
        transform.parent = newBubble.transform;
        newParent.PartOfCollection = PartOfCollection;
        newParent.ExecuteIndex = ExecuteIndex;
        newParent.ExecuteOnArrival = ExecuteOnArrival;
        newParent.ExecuteOnLeave = ExecuteOnLeave;
        newParent.Collection = Collection;
        var subBubble = this.gameObject.AddComponent<LanguageSpeechSubBubbleEvent>();
        subBubble.TextLabel = this.TextLabel;
        this.gameObject.name = "ENG: " + this.gameObject.name;
        newParent.BubbleEnglish = subBubble;
        newParent.DebugMessage = DebugMessage;
        // Removes this component from the object at once; its settings were copied to the new
        // parent above first.
        DestroyImmediate(this);

    }


    /// <summary>
    /// Does the same conversion, then clones the English sub-bubble object four times for German,
    /// Spanish, Italian and French, parents the clones under the new parent and links each one to
    /// it.
    /// </summary>
    [ContextMenu("Convert To Translated Bubbles And Create All Languages")]
    public void ConvertToTranslatedBubblesWithLang()
    {
        GameObject newBubble = new GameObject("Translated: " + gameObject.name);
        LanguageSpeechBubbleEvent newParent = newBubble.AddComponent<LanguageSpeechBubbleEvent>();
        newBubble.transform.parent = transform.parent;
        newBubble.transform.position = transform.position;
        transform.parent = newBubble.transform;
        newParent.PartOfCollection = PartOfCollection;
        newParent.ExecuteIndex = ExecuteIndex;
        newParent.ExecuteOnArrival = ExecuteOnArrival;
        newParent.ExecuteOnLeave = ExecuteOnLeave;
        newParent.Collection = Collection;
        

        var subBubble = this.gameObject.AddComponent<LanguageSpeechSubBubbleEvent>();
        subBubble.TextLabel = this.TextLabel;
        this.gameObject.name = "ENG: " + this.gameObject.name;
        newParent.BubbleEnglish = subBubble;
        newParent.DebugMessage = DebugMessage;

        // Cloned while this component is still attached, so each copy also carries a
        // SpeechBubbleEvent that is removed further down.
        GameObject germanBubble = (GameObject)Instantiate(subBubble.gameObject, subBubble.transform.position, subBubble.transform.rotation);
        germanBubble.name = "GER: " + this.gameObject.name;
        newParent.BubbleGerman = germanBubble.GetComponent<LanguageSpeechSubBubbleEvent>();
        germanBubble.transform.parent = transform.parent;

        // create Spanish Bubble
        GameObject spanishBubble = (GameObject)Instantiate(subBubble.gameObject, subBubble.transform.position, subBubble.transform.rotation);
        spanishBubble.name = "SPA: " + this.gameObject.name;
        newParent.BubbleSpanish = spanishBubble.GetComponent<LanguageSpeechSubBubbleEvent>();
        spanishBubble.transform.parent = transform.parent;

        // create Italian Bubble
        GameObject italianBubble = (GameObject)Instantiate(subBubble.gameObject, subBubble.transform.position, subBubble.transform.rotation);
        italianBubble.name = "ITA: " + this.gameObject.name;
        newParent.BubbleItalian = italianBubble.GetComponent<LanguageSpeechSubBubbleEvent>();
        italianBubble.transform.parent = transform.parent;

        // create French Bubble
        GameObject frenchBubble = (GameObject)Instantiate(subBubble.gameObject, subBubble.transform.position, subBubble.transform.rotation);
        frenchBubble.name = "FR: " + this.gameObject.name;
        newParent.BubbleFrench = frenchBubble.GetComponent<LanguageSpeechSubBubbleEvent>();
        frenchBubble.transform.parent = transform.parent;

        DestroyImmediate(this);



        if (frenchBubble.GetComponentInChildren<SpeechBubbleEvent>())
        {
            DestroyImmediate(frenchBubble.GetComponent<SpeechBubbleEvent>());
        }
        if (germanBubble.GetComponentInChildren<SpeechBubbleEvent>())
        {
            DestroyImmediate(germanBubble.GetComponent<SpeechBubbleEvent>());
        }
        if (spanishBubble.GetComponentInChildren<SpeechBubbleEvent>())
        {
            DestroyImmediate(spanishBubble.GetComponent<SpeechBubbleEvent>());
        }
        if (italianBubble.GetComponentInChildren<SpeechBubbleEvent>())
        {
            DestroyImmediate(italianBubble.GetComponent<SpeechBubbleEvent>());
        }
    }

}
