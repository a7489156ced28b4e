/*
 * Halves every non-magic hit on its owner for a duration of 3. It also drives a shield particle
 * that fades out when the owner moves to attack and fades back in on return. ShieldParticle must
 * be assigned before any of these hooks run.
 */
using UnityEngine;

/// <summary>
///     Tlob guards from normal attacks
/// </summary>
public class TlobShieldBuff : BaseBuff {

    public GooShieldScript ShieldParticle;

    /// <summary>
    ///     Buff icon
    /// </summary>
    public override string IconName { get { return "icon_buff_defense_normal_up"; } }

    /// <summary>
    ///     Buff duration
    /// </summary>
    public override int Duration { get { return 3; } }

    public override string Name
    {
        get
        {
            return "Shield";
        }
    }

    public override void OwnerMovingToAttack()
    {
        ShieldParticle.FadeOut();
    }

    public override void OwnerReturnedFromAttack()
    {
        ShieldParticle.FadeIn();
    }	

    /// <summary>
    ///     Damage taken when attacked
    /// </summary>
    public override int OwnerAttacked(UpdatedCombatChallengeEntity attackedBy, int amount, DamageType damageType)
    {
        if (damageType == DamageType.MAGIC)
        {
            return amount;
        }

        // Integer division truncates, so 7 becomes 3 and 1 becomes 0.
        return amount / 2;
    }

    protected override void Removed()
    {
        ShieldParticle.FadeOut();
        // The two-second delay leaves time for the fade-out before the particle object is
        // destroyed.
        Destroy(ShieldParticle.gameObject, 2f);
    }
}
