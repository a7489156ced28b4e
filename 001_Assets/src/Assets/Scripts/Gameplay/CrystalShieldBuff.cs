/*
 * A three-turn crystal shield stance for the Taltaren entity. Applying it switches to the shield
 * weapon, adds 10 Defense and takes away 5 Speed. Removal restores the basic weapon, reverses both
 * stat changes and returns the entity to idle.
 */
using UnityEngine;

/// <summary>
///     Crystal shield raising defense
/// </summary>
public class CrystalShieldBuff : BaseBuff
{
    public override int Duration { get { return 3; } }

    public override string Name
    {
        get
        {
            return "Wearing The Crystal Shield";
        }
    }

    public override void Applied(UpdatedCombatChallengeEntity to, UpdatedCombatChallengeEntity by)
    {
        base.Applied(to, by);

        // A direct cast throws for any other entity type, so the check below guards only against a
        // null or destroyed entity.
        UpdatedCombatChallengeEntity_Taltaren taltarenEntity = (UpdatedCombatChallengeEntity_Taltaren)AppliedTo;

        if (taltarenEntity)
        {
            taltarenEntity.SwitchWeapon(TaltarenEntity.TaltarenWeaponState.CRYSTAL_SHIELD);
            to.EntityStats.Defense += 10;
            to.EntityStats.Speed -= 5;
        }
    }

    protected override void Removed()
    {
        UpdatedCombatChallengeEntity_Taltaren taltarenEntity = (UpdatedCombatChallengeEntity_Taltaren)AppliedTo;

        if (taltarenEntity)
        {
            taltarenEntity.SwitchWeapon(TaltarenEntity.TaltarenWeaponState.BASIC);
            taltarenEntity.EntityStats.Defense -= 10;
            taltarenEntity.EntityStats.Speed += 5;
            AppliedTo.PlayIdleAnimation(true, false, 0.1f, false, PlayMode.StopSameLayer, QueueMode.CompleteOthers);
        }
    }

}
