/// <summary>
///     Increase Taltaren's strength and defense
/// </summary>
public class TaltarenCheerBuff : BaseBuff
{

    /// <summary>
    ///     Buff icon
    /// </summary>
    public override string IconName { get { return "icon_buff_attack_up"; } }

    /// <summary>
    ///     Buff duration
    /// </summary>
    public override int Duration { get { return 3; } }
    private int duration;
    /// <summary>
    ///     Apply Buff
    /// </summary>
    public override void Applied(UpdatedCombatChallengeEntity to, UpdatedCombatChallengeEntity by)
    {
        base.Applied(to, by);

        to.EntityStats.Strength += 15;
        to.EntityStats.Defense += 8;
    }

    /// <summary>
    ///     Remove Buff
    /// </summary>
    protected override void Removed()
    {
        base.Removed();
        AppliedTo.EntityStats.Strength -= 15;
        AppliedTo.EntityStats.Defense -= 8;

    }
}
