/// <summary>
/// Relays challenge events to subscribers: each On method raises its matching event with the same
/// arguments and does nothing when no one has subscribed. Challenge calls OnStarted before
/// initialization and OnEnded after its own OnFinished event. This lets code react to any
/// challenge's start and end without holding a reference to that challenge.
/// </summary>
public class ChallengeObserver : InstancedMonoBehaviour<ChallengeObserver> {
	public event System.Action<Challenge, Item> ItemUsed;
	public event System.Action<Challenge, bool> Started;
	public event System.Action<Challenge, ChallengeOutcome> Ended;
	public event System.Action<Challenge, UpdatedCombatChallengeEntity> TargetSelectedForAbility;
	public event System.Action<Challenge, AbilityContext> AbilitySelected;

	public void OnItemUsed(Challenge challenge, Item item) {
		if (this.ItemUsed != null) {
			this.ItemUsed(challenge, item);
		}
	}

	public void OnStarted(Challenge challenge, bool beforeInitialization) {
		if (this.Started != null) {
			this.Started(challenge, beforeInitialization);
		}
	}

	public void OnEnded(Challenge challenge, ChallengeOutcome outcome) {
		if (this.Ended != null) {
			this.Ended(challenge, outcome);
		}
	}

	public void OnTargetSelectedForAbility(Challenge challenge, UpdatedCombatChallengeEntity target) {
		if (TargetSelectedForAbility != null) {
			TargetSelectedForAbility(challenge, target);
		}
	}

	public void OnAbilitySelected(Challenge challenge, AbilityContext context) {
		if (AbilitySelected != null) {
			AbilitySelected(challenge, context);
		}
	}
}
