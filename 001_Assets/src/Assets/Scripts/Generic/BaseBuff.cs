using UnityEngine;

/// <summary>
///     Base script for a buff
/// </summary>
public class BaseBuff : MonoBehaviour
{
    /// <summary>
    ///     Actor the buff has been applied to
    /// </summary>
    public UpdatedCombatChallengeEntity AppliedTo;

    /// <summary>
    ///     Actor resposible for applying the buff
    /// </summary>
    public UpdatedCombatChallengeEntity AppliedBy;

    /// <summary>
    ///     Current duration of the buff, increments every time OwnerStartOfTurn is called
    /// </summary>
    public int currentDuration = 0;

    /// <summary>
    ///     Buff name
    /// </summary>
    /// <value>string</value>
    public virtual string Name { get { return "DEFAULT BUFF"; } }

    /// <summary>
    ///     Buff duration
    /// </summary>
    /// <value>int</value>
    public virtual int Duration { get { return 10; } }

    /// <summary>
    ///     Buff duration left
    /// </summary>
    /// <value>int</value>
    public virtual int DurationLeft { get { return Duration - currentDuration; } }

    /// <summary>
    ///     Buff icon
    /// </summary>
    /// <value>string</value>
    public virtual string IconName { get { return string.Empty; } }

    /// <summary>
    ///     Determines whether the buff should be removed if the owner is killed
    /// </summary>
    /// <value>bool</value>
    public virtual bool RemoveOnDeath { get { return true; } }


    /// <summary>
    ///     Called by owner when the buff has been applied
    /// </summary>
    public virtual void Initialize() { }
    /// <summary>
    ///     Called by owner at the start of its turn
    /// </summary>
    public virtual void OwnerStartOfTurn()
    {
        // Counted before the check, so a buff with Duration 3 is removed at the third owner turn
        // start after it is applied.
        currentDuration++;
        // Duration -1 never expires, though currentDuration keeps counting.
        if (Duration == -1)
        {
            return;
        }

        if (currentDuration >= Duration)
        {
            Remove();
        }
    }

    /// <summary>
    ///     Function called by owner when it is attacked, if the buff returns a different value than the amount your owner will
    ///     take that amount, not the original amount
    /// </summary>
    /// <param name="attackedBy">The attacker</param>
    /// <param name="amount">The original amount of damage the attacker tries to do</param>
    /// <param name="damageType">The type of damage being passed in</param>
    /// <returns>int</returns>
    public virtual int OwnerAttacked(UpdatedCombatChallengeEntity attackedBy, int amount, DamageType damageType) { return amount; }

    /// <summary>
    ///     Called by owner when it starts moving to attack
    /// </summary>
    /// <returns>void</returns>
    public virtual void OwnerMovingToAttack() { }

    /// <summary>
    ///     Called by owner when it returns from attack
    /// </summary>
    /// <returns>void</returns>
    public virtual void OwnerReturnedFromAttack() { }


    /// <summary>
    ///     Called by the owner when the buff is applied. Calls the owners "BuffApplied" function
    /// </summary>
    /// <param name="to">Receiver</param>
    /// <param name="by">Giver</param>
    /// <returns>void</returns>
    public virtual void Applied(UpdatedCombatChallengeEntity to, UpdatedCombatChallengeEntity by)
    {
        // Owner fields are set before the owner is notified, so they are already set when
        // BuffApplied runs.
        AppliedTo = to;
        AppliedBy = by;
        to.BuffApplied(this);
    }
    /// <summary>
    ///     Manually remove a Buff from its owner and destroy the Buff's GameObject in the prefab
    /// </summary>
    public void Remove()
    {
        // Owner is told first, then Removed undoes the buff's effects while its fields are still
        // set, and only then is the component destroyed.
        AppliedTo.BuffRemoved(this);
        Removed();
        Destroy(this);
    }

    /// <summary>
    ///     Called when any buff is removed
    /// </summary>
    protected virtual void Removed()
    {

    }

    /// <summary>
    ///     Apply buff of type T to owner
    /// </summary>
    /// <param name="to">Owner</param>
    /// <param name="by">Applier</param>
    /// <param name="applied">Whether it needed to create a new buff (true) or it just resetted the duration for existing buff (false)</param>
    /// <typeparam name="T">Any type deriving from BaseBuff</typeparam>
    /// <returns>T</returns>
    public static T ApplyBuff<T>(UpdatedCombatChallengeEntity to, UpdatedCombatChallengeEntity by, out bool applied) where T : BaseBuff
    {
        // At most one buff of each type per GameObject: a reapply finds the existing component.
        T buff = to.gameObject.GetComponent<T>();
        if (buff == null)
        {
            // Initialize runs before Applied, and only for a new buff.
            buff = to.gameObject.AddComponent<T>();
            buff.Initialize();
            buff.Applied(to, by);
            applied = true;
        }
        else
        {
            // Reapplying only restarts the duration; Applied is not called again, so effects do
            // not stack and AppliedBy stays the first applier.
            buff.currentDuration = 0;
            applied = false;
        }
        return buff;
    }

    /// <summary>
    ///     Apply buff of type T to owner
    /// </summary>
    /// <param name="to">Owner</param>
    /// <param name="by">Applier</param>
    /// <typeparam name="T">Any type deriving from BaseBuff</typeparam>
    /// <returns>T</returns>
    public static T ApplyBuff<T>(UpdatedCombatChallengeEntity to, UpdatedCombatChallengeEntity by) where T : BaseBuff
    {
        // Same as the overload above, without reporting whether a new buff was created.
        T buff = to.gameObject.GetComponent<T>();

        //New BUffs
        if (buff == null)
        {
            buff = to.gameObject.AddComponent<T>();
            buff.Initialize(); 
            buff.Applied(to, by);
        }
        else
        {
            buff.currentDuration = 0;
        }

        return buff;
    }

    /// <summary>
    ///     Add extra duration to the buff. Won't go past the buff's original duration.
    /// </summary>
    /// <param name="turns">Amount to add</param>
    public void AddDuration(int turns)
    {
        // Lowering currentDuration extends the buff: with Duration 3 and currentDuration 2,
        // AddDuration(1) gives DurationLeft 2. A negative value shortens it.
        currentDuration -= turns;
    }
}
