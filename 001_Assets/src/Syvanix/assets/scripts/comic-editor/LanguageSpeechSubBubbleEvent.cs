/*
 * Plays one language's bubble. Start disables its UIPanel at zero alpha, and StartChain fades the
 * panel in over 0.2 s and then types out the label's own text. The typing loop marks the owner
 * finished and asks its collection to check removal. finishInstantly is the only way the owner
 * reaches into the running loop.
 */
using System.Collections;
using UnityEngine;

public class LanguageSpeechSubBubbleEvent : MonoBehaviour {

    public UILabel TextLabel;

    public bool finishInstantly;

    private LanguageSpeechBubbleEvent owner;

	void Start() {
		UIPanel panel = GetComponent<UIPanel>();
		if (panel) {
			panel.enabled = false;
			panel.alpha = 0;
		}
	}

	public IEnumerator StartChain(LanguageSpeechBubbleEvent owner) {
        // Reset so that a flag left from an earlier run does not skip the typing.
        this.finishInstantly = false;
        yield return new WaitForEndOfFrame();
        this.owner = owner;

        // Kept before the label is cleared, since from here on this is the only copy of the full
        // text.
        var text = this.TextLabel.text;
        this.TextLabel.text = string.Empty;

        gameObject.GetComponent<UIPanel>().enabled = true;
        TweenAlpha.Begin(gameObject, 0.2f, 1f);

        Debug.Log(gameObject.activeSelf);



        yield return new WaitForSeconds(0.2f);
        

        this.StartCoroutine(this.StartDisplayText(text));
        yield return null;
    }

    private IEnumerator StartDisplayText(string text) {
        this.TextLabel.text = text.Substring(0, 0);
        // Each step shows the text before index i. Spaces add no delay, and a [ … ] tag is
        // revealed whole. Example "Hi [b]yo": the steps show "", "H", skip the space, then "Hi
        // [b]" and "Hi [b]y", and the loop ends at i = 8.
        for ( int i = 0; i <= text.Length; i++ ) {
			
            if ( this.finishInstantly ) {
                break;
            }

            // Plays on every third index before the end check, so it also plays at i == Length
            // when Length is a multiple of 3.
            if ( i % 3 == 0 ) {
                InstancedMonoBehaviour<SoundManager>.Instance.GetManager("TEXT").PlayClip("text_loop", SoundManager.EFFECT_SOUND);
            }

            if ( i >= text.Length ) {
                break;
            }

            if ( text[i] == ' ' ) {
                continue;
            }

            if ( text[i] == '[' ) {
                while ( true ) {
                    if ( text[i] == ']' ) {
                        i++;

                        this.TextLabel.text = text.Substring(0, i);
                        break;
                    }

                    i++;
                }
            }

            this.TextLabel.text = text.Substring(0, i);
			
            yield return new WaitForSeconds(0.03f);
        }

        // Sets the full text whether the loop ran out or was cut short by finishInstantly.
        this.TextLabel.text = text;

        this.owner.Finished = true;
        if ( this.owner.PartOfCollection ) {
            this.owner.Collection.CheckRemove();
        }
    }
}
