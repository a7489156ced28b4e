/*
 * Clears the shadow boss's summoned minions and picks its win overlay. Every start, restarts
 * included, removes each minion from the combat entities, destroys it, and clears the list. When
 * the boss is killed, each remaining minion takes 1000 normal damage credited to Taltaren. On
 * finish, the shield overlay is used only when Taltaren's Pascifist points exceed his Warrior
 * points, so a tie gives the sword.
 */
using UnityEngine;

public class ChallengeScript_ShadowBoss : ChallengeScript
{
    public ShadowBossMinion Boss;

    public GameObject WinOverlaySword;
    public GameObject WinOverlayShield;
    public override void ChallengeStarted(bool isRestart)
    {
        foreach (ShadowMinion minion in Boss.SummonedMinions)
        {
            this.GetChallenge<CombatChallenge>().Entities.Remove(minion.Owner);
            Destroy(minion.gameObject);
        }
        Boss.SummonedMinions.Clear();
    }




    public override void EntityKilled(CombatChallengeEntity entityKilled, CombatChallengeEntity killedBy)
    {
        base.EntityKilled(entityKilled, killedBy);
        if (entityKilled.EntityType == Boss)
        {
            foreach (ShadowMinion s in Boss.SummonedMinions)
            {
                s.Owner.TakeDamage(this.GetChallenge<CombatChallenge>().Taltaren, 1000, string.Empty, DamageType.NORMAL);
            }
        }
    }

    public override void ChallengeFinished(ChallengeOutcome outcome)
    {
        base.ChallengeFinished(outcome);

        if (InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren").GetTraitPoints(Trait.TraitType.Pascifist) >
            InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter("Taltaren").GetTraitPoints(Trait.TraitType.Warrior))
        {
            GetComponent<DefaultChallengeScript>().WinOverlay = WinOverlayShield;
        }
        else
        {
            GetComponent<DefaultChallengeScript>().WinOverlay = WinOverlaySword;
        }
    }
}
