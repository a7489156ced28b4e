using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// Wrapper class that all Abilities should inherit from.
/// 
/// An <see cref="Ability"/> is typically a Component that is put on a GameObject
/// by the level designers, constructed (easily editable by designers), and used by
/// the game code to handle the logic that makes the ability function.
/// </summary>
public abstract class Ability : MonoBehaviour {
    #region Inspector
    public string ID;

    public string IconName = "button_round_small";
    public string Description = string.Empty;
    public string SpellName;

	public int spiritCost;
	[EnumFlags]
    public TargetingType TargetingType = TargetingType.FRIENDLY | TargetingType.ENEMY | TargetingType.ALIVE;

    public int TargetCount = 1;
    public bool UsesTurn = true;

    /// <summary>
    /// An identifier that refers to a localized name, or names, to present
    /// to the player. An empty string signifies no localization.
    /// </summary>
    public string LocalizationIdentifier;

	public AbilityGroup Group;
    #endregion

    /// <summary>
    /// The name that should be displayed in the game in player-facing UI.
    /// If the <see cref="LocalizationIdentifier"/> is empty, this will return
    /// <see cref="SpellName"/>.
    /// </summary>
    /// <returns>The name that should be displayed in the game in player-facing UI</returns>
    public string LocalizedName {
        get { return this.LocalizationIdentifier != string.Empty ? LocalizationData.GetIndexData(this.LocalizationIdentifier, 0) : this.SpellName; }
    }

    /// <summary>
    /// The name display in the player's action wheel
    /// </summary>
    public string LocalizedActionWheelName {
        get { return this.LocalizationIdentifier != string.Empty ? LocalizationData.GetIndexData(this.LocalizationIdentifier, 0) + ": " + LocalizationData.GetIndexData(this.LocalizationIdentifier,1) : this.SpellName + ": " + this.Description; }
    }

    /// <summary>
    /// Gets the AbilityContext for use against a target.
    /// </summary>
    /// <see cref="AbilityContext"/>
    /// <param name="caster">The caster.</param>
    /// <returns></returns>
    public virtual AbilityContext GetContext(CombatChallengeEntity caster) {
        return new AbilityContext(this.ID, caster, this.TargetCount) {
            UsesTurn = this.UsesTurn,
            TargetValidator = ValidateTarget,
        };
    }

    public virtual AbilityContext GetContext(UpdatedCombatChallengeEntity caster) {
        return new AbilityContext(this.ID, caster, this.TargetCount) {
            UsesTurn = this.UsesTurn,
            NewTargetValidator = NewValidateTarget,
        };
    }

    /// <summary>
    /// Called to deterime whether this ability should be displayed to the user.
    /// </summary>
    /// <param name="caster">The caster.</param>
    /// <returns></returns>
    public virtual bool IsAvailable(CombatChallengeEntity caster) {
        return true;
    }

    public virtual bool NewIsAvailable(UpdatedCombatChallengeEntity caster) {
        return true;
    }

    /// <summary>
    /// Called to determine whether the ability can be cast by an AI bot
    /// </summary>
    /// <param name="caster"></param>
    /// <returns>bool</returns>
    public virtual bool CanAICast(UpdatedCombatChallengeEntity caster) {
        return true;
    }

    /// <summary>
    /// Called by the ability/targetSelection system to determine what targets are valid
    /// for the particular <see cref="Ability"/>
    /// </summary>
    /// <param name="context">The context.</param>
    /// <param name="target">The target.</param>
    /// <returns></returns>
    public virtual bool ValidateTarget(AbilityContext context, CombatChallengeEntity target) {
        if (false == target.IsAlive && false == this.TargetingType.Contains(TargetingType.DEAD))
            return false;

        if (target.IsAlive && false == this.TargetingType.Contains(TargetingType.ALIVE))
            return false;

        if (context.Caster == target && false == this.TargetingType.Contains(TargetingType.SELF))
            return false;

        if (context.Caster.IsFriendly(target) && false == this.TargetingType.Contains(TargetingType.FRIENDLY))
            return false;

        if (false == context.Caster.IsFriendly(target) && false == this.TargetingType.Contains(TargetingType.ENEMY))
            return false;

        return true;
    }

    public virtual bool NewValidateTarget(AbilityContext context, UpdatedCombatChallengeEntity target) {
        if (false == target.Alive && false == context.GetTargetingType.Contains(TargetingType.DEAD))
            return false;

        if (target.Alive && false == context.GetTargetingType.Contains(TargetingType.ALIVE))
            return false;

        if (context.NewCaster == target && false == context.GetTargetingType.Contains(TargetingType.SELF))
            return false;

        if (context.NewCaster.IsFriendly(target) && false == context.GetTargetingType.Contains(TargetingType.FRIENDLY))
            return false;

        if (false == context.NewCaster.IsFriendly(target) && false == context.GetTargetingType.Contains(TargetingType.ENEMY))
            return false;

        return true;
    }

    private System.Action<AbilityContext> onFinished;

    /// <summary>
    /// Cast the specified Ability. This makes the specified <see cref="Ability"/> cast.
    /// </summary>
    /// <param name="context">The context for the cast being performed.</param>
    /// <param name="onFinished">The method to call once the <see cref="Ability"/> has been successfully cast.</param>
    public void Cast(AbilityContext context, System.Action<AbilityContext> onFinished) {
        this.onFinished = onFinished;
        StartCoroutine(this.CastChain(context));
    }

    /// <summary>
    /// Runs the context's finish callbacks in reverse order, then the callback given to <see cref="Cast"/>.
    /// </summary>
    /// <param name="context">The context.</param>
    protected void Finish(AbilityContext context) {
        for (int i = context.OnFinished.Count - 1; i >= 0; --i) {
            context.OnFinished[i]();
        }

        if (this.onFinished != null) {
            this.onFinished(context);
        }
    }

    protected abstract IEnumerator CastChain(AbilityContext context);
}
