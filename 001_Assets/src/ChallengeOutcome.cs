/// <summary>
/// How a challenge ended for the player.
/// </summary>
public enum ChallengeOutcome
{
    PLAYER_WIN,
    PLAYER_LOSS,
    PLAYER_FLEE,
}

public delegate void ChallengeDelegate(Challenge challenge);

public delegate void ChallengeFinishedDelegate(Challenge challenge, ChallengeOutcome outcome);

public static class ChallengeOutcomeExtensions
{
    /// <summary>
    /// True when the player got past the challenge: a win, or a flee (only allowed once every
    /// living enemy is stunned; the challenge counts as completed and its enemies are left behind).
    /// </summary>
    public static bool WinningOutcome(this ChallengeOutcome outcome)
    {
        return outcome == ChallengeOutcome.PLAYER_WIN || outcome == ChallengeOutcome.PLAYER_FLEE;
    }
}
