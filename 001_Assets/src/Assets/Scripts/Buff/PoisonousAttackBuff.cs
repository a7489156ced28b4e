/*
 * Poison on its owner that deals 10 normal damage at each of the owner's turn starts, for three
 * turns, with a localized "Poison" label in red.
 */
using UnityEngine;

/// <summary>
///     Poison buff from Tlob's attack
/// </summary>
public class PoisonousAttackBuff : BaseBuff {

    /// <summary>
    ///     Buff icon
    /// </summary>
    public override string IconName { get { return "icon_buff_poison"; } }

    /// <summary>
    ///     Buff duration
    /// </summary>
    public override int Duration { get { return 3; } }

    public override string Name
    {
        get
        {
            return "Poisoned";
        }
    }

    public override void OwnerStartOfTurn()
    {
        // The base call counts the turn and may remove the buff first, but damage still follows,
        // so the expiring third turn also hits.
        base.OwnerStartOfTurn();
        UpdatedCombatChallenge challenge = AppliedTo.Challenge;
        string text = "(" +  LocalizationData.GetData("Poison") + ")";
        Color c = NGUIMath.HexToColor(0xCC0000FF);
        challenge.HandleDamage(AppliedBy, AppliedTo, 10, false, DamageType.NORMAL, string.Empty, text, c);
    }
}
