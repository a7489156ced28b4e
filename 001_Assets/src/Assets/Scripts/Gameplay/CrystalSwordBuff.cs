/*
 * A three-turn crystal sword stance for the Taltaren entity. Applying it switches to the sword and
 * trades 5 Speed for 10 Strength. Removal undoes both changes, restores the basic weapon and plays
 * idle.
 */
using UnityEngine;


public class CrystalSwordBuff : BaseBuff
{
    public override int Duration { get { return 3; } }

    public override string Name
    {
        get
        {
            return "Wearing The Crystal Sword";
        }
    }

    public override void Applied(UpdatedCombatChallengeEntity to, UpdatedCombatChallengeEntity by)
    {
        base.Applied(to, by);

        // This casts the passed entity, which base.Applied has just stored as AppliedTo, so
        // Removed undoes the changes on the same object.
        UpdatedCombatChallengeEntity_Taltaren taltarenEntity = (UpdatedCombatChallengeEntity_Taltaren)to;

        if (taltarenEntity)
        {
            taltarenEntity.SwitchWeapon(TaltarenEntity.TaltarenWeaponState.CRYSTAL_SWORD);
            taltarenEntity.EntityStats.Strength += 10;
            taltarenEntity.EntityStats.Speed -= 5;
        }
    }

    protected override void Removed()
    {
        UpdatedCombatChallengeEntity_Taltaren taltarenEntity = (UpdatedCombatChallengeEntity_Taltaren)AppliedTo;

        if (taltarenEntity)
        {
            taltarenEntity.EntityStats.Strength -= 10;
            taltarenEntity.EntityStats.Speed += 5;
            taltarenEntity.SwitchWeapon(TaltarenEntity.TaltarenWeaponState.BASIC);
            taltarenEntity.PlayIdleAnimation(true, false, 0.1f, false, PlayMode.StopSameLayer, QueueMode.CompleteOthers);
        }
    }

}
