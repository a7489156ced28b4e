/*
 * Holds the state of one ability cast: the spell id, the caster, the targets gathered so far and a
 * free-form Data bag. It keeps two parallel tracks, one for CombatChallengeEntity and one for
 * UpdatedCombatChallengeEntity. Each constructor fills only one caster field, so callers must use
 * the matching Add, Get and IsFinished members for that track. Targets are collected through the
 * validators until their count reaches TargetCount. Execute then looks the ability up by SpellId
 * and hands it this context to cast.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AbilityContext
{
    public UnityEngine.Vector3 OriginPoint;

    /// <summary>
    /// Looked up from the AbilityData registry on every read, so it follows SpellId if SpellId
    /// changes.
    /// </summary>
    public virtual TargetingType GetTargetingType
    {
        get { return InstancedMonoBehaviour<AbilityData>.Instance.GetAbility(SpellId).TargetingType; }
    }

    public UpdatedCombatChallengeEntity NewCaster;

    public CombatChallengeEntity Caster;
    public Func<AbilityContext, CombatChallengeEntity, bool> TargetValidator;
    public Func<AbilityContext, UpdatedCombatChallengeEntity, bool> NewTargetValidator;

    /// <summary>
    /// Whether this SpellCast will take up the Caster's turn.
    /// </summary>
    public bool UsesTurn = true;

    public AbilityContext(string spellId, UpdatedCombatChallengeEntity caster, int targetCount)
    {
        this.SpellId = spellId;
        this.TargetCount = targetCount;
        NewCaster = caster;
    }
    public AbilityContext(string spellId, CombatChallengeEntity caster, int targetCount)
    {
        this.SpellId = spellId;
        this.TargetCount = targetCount;
        Caster = caster;
    }

    public string SpellId { get; set; }
    public virtual int TargetCount { get; set; }

    protected List<CombatChallengeEntity> Targets = new List<CombatChallengeEntity>();
    protected List<UpdatedCombatChallengeEntity> NewTargets = new List<UpdatedCombatChallengeEntity>();

    public Challenge Challenge { get; set; }

    /// <summary>
    /// True once at least TargetCount targets are held, so a TargetCount of 0 counts as finished
    /// before any target is added.
    /// </summary>
    public virtual bool IsFinished
    {
        get { return Targets != null && Targets.Count >= TargetCount; }
    }

    public virtual bool NewIsFinished
    {
        get { return NewTargets != null && NewTargets.Count >= TargetCount; }
    }

    public List<Action> OnFinished = new List<Action>();

    /// <summary>
    /// A target the validator rejects is dropped silently. With no validator, any entity is
    /// accepted, duplicates included.
    /// </summary>
    public void AddTarget(CombatChallengeEntity combatChallengeEntity)
    {
        if (TargetValidator != null)
        {
            if (!TargetValidator(this, combatChallengeEntity))
            {
                return;
            }
        }

        Targets.Add(combatChallengeEntity);
    }

    public void AddNewTarget(UpdatedCombatChallengeEntity combatChallengeEntity)
    {
        if (NewTargetValidator != null)
        {
            if (!NewTargetValidator(this, combatChallengeEntity))
            {
                return;
            }
        }

        NewTargets.Add(combatChallengeEntity);
    }

    public Dictionary<string, object> Data = new Dictionary<string, object>();

    public void Execute(Action<AbilityContext> onFinished)
    {
        var ability = InstancedMonoBehaviour<AbilityData>.Instance.GetAbility(SpellId);
        ability.Cast(this, onFinished);
    }

    /// <summary>
    /// Clamps the index into range: with 3 targets, index 5 returns Targets[2] and -1 returns
    /// Targets[0]. An empty list still throws, because the first branch then reads index -1.
    /// </summary>
    public CombatChallengeEntity GetTarget(int index) {
        if (index >= Targets.Count) {
            return Targets[Targets.Count - 1];
        }
        if (index < 0) {
            return Targets[0];
        }
        return Targets[index];
    }
    public UpdatedCombatChallengeEntity NewGetTarget(int index) {
        if (index >= NewTargets.Count) {
            return NewTargets[NewTargets.Count - 1];
        }
        if (index < 0) {
            return NewTargets[0];
        }
        return NewTargets[index];
    }
    /// <summary>
    /// Returns the live list, so any change the caller makes alters this context.
    /// </summary>
    public List<CombatChallengeEntity> AllTargets() {
        return Targets;
    }
    public List<UpdatedCombatChallengeEntity> NewAllTargets() {
        return NewTargets;
    }
    public void Reset() {
        Targets.Clear();
    }

    public void ReplaceTarget(int index, UpdatedCombatChallengeEntity newTarget) {
        NewTargets[index] = newTarget;
    }
}
