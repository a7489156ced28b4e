/*
 * Boss ability that summons one shadow minion onto a free spawn spot. The ShadowBossSpawnPoints
 * component on the caster holds both the spots and the list of summoned minions. CanAICast reads
 * that list to cap the number of living minions. CastChain prunes the list, picks an open spot at
 * random and registers the new minion with the list and the challenge.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShadowBossSummonMinions : Ability
{
    public UpdatedCombatChallengeEntity_SummonedShadowMinion ShadowMinionPrefab;

    public override bool CanAICast(UpdatedCombatChallengeEntity caster)
    {
        var spawnPoints = caster.GetComponent<ShadowBossSpawnPoints>();
        // The AI may cast only while fewer than 3 summoned minions are alive.
        return spawnPoints.SummonedMinions.FindAll(x => x != null && x.Alive).Count < 3;
    }

    protected override IEnumerator CastChain(AbilityContext context)
    {
        Debug.Log("Boss summoning minion");
        context.NewCaster.PlayAnimation("Summon Minions", false, 0.1f);
        context.NewCaster.PlayIdleAnimation(true, true, 0.3f, false);
        var spawnPoints = context.NewCaster.GetComponent<ShadowBossSpawnPoints>();
        if (spawnPoints)
        {
            // Walks backwards so that RemoveAt does not shift entries not yet visited. Pruning
            // first also keeps null entries out of the Find below, which reads SummonedAt.
            for (int i = spawnPoints.SummonedMinions.Count - 1; i >= 0; i--)
            {
                if (spawnPoints.SummonedMinions[i] == null || !spawnPoints.SummonedMinions[i].Alive)
                {
                    if (spawnPoints.SummonedMinions[i] != null)
                    {
                        spawnPoints.SummonedMinions[i].gameObject.SetActive(false);
                    }
                    spawnPoints.SummonedMinions.RemoveAt(i);
                }
            }
            List<Transform> validSpots = new List<Transform>();
            foreach (var spot in spawnPoints.SummoningSpots)
            {
                var shadowMinion = spawnPoints.SummonedMinions.Find(x => x.SummonedAt == spot);
                if (shadowMinion == null)
                {
                    Debug.Log(spot.name + " is open");
                    validSpots.Add(spot);
                }
                else
                {
                    Debug.Log(spot.name + " taken by " + shadowMinion.name);
                }
            }

            // Example: with three spots and one living minion at the first, the other two are open
            // and one of them is chosen. A null choice skips the spawn.
            var choice = ExtRandom<Transform>.Choice(validSpots);
            if (choice != null)
            {
                var minion = (UpdatedCombatChallengeEntity_SummonedShadowMinion)Instantiate(ShadowMinionPrefab, choice.transform.position, choice.transform.rotation);
                // The new minion starts with no actions left.
                minion.ActionsLeft = 0;
                minion.SummonedAt = choice;
                spawnPoints.SummonedMinions.Add(minion);
                ((UpdatedCombatChallenge) context.Challenge).AddEntity(minion);
            }

        }
        yield return new WaitForSeconds(1.0f);
        Finish(context);
        yield return null;
    }   
}
