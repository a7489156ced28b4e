using UnityEngine;

using System.Linq;

/// <summary>
/// Ends in a player win once every entity returned by GetEntities(false, true) is stunned.
/// </summary>
public class SpecialCombatChallenge_ShadowMinions : UpdatedCombatChallenge
{
    protected override void Update()
    {
        if (!IsStarted)
            return;

        if (!IsStartedFinished)
            return;

        // Starts as true, so an empty entity list also counts as all stunned until the check
        // below.
        bool stunned = true;
        foreach (var item in GetEntities(false, true))
        {
            if(item.Stunned == false)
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

        if(stunned)
        {
            EndChallenge(ChallengeOutcome.PLAYER_WIN);
        }
        //IsExecutingAction = true to stop inputs
        //player character actions are contingent upon where the actions are moved to spot wise
        if (IsExecutingAction)
            return;

        if(IsPlayerTurn)
        {
            //fake the "Tlob acting" to swap to the ais
            if (!PlayerHasActionsLeft(true))
            {
                AITurnStarted();
            }

        }

        if(!IsPlayerTurn)
        {
            //aiIsExecuting is to keep the ais from running twice
            if (aiIsExecuting)
                return;

            // Player-side AIs act before enemy AIs. When neither has a turn left, the player's
            // turn begins again.
            var playerAI = GetPlayerAIWithTurnLeft();
            if (playerAI)
            {
                // Set before DoTurn so later frames return early until it is cleared.
                aiIsExecuting = true;
                playerAI.CombatChallengeAI.DoTurn();
            }
            else
            {
                var enemyAI = GetAIWithTurnLeft();
                if (enemyAI == null)
                {
                    PlayerTurnStarted();
                }
                else
                {
                    Debug.Log("AI EXECUTING TURaN");
                    aiIsExecuting = true;
                    enemyAI.CombatChallengeAI.DoTurn();
                }
            }
        }

        HandleInput();
    }

}
