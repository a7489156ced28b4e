/*
 * Gives this GUI display its own Reveal, separate from the base one.
 */
using UnityEngine;

public class ChallengeScript_FirstAdventureGUIDisplay : ChallengeScriptGUIDisplay 
{
	void Reveal()
	{
	}
}
