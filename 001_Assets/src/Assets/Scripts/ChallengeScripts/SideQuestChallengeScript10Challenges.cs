/*
 * Reports each side-quest challenge's result to the 10-challenges scene script. A win or flee
 * marks this challenge finished and saves the characters with the outcome; a loss ends the quest.
 */
using UnityEngine;

public class SideQuestChallengeScript10Challenges : ChallengeScript
{
    public override void ChallengeFinished(ChallengeOutcome outcome)
    {
        base.ChallengeFinished(outcome);
        if (outcome != ChallengeOutcome.PLAYER_LOSS)
        {
            LevelScript.GetScript<SceneScript_C1_10Challenges>().ChallengeFinished(this);
            CombatChallengeCharacterLoadSaveHelper.SaveCharacters(this.GetChallenge<UpdatedCombatChallenge>(), outcome);

        }
        else
        {
            LevelScript.GetScript<SceneScript_C1_10Challenges>().FinishQuest();
        }
    }

    public void FadeInFinished()
    {
        this.Challenge.SetCameraEnabled(false);
    }
}
