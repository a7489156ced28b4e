/*
 * Scales incoming damage of one chosen type by a multiplier and lets every other type through
 * unchanged. The buff is kept when its owner dies, and its duration is read from a public field.
 */
using UnityEngine;

/// <summary>
///     Increases damage taken from one damage type
/// </summary>
public class IncreaseDamageTakenByAttackType : BaseBuff
{
    public DamageType IncreasedType;

    public int TotalDuration = -1;

    public float Modifier = 1;

    /// <summary>
    ///     Buff name
    /// </summary>
    public override string Name
    {
        get
        {
            return "Takes increased damage";
        }
    }

    public override bool RemoveOnDeath
    {
        get
        {
            return false;
        }
    }

    public override int Duration
    {
        get
        {
            return TotalDuration;
        }
    }

    /// <summary>
    ///     Increase damage taken
    /// </summary>
    public override int OwnerAttacked(UpdatedCombatChallengeEntity attackedBy, int amount, DamageType damageType)
    {
        Debug.Log("Increased damge taken buff: " + damageType + " " + amount);
        if (damageType == IncreasedType)
        {
            // Rounds to the nearest integer, and halves go to the even neighbour: amount 10 with
            // Modifier 1.5 gives 15, while 3 gives 4.5 and so 4.
            return Mathf.RoundToInt(amount * Modifier);
        }
        else
        {
            return amount;
        }
    }
}
