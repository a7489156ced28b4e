using UnityEngine;

public class DebugAI : CombatChallengeAI {
    // should this AI skip its turn?
    public bool SkipTurn = false;		// Set this in the Inspector

    // The target that we will attack
    public CombatChallengeEntity Target;	// Set this in the Inspector
    public string Ability;					// Set this in the Inspector
    public float ChanceToAttackTlobOutsideOfTutorial = 0.25f;

    public override void DoTurn() {
        throw new System.Exception("DO NOT USE");
    }
}
