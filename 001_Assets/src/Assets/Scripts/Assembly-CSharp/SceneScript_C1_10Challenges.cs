/*
 * Runs a side quest made of challenges played in list order. Start loads the inventory, sets
 * spirit from SideQuestSpirit and counts item uses through ChallengeObserver. Each finished
 * challenge stores the current spirit, fades to black and hands control back to the challenge.
 * PostFinishScreen then advances to the next challenge, or shows the exit screen after the last
 * one. SaveAndExit records objectives from the item count and marks side quest bit 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class SceneScript_C1_10Challenges : SideQuestLevelScript
{

    public List<Challenge> Challenges = new List<Challenge>();

    public int CurrentChallengeIndex = 0;

    public GameObject BlackOverlay;

    public GameObject ExitScreen;

    public Challenge LastCompletedChallenge;

    void Start()
    {
        PlayerInventory.Instance.LoadLevelData();
        PlayerInventory.Instance.SendInventoryDataToGUI();
        // The inspector value of SideQuestSpirit overrides whatever spirit the inventory just
        // loaded.
        PlayerInventory.Instance.CurrentSpirit = SideQuestSpirit;
        ChallengeObserver.Instance.ItemUsed += Observer_ItemUsed;
    }

    public int SideQuestSpirit;

    public GameObject ExitButtonYes, ExitButtonNo;

    //*********Button/function is active on an empty object near spirit counter
    void ExitButtonClicked()
    {
        ExitButtonNo.SetActive(true);
        ExitButtonYes.SetActive(true);
    }

    void ExitButtonNoPressed()
    {
        ExitButtonNo.SetActive(false);
        ExitButtonYes.SetActive(false);
    }

    //*********Button/function is active on empty object near yes button
    void ExitButtonYesPressed()
    {
        // Spirit is zeroed, and the scene is left without saving level data.
        PlayerInventory.Instance.CurrentSpirit = 0;
        PlayerInventory.Instance.SavedSpirit = 0;

        Application.LoadLevel("mgIpadPlayable_ChapterSelection");

    }

    public void ChallengeFinished(SideQuestChallengeScript10Challenges challenge)
    {
        SideQuestSpirit = PlayerInventory.Instance.CurrentSpirit;
        PlayerInventory.Instance.SavedSpirit = SideQuestSpirit;

        this.LastCompletedChallenge = challenge.Challenge;

        this.BlackOverlay.FadeIn(() => FadeFinished(challenge), 3);
    }

    private void PostFinishScreen()
    {
        this.CurrentChallengeIndex++;
        // With 10 challenges, finishing index 9 raises the index to 10, which is not less than
        // Count, so the exit screen appears.
        if (CurrentChallengeIndex >= Challenges.Count)
        {
            ExitScreen.gameObject.SetActive(true);
        }
        else
        {
            BlackOverlay.FadeOut(null, 3);

            this.Challenges[CurrentChallengeIndex].StartChallenge(true);
        }
    }

    private void SaveAndExit()
    {
        // With ItemsUsed 0 both flags are true. With 1 only the first is true, and with 2 or more
        // both are false.
        SaveObjectiveData(1, true, (ItemsUsed < 2),  (ItemsUsed <= 0));
        SaveReturnToChapterSelection(0, 1);
    }

    private void FadeFinished(SideQuestChallengeScript10Challenges challenge)
    {
        challenge.FadeInFinished();
    }

    private void InventoryFinished()
    {
        GameObject.Find("Intro BG").SetActive(false);
        InventoryMenuScreen.Instance.gameObject.SetActive(false);

        LAHelpers.ExecuteIn(2f, () =>
        {
            this.Challenges[0].StartChallenge(true);
            BlackOverlay.FadeOut(null, 3);
        }, null);
    }

    public int ItemsUsed = 0;

    void Observer_ItemUsed(Challenge challenge, Item item)
    {
        this.ItemsUsed++;
    }

    public void FinishQuest()
    {
        BlackOverlay.FadeIn(() =>
        {
            LAHelpers.ExecuteIn(2f, delegate
            {
                // Loads the scene at build index 0.
                Application.LoadLevel(0);
            }, null);
        }, 3);
    }

}
