/*
 * Customizes the Chapter 1 part 2 challenge around Taltaren's traits. On a restart, after the base
 * setup, it replays Taltaren's shield or sword summon. After the finish screen, it unlocks comic
 * movement when the challenge locked it and fades in an overlay chosen by the same trait
 * comparison; that overlay's completion callback turns off the challenge camera. It also saves the
 * combat stats.
 */
using UnityEngine;

public class ChallengeScript_C1_P2 : DefaultChallengeScript 
{
	public override void ChallengeStarted (bool isRestart)
	{
		base.ChallengeStarted(isRestart);

		if (isRestart)
		{
			var combatChallenge = GetChallenge<CombatChallenge>();
			
			// The shield is used only when Pascifist points strictly exceed Warrior points, so a
			// tie goes to the sword.
			if (InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren").GetTraitPoints(Trait.TraitType.Pascifist) > InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren").GetTraitPoints(Trait.TraitType.Warrior))
			{
				combatChallenge.ExecuteNonCombatAbility("TALTAREN_SUMMON_SHIELD", combatChallenge.GetEntity("Taltaren"));
			}
			else
			{
				combatChallenge.ExecuteNonCombatAbility("TALTAREN_SUMMON_SWORD", combatChallenge.GetEntity("Taltaren"));
			}
		}
	}

	public GameObject WinSwordOverlay;

	public GameObject WinShieldOverlay;

	protected override void PostFinishScreen ()
	{
		switch (outcome)
		{
			case ChallengeOutcome.PLAYER_WIN:
				if (LockComicMovement)
				{
					InstancedMonoBehaviour<ComicInputHandler>.Instance.Unlock(ComicInputHandler.LockType.COMIC_MOVEMENT);
				}

				bool pacifist = InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren").GetTraitPoints(Trait.TraitType.Pascifist) > InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren").GetTraitPoints(Trait.TraitType.Warrior);

				// The same strict comparison as on restart picks the overlay, so the overlay
				// matches the summoned item.
				if (pacifist)
				{
					if (WinShieldOverlay != null)
					{
						// The camera is turned off only once the overlay is fully opaque; at speed
						// 1, a fade from alpha 0 takes about one second.
						WinShieldOverlay.FadeIn(delegate()
						{
							Challenge.SetCameraEnabled(false);
						}, 1);
					}
				}
				else
				{
					if (WinSwordOverlay != null)
					{
						WinSwordOverlay.FadeIn(delegate()
						                        {
							Challenge.SetCameraEnabled(false);
						}, 1);
					}
				}


				// Stats are saved right away, while the fade coroutine is still running.
				GetChallenge<CombatChallenge>().SaveCharacterStats();
				break;
			case ChallengeOutcome.PLAYER_FLEE:
				Debug.LogError("THIS SHOULD NOT HAPPEN!");
				if (LockComicMovement)
				{
					InstancedMonoBehaviour<ComicInputHandler>.Instance.Unlock(ComicInputHandler.LockType.COMIC_MOVEMENT);
				}

				if (FleeOverlay != null)
				{
					// Without a dedicated flee overlay, the win overlay is used instead.
					FleeOverlay.FadeIn(delegate() 
					                   {
						Challenge.SetCameraEnabled(false);
					}, 1);
				}
				else
				{
					WinOverlay.FadeIn(delegate() 
					                  {
						Challenge.SetCameraEnabled(false);
					}, 1);
				}

				GetChallenge<CombatChallenge>().SaveCharacterStats();
				Debug.Log("PLAYER FLEE");
				break;
			default:
				// Any outcome other than a win or a flee throws.
				throw new System.ArgumentOutOfRangeException("outcome");
		}
	}
}
