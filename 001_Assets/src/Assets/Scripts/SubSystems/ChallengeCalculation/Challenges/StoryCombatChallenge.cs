/*
 * Runs the combat challenge's state machine but holds it in the turn-ending state once no living
 * AI entity remains.
 */
using System;
using UnityEngine;
using System.Linq;

public class StoryCombatChallenge : CombatChallenge
{
	protected override void Update()
	{
		switch (State)
		{
			case CombatChallengeState.INITIALIZING:
			case CombatChallengeState.AI_TURN_INIT:
			case CombatChallengeState.PLAYER_TURN_INIT:
			case CombatChallengeState.AI_TURN_INIT_PAUSE:
			case CombatChallengeState.AI_TURN:
			case CombatChallengeState.PLAYER_TURN:
			case CombatChallengeState.FINISHING:
			case CombatChallengeState.PAUSED:
                base.Update();
				break;
			case CombatChallengeState.TURN_ENDING:
                // True when every AI entity is dead or none exists.
                bool done = (Entities.FindAll(x => x.IsAlive && x.IsAI)).Count <= 0;
                
                // When done, the base update is skipped, so this class does nothing further while
                // the state stays TURN_ENDING.
                if(!done)
                {
                    base.Update();
                }
				break;
			default:
				// Any state not listed above throws.
				throw new ArgumentOutOfRangeException();
		}
	}
}
