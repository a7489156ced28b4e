/*
 * Provides the base class for per-kind combat behaviour that sits on the same GameObject as a
 * combat entity. Its virtual hooks default to doing nothing or passing values through unchanged.
 * Subclasses override only the hooks they need. SocketData is a serializable name-to-GameObject
 * pair.
 */
using UnityEngine;

[System.Serializable]
public class SocketData
{
    public string Name;
    public GameObject Location;

    public override string ToString()
    {
        return "Socket " + Name;
    }
}

public class CombatChallengeEntityType : MonoBehaviour
{
    private CombatChallengeEntity owner;
    public CombatChallengeEntity Owner
    {
        // The first read caches the CombatChallengeEntity found on this GameObject. A value
        // assigned through the setter replaces it.
        get
        {
            if (owner == null)
            {
                owner = GetComponent<CombatChallengeEntity>();
            }

            return owner;
        }
        set
        {
            owner = value;
        }
    }

    public virtual void BegunAttackAnimation()
    {

    }

    public virtual void EndedAttackAnimation()
    {

    }

    public virtual void Stunned()
    {
        
    }

    public virtual void StunEnded()
    {

    }

    public virtual string OverwriteAnimation(string currentAnimation)
    {
        return currentAnimation;
    }

    public virtual float OverwriteAttackDelay(float currentDelay, int index)
    {
        return currentDelay;
    }

    /// <summary>
    /// The default of 1.0 leaves damage unchanged.
    /// </summary>
    public virtual float GetDamageMod(CombatChallengeEntity target)
    {
        return 1.0f;
    }

    public virtual int GetDamageTakenMod(CombatChallengeEntity attacker, DamageType type, int amount)
    {
        // Returns the incoming amount untouched unless a subclass changes it.
        return amount;
    }
}
