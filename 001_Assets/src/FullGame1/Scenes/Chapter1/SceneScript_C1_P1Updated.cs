/*
 * Runs the scene's comic and combat flow. Awake either stocks and equips the player's inventory
 * and subscribes to four challenge events (when FirstChallenge is assigned), or subscribes only to
 * start and end and loads saved level data. The challenge callbacks lock input, start tutorial
 * entries after delays, and on a non-loss end switch on one of four outcome objects, chosen by the
 * saved fight/avoid choice or by Taltaren's trait balance. The Question handlers close a
 * fight-or-avoid choice panel, play speech bubbles and grant a trait point. The remaining private
 * methods have no callers in this class; they reveal rooms, open doors, teach an ability and load
 * the next scene after saving level data.
 */
using System;
using System.Collections;
using UnityEngine;

public class SceneScript_C1_P1Updated : LevelScript
{
    public GameObject ContinueToNextPartButton;

    /// <summary>
    /// Persisted under "C1P1_PickedFight". Only FirstChallengePickedFight and
    /// FirstChallengePickedAvoid write it, and HandleFirstChallengeOutcome reads it to choose the
    /// outcome index. The Question handlers never set it.
    /// </summary>
    [SavedData("C1P1_PickedFight", typeof(bool), false, true, true)]
    public bool PickedFight;

    /// <summary>
    /// Set on the first PLAYER_LOSS, so the FirstDeath tutorial plays at most once for this
    /// instance. Nothing in this class saves it.
    /// </summary>
    public bool HasDisplayedDeathTutorial;

    public Challenge FirstChallenge;

    public Challenge SecondChallenge;

    public Challenge ThirdChallenge;

    /// <summary>
    /// Makes sure the ADVENTURE intro tutorial is started for only the first adventure challenge
    /// that reports Started.
    /// </summary>
    private bool hasShownFirstAdventureTutorial;

    /// <summary>
    /// QuestionPanel goes with FightCollider, AvoidCollider, FightImage and AvoidImage, and is used
    /// by FadeInQuestion0, QuestionFight0 and QuestionAvoid0. QuestionPanel0 goes with the "0"
    /// colliders and images and is used by the methods without the suffix.
    /// </summary>
    public UIPanel QuestionPanel;

    public UIPanel QuestionPanel0;

    public Collider FightCollider;

    public Collider AvoidCollider;

    public GameObject FightImage;

    public GameObject AvoidImage;

    public Collider FightCollider0;

    public Collider AvoidCollider0;

    public GameObject FightImage0;

    public GameObject AvoidImage0;

    /// <summary>
    /// Index layout: 0 fight and win, 1 avoid and win, 2 fight with another non-loss outcome, 3
    /// avoid with another non-loss outcome. It needs four entries once FirstChallenge ends without
    /// a loss.
    /// </summary>
    public GameObject[] FirstChallengeOutcomes;

    /// <summary>
    /// Index layout: 0 warrior and win, 1 pacifist and win, 2 warrior with another non-loss
    /// outcome, 3 pacifist with another non-loss outcome.
    /// </summary>
    public GameObject[] SecondChallengeOutcomes;

    public Transform QuestionTraitsLock;

    public SpeechBubbleEvent TaltarenAvoidBubble;

    public SpeechBubbleEvent TlobAvoidBubble;

    public SpeechBubbleEvent TaltarenFightBubble;

    /// <summary>
    /// In UpdateComicStats, the Strength label of each character is the only null check, guarding
    /// that character's other two star labels and its hitpoints label.
    /// </summary>
    public UIStarLabel ComicStarsStrength;

    public UIStarLabel ComicStarsSpeed;

    public UIStarLabel ComicStarsIntelligence;

    public UILabel HitpointsLabel;

    public UIStarLabel ComicStarsStrengthTlob;

    public UIStarLabel ComicStarsSpeedTlob;

    public UIStarLabel ComicStarsIntelligenceTlob;

    public UILabel HitpointsLabelTlob;

    public DamageText SlimeComicText;

    public Collider CabinetAdvCol;

    public GameObject CabinetQuad;

    public Collider TopVentRoomCol;

    public GameObject TopVentRoomQuad;

    public Collider BotVentRoomCol;

    public GameObject BotVentRoomQuad;

    public Collider KeyRoomCol;

    public GameObject KeyRoomQuad;

    public TriggerBase SwitchRoomTrigger;

    public GameObject EntranceDoor;

    public GameObject EntranceDoorGreen;

    public GameObject EntranceValve;

    public GameObject EntranceFixedPipe;

    public AudioClip ClipOnLearnCheer;

    public Renderer ChillSlimeFace;

    /// <summary>
    /// An assigned FirstChallenge selects the combat-setup branch; otherwise the scene loads its
    /// saved data.
    /// </summary>
    private void Awake()
    {
        if (this.FirstChallenge != null)
        {
            // Adds four healing and two revive potions. The equip calls below index Items
            // directly, so the inventory must hold at least two entries by then.
            InstancedMonoBehaviour<PlayerInventory>.Instance.AddItem(new HealingPotion(), 4);
            InstancedMonoBehaviour<PlayerInventory>.Instance.AddItem(new RevivePotion(), 2);
            // Items[0] is passed to TryEquipItem twice and Items[1] once.
            InstancedMonoBehaviour<PlayerInventory>.Instance.TryEquipItem(InstancedMonoBehaviour<PlayerInventory>.Instance.Items[0]);
            InstancedMonoBehaviour<PlayerInventory>.Instance.TryEquipItem(InstancedMonoBehaviour<PlayerInventory>.Instance.Items[0]);
            InstancedMonoBehaviour<PlayerInventory>.Instance.TryEquipItem(InstancedMonoBehaviour<PlayerInventory>.Instance.Items[1]);
            this.UpdateComicStats();
            InstancedMonoBehaviour<ChallengeObserver>.Instance.Started += this.Instance_Started;
            InstancedMonoBehaviour<ChallengeObserver>.Instance.Ended += this.Instance_Ended;
            InstancedMonoBehaviour<ChallengeObserver>.Instance.AbilitySelected += this.Instance_AbilitySelected;
            InstancedMonoBehaviour<ChallengeObserver>.Instance.TargetSelectedForAbility += this.Instance_TargetSelected;
        }
        else
        {
            // Only Started and Ended are hooked in this branch, so the DEFEND and target tutorials
            // never run here. Auto data is loaded only outside the editor, and level data is
            // loaded in both cases.
            InstancedMonoBehaviour<ChallengeObserver>.Instance.Started += this.Instance_Started;
            InstancedMonoBehaviour<ChallengeObserver>.Instance.Ended += this.Instance_Ended;
            Debug.Log("Started scene " + Application.loadedLevelName);

            if (!Application.isEditor)
            {
                this.LoadAutoData();
            }

            this.LoadLevelData();
        }
    }

    /// <summary>
    /// On a loss, all comic input stays locked until the FirstDeath tutorial's completion callback
    /// unlocks it. A loss never activates outcome objects. Any other outcome value reaches the
    /// handlers, where everything except PLAYER_WIN picks index 2 or 3.
    /// </summary>
    private void Instance_Ended(Challenge challenge, ChallengeOutcome outcome)
    {
        if (!this.HasDisplayedDeathTutorial && outcome == ChallengeOutcome.PLAYER_LOSS)
        {
            InstancedMonoBehaviour<ComicInputHandler>.Instance.Lock(ComicInputHandler.LockType.ALL);
            InstancedMonoBehaviour<TutorialBox>.Instance.StartTutorialEntry("FirstDeath", delegate
            {
                InstancedMonoBehaviour<ComicInputHandler>.Instance.Unlock(ComicInputHandler.LockType.ALL);
            });
            this.HasDisplayedDeathTutorial = true;
        }

        if (outcome != ChallengeOutcome.PLAYER_LOSS && challenge == this.FirstChallenge)
        {
            this.HandleFirstChallengeOutcome(outcome);
        }

        if (outcome != ChallengeOutcome.PLAYER_LOSS && challenge == this.SecondChallenge)
        {
            this.HandleSecondChallengeOutcome(outcome);
        }
    }

    /// <summary>
    /// Fires for DEFEND in any challenge while FirstChallenge is assigned. If the
    /// FirstChallengeTarget entry plays, execution waits until TutorialFinished clears
    /// WaitExecutingContext. The challenge is assumed to be an UpdatedCombatChallenge.
    /// </summary>
    private void Instance_AbilitySelected(Challenge challenge, AbilityContext context)
    {
        if (context.SpellId == "DEFEND" && this.FirstChallenge != null)
        {
            bool played;
            InstancedMonoBehaviour<TutorialBox>.Instance.StartTutorialEntry("FirstChallengeTarget", out played);

            if (played)
            {
                (challenge as UpdatedCombatChallenge).WaitExecutingContext = true;
            }
        }
    }

    /// <summary>
    /// Uses the same tutorial entry and wait flag as Instance_AbilitySelected, but only for
    /// FirstChallenge.
    /// </summary>
    private void Instance_TargetSelected(Challenge challenge, UpdatedCombatChallengeEntity target)
    {
        if (challenge == this.FirstChallenge)
        {
            bool played;
            InstancedMonoBehaviour<TutorialBox>.Instance.StartTutorialEntry("FirstChallengeTarget", out played);

            if (played)
            {
                (challenge as UpdatedCombatChallenge).WaitExecutingContext = true;
            }
        }
    }

    /// <summary>
    /// Uses Unity's object-to-bool test, so a destroyed or unassigned challenge is skipped. The two
    /// intro ids re-enable the input that Instance_Started turned off, and FirstChallengeTarget
    /// releases the execution wait.
    /// </summary>
    private void TutorialFinished(string id)
    {
        if (id == "FirstChallengeIntro" && this.FirstChallenge)
        {
            this.FirstChallenge.InputEnabled = true;
        }

        if (id == "ThirdChallengeIntro" && this.ThirdChallenge)
        {
            this.ThirdChallenge.InputEnabled = true;
        }

        if (id == "FirstChallengeTarget" && this.FirstChallenge)
        {
            (this.FirstChallenge as UpdatedCombatChallenge).WaitExecutingContext = false;
        }
    }

    private void Instance_Started(Challenge challenge, bool beforeInitialization)
    {
        // Input is turned off now and again 0.2 s later, so it is still off even if it gets
        // switched on within that window. The intro starts at 3 s, and input comes back only when
        // TutorialFinished receives "FirstChallengeIntro".
        if (challenge == this.FirstChallenge && beforeInitialization)
        {
            challenge.InputEnabled = false;
            LAHelpers.ExecuteIn(0.2f, delegate
            {
                challenge.InputEnabled = false;
            });
            LAHelpers.ExecuteIn(3f, delegate
            {
                InstancedMonoBehaviour<TutorialBox>.Instance.StartTutorialEntry("FirstChallengeIntro");
            });
        }

        // Same pattern as the first challenge, with the intro at 1 s and input restored through
        // TutorialFinished for "ThirdChallengeIntro".
        if (challenge == this.ThirdChallenge && beforeInitialization)
        {
            challenge.InputEnabled = false;
            LAHelpers.ExecuteIn(0.2f, delegate
            {
                challenge.InputEnabled = false;
            });
            LAHelpers.ExecuteIn(1f, delegate
            {
                InstancedMonoBehaviour<TutorialBox>.Instance.StartTutorialEntry("ThirdChallengeIntro");
            });
        }

        // Unlike the checks above, this ignores beforeInitialization, so it fires on the first
        // Started call of any adventure challenge. Input is restored by the tutorial's own
        // callback rather than by TutorialFinished.
        if ((challenge as UpdatedCombatChallenge).CombatChallengeType == UpdatedCombatChallenge.ECombatChallengeType.ADVENTURE && !this.hasShownFirstAdventureTutorial)
        {
            this.hasShownFirstAdventureTutorial = true;
            challenge.InputEnabled = false;
            LAHelpers.ExecuteIn(0.2f, delegate
            {
                challenge.InputEnabled = false;
            });
            LAHelpers.ExecuteIn(1f, delegate
            {
                InstancedMonoBehaviour<TutorialBox>.Instance.StartTutorialEntry("FirstAdventureChallengeIntro", delegate
                {
                    challenge.InputEnabled = true;
                });
            });
        }
    }

    /// <summary>
    /// Fades QuestionPanel to full alpha over 1 s but finishes the event at 0.5 s, so the event
    /// sequence continues while the fade is still running.
    /// </summary>
    private void FadeInQuestion0(CustomCodeEvent e)
    {
        TweenAlpha.Begin(this.QuestionPanel.gameObject, 1f, 1f);
        LAHelpers.ExecuteIn(0.5f, e.Finish);
    }

    private void FadeInQuestion(CustomCodeEvent e)
    {
        TweenAlpha.Begin(this.QuestionPanel0.gameObject, 1f, 1f);
        LAHelpers.ExecuteIn(0.5f, e.Finish);
    }

    /// <summary>
    /// Disabling both colliders stops a second choice. Movement is unlocked straight away, unlike
    /// the avoid path, which waits for a click. Taltaren gains one Warrior point, which later
    /// counts in HandleSecondChallengeOutcome.
    /// </summary>
    public void QuestionFight0()
    {
        this.FightCollider.enabled = false;
        this.AvoidCollider.enabled = false;
        this.FightImage.FadeIn(null, 1f);
        TweenAlpha.Begin(this.QuestionPanel.gameObject, 0.5f, 0f);
        this.TaltarenFightBubble.Execute();
        InstancedMonoBehaviour<ComicInputHandler>.Instance.Unlock(ComicInputHandler.LockType.COMIC_MOVEMENT_ALLOW_EVENTS);
        LevelScript.GiveTraitsWithIcon(PlayerCharacter.Taltaren, Trait.TraitType.Warrior, 1, this.QuestionTraitsLock);
    }

    public void QuestionFight()
    {
        this.FightCollider0.enabled = false;
        this.AvoidCollider0.enabled = false;
        this.FightImage0.FadeIn(null, 1f);
        TweenAlpha.Begin(this.QuestionPanel0.gameObject, 0.5f, 0f);
        this.TaltarenFightBubble.Execute();
        InstancedMonoBehaviour<ComicInputHandler>.Instance.Unlock(ComicInputHandler.LockType.COMIC_MOVEMENT_ALLOW_EVENTS);
        LevelScript.GiveTraitsWithIcon(PlayerCharacter.Taltaren, Trait.TraitType.Warrior, 1, this.QuestionTraitsLock);
    }

    /// <summary>
    /// Example: PickedFight false and outcome PLAYER_WIN activates FirstChallengeOutcomes[1].
    /// </summary>
    private void HandleFirstChallengeOutcome(ChallengeOutcome outcome)
    {
        if (this.PickedFight)
        {
            if (outcome == ChallengeOutcome.PLAYER_WIN)
            {
                this.FirstChallengeOutcomes[0].SetActive(true);
            }
            else
            {
                this.FirstChallengeOutcomes[2].SetActive(true);
            }
        }
        else if (outcome == ChallengeOutcome.PLAYER_WIN)
        {
            this.FirstChallengeOutcomes[1].SetActive(true);
        }
        else
        {
            this.FirstChallengeOutcomes[3].SetActive(true);
        }
    }

    private void HandleSecondChallengeOutcome(ChallengeOutcome outcome)
    {
        // A tie counts as warrior. Example: Warrior 1 and Pascifist 1 choose index 0 or 2, while
        // Warrior 0 and Pascifist 1 (after an avoid choice) choose 1 or 3.
        bool isWarrior = InstancedMonoBehaviour<PlayerTeam>.Instance.Taltaren.GetTraitPoints(Trait.TraitType.Warrior) >= InstancedMonoBehaviour<PlayerTeam>.Instance.Taltaren.GetTraitPoints(Trait.TraitType.Pascifist);

        if (isWarrior)
        {
            if (outcome == ChallengeOutcome.PLAYER_WIN)
            {
                this.SecondChallengeOutcomes[0].SetActive(true);
            }
            else
            {
                this.SecondChallengeOutcomes[2].SetActive(true);
            }
        }
        else if (outcome == ChallengeOutcome.PLAYER_WIN)
        {
            this.SecondChallengeOutcomes[1].SetActive(true);
        }
        else
        {
            this.SecondChallengeOutcomes[3].SetActive(true);
        }
    }

    public void FirstChallengePickedFight()
    {
        this.PickedFight = true;
    }

    public void FirstChallengePickedAvoid()
    {
        this.PickedFight = false;
    }

    /// <summary>
    /// Instead of unlocking movement directly, replaces the next comic click with AvoidBubbles,
    /// which plays Tlob's reply and then unlocks. Taltaren gains one Pascifist point.
    /// </summary>
    public void QuestionAvoid0()
    {
        this.FightCollider.enabled = false;
        this.AvoidCollider.enabled = false;
        this.AvoidImage.FadeIn(null, 1f);
        TweenAlpha.Begin(this.QuestionPanel.gameObject, 0.5f, 0f);
        this.TaltarenAvoidBubble.Execute();
        InstancedMonoBehaviour<ComicInputHandler>.Instance.OverwriteComicClick(delegate
        {
            return this.AvoidBubbles();
        });
        LevelScript.GiveTraitsWithIcon(PlayerCharacter.Taltaren, Trait.TraitType.Pascifist, 1, this.QuestionTraitsLock);
    }

    public void QuestionAvoid()
    {
        this.FightCollider0.enabled = false;
        this.AvoidCollider0.enabled = false;
        this.AvoidImage0.FadeIn(null, 1f);
        TweenAlpha.Begin(this.QuestionPanel0.gameObject, 0.5f, 0f);
        this.TaltarenAvoidBubble.Execute();
        InstancedMonoBehaviour<ComicInputHandler>.Instance.OverwriteComicClick(() => this.AvoidBubbles());
        LevelScript.GiveTraitsWithIcon(PlayerCharacter.Taltaren, Trait.TraitType.Pascifist, 1, this.QuestionTraitsLock);
    }

    /// <summary>
    /// Does all its work on the coroutine's first step and then ends at once.
    /// </summary>
    private IEnumerator AvoidBubbles()
    {
        this.TlobAvoidBubble.Execute();
        InstancedMonoBehaviour<ComicInputHandler>.Instance.Unlock(ComicInputHandler.LockType.COMIC_MOVEMENT_ALLOW_EVENTS);
        yield break;
    }

    /// <summary>
    /// Copies Strength, Speed and Intellect into the star labels and shows MaxHitpoints as text,
    /// for each character whose labels are assigned.
    /// </summary>
    public void UpdateComicStats()
    {
        if (this.ComicStarsStrength != null)
        {
            var player = InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren");
            this.ComicStarsStrength.SetValue(player.CombatChallengeData.Strength);
            this.ComicStarsSpeed.SetValue(player.CombatChallengeData.Speed);
            this.ComicStarsIntelligence.SetValue(player.CombatChallengeData.Intellect);
            this.HitpointsLabel.text = player.MaxHitpoints.ToString();
        }

        if (this.ComicStarsStrengthTlob != null)
        {
            var player = InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Tlob");
            this.ComicStarsStrengthTlob.SetValue(player.CombatChallengeData.Strength);
            this.ComicStarsSpeedTlob.SetValue(player.CombatChallengeData.Speed);
            this.ComicStarsIntelligenceTlob.SetValue(player.CombatChallengeData.Intellect);
            this.HitpointsLabelTlob.text = player.MaxHitpoints.ToString();
        }
    }

    /// <summary>
    /// Floats the damage text 2 units up in local space over 1 s and fades it over 2 s. The text is
    /// destroyed at 2.2 s, after the fade ends. Taltaren's current Hitpoints drop by 11.
    /// </summary>
    private void ComicSlimeHit()
    {
        InstancedMonoBehaviour<ComicCamera>.Instance.CameraShake(0.5f, 0.1f);
        this.SlimeComicText.GetComponent<UIPanel>().alpha = 1f;
        iTween.MoveBy(this.SlimeComicText.gameObject, iTween.Hash(new object[]
        {
            "amount",
            Vector3.up * 2f,
            "time",
            1f,
            "islocal",
            true,
            "easetype",
            iTween.EaseType.easeOutExpo
        }));
        TweenAlpha.Begin(this.SlimeComicText.gameObject, 2f, 0f);
        UnityEngine.Object.Destroy(this.SlimeComicText.gameObject, 2.2f);
        InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren").Hitpoints -= 11;
    }

    /// <summary>
    /// After 1.5 s, fades out the covering quad and enables the cabinet collider. The vent-room
    /// methods below do the same after 0.5 s.
    /// </summary>
    private void CabinetOpened()
    {
        LAHelpers.ExecuteIn(this, 1.5f, delegate
        {
            this.CabinetQuad.FadeOut(null, 1f, null);
            this.CabinetAdvCol.enabled = true;
        });
    }

    private void EnteredVentRoom()
    {
        LAHelpers.ExecuteIn(this, 0.5f, delegate
        {
            this.TopVentRoomQuad.FadeOut(null, 1f, null);
            this.TopVentRoomCol.enabled = true;
        });
    }

    private void EnteredBottomVentRoom(TriggerActionSendMessage b)
    {
        LAHelpers.ExecuteIn(this, 0.5f, delegate
        {
            this.BotVentRoomQuad.FadeOut(null, 1f, null);
            this.BotVentRoomCol.enabled = true;
        });
    }

    /// <summary>
    /// Unlike the room methods above, reveals the key room at once with no delay.
    /// </summary>
    private void KeyHoleEntered()
    {
        this.KeyRoomQuad.FadeOut(null, 1f, null);
        this.KeyRoomCol.enabled = true;
    }

    /// <summary>
    /// Checks activeSelf, not hierarchy state. Only when both the fixed pipe and the valve are
    /// active are both doors unlocked before being told to Open, and then the room-switch trigger
    /// fires.
    /// </summary>
    private void CheckEntranceValve()
    {
        if (this.EntranceFixedPipe.activeSelf && this.EntranceValve.activeSelf)
        {
            this.EntranceDoor.GetComponent<TriggerBase>().Lock.Unlocked = true;
            this.EntranceDoor.SendMessage("Open");
            this.EntranceDoorGreen.GetComponent<TriggerBase>().Lock.Unlocked = true;
            this.EntranceDoorGreen.SendMessage("Open");
            this.SwitchRoomTrigger.Trigger();
        }
    }

    /// <summary>
    /// Blanks both speaker icons with the "empty" id and shakes the camera 1 s later.
    /// </summary>
    private void Door01LockedSlamIntoDoor(DialogSystem dialogSystem)
    {
        dialogSystem.SetSpeaker(IconPos.LEFT, "empty");
        dialogSystem.SetSpeaker(IconPos.RIGHT, "empty");
        LAHelpers.ExecuteIn(1f, delegate
        {
            InstancedMonoBehaviour<ComicCamera>.Instance.CameraShake(0.5f, 0.1f);
        });
    }

    /// <summary>
    /// The ability is added at once. The sound and the skill message wait for the next comic click
    /// via LearnCheerChain.
    /// </summary>
    private void LearnCheer()
    {
        InstancedMonoBehaviour<ComicInputHandler>.Instance.OverwriteComicClick(this.LearnCheerChain);
        InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren").AdditionalAbilities.Add("TALTAREN_CHEER");
    }

    private IEnumerator LearnCheerChain()
    {
        SoundManager.PlaySound("UI", this.ClipOnLearnCheer, SoundManager.EFFECT_SOUND);
        InstancedMonoBehaviour<InfoBox>.Instance.AddLocalizedMessageToQueue("SkillLearn_Cheer");
        yield break;
    }

    /// <summary>
    /// Saves level data and records stage 1 before loading "Chapter1Part1_2" after 0.55 s. Unlike
    /// LoadPart2, this also locks comic movement.
    /// </summary>
    private void LoadPart1_1()
    {
        LAHelpers.Print(this, "Loading part 1_1");
        GC.Collect();
        this.SaveLevelData();
        InstancedMonoBehaviour<ComicInputHandler>.Instance.Lock(ComicInputHandler.LockType.COMIC_MOVEMENT);
        InstancedMonoBehaviour<GameMenu>.Instance.ButtonsDisplayed = false;
        // The key joins "STAGE_" with the enum's name.
        P31Prefs.setInt("STAGE_" + ChapterSelectionMenuHandler.Chapters.ONE, 1);
        LAHelpers.ExecuteIn(0.55f, delegate
        {
            Application.LoadLevel("Chapter1Part1_2");
        });
    }

    /// <summary>
    /// Saves level data and records stage 2 before loading "Chapter1Part2" after 0.55 s.
    /// </summary>
    public void LoadPart2()
    {
        GC.Collect();
        this.SaveLevelData();
        InstancedMonoBehaviour<GameMenu>.Instance.ButtonsDisplayed = false;
        P31Prefs.setInt("STAGE_" + ChapterSelectionMenuHandler.Chapters.ONE, 2);
        Debug.Log("Loading part 2");
        LAHelpers.ExecuteIn(0.55f, delegate
        {
            Application.LoadLevel("Chapter1Part2");
        });
    }

    public void UpdateChillSlimeFace()
    {
        // Renderer.materials returns this renderer's own material instances, so the change affects
        // only this face. The u offset of 0.5 shifts the sampled main texture by half its width.
        this.ChillSlimeFace.materials[0].SetTextureOffset("_MainTex", new Vector2(0.5f, 0f));
    }
}
