/*
 * The first time it runs, the battle blocks input and pauses, then after 1.5 s plays a dialog.
 * When the dialog ends, it restores input, unpauses, sends Reveal and turns the tutorial attack
 * off.
 */
using UnityEngine;


public class ChallengeScript_FirstAdventureBattle : DefaultAdventureChallengeScript 
{
	public static bool Enabled = true;

	public override void ChallengeStarted(bool isRestart)
	{
		base.ChallengeStarted(isRestart);

		if (Enabled)
		{
			LAHelpers.ExecuteIn(0.1f, delegate 
			                    {
				Challenge.InputEnabled = false;
			});

			GetChallenge<CombatChallenge>().Pause();

			LAHelpers.ExecuteIn(1.5f, delegate
			                    {
				InstancedMonoBehaviour<DialogSystem>.Instance.StartDialogTree(Dialogs.Igor_SpellIntroduction, delegate
				{
					Challenge.InputEnabled = true;
					GetChallenge<CombatChallenge>().Unpause();

					// This flag is static, so every later start, including restarts, takes the
					// else branch.
					Enabled = false;

					// SendMessage calls Reveal on the components of this object, and
					// DontRequireReceiver avoids an error when none has it.
					gameObject.SendMessage("Reveal", SendMessageOptions.DontRequireReceiver);

					LevelScript.GetScript<SceneScript_C1_P1>().TutorialAttackActive = false;
				});
			});
		}
		else
		{
			Debug.Log("Sending reveal message");
			LAHelpers.ExecuteIn(0.1f, delegate {
				gameObject.SendMessage("Reveal", SendMessageOptions.DontRequireReceiver);
			});
		}
	}
}
