/*
 * Runs one Unity scene. On start it loads saved data and shows one of two end-panel sets, chosen
 * by UsedReleaseValve. After that it answers trigger, dialog and custom-code event callbacks by
 * switching scene objects, playing animations and sounds, and adding abilities to the character
 * "Taltaren". UsedReleaseValve is written by the two valve dialog callbacks, and UpdateEndPanels
 * reads it each time. LearnedSword is set in DisplayLearnedSkillPanel and read in
 * LearnSwordShield, so the panel event has to run first. At the end of each part it saves level
 * data, records the chapter stage and loads another scene.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class SceneScript_C1_P2Updated : LevelScript
{
	#region Variables

	public List<GameObject> SwitchBoxCylinders;
	public List<GameObject> ExplodeObjects, NotExplodeObjects;
	public ComicWaypoint TestWaypoint;

	/// <summary>
	/// Saved-data flag that is true once the valve has been turned and false if the player left it.
	/// UpdateEndPanels shows the end objects that match it.
	/// </summary>
	[SavedDataAttribute("c1p2_usedvalve", typeof(bool), false, true, true)]
	public bool UsedReleaseValve;

	public GameObject SoundsPreRelease;
	public GameObject SoundsPostRelease;

	public GameObject PanelReleasedPressure;
	public GameObject PanelLeftPressure;
	public GameObject ParticleFlow4;
	public GameObject ParticleFlow5;

	public Animation ReleaseValve;
	public TriggerBase ReleaseValveTrigger;
	public Animation Heart;
	public Animation Crusher;
	public Animation ElevatorGenerator;

	public Animation ElevatorDoor;
	public List<GameObject> GameObjectsToDisableOnSwitchUsed;
	public List<GameObject> GameObjectsToEnableOnSwitchUsed;

	public TriggerBase Breaker;
	public GameObject ProtectPanel;
	public GameObject Choices;
	public GameObject AttackPanel;

	public GameObject LastAdventureModePanelFadeIn;
	public ComicWaypoint LastAdventurePointMoveTo;
	public GameObject AdventureModeParent;

	/// <summary>
	/// Starts false and is only set by DisplayLearnedSkillPanel, so if LearnSwordShield runs before
	/// that panel event it takes the shield branch.
	/// </summary>
	public bool LearnedSword;

	public GameObject LearnedSwordPanel;
	public GameObject LearnedShieldPanel;

	public GameObject ShadowMinionOutcomeSword;
	public GameObject ShadowMinionOutcomeShield;

	public UpdatedCombatChallenge ShadowMinionChallenge;

	public UIMenuStarLabel SwordShieldTopStars;
	public UIMenuStarLabel SwordShieldBottomStars;
	public UILabel SwordShieldTopStarsLabel;
	public UILabel SwordShieldNameLabel;

	#endregion

	#region Functions

	void Start()
	{
		Debug.Log("Started scene " + Application.loadedLevelName);

		// Auto data is loaded only outside the editor, and always before the level data.
		if (!Application.isEditor)
		{
			LoadAutoData();
		}

		LoadLevelData();

		// Runs after loading, so the restored UsedReleaseValve decides which panel set is visible.
		UpdateEndPanels();
	}

	/// <summary>
	/// The two lists are shown in opposite states: true shows NotExplodeObjects and hides
	/// ExplodeObjects, and false does the reverse.
	/// </summary>
	void UpdateEndPanels()
	{
		foreach (var obj in NotExplodeObjects)
		{
			obj.SetActive(UsedReleaseValve);
		}

		foreach (var obj in ExplodeObjects)
		{
			obj.SetActive(!UsedReleaseValve);
		}

	}

	public override void Update()
	{
		base.Update();

		// Test shortcut: pressing 7 while TriggerCheating is on moves the input handler straight
		// to TestWaypoint.
		if (TriggerCheating && Input.GetKeyDown(KeyCode.Alpha7))
		{
			InstancedMonoBehaviour<ComicInputHandler>.Instance.CurrentWaypoint = TestWaypoint;
		}
	}

	void ReleaseValveTurned(DialogSystem b)
	{
		// SwitchBoxCylinders needs at least three entries. The Y scales 0.45, 0.48 and 0 show the
		// lowered levels after release, while SwitchTurnedOff sets 1, 1 and 0.
		SwitchBoxCylinders[0].transform.localScale = new Vector3(1, 0.45f, 1);
		SwitchBoxCylinders[1].transform.localScale = new Vector3(1, 0.48f, 1);
		SwitchBoxCylinders[2].transform.localScale = new Vector3(1, 0.0f, 1);

		PanelLeftPressure.SetActive(false);
		PanelReleasedPressure.SetActive(true);
		ParticleFlow4.SetActive(false);
		ParticleFlow5.SetActive(true);
		ReleaseValve.Play("Open");
		// Turns the valve trigger off so the release cannot run a second time.
		ReleaseValveTrigger.Enabled = false;
		SoundsPostRelease.SetActive(true);
		SoundsPreRelease.SetActive(false);
		// Plays at half the normal effect volume.
		SoundManager.PlaySound("UI", "Rotating_Valve_00", SoundManager.EFFECT_SOUND * 0.5f);

		UsedReleaseValve = true;

		UpdateEndPanels();
	}

	/// <summary>
	/// Changes only the pressure panels and the flag. Particles, sounds and the valve animation
	/// stay as they are.
	/// </summary>
	void ReleaseValveLeft(DialogSystem b)
	{
		PanelLeftPressure.SetActive(true);
		PanelReleasedPressure.SetActive(false);
		UsedReleaseValve = false;

		UpdateEndPanels();
	}

	/// <summary>
	/// Stopping Heart first ends whatever clip it is playing before the looping overworked clip
	/// starts. The object lists may contain null entries, and those are skipped.
	/// </summary>
	public void SwitchTurnedOff(GenericTriggerAction a)
	{
		Heart.Stop();
		Heart.Play("Overworked (loop)");
		Crusher.Play("OverWorked");
		ElevatorGenerator.Play("Overworked");

		SwitchBoxCylinders[0].transform.localScale = new Vector3(1, 1, 1);
		SwitchBoxCylinders[1].transform.localScale = new Vector3(1, 1, 1);
		SwitchBoxCylinders[2].transform.localScale = new Vector3(1, 0.0f, 1);

		foreach (var gameObject in GameObjectsToEnableOnSwitchUsed)
		{
			if (gameObject != null)
				gameObject.SetActive(true);
		}

		foreach (var gameObject in GameObjectsToDisableOnSwitchUsed)
		{
			if (gameObject != null)
				gameObject.SetActive(false);
		}
	}

	void ElevatorButtonAfter(GenericTriggerAction a)
	{
	}

	public void WentThroughGrate(GenericTriggerAction a)
	{
		// The breaker trigger can be used only after the player has gone through the grate.
		Breaker.Enabled = true;
	}

	/// <summary>
	/// Protect and Attack are two branches of one choice. Hiding Choices stops the second option
	/// from being picked as well, and each branch adds a different ability to Taltaren.
	/// </summary>
	public void Protect()
	{
		ProtectPanel.FadeIn();
		Choices.SetActive(false);
		InstancedMonoBehaviour<ComicInputHandler>.Instance.Unlock(ComicInputHandler.LockType.COMIC_MOVEMENT_ALLOW_EVENTS);
		InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren").AdditionalAbilities.Add("PROTECT");

		InstancedMonoBehaviour<InfoBox>.Instance.AddLocalizedMessageToQueue("SkillLearn_Protect");
	}

	public void Attack()
	{
		AttackPanel.FadeIn();
		Choices.SetActive(false);
		InstancedMonoBehaviour<ComicInputHandler>.Instance.Unlock(ComicInputHandler.LockType.COMIC_MOVEMENT_ALLOW_EVENTS);
		InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren").AdditionalAbilities.Add("HIT_WEAKSPOT");

		InstancedMonoBehaviour<InfoBox>.Instance.AddLocalizedMessageToQueue("SkillLearn_HitWeakspot");
	}

	/// <summary>
	/// Locks adventure input, frees comic movement, and sends the next comic click to
	/// lastAdventureMover instead of the usual handler.
	/// </summary>
	void CrateMoveClick(GenericTriggerAction b)
	{
		LastAdventureModePanelFadeIn.FadeIn();
		InstancedMonoBehaviour<ComicInputHandler>.Instance.Lock(ComicInputHandler.LockType.ADVENTURE);
		InstancedMonoBehaviour<ComicInputHandler>.Instance.Unlock(ComicInputHandler.LockType.COMIC_MOVEMENT);
		InstancedMonoBehaviour<ComicInputHandler>.Instance.OverwriteComicClick(lastAdventureMover);
	}

	/// <summary>
	/// Waits one frame after the click is taken over, then moves to LastAdventurePointMoveTo and
	/// releases the adventure lock set in CrateMoveClick.
	/// </summary>
	IEnumerator lastAdventureMover()
	{
		yield return null;

		InstancedMonoBehaviour<ComicInputHandler>.Instance.AdventureMoveToPoint(LastAdventurePointMoveTo);
		InstancedMonoBehaviour<ComicInputHandler>.Instance.Unlock(ComicInputHandler.LockType.ADVENTURE);
	}

	void MoveAdventureMode(CustomCodeEvent e)
	{
		// Moves the adventure-mode parent 204.7 units down in local space. Finish lets the event
		// sequence go on.
		AdventureModeParent.transform.localPosition = new Vector3(0, -204.7f, 0);
		e.Finish();
	}

	void LearnSwordShield(CustomCodeEvent e)
	{
		if (LearnedSword)
		{
			LearnSword();
		}
		else
		{
			LearnShield();
		}
		e.Finish();
	}

	void DisplayLearnedSkillPanel(CustomCodeEvent e)
	{
		// The shield path needs Pascifist points to be strictly higher, so a tie goes to the
		// sword. For example, 3 Pascifist against 3 Warrior gives false, so LearnedSword is true.
		var pascifist =
			InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren").GetTraitPoints(Trait.TraitType.Pascifist) >
			InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren").GetTraitPoints(Trait.TraitType.Warrior);
		LearnedSword = !pascifist;

		if (LearnedSword)
		{
			SwordShieldNameLabel.text = LocalizationData.GetIndexData("Skill_LightSword", 0);
			SwordShieldTopStars.BaseValue = PlayerCharacter.Taltaren.CombatChallengeData.Strength;
			// The star labels show the change: with Strength 20 the top goes from 20 to 30, and
			// with Speed 20 the bottom goes from 20 to 15.
			SwordShieldTopStars.NewValue = PlayerCharacter.Taltaren.CombatChallengeData.Strength + 10;
			SwordShieldBottomStars.BaseValue = PlayerCharacter.Taltaren.CombatChallengeData.Speed;
			SwordShieldBottomStars.NewValue = PlayerCharacter.Taltaren.CombatChallengeData.Speed - 5; // Sword speed
			SwordShieldTopStarsLabel.text = LocalizationData.GetData("Strength");

			LearnedSwordPanel.SetActive(true);
		}
		else
		{
			SwordShieldNameLabel.text = LocalizationData.GetIndexData("Skill_LightShield", 0);
			SwordShieldTopStarsLabel.text = LocalizationData.GetData("Armor");
			// The shield path uses the same offsets on Defense: +10 armor and the same −5 speed.
			SwordShieldTopStars.BaseValue = PlayerCharacter.Taltaren.CombatChallengeData.Defense;
			SwordShieldTopStars.NewValue = PlayerCharacter.Taltaren.CombatChallengeData.Defense + 10; // Shield armor
			SwordShieldBottomStars.BaseValue = PlayerCharacter.Taltaren.CombatChallengeData.Speed;
			SwordShieldBottomStars.NewValue = PlayerCharacter.Taltaren.CombatChallengeData.Speed - 5; // Shield speed

			LearnedShieldPanel.SetActive(true);
		}
		e.Finish();
	}

	 void LearnSword()
	{
		// Points the shadow minion challenge's win panel at the sword version of the outcome.
		ShadowMinionChallenge.OutcomePanelHandler.OutcomeWin = ShadowMinionOutcomeSword;
		InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren").AdditionalAbilities.Add("TALTAREN_SUMMON_SWORD");
		InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren").AdditionalAbilities.Add("TALTAREN_SWORD_CLEAVE");
		InstancedMonoBehaviour<InfoBox>.Instance.AddLocalizedMessageToQueue("SkillLearn_SummonSword");
	}

	void LearnShield()
	{
		InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren").AdditionalAbilities.Add("TALTAREN_SUMMON_SHIELD");
		InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren").AdditionalAbilities.Add("TALTAREN_SHIELD_BASH");
		ShadowMinionChallenge.OutcomePanelHandler.OutcomeWin = ShadowMinionOutcomeShield;
		InstancedMonoBehaviour<InfoBox>.Instance.AddLocalizedMessageToQueue("SkillLearn_SummonShield");
	}

	void HandleShadowBossOutcome(OutcomePanelHandler handler)
	{
		// A player who learned the shield sees the flee panel instead of the win panel.
		if (InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren").AdditionalAbilities.Contains("TALTAREN_SUMMON_SHIELD"))
		{
			handler.OutcomeFlee.FadeIn();
		}
		else
		{
			handler.OutcomeWin.FadeIn();
		}
	}

	void BlobManOutcome(OutcomePanelHandler handler)
	{
		// On a flee, the comic event object is looked up by name and created before the handler
		// processes the outcome.
		if (handler.Outcome == ChallengeOutcome.PLAYER_FLEE)
		{
			GameObject.Find("BlobManFleeComicEvent").GetComponent<ComicPanelEventCollection>().Create();
		}

		handler.HandleOutcome(handler.Outcome, false);
	}

	/// <summary>
	/// Saves, hides the menu buttons and records stage 3 for chapter one before the scene load
	/// begins.
	/// </summary>
	void LoadPart2_2()
	{
		System.GC.Collect();
		this.SaveLevelData();
		InstancedMonoBehaviour<GameMenu>.Instance.ButtonsDisplayed = false;
		P31Prefs.setInt("STAGE_" + ChapterSelectionMenuHandler.Chapters.ONE, 3);
		this.StartCoroutine(LoadPart2Actually());
	}

	IEnumerator LoadPart2Actually()
	{
		Debug.Log("STarting to load part 2");
		// The load waits until the end of the frame.
		yield return new WaitForEndOfFrame();
		Debug.Log("Loading...");
		Application.LoadLevel("TestSceneToLoadBetween2-1And2-2");
	}

	/// <summary>
	/// Records stage 4 and the completed chapter, then loads the chapter selection scene at once,
	/// without waiting a frame.
	/// </summary>
	public void Part2_2Completed()
	{
		InstancedMonoBehaviour<GameMenu>.Instance.ButtonsDisplayed = false;
		System.GC.Collect();
		this.SaveLevelData();
		P31Prefs.setInt("STAGE_" + ChapterSelectionMenuHandler.Chapters.ONE, 4);
		P31Prefs.setInt("CompletedChapter", 1);
		Application.LoadLevel("mgIpadPlayable_ChapterSelection");
	}

	void LeaveThroughGrate(DialogSystem t)
	{
		Debug.Log("leave through grate dialog");
		// Moves to the same point that the crate path in lastAdventureMover uses.
		InstancedMonoBehaviour<ComicInputHandler>.Instance.AdventureMoveToPoint(LastAdventurePointMoveTo);
	}

	#endregion
}
