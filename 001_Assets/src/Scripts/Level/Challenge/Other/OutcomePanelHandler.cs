/*
 * Stores a challenge outcome and then either hands itself to a method on the level script named by
 * HandleMethod, or, outside adventure mode, activates the objects listed for a win or a flee and
 * fades in the matching outcome panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class OutcomePanelHandler
{
    public GameObject OutcomeWin;
    public GameObject OutcomeFlee;

    public List<GameObject> ActivateOnWin;
    public List<GameObject> ActivateOnFlee;

    public string HandleMethod;

    public ChallengeOutcome Outcome;

    public bool IsAdventureMode;

    public void HandleOutcome(ChallengeOutcome outcome, bool canBeMethodHandler = true)
    {
        Outcome = outcome;

        // Delegation happens only when HandleMethod is not the empty string and the caller allows
        // it; passing false for canBeMethodHandler forces the built-in panel handling below.
        if (HandleMethod != String.Empty && canBeMethodHandler)
        {
            // The handler passes itself, so the receiving method can read Outcome;
            // DontRequireReceiver keeps a missing method from raising an error.
            InstancedMonoBehaviour<LevelScript>.Instance.SendMessage(HandleMethod, this, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            if (IsAdventureMode)
            {
                // In adventure mode, undelegated outcomes show nothing.
                return;
            }

            if (outcome == ChallengeOutcome.PLAYER_WIN)
            {
                foreach (var e in ActivateOnWin)
                {
                    e.SetActive(true);
                }
            }

            if (outcome == ChallengeOutcome.PLAYER_FLEE)
            {
                foreach (var e in ActivateOnFlee)
                {
                    e.SetActive(true);
                }
            }

            if (outcome == ChallengeOutcome.PLAYER_WIN && OutcomeWin != null)
            {
                OutcomeWin.FadeIn((ActionWheel.Instance), null, 1f);
            }

            if (outcome == ChallengeOutcome.PLAYER_FLEE && OutcomeFlee != null)
            {
                OutcomeFlee.FadeIn((ActionWheel.Instance), null, 1f);
            }
        }
    }
}
