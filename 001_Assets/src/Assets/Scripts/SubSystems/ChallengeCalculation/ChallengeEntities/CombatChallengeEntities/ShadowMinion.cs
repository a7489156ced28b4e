/*
 * Drives a summoned shadow minion: it emerges on start, then idles. After death it sinks out of
 * view. Light damage against it is tripled.
 */
using UnityEngine;

public class ShadowMinion : CombatChallengeEntityType
{
    public Transform SummonedAt;

    private void Update()
    {
        // Only runs for minions with a summon point; disabling the collider stops a dead, sinking
        // minion from being hit again.
        if(SummonedAt != null && !Owner.IsAlive)
        {
            Owner.collider.enabled = false;
            // Sinks 0.1 units per second, frame-rate independent.
            transform.position += Vector3.down * Time.deltaTime * 0.1f;
        }
    }

	private void Start()
	{
        Owner.PlayAnimation("Emerge", false);
        Owner.PlayAnimation("Idle", true, 0.1f);
	}

    public override int GetDamageTakenMod(CombatChallengeEntity attacker, DamageType type, int amount)
    {
        // For example, 10 light damage becomes 30 taken.
        if(type == DamageType.LIGHT)
        {
            return amount * 3;
        }
        else
        {
            return base.GetDamageTakenMod(attacker, type, amount);
        }
    }
}
