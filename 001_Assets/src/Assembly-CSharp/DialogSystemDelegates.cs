/// <summary>
/// Icon side choice, plus delegate types for custom events, trigger clicks and finished challenges.
/// </summary>
public enum IconPos
{
    LEFT,
    RIGHT,
}

public delegate void CustomEvent(params object[] data);

public delegate void EventTriggerClicked(TriggerBase tb);

public delegate void ChallengeFinished(Challenge challenge, TriggerBase triggeredFrom, ChallengeOutcome outcome);
