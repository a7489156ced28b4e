/*
 * Stages the opening run of the two-slime fight, then its tutorial. On a first start it hides the
 * top menu and the combat GUI, locks comic movement, pauses combat, and starts coroutines. These
 * run Taltaren and Tlob to their path points, have the camera follow Taltaren, and move the camera
 * to CameraPoint01 after 5 seconds. WaitForBothArrivals polls the arrival flags, then opens a
 * dialog chosen by PickedFight, and that dialog's callback starts combat. hasShowntutorial is a
 * state counter shared by ExecutingContext and NewTurn. A restart only moves the camera and
 * enables input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChallengeScript_RunDualSlime : DefaultChallengeScript
{
    public Transform TaltarenPath01;
    public Transform TlobPath01;
    public Transform CameraPoint01;
    /// <summary>
    /// These flags are set by RunPath's arrival callbacks and polled by WaitForBothArrivals.
    /// </summary>
    public bool TaltarenArrived;
    public bool TlobArrived;
    /// <summary>
    /// State values: 0 means the first action shows the tap dialog and moves to 1. At 1, Taltaren's
    /// turn shows the stun/flee dialog and moves to 2. At 5, the next action or turn moves to 6. At
    /// 6, Taltaren's turn allows fleeing. The fight dialog sets 0, and the other dialog sets 5.
    /// </summary>
    public int hasShowntutorial;
    public override void ChallengeStarted(bool isRestart)
    {
        MetricData.RunFightStarted.Send();
        if (!isRestart)
        {
            hasShowntutorial = 0;
            InstancedMonoBehaviour<TopMenuHandler>.Instance.ShowHideTopMenu(false);
            InstancedMonoBehaviour<ComicInputHandler>.Instance.Lock(ComicInputHandler.LockType.COMIC_MOVEMENT);
            this.GetChallenge<CombatChallenge>().Gui.gameObject.SetActive(false);
            this.GetChallenge<CombatChallenge>().InputEnabled = false;
            this.GetChallenge<CombatChallenge>().State = CombatChallenge.CombatChallengeState.PAUSED;

            CombatChallengeEntity taltaren = this.GetChallenge<CombatChallenge>().GetEntity("Taltaren");
            CombatChallengeEntity tlob = this.GetChallenge<CombatChallenge>().GetEntity("Tlob");

            // Both runs go at the same time, and each lambda marks only its own arrival.
            StartCoroutine(RunPath(taltaren, TaltarenPath01, () => TaltarenArrived = true));
            StartCoroutine(RunPath(tlob, TlobPath01, () => TlobArrived = true));

            // The camera follows Taltaren with this offset and rotation until SetCameraPosition
            // takes over.
            this.Challenge.Camera.GetComponent<ChallengeCameraPather>().FollowTarget(taltaren,
                                                                                    new Vector3(0.7f, 0.35f, 0),
                                                                                    Quaternion.Euler(35, 275, 0));
            StartCoroutine(SetCameraPosition());
                                                    
            StartCoroutine(WaitForBothArrivals());
        }
        else
        {
            // A restart skips the run and the dialogs. It only places the camera at the fight
            // point.
            this.Challenge.Camera.GetComponent<ChallengeCameraPather>().MoveToPoint(CameraPoint01);
            this.GetChallenge<CombatChallenge>().InputEnabled = true;
        }
    }

    /// <summary>
    /// Switches from following to the fixed fight point after 5 seconds, whether or not the runners
    /// have arrived.
    /// </summary>
    IEnumerator SetCameraPosition()
    {
 
        yield return new WaitForSeconds(5);
        this.Challenge.Camera.GetComponent<ChallengeCameraPather>().MoveToPoint(CameraPoint01);
    }

    /// <summary>
    /// The flags are checked every 0.5 seconds, so the dialog starts up to half a second after the
    /// later arrival.
    /// </summary>
    IEnumerator WaitForBothArrivals()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            if (TaltarenArrived && TlobArrived)
                break;
        }

        CombatChallengeEntity taltaren = this.GetChallenge<CombatChallenge>().GetEntity("Taltaren");
        CombatChallengeEntity tlob = this.GetChallenge<CombatChallenge>().GetEntity("Tlob");
        taltaren.StopRunningSound();
        tlob.StopRunningSound();


        // Input stays off until the chosen dialog's callback turns it back on.
        this.Challenge.InputEnabled = false;

        // The fight choice here allows only defend clicks, and the other choice allows only attack
        // clicks.
        if (LevelScript.GetScript<SceneScript_C1_P1>().Panel20Data.PickedFight)
        {
            this.GetChallenge<CombatChallenge>().AllowDefendClicking = true;
            this.GetChallenge<CombatChallenge>().AllowAttackClicking = false;
            InstancedMonoBehaviour<DialogSystem>.Instance.StartDialogTree(Dialogs.Igor_IfAttack, delegate ()
           {
               hasShowntutorial = 0;
               this.GetChallenge<CombatChallenge>().Gui.gameObject.SetActive(true);

               this.GetChallenge<CombatChallenge>().State = CombatChallenge.CombatChallengeState.INITIALIZING;
               this.Challenge.InputEnabled = true;

           });
        }
        else
        {
            this.GetChallenge<CombatChallenge>().AllowDefendClicking = false;
            this.GetChallenge<CombatChallenge>().AllowAttackClicking = true;
            InstancedMonoBehaviour<DialogSystem>.Instance.StartDialogTree(Dialogs.Igor_IfDefend, delegate ()
            {
                hasShowntutorial = 5;
                this.GetChallenge<CombatChallenge>().Gui.gameObject.SetActive(true);

                this.GetChallenge<CombatChallenge>().State = CombatChallenge.CombatChallengeState.INITIALIZING;
                this.Challenge.InputEnabled = true;

            });
        }
    }

    /// <summary>
    /// RunPath checks IsAtTarget every 0.1 seconds. It calls onArrival, which may be null, before
    /// switching to the idle animation.
    /// </summary>
    IEnumerator RunPath(CombatChallengeEntity entity, Transform target, Action onArrival)
    {
        entity.MoveToPoint(target.position, 2, true);
        entity.LookAtPoint(target.position);
        entity.Animation.Play("Run");
        while (!entity.IsAtTarget)
        {
            yield return new WaitForSeconds(0.1f);
        }
        if (onArrival != null)
            onArrival();

        entity.PlayIdleAnimation(false, 0.1f);
    }

    public override void AbilitySelected(AbilityContext context)
    {
    }

    /// <summary>
    /// Both intercepting branches return false to hold the action, and replay it through
    /// ExecuteContext once the tap dialog ends. Example: at state 5, the first action moves the
    /// state to 6, shows the dialog, then runs the action.
    /// </summary>
    public override bool ExecutingContext(AbilityContext context)
    {
        if (hasShowntutorial == 0)
        {
            hasShowntutorial = 1;
            this.Challenge.InputEnabled = false;
            InstancedMonoBehaviour<DialogSystem>.Instance.StartDialogTree("Igor_TapIntro", delegate ()
           {
               this.GetChallenge<CombatChallenge>().ExecuteContext(context);
               this.Challenge.InputEnabled = true;
           });
            return false;
        }
        else if (hasShowntutorial == 5)
        {
            hasShowntutorial = 6;
            this.Challenge.InputEnabled = false;
            InstancedMonoBehaviour<DialogSystem>.Instance.StartDialogTree("Igor_TapIntro", delegate ()
           {
               this.GetChallenge<CombatChallenge>().ExecuteContext(context);
               this.Challenge.InputEnabled = true;
           });
            return false;
        }
        return true;
    }

    public override void NewTurn(CombatChallengeEntity activeEntity)
    {
        // Only state 1 and Taltaren's turn trigger this. It moves to 2 at once, so later turns
        // skip it.
        if (hasShowntutorial == 1 && activeEntity.Name == "Taltaren")
        {
            this.Challenge.InputEnabled = false;
            hasShowntutorial = 2;
            InstancedMonoBehaviour<DialogSystem>.Instance.StartDialogTree(Dialogs.Igor_StunFleeIntro, delegate ()
           {
               // One second after the dialog, input, fleeing, and both click types are enabled,
               // lifting the earlier one-click restriction.
               LAHelpers.ExecuteIn(1f, delegate ()
               {
                   this.Challenge.InputEnabled = true;
                   this.Challenge.CanFlee = true;
                   this.GetChallenge<CombatChallenge>().AllowDefendClicking = true;
                   this.GetChallenge<CombatChallenge>().AllowAttackClicking = true;
               });
           });
        }

        else if (hasShowntutorial == 5)
        {
            hasShowntutorial = 6;

        }
        else if (hasShowntutorial == 6 && activeEntity.Name == "Taltaren")
        {
            this.Challenge.CanFlee = true;

        }
    }
}
