/*
 * Combat AI subclass whose turn override throws an exception instead of acting.
 */
using UnityEngine;

public class AttackAI : CombatChallengeAI {
    public float ChanceToAttackTlobOutsideOfTutorial = 0.25f;

    public override void DoTurn() {
        throw new System.Exception("DO NOT USE");
    }
}
