using UnityEngine;

/// <summary>
/// For use by the automated
/// characters in combat
/// </summary>
public abstract class CombatChallengeAI : MonoBehaviour {
    /// <summary>
    /// The enemy that owns this AI
    /// </summary>
    protected UpdatedCombatChallengeEntity Owner { get; set; }

    /// <summary>
    /// The challenge that the 
    /// AI and Owner are a part of
    /// </summary>
    protected UpdatedCombatChallenge Challenge { get; set; }

    /// <summary>
    /// Initialize the AI script
    /// </summary>
    /// <param name="owner">The UpdatedCombatChallengeEntity that will be using this AI</param>
    /// <param name="challenge">The challenge that the AI and owner are participating in</param>
    public virtual void Initialize(CombatChallengeEntity owner, CombatChallenge challenge) {
        throw new System.Exception("DO NOT USE");
    }

    public virtual void Initialize(UpdatedCombatChallengeEntity owner, UpdatedCombatChallenge challenge) {
        Debug.Log("Setting AI Owner to " + owner);
        this.Owner = owner;
        this.Challenge = challenge;
    }

    /// <summary>
    /// Called when this entities' turn begins
    /// </summary>
    public virtual void DoTurn() {
        //DO NOTHING BY DEFAULT	
    }
}
