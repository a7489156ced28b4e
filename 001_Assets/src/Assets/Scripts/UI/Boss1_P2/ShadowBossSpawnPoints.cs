/*
 * Holds lists of summoned shadow minions and the transforms where they can be placed.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShadowBossSpawnPoints : MonoBehaviour
{
    public List<UpdatedCombatChallengeEntity_SummonedShadowMinion> SummonedMinions;
    public List<Transform> SummoningSpots;
}
