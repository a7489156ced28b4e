/*
 * Halves the owner's Defense for three turns and gives back exactly the amount it took when
 * removed.
 */
using UnityEngine;

/// <summary>
///     Decrease Defense
/// </summary>
public class HitWeakspotBuff : BaseBuff {

    /// <summary>
    /// The stored reduction keeps removal exact even if Defense changes while the buff is active.
    /// </summary>
    private int defenseReduction;

    /// <summary>
    ///     Buff icon
    /// </summary>
    public override string IconName { get { return "icon_buff_defense_normal_down"; } }

    /// <summary>
    ///     Buff duration
    /// </summary>
    public override int Duration { get { return 3; } }

    public override string Name
    {
        get
        {
            return "Weak spot found!";
        }
    }

    public override void Applied(UpdatedCombatChallengeEntity to, UpdatedCombatChallengeEntity by)
    {
        base.Applied(to, by);
        int ogDef = to.EntityStats.Defense;
        // Integer division rounds down, so Defense 15 loses 7 and leaves 8, and Removed adds that
        // stored 7 back.
        int defChange = ogDef / 2;
        defenseReduction = defChange;
        to.EntityStats.Defense -= defenseReduction;
    }

    protected override void Removed()
    {
        AppliedTo.EntityStats.Defense += defenseReduction;
    }
}
