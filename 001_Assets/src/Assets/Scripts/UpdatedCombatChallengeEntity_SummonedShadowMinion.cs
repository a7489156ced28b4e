/*
 * On Start, plays "Emerge" and then "Idle"; the Idle call differs only in its second flag and a
 * 0.1 crossfade.
 */
using UnityEngine;

public class UpdatedCombatChallengeEntity_SummonedShadowMinion : UpdatedCombatChallengeEntity
{
    public Transform SummonedAt;

    private void Start()
    {
        PlayAnimation("Emerge", false, 0f, false, false, PlayMode.StopSameLayer, QueueMode.CompleteOthers);
        PlayAnimation("Idle", true, 0.1f, false, false, PlayMode.StopSameLayer, QueueMode.CompleteOthers);
    }
}
