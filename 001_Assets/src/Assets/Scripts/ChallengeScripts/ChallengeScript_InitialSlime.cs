/*
 * Runs the first slime fight as a tutorial. Its branch depends on the PickedFight choice stored in
 * the scene's panel-20 data. On a first start it pauses combat, blocks fleeing and input, and
 * allows only attack clicks or only defend clicks; after 3 seconds an intro dialog plays, and when
 * it ends combat moves to INITIALIZING. ExecutingContext holds the player's first action behind a
 * tap dialog, and the dialog's callback replays that action. In the defend branch, NewTurn then
 * waits for Taltaren's turn to show the stun/flee dialog. AttackTutorialStage and
 * DefendTutorialState make each interception fire once.
 */
using UnityEngine;

public class ChallengeScript_InitialSlime : ChallengeScript
{
    /// <summary>
    /// Stays 0 until a non-restart start in the fight branch sets it to 1. The first player action
    /// at stage 1 moves it to 2, so the tap dialog does not repeat.
    /// </summary>
    private int AttackTutorialStage;
    [System.NonSerialized]
    public DefendutorialStage DefendTutorialState = DefendutorialStage.SELECTED_DEFEND;
    public enum DefendutorialStage
    {
        DISABLED = 0,
        STARTED,
        SELECTED_DEFEND,
        DEFENDING,
        ENDED
    }
    /// <summary>
    /// Returning false holds the action, and the dialog callback later passes the same context to
    /// ExecuteContext. AI casters are never intercepted.
    /// </summary>
    public override bool ExecutingContext(AbilityContext context)
    {
        if (LevelScript.GetScript<SceneScript_C1_P1>().Panel20Data.PickedFight && AttackTutorialStage == 1 && !context.Caster.IsAI)
        {
            // Input stays off while the dialog is open, so no second action can be chosen before
            // the held one runs.
            this.Challenge.InputEnabled = false;
            InstancedMonoBehaviour<DialogSystem>.Instance.StartDialogTree("Igor_TapIntro", delegate ()
           {
               DisplayAttackTapTutorial(context);
           });
            AttackTutorialStage = 2;
            return false;
        }

        if (!LevelScript.GetScript<SceneScript_C1_P1>().Panel20Data.PickedFight && !context.Caster.IsAI && DefendTutorialState == DefendutorialStage.SELECTED_DEFEND)
        {
            // The state advances before the dialog opens, so a second player action cannot enter
            // this branch again.
            DefendTutorialState = DefendutorialStage.DEFENDING;
            this.Challenge.InputEnabled = false;
            InstancedMonoBehaviour<DialogSystem>.Instance.StartDialogTree("Igor_TapIntro", delegate ()
           {
               DisplayAttackTapTutorial(context);
           });
            return false;
        }

        return true;
    }

    /// <summary>
    /// Both branches of ExecutingContext use this as their dialog callback. It runs the held action
    /// and then gives input back.
    /// </summary>
    private void DisplayAttackTapTutorial(AbilityContext context)
    {
        this.GetChallenge<CombatChallenge>().ExecuteContext(context);
        this.Challenge.InputEnabled = true;
    }

    public override void AbilitySelected(AbilityContext context)
    {
    }
    
    /// <summary>
    /// In the defend branch, the first turn of Taltaren after the held action ends the tutorial.
    /// The stun/flee dialog opens one second later with input off, and FleeIntroductionFinished
    /// turns input back on.
    /// </summary>
    public override void NewTurn(CombatChallengeEntity activeEntity)
    {
        if (!LevelScript.GetScript<SceneScript_C1_P1>().Panel20Data.PickedFight && activeEntity.Name == "Taltaren" 
            && DefendTutorialState == DefendutorialStage.DEFENDING)
        {
            DefendTutorialState = DefendutorialStage.ENDED;
            LAHelpers.ExecuteIn(1f, delegate ()
           {
               this.Challenge.InputEnabled = false;
               InstancedMonoBehaviour<DialogSystem>.Instance.StartDialogTree("Igor_StunFleeIntro", this.FleeIntroductionFinished);
           });
        }
    }
    /// <summary>
    /// A restart runs only the base start, so the tutorial stages keep their current values.
    /// </summary>
    public override void ChallengeStarted(bool isRestart)
    {
        base.ChallengeStarted(isRestart);
        if (!isRestart)
        {

            this.GetChallenge<CombatChallenge>().State = CombatChallenge.CombatChallengeState.PAUSED;
            this.Challenge.CanFlee = false;
            // Input is turned off on a short delay, so the change takes effect after the rest of
            // this start-up has run.
            LAHelpers.ExecuteIn(0.01f, delegate ()
           {
               this.Challenge.InputEnabled = false;
           });

            // The fight choice allows only attack clicks, and the other choice allows only defend
            // clicks.
            if (LevelScript.GetScript<SceneScript_C1_P1>().Panel20Data.PickedFight)
            {
                this.GetChallenge<CombatChallenge>().AllowDefendClicking = false;
                this.GetChallenge<CombatChallenge>().AllowAttackClicking = true;
            }
            else
            {
                this.GetChallenge<CombatChallenge>().AllowDefendClicking = true;
                this.GetChallenge<CombatChallenge>().AllowAttackClicking = false;
            }

            if (LevelScript.GetScript<SceneScript_C1_P1>().Panel20Data.PickedFight)
            {
                AttackTutorialStage = 1;
                LAHelpers.ExecuteIn(3f, delegate
                {
                    InstancedMonoBehaviour<DialogSystem>.Instance.StartDialogTree("Igor_AttackIntro", this.InitialDialogFinished);
                });
            }
            else
            {
                LAHelpers.ExecuteIn(3f, delegate
                {
                    InstancedMonoBehaviour<DialogSystem>.Instance.StartDialogTree("Igor_AvoidIntro", this.InitialDialogFinished);

                });
            }
        }
    }

    /// <summary>
    /// Moving from PAUSED to INITIALIZING lets combat begin, and input is enabled in both branches.
    /// </summary>
    private void InitialDialogFinished()
    {
        this.GetChallenge<CombatChallenge>().State = CombatChallenge.CombatChallengeState.INITIALIZING;
        if (LevelScript.GetScript<SceneScript_C1_P1>().Panel20Data.PickedFight)
        {
            this.Challenge.InputEnabled = true;
            LAHelpers.ExecuteIn(1f, delegate
            {
            });
        }
        else
        {
            this.Challenge.InputEnabled = true;
        }

    }

    private void DefendDialogFinished()
    {
        Debug.Log("FIX THIS PLEASE");
        this.Challenge.InputEnabled = false;
    }


    private void FleeIntroductionFinished()
    {
        this.Challenge.InputEnabled = true;
    }

    /// <summary>
    /// Gives input back half a second after the tutorial closes.
    /// </summary>
    private void OnTutorialClosed()
    {
        LAHelpers.ExecuteIn(0.5f, () => this.Challenge.InputEnabled = true);
    }
}
