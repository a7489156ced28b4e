/*
 * Context for using an item: target count, targeting type and completion all come from the
 * assigned Item, so Item must be set before any of these is read. Using an item does not take the
 * caster's turn.
 */
using UnityEngine;

public class ItemAbilityContext: AbilityContext
{
    public Item Item;
    public int ItemIndex;
    public bool WasUsed = true;
    public ItemAbilityContext(string spellId, CombatChallengeEntity caster) : base(spellId, caster,1)
    {
        UsesTurn = false;
    }

    public ItemAbilityContext(string spellId, UpdatedCombatChallengeEntity caster) : base(spellId, caster, 1)
    {
        UsesTurn = false;
    }

    public override int TargetCount
    {
        get { return Item.TargetCount; }
    }

    public override bool IsFinished
    {
        get { return Item.TargetCount == Targets.Count; }
    }

    public override TargetingType GetTargetingType
    {
        get { return Item.TargetingType; }
    }
}
