/*
 * Combat AI with an editable HealPercentage field; its DoTurn throws when called.
 */
using UnityEngine;

public class TlobAI : CombatChallengeAI {
    public float HealPercentage = 0.6f;

    public override void DoTurn() {
        throw new System.Exception("DO NOT USE");
    }
}
