/*
 * Drives the tutorial level of an interactive comic: Start hides the top menu, subscribes to
 * trigger-click and waypoint events, fills the character stat labels and stocks the inventory.
 * Waypoint arrival and departure handlers branch on waypoint names to shake the camera, play
 * sounds, switch music through the MUSIC crossfade manager, lock or unlock movement and start
 * challenges. HandleEventClick maps adventure-mode trigger names to chests, doors, ladders and
 * fights. These are gated by InputEnabled and by flags that earlier triggers and challenge
 * callbacks set, such as HasKilledAdventure01Lizard, KeypadUsed and HasKilledBoss. The remaining
 * methods answer button, speech and panel callbacks and end the chapter by saving and loading
 * chapter selection.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialScript : LevelScript {
	/// <summary>
	/// Set only by the lizard challenge callback, and only when the outcome is not a player loss;
	/// it gates the Key01Chest trigger.
	/// </summary>
	public bool HasKilledAdventure01Lizard = false;
    public bool HasKilledSlime01 = false;
	/// <summary>
	/// Recorded by the page 8 Fight and Avoid choices; true means fight.
	/// </summary>
	public bool PickedFight = false;
    /// <summary>
    /// Becomes true the first time Door01 or Door01_Keypad opens the three doorways with the key;
    /// after that, Door01 moves the camera instead of reopening them.
    /// </summary>
    public bool KeypadUsed = false;
    public bool UseTutorialAttack = true;
    /// <summary>
    /// While false, HandleEventClick ignores every trigger click; leaving Page11_3 clears it until
    /// the adventure intro dialog finishes.
    /// </summary>
    private bool InputEnabled = true;

    public GameObject AvoidBubble;
    public GameObject FightBubble;

    public GameObject FinPanel;
    public UILabel FinText;
    public UIStarLabel ComicStarsStrength;
    public UIStarLabel ComicStarsSpeed;
    public UIStarLabel ComicStarsIntelligence;
    public UILabel HitpointsLabel;
    public UIStarLabel ComicStarsStrengthTlob;
    public UIStarLabel ComicStarsSpeedTlob;
    public UIStarLabel ComicStarsIntelligenceTlob;
    public UILabel HitpointsLabelTlob;

    /// <summary>
    /// Set by the boss challenge callback; Ext_Boss_Door leads to the ending only while this is
    /// true or TriggerCheating is on.
    /// </summary>
    public bool HasKilledBoss = false;
    public GameObject FightAvoidBlackPanel;


	// Use this for initialization
	public virtual void Start () {
        InstancedMonoBehaviour<TopMenuHandler>.Instance.ShowHideTopMenu(false);

        EventMessageSystem.MessageEventEventTriggerClicked.RegisterHandler(HandleEventClick);
        EventMessageSystem.MessageEventEventCustomEvent.RegisterHandler("Comic:MovingFromWaypoint", MovingFromWaypoint);
        EventMessageSystem.MessageEventEventCustomEvent.RegisterHandler("Comic:ArrivedAtWaypoint", ArrivedAtWaypoint);

        UpdateComicTaltarenStats();
        InstancedMonoBehaviour<PlayerInventory>.Instance.AddItem(new HealingPotion(), 1);
        InstancedMonoBehaviour<PlayerInventory>.Instance.AddItem(new HealingPotion(), 1);
        InstancedMonoBehaviour<PlayerInventory>.Instance.AddItem(new RevivePotion(), 1);

        InstancedMonoBehaviour<PlayerInventory>.Instance.AddItem(new HealingPotion(), 1);
        InstancedMonoBehaviour<PlayerInventory>.Instance.AddItem(new HealingPotion(), 1);
        InstancedMonoBehaviour<PlayerInventory>.Instance.AddItem(new RevivePotion(), 1);
        InstancedMonoBehaviour<PlayerInventory>.Instance.AddItem(new RevivePotion(), 1);

        MetricData.Initialize();
        MetricData.StartedGame.Send();
    }


    protected virtual void ArrivedAtWaypoint(object[] data)
    {
        // data[0] must be the ComicWaypoint; any other type in that slot makes the cast throw.
        ComicWaypoint comicWaypoint = (ComicWaypoint) data[0];

        switch (comicWaypoint.name)
        {
            // Pages 3 and 4 step the continuous shake down from 0.05 to 0.01 to 0.005 and then to
            // 0, with a single CameraShake call on the last page.
            case "Page3_3":
                InstancedMonoBehaviour<ComicCamera>.Instance.CameraShakeContinuous(0.05f);
                break;
            case "Page4_1":
                InstancedMonoBehaviour<ComicCamera>.Instance.CameraShakeContinuous(0.01f);
                break;
            case "Page4_2":
                InstancedMonoBehaviour<ComicCamera>.Instance.CameraShakeContinuous(0.005f);
                break;
            case "Page4_3":
                InstancedMonoBehaviour<ComicCamera>.Instance.CameraShakeContinuous(0.00f);
                InstancedMonoBehaviour<ComicCamera>.Instance.CameraShake(0.5f, 0.005f);
                break;
            case "Page11_3":
                // The sound is deferred through LAHelpers.ExecuteIn rather than played at once.
                LAHelpers.ExecuteIn(1, () =>
                {
                    InstancedMonoBehaviour<SoundManager>.Instance.GetManager("UI").PlayClip("get_spell");
                });
                break;
            case "Page8_1":
                InstancedMonoBehaviour<SoundManager>.Instance.GetManager("HIT").PlayClip("Taltaren_hit_2");
                InstancedMonoBehaviour<SoundManager>.Instance.GetManager("SPELL").PlayClip("slime_attack_1");
                // The displayed "11" and the 11 subtracted from Taltaren's Hitpoints are separate
                // literals, so both must change together.
                InstancedMonoBehaviour<ComicCamera>.Instance.DisplayDamageText("11", new Vector3(0.45f,-.1f), 1.5f, Color.white);
                InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren").Hitpoints -= 11;
                break;
            case "Page12_Adventure_Computer_Boss":
                InputEnabled = false;
                InstancedMonoBehaviour<DialogSystem>.Instance.StartDialogTree(Dialogs.BossDialog, null as DialogTree);
                InputEnabled = true;
                break;
            case "Page13":
                // Ext_Boss_Door sends the camera to Page13 after the boss fight; arriving here
                // hides the top menu and unlocks movement.
                InstancedMonoBehaviour<TopMenuHandler>.Instance.ShowHideTopMenu(false);
                InstancedMonoBehaviour<NewComicInputHandler>.Instance.UnlockMovement();
                break;
            case "Page17_Form2":
                InstancedMonoBehaviour<NewComicInputHandler>.Instance.LockMovement();
                break;
        }
    }

    /// <summary>
    /// Runs as the comic leaves a waypoint. The switch handles music, shakes and the adventure
    /// intro, and the if-chain below adds movement locks and challenge starts. A waypoint such as
    /// Page8_2 or Page11_3 therefore takes both paths.
    /// </summary>
    void MovingFromWaypoint(object[] data)
    {
        ComicWaypoint comicWaypoint = (ComicWaypoint)data[0];

        switch (comicWaypoint.name)
        {
            case "Page1_1":
                // The MUSIC manager is a MultiTrackSoundClipMananger, so this crossfades instead
                // of cutting. The clip name must match a SoundManager clip, ignoring case.
                InstancedMonoBehaviour<SoundManager>.Instance.GetManager<MultiTrackSoundClipMananger>("MUSIC").FadeToClip("7. What's in here", SoundManager.MUSIC_VOLUME);
                break;
            case "Page7_3":
                LAHelpers.ExecuteIn(0.5f, () =>
                {
                    InstancedMonoBehaviour<ComicCamera>.Instance.CameraShake(1f, 0.1f);
                }); 
                break;
            case "Page8_2":
                InstancedMonoBehaviour<SoundManager>.Instance.GetManager<MultiTrackSoundClipMananger>("MUSIC").FadeToClip("4. Stuff gets serious (battle theme 2)", SoundManager.MUSIC_VOLUME);
                break;
            case "Page11_3":
                MetricData.AdventureModeStarted.Send();
                // Input stays off for the ExecuteIn delay and the whole intro dialog; only the
                // dialog's finish callback turns it back on and shows the top menu.
                InputEnabled = false;
                LAHelpers.ExecuteIn(2, () =>
                {
                    InstancedMonoBehaviour<DialogSystem>.Instance.StartDialogTree(Dialogs.Igor_AdventureIntro, ()=>{
                        InputEnabled = true;
                        InstancedMonoBehaviour<TopMenuHandler>.Instance.ShowHideTopMenu(true);
                    });
                });
                break;
        }

        if (comicWaypoint.name == "Page11_3")
        {
            InstancedMonoBehaviour<NewComicInputHandler>.Instance.LockMovement();
        }

        if (comicWaypoint.name == "Page8_1")
        {
            InstancedMonoBehaviour<NewComicInputHandler>.Instance.LockMovement();
        }

        if (comicWaypoint.name == "Page8_2")
        {
            // GameObject.Find returns only active objects, and these names must match the scene;
            // otherwise GetComponent is called on null and throws.
            Challenge challenge = GameObject.Find("Challenge00_Initial Slime").GetComponent<Challenge>();
            // The finish handler is attached only while the challenge is still open; it detaches
            // itself when called, so each subscription runs once.
            if (!challenge.HasBeenCompleted)
            {
                challenge.OnFinished += InitialSlimeFinished;
                challenge.StartChallenge(true);
            }
        }

        if (comicWaypoint.name == "Page8_4")
        {
            Challenge challenge = GameObject.Find("Challenge01_Run And Slime Battle").GetComponent<Challenge>();
            if (!challenge.HasBeenCompleted)
            {
                challenge.OnFinished += DualSlimeFinished;
                challenge.StartChallenge(true);
            }
        }

        if (comicWaypoint.name == "Page10_3")
        {
            Challenge challenge = GameObject.Find("Challenge01.5_Lizard").GetComponent<Challenge>();
            if (!challenge.HasBeenCompleted)
            {
                challenge.StartChallenge(true);
            }

        }

        if (comicWaypoint.name == "WP_36")
        {
            InstancedMonoBehaviour<NewComicInputHandler>.Instance.LockMovement();
        }

        if(comicWaypoint.name == "WP_37")
        {
            // A leading slash makes Find look only at root-level objects.
            Challenge challenge = GameObject.Find("/Challenges_Part2/Challenge_04_BlobHuman").GetComponent<Challenge>();
            if (!challenge.HasBeenCompleted)
            {
                challenge.StartChallenge(true);
            }
        }

        if (comicWaypoint.name == "Waypoint_67")
        {
            Challenge challenge = GameObject.Find("/Challenges_Part2/Challenge_06_ShadowMinions").GetComponent<Challenge>();
            if (!challenge.HasBeenCompleted)
            {
                challenge.StartChallenge(true);
            }
        }

        if (comicWaypoint.name == "Waypoint_74")
        {
            Challenge challenge = GameObject.Find("/Challenges_Part2/Challenge_07_ShadowBoss").GetComponent<Challenge>();
            if (!challenge.HasBeenCompleted)
            {
                challenge.StartChallenge(true);
            }
        }
    }

    /// <summary>
    /// Both finish handlers ignore the outcome and return the music to the exploration track once
    /// either slime fight ends.
    /// </summary>
    private void InitialSlimeFinished(Challenge challenge, ChallengeOutcome outcome)
    {
        challenge.OnFinished -= InitialSlimeFinished;
        InstancedMonoBehaviour<SoundManager>.Instance.GetManager<MultiTrackSoundClipMananger>("MUSIC").FadeToClip("7. What's in here", SoundManager.MUSIC_VOLUME);
    }
    private void DualSlimeFinished(Challenge challenge, ChallengeOutcome outcome)
    {
        challenge.OnFinished -= DualSlimeFinished;
        InstancedMonoBehaviour<SoundManager>.Instance.GetManager<MultiTrackSoundClipMananger>("MUSIC").FadeToClip("7. What's in here", SoundManager.MUSIC_VOLUME);
    }

	/// <summary>
	/// Dispatches clicked triggers by TriggerName; names not listed do nothing. tb.Use is called by
	/// the chest cases when they open, by Adventure01_Bot_Lizard, by Adventure01_Top_Blimes and by
	/// Adventure01_Crystals. The Ext fight cases instead rely on the wrapper's IsStarted check.
	/// </summary>
	void HandleEventClick(TriggerBase tb)
	{
        if(!InputEnabled)
            return;

		switch(tb.TriggerName)
		{
            case "Challenge01_Top_Chest":
            case "Potion01Chest":
				{
					// SendMessage with DontRequireReceiver lets the chest object lack an Open
					// method without an error. The GiveItem coroutine adds the potion one second
					// later.
					tb.gameObject.SendMessage("Open", SendMessageOptions.DontRequireReceiver);
					StartCoroutine(GiveItem(1.0f, new HealingPotion()));
					tb.Use();
				}
				break;
            
            case "Key01Chest":
                {
                    if (HasKilledAdventure01Lizard)
                    {
                        tb.gameObject.SendMessage("Open", SendMessageOptions.DontRequireReceiver);
                        StartCoroutine(GiveItem(1.0f, new NamedQuestItem("Key")));
                        tb.Use();
                    }
                    else
                    {
                        InstancedMonoBehaviour<DialogSystem>.Instance.StartDialogTree("Adv1_Lizard_Block");
                    }
                }
                break;
            case "Adventure01_MidToTopDoor":
                {
                    MetricData.AdventureModeTopEnter.Send();
                    AdventureCameraMove("Page12_AdventureTop");
                }     
				break;
			case "Adventure01_BotToMidDoor":
            case "Adventure01_TopToMidDoor":
				{
                    AdventureCameraMove("Page12_AdventureMid");
				}
				break;
			case "Adventure01_MidToBotDoor":
				{
                    AdventureCameraMove("Page12_AdventureBot");
				}
				break;
            case "Adventure01_Bot_Lizard":
                // Calls the base LevelScript.StartAdventureToChallenge directly, so the null and
                // IsStarted checks of the local wrapper below do not apply here.
                Challenge adv1Challenge = Challenge.GetChallengeByName("Challenge02_Adventure01_Lizard");
                Adventure adv1 = Adventure.GetAdventureByName("Adventure01_Cave_Below");
                LevelScript.StartAdventureToChallenge(adv1, adv1Challenge, (challenge, outcome) => {
                    Debug.Log(outcome);
                    // A player loss leaves HasKilledAdventure01Lizard false, so Key01Chest keeps
                    // showing the lizard dialog; any other outcome sets the flag.
                    if (outcome == ChallengeOutcome.PLAYER_LOSS)
                        return;

                    HasKilledAdventure01Lizard = true;
                }, "Adventure01_Cave_Below/Lizard");
                tb.Use();
				break;
            case "Adventure01_Top_Blimes":
                {
                    MetricData.AdventureModeTopSlimes.Send();
                    // The last argument names the trigger object passed as
                    // objectsToDisableOnFinished for that challenge.
                    StartAdventureToChallenge("Adventure01_Cave_Top", "Challenge03_Adventure01_2Slimes", null, "Adventure01_Cave_Top/Slime Trigger");
                    tb.Use(); 
                }
                break;
            case "Ext_First_Door":
                {
                    AdventureCameraMove("Page12_AdventureMid");                
                }
                break;
            case "Ext_First_Slimes":
                {
                    StartAdventureToChallenge("Adventure01_Ext_First", "Adventure01_Ext_First_Challenge", null, "Adventure01_Ext_First/Slime Trigger");
                }
                break;
            case "Ext_First_Ladder":
                {
                    // The ladder works once the slime trigger is no longer found (destroyed or
                    // inactive, since Find skips inactive objects) or its TriggerBase is disabled;
                    // TriggerCheating bypasses both checks. While the fight is still pending, the
                    // click does nothing.
                    if (GameObject.Find("Adventure01_Ext_First/Slime Trigger") == null || TriggerCheating)
                    {
                        AdventureCameraMove("Page12_Adventure_Computer_Second");
                    }
                    else
                    {
                        TriggerBase ext_first_slimes = GameObject.Find("Adventure01_Ext_First/Slime Trigger").GetComponent<TriggerBase>();
                        if (ext_first_slimes != null && !ext_first_slimes.Enabled)
                        {
                            AdventureCameraMove("Page12_Adventure_Computer_Second");
                        }
                    }
                }
                break;
            case "Ext_Second_Chest":
                {
                    if (GameObject.Find("Adventure01_Ext_Second/Slime Trigger") == null || TriggerCheating)
                    {
                        tb.gameObject.SendMessage("Open", SendMessageOptions.DontRequireReceiver);
                        // Opens both chest objects and gives one potion, behind the same gate as
                        // the ladder above but keyed on the second area's slime trigger.
                        GameObject.Find("/Adventure01_Ext_Second_Challenge/TechChest").SendMessage("Open", SendMessageOptions.DontRequireReceiver);
                        StartCoroutine(GiveItem(1.0f, new HealingPotion()));
                        tb.Use();
                    }
                    else
                    {
                        TriggerBase ext_second_slimes = GameObject.Find("Adventure01_Ext_Second/Slime Trigger").GetComponent<TriggerBase>();
                        if (ext_second_slimes != null && !ext_second_slimes.Enabled)
                        {
                            tb.gameObject.SendMessage("Open", SendMessageOptions.DontRequireReceiver);
                            GameObject.Find("/Adventure01_Ext_Second_Challenge/TechChest").SendMessage("Open", SendMessageOptions.DontRequireReceiver);
                            StartCoroutine(GiveItem(1.0f, new HealingPotion()));
                            tb.Use();
                        }
                    }
                }
                break;
            case "Ext_Computer":
                MetricData.AdventureModeComputer.Send();
                InstancedMonoBehaviour<DialogSystem>.Instance.StartDialogTree(Dialogs.ComputerDialog);
                break;
            case "Ext_Second_LadderDown":
                AdventureCameraMove("Page12_Adventure_Computer_First");
                break;
            case "Ext_Second_LadderUp":
                AdventureCameraMove("Page12_Adventure_Computer_Third");
                break;
            case "Ext_Second_Slimes":
                {
                    StartAdventureToChallenge("Adventure01_Ext_Second", "Adventure01_Ext_Second_Challenge", null, "Adventure01_Ext_Second/Slime Trigger");
                }
                break;
            case "Ext_Third_LadderDown":
                AdventureCameraMove("Page12_Adventure_Computer_Second");
                break;
            case "Ext_Third_LadderUp":
                AdventureCameraMove("Page12_Adventure_Computer_Boss");
                break;
            case "Ext_Third_Lizards":
                StartAdventureToChallenge("Adventure01_Ext_Third", "Adventure01_Ext_Third_Challenge", null, "Adventure01_Ext_Third/Lizard Trigger");
                break;
            case "Ext_Boss_Ladder":
                {
                    AdventureCameraMove("Page12_Adventure_Computer_Third");
                }
                break;
            case "Ext_Boss_Slimes":
                {
                    // The callback opens the boss doorway and sets HasKilledBoss for any outcome
                    // it receives, after which Ext_Boss_Door leads on.
                    StartAdventureToChallenge("Adventure01_Ext_Boss", "Adventure01_Ext_Boss_Challenge", (challenge, outcome) => {
                        GameObject.Find("/Adventure01_Ext_Boss/Doorway").SendMessage("Open", SendMessageOptions.DontRequireReceiver);
                        HasKilledBoss = true;
                    },"Adventure01_Ext_Boss/Slime Trigger");
                }
                break;
            case "Ext_Boss_Door":
                {
                    if (HasKilledBoss || TriggerCheating)
                    {
                        // Sends the finish metric before moving to Page13.
                        MetricData.FinishedGame.Send();
                        AdventureCameraMove("Page13");
                    }
                }
                break;
            case "Door01":
                {
                    // The first use with the key, or with TriggerCheating, opens the three
                    // doorways, marks the keypad used and returns, so the camera only moves on a
                    // later click.
                    if (InstancedMonoBehaviour<PlayerInventory>.Instance.HasQuestItem("Key") || TriggerCheating)
                    {
                        if(KeypadUsed == false)
                        {
                            UseTutorialAttack = false;
                            GameObject.Find("/Adventure01_Cave_Mid/TechDoorway").SendMessage("Open", SendMessageOptions.DontRequireReceiver);
                            GameObject.Find("/Adventure01_Ext_First/Doorway").SendMessage("Open", SendMessageOptions.DontRequireReceiver);
                            GameObject.Find("/Adventure01_Ext_First_Challenge/Doorway").SendMessage("Open", SendMessageOptions.DontRequireReceiver);
                            KeypadUsed = true;
                            return;
                        }
                    }

                    // Without the key, DialogSystem's lock state for Door01Locked picks between
                    // the first locked dialog and the repeat one.
                    if (KeypadUsed)
                    {
                        AdventureCameraMove("Page12_Adventure_Computer_First");
                    }
                    else if (InstancedMonoBehaviour<PlayerInventory>.Instance.HasQuestItem("Key"))
                    {
                        InstancedMonoBehaviour<DialogSystem>.Instance.StartDialogTree(Dialogs.Door01WithKey);
                    }
                    else if (InstancedMonoBehaviour<DialogSystem>.Instance.IsDialogLocked("Door01Locked"))
                    {
                        InstancedMonoBehaviour<DialogSystem>.Instance.StartDialogTree("Door01LockedAgain");
                    }
                    else
                    {
                        InstancedMonoBehaviour<DialogSystem>.Instance.StartDialogTree("Door01Locked");
                    }
                }
                break;
            case "Door01_Keypad":
                {
                    // Opens the same doorways as Door01 but neither clears UseTutorialAttack nor
                    // returns. Without the key and with no cheat, the keypad dialog plays instead.
                    if (InstancedMonoBehaviour<PlayerInventory>.Instance.HasQuestItem("Key") || TriggerCheating)
                    {
                        if (KeypadUsed == false)
                        {
                            GameObject.Find("/Adventure01_Cave_Mid/TechDoorway").SendMessage("Open", SendMessageOptions.DontRequireReceiver);
                            GameObject.Find("/Adventure01_Ext_First/Doorway").SendMessage("Open", SendMessageOptions.DontRequireReceiver);
                            GameObject.Find("/Adventure01_Ext_First_Challenge/Doorway").SendMessage("Open", SendMessageOptions.DontRequireReceiver);
                            KeypadUsed = true;
                        }
                    }
                    else
                    {
                        InstancedMonoBehaviour<DialogSystem>.Instance.StartDialogTree("KeypadLockedNoKey");
                    }
                }
                break;
            case "Adventure01_Crystals":
                {
                    MetricData.AdventureModeCrystals.Send();
                    InstancedMonoBehaviour<DialogSystem>.Instance.StartDialogTree("Debug");
                    tb.Use();
                }
                break;
		}
	}

    /// <summary>
    /// Each adventure-mode move pairs the camera move with one of two slide sounds, picked at
    /// random by the UI manager.
    /// </summary>
    void AdventureCameraMove(string point)
    {
        InstancedMonoBehaviour<NewComicInputHandler>.Instance.MoveToPoint(point);
        InstancedMonoBehaviour<SoundManager>.Instance.GetManager("UI").PlayRandomClip(new string[] { "adv_mode_panel_slide_forward", "adv_mode_panel_slide_back" });
    }

    /// <summary>
    /// Waits 9 seconds, calls FadeIn on FinPanel with 1.0, waits another 0.75 seconds and then
    /// starts fading in FinText.
    /// </summary>
    IEnumerator StartFadeout()
    {
        yield return new WaitForSeconds(9.0f);
        FinPanel.FadeIn(null, 1.0f);
        yield return new WaitForSeconds(0.75f);

        StartCoroutine(FadeInLabel(FinText));
    }

    /// <summary>
    /// Adds Time.deltaTime to alpha each frame, so a label starting at 0 reaches full opacity in
    /// about one second (roughly 30 frames at 30 fps). Alpha is then clamped to 1 and the loop
    /// ends. A label already at 1 is clamped after the first increment, without waiting a frame.
    /// </summary>
    IEnumerator FadeInLabel(UILabel label)
    {
        while(true)
        {
            label.alpha += Time.deltaTime;
            if(label.alpha >= 1.0f)
            {
                label.alpha = 1.0f;
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Looks up both objects by name and logs and returns if either is missing. It also returns
    /// when the challenge has already started, so repeated clicks on a fight trigger do not start
    /// it twice.
    /// </summary>
    void StartAdventureToChallenge(string adventureName, string challengeName, ChallengeFinishedDelegate onFinished = null, params string[] objectsToDisableOnFinished)
    {
        Adventure adventure = Adventure.GetAdventureByName(adventureName);
        Challenge challenge = Challenge.GetChallengeByName(challengeName);

        if (adventure == null || challenge == null )
        {
            Debug.Log(adventure + " " + challenge);
            return;
        }

        if (challenge.IsStarted)
            return;

        LevelScript.StartAdventureToChallenge(adventure, challenge, onFinished, objectsToDisableOnFinished);
    }

    /// <summary>
    /// Adds one item after delay seconds; the calling case has already called tb.Use by then.
    /// </summary>
    IEnumerator GiveItem(float delay, Item item)
    {
        yield return new WaitForSeconds(delay);
        InstancedMonoBehaviour<PlayerInventory>.Instance.AddItem(item, 1);
    }

    /// <summary>
    /// Ignored while the speech-bubble lock is on. Hides both choice buttons so only one choice is
    /// made, records it in metrics and PickedFight, and unlocks movement only when the Fight Panel
    /// fade completes.
    /// </summary>
    void Page8_Fight()
    {
        if (InstancedMonoBehaviour<NewComicInputHandler>.Instance.SpeechBubbleLock)
            return;

		MetricData.InitialSlimeChoice.Send(true);
		PickedFight = true;
        GameObject fightButton = GameObject.Find("Page_08/Question/Question Panel/FightButton");
        fightButton.SetActive(false);
        GameObject avoidButton = GameObject.Find("Page_08/Question/Question Panel/AvoidButton");
        avoidButton.SetActive(false);

        GameObject fightPanel = GameObject.Find("Page_08/Question/Fight Panel");
        fightPanel.FadeIn(() =>
            {
                InstancedMonoBehaviour<NewComicInputHandler>.Instance.UnlockMovement();
            }, 1.0f);

        FightBubble.GetComponent<SpeechBubbleScript>().Display();
    }

    /// <summary>
    /// Mirrors Page8_Fight for the avoid choice: metric false, PickedFight false, then Avoid Panel
    /// and AvoidBubble.
    /// </summary>
    void Page8_Avoid()
    {
        if (InstancedMonoBehaviour<NewComicInputHandler>.Instance.SpeechBubbleLock)
            return;

		MetricData.InitialSlimeChoice.Send(false);
		PickedFight = false;
        GameObject fightButton = GameObject.Find("Page_08/Question/Question Panel/FightButton");
        fightButton.SetActive(false);
        GameObject avoidButton = GameObject.Find("Page_08/Question/Question Panel/AvoidButton");
        avoidButton.SetActive(false);
        GameObject avoidPanel = GameObject.Find("Page_08/Question/Avoid Panel");
        avoidPanel.FadeIn(() =>
        {
            InstancedMonoBehaviour<NewComicInputHandler>.Instance.UnlockMovement();
        }, 1.0f);

        AvoidBubble.GetComponent<SpeechBubbleScript>().Display();
    }

    /// <summary>
    /// Each group is filled only when its strength label is assigned; the speed, intelligence and
    /// hitpoints labels of that group are then used without a null check. The label shows
    /// MaxHitpoints, not current hitpoints.
    /// </summary>
    void UpdateComicTaltarenStats()
    {
        if (ComicStarsStrength != null)
        {
            PlayerCharacter pc = InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren");

            ComicStarsStrength.SetValue(pc.CombatChallengeData.Strength);
            ComicStarsSpeed.SetValue(pc.CombatChallengeData.Speed);
            ComicStarsIntelligence.SetValue(pc.CombatChallengeData.Intellect);
            HitpointsLabel.text = pc.MaxHitpoints.ToString();
        }

        if (ComicStarsStrengthTlob != null)
        {
            PlayerCharacter pc = InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Tlob");

            ComicStarsStrengthTlob.SetValue(pc.CombatChallengeData.Strength);
            ComicStarsSpeedTlob.SetValue(pc.CombatChallengeData.Speed);
            ComicStarsIntelligenceTlob.SetValue(pc.CombatChallengeData.Intellect);
            HitpointsLabelTlob.text = pc.MaxHitpoints.ToString();
        }
    }

    /// <summary>
    /// Fades in the Attack outcome panel and unlocks movement when the fade completes, unless the
    /// speech-bubble lock is on.
    /// </summary>
    public void Panel37_Attack(GameObject from)
    {
        if(InstancedMonoBehaviour<NewComicInputHandler>.Instance.SpeechBubbleLock)
            return;

        GameObject attackPanel = GameObject.Find("Comic/Pages_Part2/Panel_37_CHOICE/Question Outcomes/Attack");
        attackPanel.FadeIn(() =>
        {
            InstancedMonoBehaviour<NewComicInputHandler>.Instance.UnlockMovement();
        }, 1.0f);
    }

    /// <summary>
    /// Same as Panel37_Attack, but for the Protect outcome panel.
    /// </summary>
    public void Panel37_Protect(GameObject from)
    {
        if(InstancedMonoBehaviour<NewComicInputHandler>.Instance.SpeechBubbleLock)
            return;

        GameObject protectPanel = GameObject.Find("Comic/Pages_Part2/Panel_37_CHOICE/Question Outcomes/Protect");
        protectPanel.FadeIn(() =>
        {
            InstancedMonoBehaviour<NewComicInputHandler>.Instance.UnlockMovement();
        }, 1.0f);
    }

    /// <summary>
    /// Saves both characters' level data and marks level 1 complete before P31Prefs.synchronize and
    /// the scene load, since LoadLevel replaces this scene.
    /// </summary>
    void SaveReturnToChapterSelection()
    {
        PlayerCharacter character = InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren");
        character.SaveLevelData();

        character = InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Tlob");
        character.SaveLevelData();

        LevelScript.SetLevelCompleted(1);

        P31Prefs.synchronize();

        Application.LoadLevel("mgIpadPlayable_ChapterSelection");
    }

    /// <summary>
    /// Reacts only to SpeechBubble21: its whole collection is displayed and finished at once, and
    /// FightAvoidBlackPanel fades out.
    /// </summary>
    public override void SpeechFinished(SpeechBubbleScript speechBubbleScript)
    {
        if (speechBubbleScript.name == "SpeechBubble21")
        {
            speechBubbleScript.Collection.DisplayAndFinishAll();
            FightAvoidBlackPanel.FadeOut(null, 1f);

            Debug.Log("LOL");
        }
    }

    /// <summary>
    /// For either of the two recognized msg values, opens a fixed page in a new browser window
    /// through ExternalEval; any other msg does nothing.
    /// </summary>
    void ExternalURL(string msg)
    {
        if (msg == "Twitter")
        {
            Application.ExternalEval("window.open('http://twitter.com/examplecomic','_blank')");
        }
        else if (msg == "Facebook")
        {
            Application.ExternalEval("window.open('http://www.facebook.com/examplecomic','_blank')");
        }
    }
}
