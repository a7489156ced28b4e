/*
 * Holds the lizard fight until the items dialog has played. On start it sends a metric, hides the
 * combat GUI, disables input and pauses combat. CastShield then waits 2.5 seconds and opens the
 * dialog. The dialog's callback, startGame, restores the GUI and input and moves combat to
 * INITIALIZING.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChallengeScript_Lizard : ChallengeScript
{


    public GooShieldScript GooShield;




    public override void ChallengeStarted(bool isRestart)
    {
        MetricData.ComicLizardStarted.Send();

        this.GetChallenge<CombatChallenge>().Gui.gameObject.SetActive(false);
        this.GetChallenge<CombatChallenge>().InputEnabled = false;
        this.GetChallenge<CombatChallenge>().State = CombatChallenge.CombatChallengeState.PAUSED;
        StartCoroutine(CastShield());
    }
    IEnumerator CastShield()
    {
        yield return new WaitForSeconds(2.5f);
        InstancedMonoBehaviour<DialogSystem>.Instance.StartDialogTree(Dialogs.Igor_Items, startGame);

    }

    private void startGame()
    {
        this.GetChallenge<CombatChallenge>().Gui.gameObject.SetActive(true);
        this.GetChallenge<CombatChallenge>().InputEnabled = true;

        this.GetChallenge<CombatChallenge>().State = CombatChallenge.CombatChallengeState.INITIALIZING;
    }
}
