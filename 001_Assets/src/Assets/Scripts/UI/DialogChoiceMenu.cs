/*
 * Shows a two-choice prompt. DisplayChoice sets the texts and callbacks and shows the panel.
 * PickedOne or PickedTwo runs the matching callback, hides the panel and clears both callbacks, so
 * a later pick runs nothing until DisplayChoice is called again.
 */
using UnityEngine;
using System;

public class DialogChoiceMenu : InstancedMonoBehaviour<DialogChoiceMenu>
{
    public UIPanel Panel;
    public UILabel TextLabel;
    public UILabel ChoiceOneLabel;
    public UILabel ChoiceTwoLabel;
    public Action OneMethod;
    public Action TwoMethod;

	public void PickedOne()
    {
        if(OneMethod != null)
            OneMethod();

        Panel.alpha = 0;
        OneMethod = null;
        TwoMethod = null;
    }

    public void PickedTwo()
    {
        if (TwoMethod != null)
            TwoMethod();

        Panel.alpha = 0;
        OneMethod = null;
        TwoMethod = null;
    }

    public void DisplayChoice(string text, string choiceOne, string choiceTwo, Action oneMethod, Action twoMethod)
    {
        TextLabel.text = text;
        ChoiceOneLabel.text = choiceOne;
        ChoiceTwoLabel.text = choiceTwo;
        OneMethod = oneMethod;
        TwoMethod = twoMethod;
        Panel.alpha = 1;
    }
}
