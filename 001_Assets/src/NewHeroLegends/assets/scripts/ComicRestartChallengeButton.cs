/*
 * Passes an OnClick message on to the RestartClicked callback, and does nothing when none is
 * assigned.
 */
using System;
using UnityEngine;

public class ComicRestartChallengeButton : MonoBehaviour
{
    public Action RestartClicked;
    void OnClick()
    {
        if (RestartClicked != null)
        {
            RestartClicked();
        }
    }
}
