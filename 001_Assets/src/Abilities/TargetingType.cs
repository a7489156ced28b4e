/// <summary>
/// Powers-of-two flags combined with OR, e.g. ENEMY | ALIVE = 6.
/// </summary>
[System.Flags]
public enum TargetingType
{
    FRIENDLY = 1,
    ENEMY = 2,
    ALIVE = 4,
    DEAD = 8,
    SELF = 16,
}
