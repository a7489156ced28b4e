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

	public void OnStarted(Challenge obj, bool beforeInitialization) {
		if (this.Started != null) {
			this.Started(obj, beforeInitialization);
		}
	}

	public void OnEnded(Challenge obj, ChallengeOutcome outcome) {
		if (this.Ended != null) {
			this.Ended(obj, outcome);
		}
	}

	public void OnTargetSelectedForAbility(Challenge arg1, UpdatedCombatChallengeEntity arg2) {
		if (TargetSelectedForAbility != null) {
			TargetSelectedForAbility(arg1, arg2);
		}
	}

	public void OnAbilitySelected(Challenge arg1, AbilityContext arg2) {
		if (AbilitySelected != null) {
			AbilitySelected(arg1, arg2);
		}
	}
}
