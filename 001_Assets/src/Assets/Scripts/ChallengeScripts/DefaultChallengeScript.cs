/*
 * Wraps a challenge's start and end with presentation and persistence side effects. On start it
 * locks comic movement, enables challenge input, hides the top menu, optionally swaps the music
 * while remembering the previous clip, and turns on the challenge camera. On finish it reverses
 * the music, input and menu changes and records the outcome. A loss then shows an overlay that
 * leads to a restart button, while any other outcome commits spirit and consumed items.
 * PostFinishScreen handles win and flee by unlocking movement, fading an overlay whose callback
 * turns off the camera, saving character stats and granting traits.
 */
using System;
using UnityEngine;

public class DefaultChallengeScript : ChallengeScript
{
    public GameObject WinOverlay;
    public GameObject GameOverOverlay;
    public GameObject FleeOverlay;
    public string FadeToSong;
    private string oldSong;
    public bool UseSceneDefaultLoseOverlay;
    /// <summary>
    /// Stored by ChallengeFinished so that PostFinishScreen can branch on it later.
    /// </summary>
    protected ChallengeOutcome outcome;
    public bool LockComicMovement = true; 
    public bool EnableDisableChallengeInput = true;
    public bool DisableMenu = true;
    public bool GiveTraitPointsDependingOnOutcome = true;

    public override void ChallengeFinished(ChallengeOutcome outcome)
    {
        this.outcome = outcome;
        base.ChallengeFinished(outcome);
        // Fades back to the clip captured in ChallengeStarted; this is skipped when no song swap
        // recorded one.
        if (!string.IsNullOrEmpty(oldSong))
            InstancedMonoBehaviour<SoundManager>.Instance.GetManager<MultiTrackSoundClipMananger>("MUSIC").FadeToClip(oldSong, SoundManager.MUSIC_VOLUME);
        if (EnableDisableChallengeInput)
            this.Challenge.InputEnabled = false;
        if (DisableMenu)
            InstancedMonoBehaviour<TopMenuHandler>.Instance.ShowHideTopMenu(true);

MetricData.ChallengeOutcome.Send(Challenge, outcome);

        if (outcome == ChallengeOutcome.PLAYER_LOSS)
        {
            if (UseSceneDefaultLoseOverlay)
                GameOverOverlay = InstancedMonoBehaviour<LevelScript>.Instance.AdventureCombatLoseOverlay;

            if (GameOverOverlay != null)
                GameOverOverlay.FadeIn(this.HandlePlayerLoss);
            Debug.Log("PLAYER LOSS!!!!!");
        }
        else
        {
            // Only a non-loss outcome commits current spirit and removes used items, so a loss
            // leaves the saved values for a restart.
            InstancedMonoBehaviour<PlayerInventory>.Instance.SavedSpirit = InstancedMonoBehaviour<PlayerInventory>.Instance.CurrentSpirit;
            InstancedMonoBehaviour<PlayerInventory>.Instance.RemovedUsedEquippedItems();
        }
    }

    protected virtual void PostFinishScreen()
    {
        switch (outcome)
        {
            case ChallengeOutcome.PLAYER_WIN:
                if (LockComicMovement)
                    InstancedMonoBehaviour<ComicInputHandler>.Instance.Unlock(ComicInputHandler.LockType.COMIC_MOVEMENT);
                if (WinOverlay != null)
                    WinOverlay.FadeIn(delegate ()
                    {
                        this.Challenge.SetCameraEnabled(false);
                    });

                // Character stats are saved on both win and flee.
                this.GetChallenge<CombatChallenge>().SaveCharacterStats();
                break;
            case ChallengeOutcome.PLAYER_FLEE:
                if (LockComicMovement)
                    InstancedMonoBehaviour<ComicInputHandler>.Instance.Unlock(ComicInputHandler.LockType.COMIC_MOVEMENT);
                if (FleeOverlay != null)
                    FleeOverlay.FadeIn(() => this.Challenge.SetCameraEnabled(false));
                else if (WinOverlay != null)
                    WinOverlay.FadeIn(() => this.Challenge.SetCameraEnabled(false));
                this.GetChallenge<CombatChallenge>().SaveCharacterStats();
                Debug.Log("PLAYER FLEE");
                break;
            default:
                // PLAYER_LOSS also lands here, since a loss is handled through the restart path
                // instead.
                throw new ArgumentOutOfRangeException("outcome");
        }

        if (GiveTraitPointsDependingOnOutcome)
            LevelScript.GiveOutcomeTraits(outcome);
    }

    private void HandlePlayerLoss()
    {
        InstancedMonoBehaviour<ComicCamera>.Instance.DisplayRestartButton(HandleRestart);
    }

    private void HandleRestart()
    {
        Debug.Log("Restart!");
        InstancedMonoBehaviour<ComicCamera>.Instance.HideRestartButton();
        // The true flag makes ChallengeStarted skip relocking movement, which is still locked
        // because a loss never reaches the unlock in PostFinishScreen.
        this.Challenge.StartChallenge(true);
        this.GameOverOverlay.FadeOut();
    }

    public override void ChallengeStarted(bool isRestart)
    {
        base.ChallengeStarted(isRestart);
        // Skipped on restart because the lock taken on the first start is still held.
        if (LockComicMovement && !isRestart)
            InstancedMonoBehaviour<ComicInputHandler>.Instance.Lock(ComicInputHandler.LockType.COMIC_MOVEMENT);
        if (EnableDisableChallengeInput)
            this.Challenge.InputEnabled = true;
        if (DisableMenu)
            InstancedMonoBehaviour<TopMenuHandler>.Instance.ShowHideTopMenu(false);

        if (FadeToSong != string.Empty)
        {
            // Captures the playing clip's name so that ChallengeFinished can fade back to it.
            oldSong = InstancedMonoBehaviour<SoundManager>.Instance.GetManager("MUSIC").ActiveSource.clip.name;
            InstancedMonoBehaviour<SoundManager>.Instance.GetManager<MultiTrackSoundClipMananger>("MUSIC").FadeToClip(FadeToSong, SoundManager.MUSIC_VOLUME);
        }
        this.Challenge.SetCameraEnabled(true);
    }
}
