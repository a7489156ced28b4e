/*
 * Base class for per-challenge scripts. It stores the challenge given to Initialize and offers
 * virtual callbacks for challenge events, which do nothing here, for subclasses to override.
 */
using UnityEngine;

public class ChallengeScript : MonoBehaviour 
{
	public Challenge Challenge { get; set; }
	
	public virtual void Initialize(Challenge challenge)
	{
		Challenge = challenge;
	}
	
	public virtual void ChallengeInitialized(Challenge challenge)
	{
		
	}
	
	/// <summary>
	/// By default every context is allowed.
	/// </summary>
	public virtual bool ExecutingContext(AbilityContext context)
	{
		return true;
	}
	
	public virtual void ChallengeStarted(bool isRestart)
	{
		
	}
	
	public virtual void AbilitySelected(AbilityContext context)
	{
		
	}
	
	public virtual void ChallengeFinished(ChallengeOutcome outcome)
	{
		
	}
	
	public virtual void EntityKilled(CombatChallengeEntity entityKilled, CombatChallengeEntity killedBy)
	{
		
	}
	
	public virtual void EntityDamaged(CombatChallengeEntity entityDamaged, CombatChallengeEntity damagedBy, int amount)
	{
		
	}
	
	public virtual void NewTurn(CombatChallengeEntity activeEntity)
	{
		
	}
	
	protected T GetChallenge<T>()
		where T : Challenge
	{
		// This is a plain cast: it throws InvalidCastException if the stored challenge is another
		// type, and null stays null.
		return (T)Challenge;
	}

	public virtual void AllAIDead()
	{
	}

	public virtual void AllPlayerDead()
	{
	}
}
