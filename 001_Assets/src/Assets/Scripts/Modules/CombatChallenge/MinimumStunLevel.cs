/// <summary>
/// The tap result needed to stun an attacker (see EnemyAttackAbility.WasStunned).
/// </summary>
public enum MinimumStunLevel
{
    ANY,
    MID_OR_CRIT,
    CRIT,
    IMPOSSIBLE,
}
