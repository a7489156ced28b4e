/*
 * Runs one comic level. Start loads inventory, grants and equips potions, locks adventure input,
 * subscribes to the input handler's waypoint events and fills the two characters' stat labels.
 * Later, the event handlers match waypoint and trigger names as exact strings to start challenges,
 * swap input locks, play sounds and apply scripted damage. The Panel 20 choice runs in three
 * steps: finishing Waypoint_26 enables the question colliders, and Panel20 disables them, records
 * the pick and releases the lock that was set on leaving Waypoint_25_Ins.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneScript_C1_P1 : LevelScript
{
    #region Fields

    /// <summary>
    /// Inspector-serializable data for the Panel 20 choice: the clickable colliders, one outcome
    /// panel and one speech bubble for each answer, and the answer picked.
    /// </summary>
    [Serializable]
    public class Panel20Info
    {
        public Collider[] QuestionColliders;
        public GameObject AvoidOutcomePanel;
        public GameObject FightOutcomePanel;
        public SpeechBubbleEvent OutcomeSpeechBubbleAvoid;
        public SpeechBubbleEvent OutcomeSpeechBubbleFight;
        /// <summary>
        /// Set by Panel20: true after any non-"Avoid" answer, false after "Avoid".
        /// </summary>
        public bool PickedFight = false;
    }

    public Panel20Info Panel20Data;
    public bool TutorialAttackActive;
    /// <summary>
    /// Set once the door is opened by key or cheat, so later Door1 clicks only move the player and
    /// do not reopen doors.
    /// </summary>
    public bool HasUnlockedDoor;

    public UIStarLabel ComicStarsStrength;
    public UIStarLabel ComicStarsSpeed;
    public UIStarLabel ComicStarsIntelligence;
    public UILabel HitpointsLabel;

    public UIStarLabel ComicStarsStrengthTlob;
    public UIStarLabel ComicStarsSpeedTlob;
    public UIStarLabel ComicStarsIntelligenceTlob;
    public UILabel HitpointsLabelTlob;

    public BoomShake Boomshake;
    public TechDoorOpenable KingDoor;

    #endregion

    #region Unity

    private void Start()
    {
        // Forces a full garbage collection before the level setup allocates.
        GC.Collect();

        InstancedMonoBehaviour<PlayerInventory>.Instance.LoadLevelData();

        InstancedMonoBehaviour<PlayerInventory>.Instance.AddItem(new HealingPotion(), 4);
        InstancedMonoBehaviour<PlayerInventory>.Instance.AddItem(new RevivePotion(), 4);

        // Items are equipped by index, so these calls depend on the list order left by
        // LoadLevelData and the two AddItem calls; Items[0] is passed twice and Items[1] once.
        InstancedMonoBehaviour<PlayerInventory>.Instance.TryEquipItem(InstancedMonoBehaviour<PlayerInventory>.Instance.Items[0]);
        InstancedMonoBehaviour<PlayerInventory>.Instance.TryEquipItem(InstancedMonoBehaviour<PlayerInventory>.Instance.Items[0]);

        InstancedMonoBehaviour<PlayerInventory>.Instance.TryEquipItem(InstancedMonoBehaviour<PlayerInventory>.Instance.Items[1]);

        // Runs after equipping, so the GUI gets the final inventory state.
        InstancedMonoBehaviour<PlayerInventory>.Instance.SendInventoryDataToGUI();

        // Adventure input stays locked until the intro dialog callback at Waypoint_Adv_Mid unlocks
        // it.
        InstancedMonoBehaviour<ComicInputHandler>.Instance.Lock(ComicInputHandler.LockType.ADVENTURE);
        InstancedMonoBehaviour<ComicInputHandler>.Instance.MovingFromWaypoint += Instance_MovingFromWaypoint;
        InstancedMonoBehaviour<ComicInputHandler>.Instance.ArrivedAtWaypoint += Instance_ArrivedAtWaypoint;
        InstancedMonoBehaviour<ComicInputHandler>.Instance.ComicEventFinished += Instance_ComicEventFinished;

        UpdateComicTaltarenStats();

        InstancedMonoBehaviour<TopMenuHandler>.Instance.ShowHideTopMenu(true);
    }

    #endregion

    #region LevelScript

    public override void NamedTriggerClicked(TriggerBase triggerBase)
    {
        switch (triggerBase.TriggerName)
        {
            case "BotKeyChest":
                // Grants the item after a 0.1 second delay; its name "Key" must match the
                // HasQuestItem check in the Door1 case.
                StartCoroutine(GiveItem(0.1f, new NamedQuestItem("Key"), "A Key"));
                triggerBase.Use();
                break;
            case "Door1":
                if (HasUnlockedDoor)
                {
                    InstancedMonoBehaviour<ComicInputHandler>.Instance.AdventureMoveToPoint("Waypoint_Adv_Right0");
                    InstancedMonoBehaviour<SoundManager>.Instance.GetManager("UI").PlayRandomClip("adv_mode_panel_slide_forward", "adv_mode_panel_slide_back");
                }
                else if (InstancedMonoBehaviour<PlayerInventory>.Instance.HasQuestItem("Key") || LevelScript.TriggerCheating)
                {
                    HasUnlockedDoor = true;
                    // GameObject.Find returns null for a path that does not exist, which would
                    // throw here. DontRequireReceiver only suppresses the error when the object
                    // has no Open method.
                    GameObject.Find("/Challenges/Adventure/Adventure01_Ext_First_Challenge/Doorway").SendMessage("Open", SendMessageOptions.DontRequireReceiver);
                    GameObject.Find("/Adventure/Adventure01_Cave_Mid/TechDoorway").SendMessage("Open", SendMessageOptions.DontRequireReceiver);
                    GameObject.Find("/Adventure/Adventure01_Ext_First/Doorway").SendMessage("Open", SendMessageOptions.DontRequireReceiver);
                    InstancedMonoBehaviour<ComicInputHandler>.Instance.AdventureMoveToPoint("Waypoint_Adv_Right0");
                    InstancedMonoBehaviour<SoundManager>.Instance.GetManager("UI").PlayRandomClip("adv_mode_panel_slide_forward", "adv_mode_panel_slide_back");
                }
                else
                {
                    // The first locked click plays Door01Locked; once that tree reports locked,
                    // the follow-up tree plays instead.
                    if (InstancedMonoBehaviour<DialogSystem>.Instance.IsDialogLocked("Door01Locked"))
                    {
                        InstancedMonoBehaviour<DialogSystem>.Instance.StartDialogTree("Door01LockedAgain");
                    }
                    else
                    {
                        InstancedMonoBehaviour<DialogSystem>.Instance.StartDialogTree("Door01Locked");
                    }
                }
                // Runs on every Door1 branch, whether the door opened or stayed shut.
                triggerBase.Use();
                break;
        }
    }

    #endregion

    private void Instance_ComicEventFinished(ComicWaypoint wp)
    {
        Debug.Log(wp.name);
        switch (wp.name)
        {
            case "Waypoint_26":
                // Makes the Panel 20 answers clickable only after the Waypoint_26 comic event has
                // finished; Panel20 turns them off again.
                foreach (var c in Panel20Data.QuestionColliders)
                {
                    c.enabled = true;
                }
                break;
        }
    }

    private void Instance_ArrivedAtWaypoint(ComicWaypoint wp)
    {
        switch (wp.name)
        {
            case "Waypoint_25_Ins":
                InstancedMonoBehaviour<SoundManager>.Instance.GetManager("HIT").PlayClip("Taltaren_hit_2");
                InstancedMonoBehaviour<SoundManager>.Instance.GetManager("SPELL").PlayClip("slime_attack_1");
                // The shown "11" is text only; the real loss is the subtraction below, so both
                // must change together.
                InstancedMonoBehaviour<ComicCamera>.Instance.DisplayDamageText("11", new Vector3(0.45f, -0.1f), 1.5f, Color.white, GameObject.Find("DamageNumberHolder"));
                InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren").Hitpoints -= 11;
                break;
            case "Waypoint_Adv_Mid":
                // Waits one second before the intro dialog. Adventure input and the top menu
                // return only in the dialog's completion callback.
                LAHelpers.ExecuteIn(1.0f, () =>
                {
                    InstancedMonoBehaviour<DialogSystem>.Instance.StartDialogTree(Dialogs.Igor_AdventureIntro, () =>
                    {
                        InstancedMonoBehaviour<ComicInputHandler>.Instance.Unlock(ComicInputHandler.LockType.ADVENTURE);
                        InstancedMonoBehaviour<TopMenuHandler>.Instance.ShowHideTopMenu(true);
                    });
                });
                break;
            case "Waypoint_Adv_Right3":
                InstancedMonoBehaviour<ComicInputHandler>.Instance.Lock(ComicInputHandler.LockType.ADVENTURE);
                InstancedMonoBehaviour<DialogSystem>.Instance.StartDialogTree(Dialogs.BossDialog);
                InstancedMonoBehaviour<ComicInputHandler>.Instance.Unlock(ComicInputHandler.LockType.ADVENTURE);
                break;
            // Releases the comic-movement lock set when leaving Waypoint_38 and locks adventure
            // input in its place.
            case "Waypoint_39":
                InstancedMonoBehaviour<ComicInputHandler>.Instance.Unlock(ComicInputHandler.LockType.COMIC_MOVEMENT);
                InstancedMonoBehaviour<ComicInputHandler>.Instance.Lock(ComicInputHandler.LockType.ADVENTURE);
                break;
        }
    }

    private void Instance_MovingFromWaypoint(ComicWaypoint wp)
    {
        switch (wp.name)
        {
            // Empty case; leaving Waypoint_10 does nothing.
            case "Waypoint_10":
                break;
            case "Waypoint_25_Ins":
                // This lock is released by Panel20 once either answer is picked.
                InstancedMonoBehaviour<ComicInputHandler>.Instance.Lock(ComicInputHandler.LockType.COMIC_MOVEMENT_ALLOW_EVENTS);
                break;
            case "Waypoint_26":
                StartComicChallenge("Challenge00_Initial Slime", true);
                break;
            case "Waypoint_28":
                StartComicChallenge("Challenge01_Run And Slime Battle", true);
                break;
            case "Waypoint_35":
                StartComicChallenge("Challenge02_Lizard", true);
                break;
            case "Waypoint_37":
                // From this point a comic click runs GiveCheer instead of the default click
                // handling.
                InstancedMonoBehaviour<ComicInputHandler>.Instance.OverwriteComicClick(GiveCheer);
                break;
            case "Waypoint_38":
                InstancedMonoBehaviour<ComicInputHandler>.Instance.Lock(ComicInputHandler.LockType.COMIC_MOVEMENT);
                break;
        }
    }

    /// <summary>
    /// Plays the sound and ends at once; yield break makes the method a coroutine that
    /// OverwriteComicClick can take.
    /// </summary>
    IEnumerator GiveCheer()
    {
        Debug.Log("ONE");
        InstancedMonoBehaviour<SoundManager>.Instance.GetManager("UI").PlayClip("get_spell");
        Debug.Log("TWO");
        yield break;
    }

    /// <summary>
    /// Each block is guarded only by its strength label, so the other labels and hitpoint text in
    /// that group must be assigned whenever the strength label is. For example, a null
    /// ComicStarsStrength skips all of Taltaren's labels.
    /// </summary>
    private void UpdateComicTaltarenStats()
    {
        if (ComicStarsStrength != null)
        {
            PlayerCharacter taltaren = InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren");

            ComicStarsStrength.SetValue(taltaren.CombatChallengeData.Strength);
            ComicStarsSpeed.SetValue(taltaren.CombatChallengeData.Speed);
            ComicStarsIntelligence.SetValue(taltaren.CombatChallengeData.Intellect);
            // The label shows maximum hitpoints, not the current value reduced at Waypoint_25_Ins.
            HitpointsLabel.text = taltaren.MaxHitpoints.ToString();
        }

        if (ComicStarsStrengthTlob != null)
        {
            PlayerCharacter tlob = InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Tlob");
            ComicStarsStrengthTlob.SetValue(tlob.CombatChallengeData.Strength);
            ComicStarsSpeedTlob.SetValue(tlob.CombatChallengeData.Speed);
            ComicStarsIntelligenceTlob.SetValue(tlob.CombatChallengeData.Intellect);
            HitpointsLabelTlob.text = tlob.MaxHitpoints.ToString();
        }
    }

    /// <summary>
    /// Starts the camera shake and the BoomShake animation coroutine, then calls e.Finish at once,
    /// so the custom event completes without waiting for the animation.
    /// </summary>
    private void BoomShake(CustomCodeEvent e)
    {
        InstancedMonoBehaviour<ComicCamera>.Instance.CameraShake(1f, .1f);
        StartCoroutine(Boomshake.BoomShakeAnim());
        e.Finish();
    }

    /// <summary>
    /// Both a win and a loss open the king's door. Fleeing leaves it closed, and any other enum
    /// value throws.
    /// </summary>
    private void KingSlimeOutcome(ChallengeOutcome outcome)
    {
        switch (outcome)
        {
            case ChallengeOutcome.PLAYER_WIN:
            case ChallengeOutcome.PLAYER_LOSS:
                KingDoor.Open();
                break;
            case ChallengeOutcome.PLAYER_FLEE:
                break;
            default:
                throw new ArgumentOutOfRangeException("outcome");
        }
    }

    private void Panel20(string msg)
    {
        foreach (var c in Panel20Data.QuestionColliders)
        {
            c.enabled = false;
        }
        // The comparison is exact and case-sensitive, so any string other than "Avoid", including
        // null, is taken as the Fight answer.
        if (msg == "Avoid")
        {
            Panel20Data.PickedFight = false;
            Panel20Data.AvoidOutcomePanel.FadeIn();
            Panel20Data.OutcomeSpeechBubbleAvoid.Execute();
            InstancedMonoBehaviour<ComicInputHandler>.Instance.Unlock(ComicInputHandler.LockType.COMIC_MOVEMENT_ALLOW_EVENTS);
        }
        else 
        {
            Panel20Data.PickedFight = true;
            Panel20Data.FightOutcomePanel.FadeIn();
            Panel20Data.OutcomeSpeechBubbleFight.Execute();
            // Both branches release the same lock, so comic movement continues whichever answer is
            // picked.
            InstancedMonoBehaviour<ComicInputHandler>.Instance.Unlock(ComicInputHandler.LockType.COMIC_MOVEMENT_ALLOW_EVENTS);
    	}
	}
}
