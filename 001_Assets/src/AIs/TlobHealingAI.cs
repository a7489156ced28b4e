using UnityEngine;

/// <summary>
/// TlobHealingAI checks to see if Taltaren is at 75% health or more,
/// if so, he ends his turn. Otherwise, he heals Taltaren.
/// </summary>
public class TlobHealingAI : CombatChallengeAI {
    public override void DoTurn() {
        if (this.Challenge.Taltaren.HealthPercent >= 0.75f) {
            this.Challenge.EndTurn(this.Owner);
        } else {
            var healAbility = AbilityData.Instance.GetAbility("TLOB_HEAL");
            var context = healAbility.GetContext(this.Owner);
            context.AddNewTarget(this.Challenge.Taltaren);

            this.Challenge.ExecuteContext(context);
        }
    }
}
