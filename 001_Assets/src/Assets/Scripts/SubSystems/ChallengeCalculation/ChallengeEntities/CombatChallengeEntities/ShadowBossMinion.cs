/*
 * Holds lists of summoned minions and summoning spots for a boss.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShadowBossMinion : CombatChallengeEntityType
{
	public List<ShadowMinion> SummonedMinions;
	public List<Transform> SummoningSpots;
}
