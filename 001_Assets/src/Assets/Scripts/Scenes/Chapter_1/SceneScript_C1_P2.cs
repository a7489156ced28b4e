/*
 * Runs a chapter scene that switches between comic panels and adventure mode. Start subscribes to
 * trigger clicks and to waypoint arrival and departure, and each handler acts on the waypoint or
 * trigger name: it changes input locks, starts challenges or fades in outcome panels. The Panel37
 * choices add Pascifist or Warrior points to Taltaren, and later waypoints compare those points to
 * pick the shield or sword outcome, abilities and summon. The exit route depends on the fuse box
 * puzzle's Completed flag, and the left start door follows a string state. Input locks on
 * ComicInputHandler are state shared by all of these branches.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class SceneScript_C1_P2 : LevelScript
{
	#region Variables

	/// <summary>
	/// While false, HandleEventClick ignores every trigger. It is cleared once the exit door sends
	/// the camera to Waypoint_40.
	/// </summary>
	public bool InputEnabled = true;
	/// <summary>
	/// Set true only by Panel37_Protect.
	/// </summary>
	public bool ProtectedTlob;
	public GameObject ExitDoor;
	public SpeechBubbleScript OnHisWaySpeechBubble;
	public FuseboxPuzzle FuseBoxPuzzle;
	/// <summary>
	/// Takes "Closed", "Blocked" or "Open". A click on the closed door opens it and sets Blocked, a
	/// winning lizard outcome sets Open, and only Open lets a click move the camera.
	/// </summary>
	public string AdventureStartLeftDoorState = "Closed";
	/// <summary>
	/// HandleExitComputer turns on emission for each beam once the fuse box puzzle is completed.
	/// </summary>
	public ParticleSystem[] AdventureExitDoorBeams;
	public AdventureEntityPather AdventureStartLizard;

	#endregion

	#region DialogTrees

	/// <summary>
	/// Passed with ComputerDialogSecondUse to StartDialogTree when the exit computer is used before
	/// the fuse box puzzle is completed.
	/// </summary>
	public static DialogTree ComputerDialog = new DialogTree("C1P2Computer",
	                                                         new DialogActionText(DialogIcons.EMPTY,
	                                                                              "[FF0000]System Locked!",
	                                                                              IconPos.LEFT, 0.03f),
	                                                         new DialogActionText(DialogIcons.TALTAREN_DETERMINED_ANGRY,
	                                                                              "It wont open the door!!",
	                                                                              IconPos.LEFT, 0.03f),
	                                                         new DialogActionText(DialogIcons.TLOB_SAD,
	                                                                              "W-what? We need to get out of\nhere",
	                                                                              IconPos.RIGHT, 0.03f),
	                                                         new DialogActionText(DialogIcons.TALTAREN_DETERMINED_POSITIVE,
	                                                                              "You're right! we need to find a\nway to enable the computer!",
	                                                                              IconPos.LEFT, 0.03f));


	public static DialogTree ComputerDialogSecondUse = new DialogTree(string.Empty,
	                                                                  new DialogActionText(DialogIcons.EMPTY,
	                                                                                       "[FF0000]System Locked!",
	                                                                                       IconPos.LEFT, 0.03f));

	#endregion

	/// <summary>
	/// Locks ADVENTURE input so the scene opens in comic mode, then subscribes the handlers and
	/// pushes inventory to the GUI before loading level data.
	/// </summary>
	void Start()
	{
		System.GC.Collect();
		InstancedMonoBehaviour<ComicInputHandler>.Instance.Lock(ComicInputHandler.LockType.ADVENTURE);
		InstancedMonoBehaviour<TopMenuHandler>.Instance.ShowHideTopMenu(true);
		EventMessageSystem.MessageEventEventTriggerClicked.RegisterHandler(HandleEventClick);
		InstancedMonoBehaviour<ComicInputHandler>.Instance.MovingFromWaypoint += Instance_MovingFromWaypoint;
		InstancedMonoBehaviour<ComicInputHandler>.Instance.ArrivedAtWaypoint += Instance_ArrivedAtWaypoint;
		InstancedMonoBehaviour<PlayerInventory>.Instance.SendInventoryDataToGUI();
		LoadLevelData();
	}

	void SaveAndExit()
	{
		SaveReturnToChapterSelection(1, 0);
	}

	void Instance_ArrivedAtWaypoint(ComicWaypoint wp)
	{
		// Cases match the waypoint GameObject's name, so renaming a waypoint in the scene stops
		// its case from running.
		switch (wp.name)
		{
			case "Waypoint_39_AdventureStart":
				var doorOne =
					GameObject.Find("/Adventure_Part2/Adventure01_Lab_End/TechDoorway_Exit").GetComponent<TechDoorOpenable>();
				doorOne.PlayAnimationOn.Play(doorOne.AnimationToPlay);
				// Normalized time 0.25 with speed 0 parks the exit door animation a quarter of the
				// way through and holds it there.
				doorOne.PlayAnimationOn[doorOne.AnimationToPlay].normalizedTime = 0.25f;
				doorOne.PlayAnimationOn[doorOne.AnimationToPlay].normalizedSpeed = 0;
				break;

			case "Waypoint_40":
				InstancedMonoBehaviour<ComicInputHandler>.Instance.Lock(ComicInputHandler.LockType.ADVENTURE_MOVEMENT);
				InstancedMonoBehaviour<ComicInputHandler>.Instance.Lock(ComicInputHandler.LockType.ADVENTURE);
				// Both adventure locks are set at once, and 0.1 s later COMIC_MOVEMENT is
				// released, which hands control back to comic navigation.
				LAHelpers.ExecuteIn(0.1f, () => InstancedMonoBehaviour<ComicInputHandler>.Instance.Unlock(ComicInputHandler.LockType.COMIC_MOVEMENT));
				break;

			case "Waypoint_67":
				// True only when Pascifist points are strictly greater. A tie such as 1 and 1
				// counts as Warrior and shows the sword outcome, the same rule used at Waypoint_65
				// and Waypoint_67_2.
				var pascifist =
					InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren").GetTraitPoints(Trait.TraitType.Pascifist) >
					InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren").GetTraitPoints(Trait.TraitType.Warrior);

				if (pascifist)
				{
					GameObject.Find("/Comic/Pages_Part2/Panel_67_2_OUTCOME/Outcomes/Outcome_shield").FadeIn();
				}
				else
				{
					GameObject.Find("/Comic/Pages_Part2/Panel_67_2_OUTCOME/Outcomes/Outcome_Sword").FadeIn();
				}
				break;
		}
	}

	void Instance_MovingFromWaypoint(ComicWaypoint wp)
	{
		switch (wp.name)
		{
			case "Waypoint_36":
				// Comic movement stays locked from here until a Panel37 choice unlocks it.
				InstancedMonoBehaviour<ComicInputHandler>.Instance.Lock(ComicInputHandler.LockType.COMIC_MOVEMENT);
				break;

			case "Waypoint_37":
				var challenge =
					GameObject.Find("/Challenges_Part2/Challenge_04_BlobHuman").GetComponent<Challenge>();

				// A completed challenge is not started again when the waypoint is passed a second
				// time.
				if (!challenge.HasBeenCompleted)
				{
					challenge.StartChallenge(true);
				}
				break;

			case "Waypoint_38":
				// Leaving Waypoint_38 moves input from comic to adventure mode: adventure is
				// unlocked and comic movement is locked.
				InstancedMonoBehaviour<ComicInputHandler>.Instance.Unlock(ComicInputHandler.LockType.ADVENTURE);
				InstancedMonoBehaviour<ComicInputHandler>.Instance.Lock(ComicInputHandler.LockType.COMIC_MOVEMENT);
				break;

			case "Waypoint_65":
				var pascifist =
					InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren").GetTraitPoints(Trait.TraitType.Pascifist) >
					InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren").GetTraitPoints(Trait.TraitType.Warrior);

				if (pascifist)
				{
					// The bracketed codes are label markup placed around the trait name.
					OnHisWaySpeechBubble.TextLabel.text = "Taltaren is on his way to become a [B66928]Pascifist[FFFFFF]...";
					InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren").AdditionalAbilities.Add("TALTAREN_SUMMON_SHIELD");
					InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren").AdditionalAbilities.Add("TALTAREN_SHIELD_BASH");
					StartCoroutine(DisplayMessageOnClick("Taltaren Learned Summon Shield"));
				}
				else
				{
					OnHisWaySpeechBubble.TextLabel.text = "Taltaren is on his way to become a [B66928]Warrior[FFFFFF]...";
					InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren").AdditionalAbilities.Add("TALTAREN_SUMMON_SWORD");
					InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren").AdditionalAbilities.Add("TALTAREN_SWORD_CLEAVE");
					StartCoroutine(DisplayMessageOnClick("Taltaren Learned Summon Sword"));
				}
				// Shows the bubble at once, after its text has been set in either branch.
				OnHisWaySpeechBubble.DisplayInstant();
				break;

			case "Waypoint_67_2":
				var shadowMinionChallenge6 =
					GameObject.Find("/Challenges_Part2/Challenge_06_ShadowMinions").GetComponent<Challenge>();

				if (!shadowMinionChallenge6.HasBeenCompleted)
				{
					shadowMinionChallenge6.StartChallenge(true);
					// The Challenge_06 object must carry a CombatChallenge, or this cast throws.
					var combatChallenge = (CombatChallenge) shadowMinionChallenge6;

					if (
						InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren").GetTraitPoints(Trait.TraitType.Pascifist) >
						InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren").GetTraitPoints(Trait.TraitType.Warrior))
					{
						// Summons the weapon that matches the abilities granted at Waypoint_65,
						// using the same strict comparison, right after the challenge starts.
						combatChallenge.ExecuteNonCombatAbility("TALTAREN_SUMMON_SHIELD", combatChallenge.GetEntity("Taltaren"));
					}
					else
					{
						combatChallenge.ExecuteNonCombatAbility("TALTAREN_SUMMON_SWORD", combatChallenge.GetEntity("Taltaren"));
					}
				}
				break;

			case "Waypoint_74":
				var shadowBossChallenge7 =
					GameObject.Find("/Challenges_Part2/Challenge_07_ShadowBoss").GetComponent<Challenge>();

				if (!shadowBossChallenge7.HasBeenCompleted)
				{
					shadowBossChallenge7.StartChallenge(true);
				}
				break;
		}
	}

	void HandleEventClick(TriggerBase tb)
	{
        
		if (!InputEnabled)
		{
			return;
		}

		switch (tb.TriggerName)
		{
			case "AdventureDoor_Exit":
		
				// Either the completed puzzle or the base class's TriggerCheating opens the exit.
				// InputEnabled is cleared before the camera moves, so later clicks are ignored.
				if (this.FuseBoxPuzzle.Completed || TriggerCheating )
				{
						Debug.Log("dsadasdsa");
						InputEnabled = false;
						AdventureCameraMove("Waypoint_40");
				}
				break;

			case "Adventure_Start_Door_Left":
				switch (AdventureStartLeftDoorState)
				{
					case "Closed":
						var door = tb.gameObject.GetComponent<TechDoorOpenable>();
						door.Open();
						// The state becomes Blocked at once, so clicks during the 0.2 s before the
						// lizard starts pathing do nothing.
						AdventureStartLeftDoorState = "Blocked";
						LAHelpers.ExecuteIn(0.2f, AdventureStartLizard.StartPathing);
						break;

					// Blocked is left only through AdventureStartLizedFinished.
					case "Blocked":
						break;

					case "Open":
						AdventureCameraMove("Waypoint_39_TopLeft");
						break;
				}
				
				break;

			case "ExitComputer":
				HandleExitComputer();
				break;
		}
	}

	void HandleExitComputer()
	{
		if (this.FuseBoxPuzzle.Completed)
		{
			var exitDoor = GameObject.Find("/Adventure_Part2/Adventure01_Lab_End/TechDoorway_Exit");
			// SendMessage calls Open on whichever component of the exit doorway defines it.
			exitDoor.SendMessage("Open");

			// The beams are read from the scene's SceneScript_C1_P2 instance found by type rather
			// than from this object's own field.
			var beams = LAHelpers.FindObjectOfType<SceneScript_C1_P2>().AdventureExitDoorBeams;
			foreach (var beam in beams)
			{
				Debug.Log(beam);
				beam.enableEmission = true;
			}
		}
		else
		{
			InstancedMonoBehaviour<DialogSystem>.Instance.StartDialogTree(ComputerDialog, ComputerDialogSecondUse);
		}
	}

	/// <summary>
	/// Static so that callers without a reference to this script can move the adventure camera. It
	/// also passes both panel slide clip names to PlayRandomClip.
	/// </summary>
	public static void AdventureCameraMove(string point)
	{
		InstancedMonoBehaviour<ComicInputHandler>.Instance.AdventureMoveToPoint(point);
		InstancedMonoBehaviour<SoundManager>.Instance.GetManager("UI").PlayRandomClip(
			"adv_mode_panel_slide_forward", "adv_mode_panel_slide_back");
	}

	public void Panel37_Attack(GameObject from)
	{
		// Choices are ignored while a COMIC_EVENT lock is held.
		if (InstancedMonoBehaviour<ComicInputHandler>.Instance.IsLocked(ComicInputHandler.LockType.COMIC_EVENT))
		{
			return;
		}

		var panelToShow = GameObject.Find("Comic/Pages_Part2/Panel_37_CHOICE/Question Outcomes/Attack");
		InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren").AddPointToTrait(Trait.TraitType.Warrior, 1);
		InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren").AdditionalAbilities.Add("HIT_WEAKSPOT");
		// Disables the colliders of both choices, so only one of Attack or Protect can ever be
		// picked.
		from.collider.enabled = false;
		GameObject.Find("/Comic/Pages_Part2/Panel_37_CHOICE/Choice_Protect").collider.enabled = false;
		panelToShow.FadeIn();
		// StartCoroutine runs DisplayMessageOnClick up to its first yield right away, so its
		// COMIC_MOVEMENT Lock happens before the Unlock on the next line.
		StartCoroutine(DisplayMessageOnClick("Taltaren Learned Hit Weak Spot"));
		InstancedMonoBehaviour<ComicInputHandler>.Instance.Unlock(ComicInputHandler.LockType.COMIC_MOVEMENT);
	}

	/// <summary>
	/// Locks comic movement and waits 0.5 s. It then checks at each frame end until the left mouse
	/// button is held, plays "get_spell", waits 0.5 s more and unlocks.
	/// </summary>
	IEnumerator DisplayMessageOnClick(string message)
	{
		InstancedMonoBehaviour<ComicInputHandler>.Instance.Lock(ComicInputHandler.LockType.COMIC_MOVEMENT);
		yield return new WaitForSeconds(0.5f);
		while (true)
		{
			yield return new WaitForEndOfFrame();
			if (Input.GetMouseButton(0))
			{
				break;
			}
		}
		InstancedMonoBehaviour<SoundManager>.Instance.GetManager("UI").PlayClip("get_spell");
		yield return new WaitForSeconds(0.5f);
		
		InstancedMonoBehaviour<ComicInputHandler>.Instance.Unlock(ComicInputHandler.LockType.COMIC_MOVEMENT);
	}

	public void Panel37_Protect(GameObject from)
	{
		if (InstancedMonoBehaviour<ComicInputHandler>.Instance.IsLocked(ComicInputHandler.LockType.COMIC_EVENT))
		{
			return;
		}
		// Mirrors Panel37_Attack but adds a Pascifist point and the PROTECT ability, and also sets
		// ProtectedTlob.
		InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren").AddPointToTrait(Trait.TraitType.Pascifist, 1);
		InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren").AdditionalAbilities.Add("PROTECT");
		var panelToShow = GameObject.Find("Comic/Pages_Part2/Panel_37_CHOICE/Question Outcomes/Protect");

		ProtectedTlob = true;

		from.collider.enabled = false;
		GameObject.Find("/Comic/Pages_Part2/Panel_37_CHOICE/Choice_Attack").collider.enabled = false;

		panelToShow.FadeIn();
		StartCoroutine(DisplayMessageOnClick("Taltaren Learned Protect"));

		InstancedMonoBehaviour<ComicInputHandler>.Instance.Unlock(ComicInputHandler.LockType.COMIC_MOVEMENT);
	}

	void AdventureStartLizedFinished(ChallengeOutcome outcome)
	{
		// A losing outcome leaves the state at Blocked, so the left start door never leads
		// anywhere.
		if (outcome.WinningOutcome())
		{
			AdventureStartLeftDoorState = "Open";
		}
	}
}
