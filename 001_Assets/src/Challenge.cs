/*
 * Runs the lifecycle of a challenge. StartChallenge, either at once or after a loading animation,
 * notifies ChallengeObserver and runs the subclass start hook. It then gathers and starts every
 * ChallengeScript on the object, enables the camera and raises OnStarted. EndChallenge applies win
 * or loss effects first, then notifies the scripts, the OnFinished listeners and the observer.
 * When an UpdatedCombatChallenge is lost, it shows the lose overlay and wires the retry button to
 * restart the challenge instantly as a restart.
 */
using UnityEngine;
using System.Collections.Generic;

public class Challenge : MonoBehaviour {
	public event ChallengeFinishedDelegate OnFinished;
	public event ChallengeDelegate OnStarted;

	public bool CanFlee;
	[HideInInspector]
	public bool HasBeenCompleted;
	[HideInInspector]
	public bool IsStarted;
	
	[HideInInspector]
	public Adventure StartedFromAdventure;
	[HideInInspector]
	public ChallengeGUI Gui;

	public int ExperienceReward = 15;
	public Camera Camera;
	public Camera ViewportCamera;

	[HideInInspector]
	public bool InputEnabled = true;

	public bool CanDoInput {
		get {
			// Input is refused while a tutorial box is on screen, even when InputEnabled is true.
			return this.InputEnabled && !TutorialBox.Instance.Displaying;
		}
	}

	void InvokeOnFinished(ChallengeOutcome outcome) {
		if (this.OnFinished != null) {
			this.OnFinished(this, outcome);
		}
	}

	void InvokeOnStarted() {
		if (this.OnStarted != null) {
			this.OnStarted(this);
		}
	}

	void Start() {
		this.Gui = FindObjectOfType(typeof(ChallengeGUI)) as ChallengeGUI;
		
		// Disable camera by default
		this.SetCameraEnabled(false);
	}

	[HideInInspector]
	public List<ChallengeScript> ChallengeScripts;

	public void StartChallenge(bool instant, System.Action<Challenge> midLoadingScreenCallback = null, bool isRestart = false) {
        if (GameMenu.Instance) {
            GameMenu.Instance.ChallengeHide();
        }

		if (PlayerInventory.Instance) {
            PlayerInventory.Instance.ResetEquippedItems();
        }

        if (false == instant) {
			// On the loading path IsStarted is set before the 2-second wait, so the challenge
			// reads as started while still loading.
			IsStarted = true;
			StartCoroutine(this.LoadingChallenge(midLoadingScreenCallback, isRestart));
		} else {
			// The observer hears of the start, with beforeInitialization true, before
			// InternalStartChallenge and before any script setup.
			ChallengeObserver.Instance.OnStarted(this, true);
			
			IsStarted = true;
			
			this.InternalStartChallenge(isRestart);
			
			// Grab all of the scripts that are on us and initialize it with this instance
			this.ChallengeScripts.Clear();
			// The list is cleared first so a restart does not add the same scripts twice; every
			// script is initialized before any of them receives ChallengeStarted.
			foreach (ChallengeScript script in this.GetComponents<ChallengeScript>()) {
				script.Initialize(this);
				this.ChallengeScripts.Add(script);
			}
			
			this.ChallengeScripts.ForEach(delegate(ChallengeScript x) {
				x.ChallengeStarted(isRestart);
			});
			
			IsStarted = true;
			
			// Enable camera
			this.SetCameraEnabled(true);
			
			this.InvokeOnStarted();
		}
	}

	System.Collections.IEnumerator LoadingChallenge(System.Action<Challenge> midLoadingScreenCallback, bool isRestart) {
		ComicCamera.Instance.CombatChallengeLoadingScreen.animation.Play("ChallengeAnimation");

		// The wait lets the loading animation play before any setup runs.
		yield return new WaitForSeconds(2f);

		ChallengeObserver.Instance.OnStarted(this, true);

		this.InternalStartChallenge(isRestart);
		
		// Grab all of the scripts that are on us and initialize it with this instance
		this.ChallengeScripts.Clear();
		foreach (ChallengeScript cs in this.GetComponents<ChallengeScript>()) {
			cs.Initialize(this);
			ChallengeScripts.Add(cs);
		}
		
		this.ChallengeScripts.ForEach(delegate(ChallengeScript x) {
			x.ChallengeStarted(isRestart);
		});
		
		IsStarted = true;
		this.SetCameraEnabled(true);
		this.InvokeOnStarted();

		// Only the non-instant path calls this callback, and only after setup and OnStarted have
		// run.
		if (midLoadingScreenCallback != null) {
			midLoadingScreenCallback(this);
		}
	}

	protected virtual void InternalStartChallenge(bool isRestart) {

	}

	public virtual void EndChallenge(ChallengeOutcome outcome) {
		if (outcome != ChallengeOutcome.PLAYER_LOSS) {
			HasBeenCompleted = true;
			PlayerInventory.Instance.RemovedUsedEquippedItems();
		} else {
			// A loss locks all input; replayPressed unlocks it when the player retries.
			ComicInputHandler.Instance.Lock(ComicInputHandler.LockType.ALL);

			var combatChallenge = this as UpdatedCombatChallenge;
			if (combatChallenge != null) {
				if (combatChallenge.CombatChallengeType == UpdatedCombatChallenge.ECombatChallengeType.ADVENTURE) {
					LevelScript.Instance.AdventureCombatLoseOverlay.transform.position = ComicCamera.Instance.transform.position;
					TweenAlpha.Begin(GameObject.Find("Retry Button"), 1f, 1f);
					LevelScript.Instance.ReplayButtonPressed = this.replayPressed;
					// Alpha is reset to zero so FadeIn starts from fully transparent.
					LevelScript.Instance.AdventureCombatLoseOverlay.renderer.material.color = new Color(1, 1, 1, 0);
					LevelScript.Instance.AdventureCombatLoseOverlay.FadeIn(() => { }, 1f);
				} else {
					var p = this.Camera.GetComponent<CameraLock>().TopLeftLock;
					// Outside adventure combat the overlay is placed relative to the camera lock's
					// top-left point: a lock at (0, 0, 0) puts it at (5, -2.5, 0).
					LevelScript.Instance.AdventureCombatLoseOverlay.transform.position = p.transform.position + new Vector3(5, -2.5f, 0);
					TweenAlpha.Begin(GameObject.Find("Retry Button"), 1f, 1f);
					LevelScript.Instance.ReplayButtonPressed = this.replayPressed;
					LevelScript.Instance.AdventureCombatLoseOverlay.renderer.material.color = new Color(1, 1, 1, 0);
					LevelScript.Instance.AdventureCombatLoseOverlay.FadeIn(() => { }, 1f);
				}
			}
		}

		// IsStarted is cleared before any listener runs, so each of them sees the challenge as
		// stopped.
		IsStarted = false;

		this.ChallengeScripts.ForEach(delegate(ChallengeScript x) {
			x.ChallengeFinished(outcome);
		});

		this.InvokeOnFinished(outcome);

		ChallengeObserver.Instance.OnEnded(this, outcome);

        if (GameMenu.Instance) {
            GameMenu.Instance.ChallengeShow();
        }
	}

	private void replayPressed() {
		// Restarts instantly with isRestart true, skipping the loading animation, so scripts
		// receive ChallengeStarted(true).
		this.StartChallenge(true, null, true);
		LevelScript.Instance.ReplayButtonPressed = null;
		TweenAlpha.Begin(GameObject.Find("Retry Button"), .1f, 0f);
		ComicInputHandler.Instance.Unlock(ComicInputHandler.LockType.ALL);

		LevelScript.Instance.AdventureCombatLoseOverlay.FadeOut(null, 1f);
	}

	/// <summary>
	/// Gets the Adventure Challenge in the scene (if one exists).
	/// </summary>
	public static Challenge GetChallengeByName(string name) {
		Challenge foundChallenge = null;
		var go = GameObject.Find(name);
		// Null is returned when no object has that name or the object carries no Challenge
		// component.
		if (go != null) {
			foundChallenge = go.GetComponent<Challenge>();
		}
		
		return foundChallenge;
	}

	public NewTapCircle CreateAttackTapCircle(CombatChallengeEntity target, float critChance, string id, TapCircleTapped onTap, int soundNum = 1, float speed = 1f) {
		Vector3 point = this.ViewportCamera.WorldToViewportPoint(target.transform.position);
		// Viewport coordinates from 0 to 1 are rescaled to -1 to 1 around the screen centre: x
		// 0.75 becomes 0.5 and x 0 becomes -1.
		point.x = (point.x - 0.5f) * 2f;
		point.y = (point.y - 0.5f) * 2f;
		point.z = 0;

		float missChance = 0.1f;
		float hitChance = 1f - critChance - missChance;

		float neutralChance = hitChance * 0.65f;
		float strongChance = hitChance * 0.35f;

		return this.GetComponentInChildren<TapCircleCreator>().StartNewTapFeature(1f, point, id, onTap, soundNum, speed);
	}

	public NewTapCircle CreateAttackTapCircle(UpdatedCombatChallengeEntity target, float critChance, string id, TapCircleTapped onTap, int soundNum = 1, float speed = 1) {
		return null;
	}

	/// <summary>
	/// Attempts to flee combat
	/// </summary>
	public virtual void TryFlee() {

	}

	public T GetGUI<T>() where T : ChallengeGUI {
		// Returns null when Gui is not of type T.
		return this.Gui as T;
	}

	public void SetCameraEnabled(bool b) {
		this.Camera.enabled = b;
	}
}
