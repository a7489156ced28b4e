/*
 * When the challenge starts it pauses the combat challenge, and unless CustomReveal is set, it
 * calls Reveal after Delay seconds.
 */
using UnityEngine;

public class ChallengeScriptGUIDisplay : ChallengeScript
{
	public bool DisplayAttack;
	
	public bool DisplayItems;

	public bool DisplaySpells;

	public bool DisplaySpirit;

	public float Delay = 1.5f;

	public bool ShowTaltarenHealth;

	public bool ShowTlobHealth;

	public bool CustomReveal;

	public override void ChallengeStarted (bool isRestart)
	{
		GetChallenge<CombatChallenge>().Pause();

		if (!CustomReveal)
		{
			// A Delay of zero or less reveals at once, without scheduling.
			if (Delay > 0)
			{
				LAHelpers.ExecuteIn(Delay, Reveal);
			}
			else
			{
				Reveal();
			}
		}
	}

	void Reveal()
	{
	}
}
