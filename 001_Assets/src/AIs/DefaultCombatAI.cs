/*
 * Picks and runs one action per turn for an AI combatant. DoTurn either draws a weighted skill
 * from SkillData or falls back to the owner's basic attack. It then builds that ability's context,
 * picks one target when the ability needs targets, and hands the context to the challenge to
 * execute. Targeting tries Tlob first when ForceAttackTlob is set, then Taltaren by chance, then a
 * random living ally of Taltaren.
 */
using UnityEngine;
using System.Collections.Generic;

public class DefaultCombatAI : CombatChallengeAI {

    #region Nested type: AISkillData

    [System.Serializable]
    public class AISkillData {
        public string SkillName;
        public float ChanceToUse = 0;
    }

    #endregion

    public List<AISkillData> SkillData;

    [Range(0, 1)]
    public float ChanceToSkipTurn = 0f;

    [Range(0, 1)]
    public float SkillChance = .1f;
    [Range(0, 1)]
    public float ChanceToAttackTaltarenOutsideOfTutorial = .75f;
    public bool ForceAttackTlob;

    void Start() {
        // Cleared at startup, so a value set in the Inspector does not carry into play; only a
        // later assignment turns it on.
        this.ForceAttackTlob = false;
    }

    public override void DoTurn() {
        Ability abilityToUse;
        if (ExtRandom<bool>.Chance(this.SkillChance) && this.SkillData.Count > 0) {
            abilityToUse = this.GetRandomAbility();
            // A drawn skill that CanAICast rejects is replaced by the basic attack rather than
            // redrawn.
            if (!abilityToUse.CanAICast(this.Owner)) {
                Debug.Log("Using default attack because " + abilityToUse.SpellName + " failed canCast");
                abilityToUse = this.Owner.AttackAbility;
            }
        } else {
            abilityToUse = this.Owner.AttackAbility;
        }

        if (abilityToUse != null) {
            var context = abilityToUse.GetContext(this.Owner);
            Debug.Log(context.NewCaster);
            if (context.TargetCount > 0) {
                var target = this.GetValidTarget(this.ChanceToAttackTaltarenOutsideOfTutorial);
                // With no target found, the method returns before ExecuteContext, so nothing is
                // executed for this turn here.
                if (target == null) {
                    return;
                }

                context.AddNewTarget(target);
            }

            this.Challenge.ExecuteContext(context);
        }
    }

    private UpdatedCombatChallengeEntity GetValidTarget(float chanceToAttackTaltarenOutsideOfTutorial) {
        bool mustTargetTaltaren = ExtRandom<bool>.Chance(ChanceToAttackTaltarenOutsideOfTutorial);

        Debug.Log("Must target taltaren: " + mustTargetTaltaren);
        // Tlob is tested for existence before Alive, since a challenge may have no Tlob assigned.
        if (this.ForceAttackTlob && this.Challenge.Tlob && this.Challenge.Tlob.Alive) {
            return this.Challenge.Tlob;
        } else if (mustTargetTaltaren && this.Challenge.Taltaren.Alive) {
            return this.Challenge.Taltaren;
        } else {
            return GetRandomPlayerEntity();
        }
    }

    private Ability GetRandomAbility() {
        int[] weights = new int[SkillData.Count];
        for (int i = 0; i < weights.Length; i++) {
            // Weights are whole percents truncated toward zero: a ChanceToUse of 0.255 gives 25,
            // and anything below 0.01 gives 0.
            weights[i] = (int)(SkillData[i].ChanceToUse * 100);
        }

        var name = ExtRandom<AISkillData>.WeightedChoice(SkillData, weights).SkillName;

        return AbilityData.Instance.GetAbility(name);
    }

    private void HandleTutorial() {
        throw new System.Exception("DO NOT USE");
    }

    private UpdatedCombatChallengeEntity GetRandomPlayerEntity() {
        Debug.Log("Getting random player target");
        var taltaren = this.Challenge.Taltaren;
        var list = this.Challenge.GetAliveAllies(taltaren);

        Debug.Log("Ally count: " + list.Count);
        // An empty list yields null, which DoTurn treats as having no target.
        if (list.Count == 0) {
            return null;
        }

        return ExtRandom<UpdatedCombatChallengeEntity>.Choice(list);
    }
}
