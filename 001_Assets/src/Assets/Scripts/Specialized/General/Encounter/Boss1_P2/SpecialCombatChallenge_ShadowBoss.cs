/*
 * Ends the shadow-boss fight after each ability finishes. It clears the executing flags, spends an
 * action if the ability uses a turn, and records any consumed equipped item, then picks the
 * outcome with the win checks first.
 */
using UnityEngine;

public class SpecialCombatChallenge_ShadowBoss : UpdatedCombatChallenge
{
    protected override void contextFinished(AbilityContext obj)
    {
        var ability = InstancedMonoBehaviour<AbilityData>.Instance.GetAbility(obj.SpellId);

        LAHelpers.Print(this, "finished");
        IsExecutingAction = false;
        if (aiIsExecuting)
        {
            aiIsExecuting = false;
        }
        
        if (obj.UsesTurn)
        {
            obj.NewCaster.ActionsLeft--;
        }

        if (obj is ItemAbilityContext)
        {
            var contxt = ((ItemAbilityContext)obj);
            if (contxt.WasUsed)
            {
                // Only an item whose context reports WasUsed marks its equip slot at ItemIndex as
                // spent, and the observer is told after that flag is set.
                InstancedMonoBehaviour<PlayerInventory>.Instance.EquippedItemsUsed[contxt.ItemIndex] = true;
                InstancedMonoBehaviour<ChallengeObserver>.Instance.OnItemUsed(this, contxt.Item);
            }
        }

        // Order matters: if the boss falls in the same action that removes the last player unit,
        // the result is a player win, not a loss.
        if (!ShadowBossAlive())
        {
            EndChallenge(ChallengeOutcome.PLAYER_WIN);
        }
        else if (AllEnemiesStunned())
        {
            //this is used because minions with low hp were being stunned on the same turn as the shadow boss dying
            EndChallenge(ChallengeOutcome.PLAYER_WIN);
        }
        else if (TeamUnitsLeft(true) <= 0)
        {
            EndChallenge(ChallengeOutcome.PLAYER_LOSS);
        }
    }

    private bool ShadowBossAlive()
    {
        var entities = GetEntities(false, true);

        foreach (var item in entities)
        {
            // The boss is found by exact Name text, so a renamed boss entity would make this
            // return false and end the fight as a win.
            if (item.Name == "Shadow Boss")
            {
                return true;
            }
        }

        return false;
    }

    private bool AllEnemiesStunned()
    {
        bool stunned = true;

        foreach (var item in GetEntities(false, true))
        {
            if (item.Stunned == false)
            {
                stunned = false;
                break;
            }
        }

        //there are certain fringe cases where if this check isn't done the challenge never ends 
        if (stunned && GetEntities(false, true).GetEnumerator().Current != null)
        {
            stunned = false;
        }

        return stunned;
    }
}
