/*
 * Starts the linked challenge once; this event does not call Finish itself.
 */
using UnityEngine;

public class StartChallengeEvent : ComicPanelEvent
{
    public Challenge Challenge;
    public bool Instant;
    public override void Execute()
    {
        if (Started) return;
        Started = true;
        Challenge.StartChallenge(Instant, null, false);
    }
}
