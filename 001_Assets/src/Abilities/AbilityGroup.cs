/// <summary>
/// Ability group tag with two values: no group, or spells.
/// </summary>
public enum AbilityGroup
{
    NONE,
    SPELLS,
}
