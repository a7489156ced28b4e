using UnityEngine;

/// <summary>
///     Protect buff from Pike
/// </summary>
public class ProtectBuff : BaseBuff {

    /// <summary>
    ///     Buff icon
    /// </summary>
    public override string IconName { get { return "icon_buff_defense_magical_up"; } }

    /// <summary>
    ///     Buff duration
    /// </summary>
    public override int Duration { get { return 2; } }

    /// <summary>
    ///     Buff name
    /// </summary>
    public override string Name
    {
        get
        {
            return "Protected";
        }
    }

    /// <summary>
    ///     Start protection movement
    /// </summary>
    /// <param name="attackingFrom">Vector3 from attacker</param>
    public void ExecuteProtect(Vector3 attackingFrom)
    {
        UpdatedCombatChallengeEntity pike = AppliedBy;
        UpdatedCombatChallengeEntity target = AppliedTo;
        float distance = .5f;
        Vector3 jumpLocation = (target.transform.position) + (attackingFrom - target.transform.position).normalized * distance;
        AppliedBy.StartCoroutine(pike.JumpToPoint(jumpLocation,  6, .1f, true, string.Empty));
        pike.IsDefending = true;
    }

    /// <summary>
    ///     Return to attack
    /// </summary>
    /// <param name="context">Context holding the original position</param>
    public void Revert(AbilityContext context)
    {
        Vector3 original = (Vector3)context.Data["Vector3_ProtectorOriginal"];
        Debug.Log("Returning from " + transform.position + " to " + original + " D: " + Vector3.Distance(transform.position, original));
        AppliedBy.StartCoroutine(AppliedBy.JumpToPoint(original, 6, 0.1f, true, string.Empty));
        AppliedBy.IsDefending = false;
    }
}
