/// <summary>
/// Names three kinds of damage, NORMAL, MAGIC and LIGHT, valued 0 to 2.
/// </summary>
public enum DamageType
{
    NORMAL,
    MAGIC,
    LIGHT,
}
