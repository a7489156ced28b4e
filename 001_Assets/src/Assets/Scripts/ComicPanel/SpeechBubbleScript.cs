/*
 * Types a speech bubble's label text out step by step with a tick sound, then reports completion
 * to LevelScript. ActivateSpeechBubble adds an initial delay and a fade wait before typing, while
 * Display and DisplayText start typing at once; Finish makes a running typing loop stop at its
 * next step and show the full text.
 */
using UnityEngine;
using System.Collections;

public class SpeechBubbleScript : MonoBehaviour
{

    private bool Activated, GoNext;
    private bool WaitingForInput;
    [HideInInspector]
    public bool Started;

    public ComicWaypoint CurrentWaypoint;
    public ComicWaypoint SpeechBubbleWaypoint;

    private GameObject InputHandler, ComicCam;

    public UILabel TextLabel;
    public float InitialTextDelay;
    public float InitialDelay;
    public int TapIndex;
    public bool IsFinished;
    public float SpeedForSpeechBubbleFade = 0.15f;
    public float DelayPerCharacters = 0.03f;

    private bool finishInstantly;
    public SpeechBubbleCollection Collection;
    public bool IsFirst;

    void Start()
    {
        InputHandler = GameObject.Find("Comic Input Handler");
        ComicCam = GameObject.FindGameObjectWithTag("ComicCam");

        var panel = GetComponent<UIPanel>();
        if(panel)
        {
            panel.enabled = false;
        }
    }


    public IEnumerator ActivateSpeechBubble()
    {
        Started = true;
        
        if (InitialDelay > 0)
        {
            yield return new WaitForSeconds(InitialDelay);

        }
        var text = TextLabel.text;
        TextLabel.text = string.Empty;
        GetComponent<UIPanel>().enabled = true;
        // Waits for the bubble's fade plus the extra text delay, e.g. 0.15 + 0.5 = 0.65 s with
        // InitialTextDelay 0.5.
        yield return new WaitForSeconds(SpeedForSpeechBubbleFade + InitialTextDelay);

        StartCoroutine(displayText(text, DelayPerCharacters));
        yield return null;
    }


    public void Display()
    {
        DisplayText(TextLabel.text, DelayPerCharacters);
    }


    public void DisplayText(string text, float delayPerCharacters)
    {
        TextLabel.text = string.Empty;
        GetComponent<UIPanel>().enabled = true;

        StartCoroutine(displayText(text, delayPerCharacters));
    }


    private IEnumerator displayText(string text, float delayPerCharacters)
    {
        // Cleared when each run starts, so a Finish call made before this point is lost.
        finishInstantly = false;
        TextLabel.text = text.Substring(0, 0);
        for (var i = 0; i <= text.Length; i++)
        {
            // Jumping i to text.Length hits the final tick check, then the end-of-text break.
            if (GoNext)
                i = text.Length;

            if (finishInstantly) break;

            if (i % 3 == 0) SoundManager.Instance.GetManager("TEXT").PlayClip("text_loop");
            if (i >= text.Length) break;

            if (text[i] == ' ') continue;
            if (text[i] == '[')
            {
                while (true)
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

            yield return new WaitForSeconds(delayPerCharacters);
        }


        TextLabel.text = text;
        IsFinished = true;
        GoNext = false;
        WaitingForInput = true;

        // Lets LevelScript know this bubble is done, after IsFinished and WaitingForInput are set.
        LevelScript.Instance.SpeechFinished(this);
    }


    public void Finish()
    {
        finishInstantly = true;
    }

    /// <summary>
    /// StartCoroutine runs displayText up to its first wait, which clears finishInstantly, so
    /// Finish here takes effect on the next step and the full text shows after one delay.
    /// </summary>
    public void DisplayInstant()
    {
        Display();
        Finish();
    }
}
