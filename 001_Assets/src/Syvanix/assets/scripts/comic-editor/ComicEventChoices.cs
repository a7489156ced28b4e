/*
 * Runs a comic choice event. Executing locks comic input and fades the listed panels in. A clicked
 * choice then finishes the event, fades those panels out and unlocks input.
 */
using System.Collections.Generic;
using UnityEngine;

public class ComicEventChoices : ComicPanelEvent {

    public List<ComicChoiceButton> Buttons;
    public List<UIPanel> PanelsToFade;

	/// <summary>
	/// Each button gets this event as its ChoiceHandler, which links every button to this event.
	/// </summary>
	private void Start() {
		foreach ( var button in Buttons ) {
			button.ChoiceHandler = this;
		}
	}

	public override void Execute() {
		if ( this.Started ) {
			return;
		}
		this.Started = true;

		InstancedMonoBehaviour<ComicInputHandler>.Instance.Lock(ComicInputHandler.LockType.COMIC_MOVEMENT_ALLOW_EVENTS);

		foreach ( var panel in this.PanelsToFade ) {
			TweenAlpha.Begin(panel.gameObject, 1f, 1f);
		}

		base.Execute();
	}

    /// <summary>
    /// The Finished guard means only the first click finishes the event and unlocks input.
    /// </summary>
    public void ClickedChoice() {
        if (this.Finished) {
            return;
        }

        this.Finish();

        foreach (var panel in this.PanelsToFade) {
            TweenAlpha.Begin(panel.gameObject, 1f, 0f);
        }

        InstancedMonoBehaviour<ComicInputHandler>.Instance.Unlock(ComicInputHandler.LockType.COMIC_MOVEMENT_ALLOW_EVENTS);
    }
}
