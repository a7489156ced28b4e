/*
 * Combat AI subclass whose DoTurn throws rather than using the base no-op.
 */
using UnityEngine;

public class DefensiveAI : CombatChallengeAI {
    public override void DoTurn() {
        throw new System.Exception("DO NOT USE");
    }
}
