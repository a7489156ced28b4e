/*
 * Wraps a combat challenge started from adventure mode. ChallengeStarted locks adventure movement,
 * hides the top menu, enables input, optionally fades the music to FadeToSong, and switches from
 * the adventure camera to the challenge camera. ChallengeFinished stores the outcome, restores the
 * earlier song, sends a metric and unlocks movement. On a loss it shows a game-over overlay and a
 * restart button; other outcomes settle the inventory. PostFinishScreen reads the stored outcome,
 * awards traits, and on a win or flee fades the win overlay before giving the camera back.
 * UseSceneDefaultOverlays selects the LevelScript overlays instead of this object's.
 */
using UnityEngine;

public class DefaultAdventureChallengeScript : ChallengeScript
{
    public GameObject WinOverlay;
    public GameObject GameOverOverlay;
    /// <summary>
    /// Set in ChallengeFinished and read by PostFinishScreen, so PostFinishScreen has to run after
    /// a finish.
    /// </summary>
    private ChallengeOutcome outcome;
    public string FadeToSong;
    /// <summary>
    /// Holds the name of the clip that was playing when the fade to FadeToSong began. If no fade
    /// ran it stays empty, and the restore on finish is skipped.
    /// </summary>
    private string oldSong;
    public bool UseSceneDefaultOverlays;
    public bool GiveTraitPointsDependingOnOutcome = true;

    public override void ChallengeFinished(ChallengeOutcome outcome)
    {
        this.outcome = outcome;
        base.ChallengeFinished(outcome);

        // Fades back to the clip that was playing before ChallengeStarted switched to FadeToSong.
        if (!string.IsNullOrEmpty(oldSong))
            InstancedMonoBehaviour<SoundManager>.Instance.GetManager<MultiTrackSoundClipMananger>("MUSIC").FadeToClip(oldSong, SoundManager.MUSIC_VOLUME);
        MetricData.ChallengeOutcome.Send(Challenge, outcome);
        InstancedMonoBehaviour<ComicInputHandler>.Instance.Unlock(ComicInputHandler.LockType.ADVENTURE_MOVEMENT);
        if (outcome == ChallengeOutcome.PLAYER_LOSS)
        {
            if (!UseSceneDefaultOverlays)
            {
                // Once the overlay has faded in, the challenge camera turns off and a restart
                // button appears. Pressing it hides the overlay and the button, shows the top menu
                // and reactivates the adventure camera.
                this.GameOverOverlay.FadeIn(delegate ()
                {
                    this.Challenge.SetCameraEnabled(false);
                    InstancedMonoBehaviour<ComicCamera>.Instance.DisplayRestartButton(delegate ()
                    {
                        this.GameOverOverlay.FadeOut();
                        InstancedMonoBehaviour<ComicCamera>.Instance.HideRestartButton();
                        InstancedMonoBehaviour<TopMenuHandler>.Instance.ShowHideTopMenu(true);
                        this.Challenge.StartedFromAdventure.Camera.gameObject.SetActive(true);
                    });
                });
            }
            else
            {
                InstancedMonoBehaviour<LevelScript>.Instance.AdventureCombatLoseOverlay.FadeIn(delegate ()
                {
                    this.Challenge.SetCameraEnabled(false);
                    InstancedMonoBehaviour<ComicCamera>.Instance.DisplayRestartButton(delegate ()
                    {
                        InstancedMonoBehaviour<LevelScript>.Instance.AdventureCombatLoseOverlay.FadeOut();
                        InstancedMonoBehaviour<ComicCamera>.Instance.HideRestartButton();
                        InstancedMonoBehaviour<TopMenuHandler>.Instance.ShowHideTopMenu(true);
                        this.Challenge.StartedFromAdventure.Camera.gameObject.SetActive(true);
                    });
                });
            }



        }
        else
        {
            // A win or flee keeps the fight's effects: used equipped items are removed and the
            // current spirit becomes the saved spirit.
            InstancedMonoBehaviour<PlayerInventory>.Instance.RemovedUsedEquippedItems();
            InstancedMonoBehaviour<PlayerInventory>.Instance.SavedSpirit = InstancedMonoBehaviour<PlayerInventory>.Instance.CurrentSpirit;
        }
    }

    private void PostFinishScreen()
    {
        if (GiveTraitPointsDependingOnOutcome)
            LevelScript.GiveOutcomeTraits(outcome);

        // A win and a flee are handled the same way. A loss does nothing here because
        // ChallengeFinished already showed the game-over overlay.
        switch (outcome)
        {
            case ChallengeOutcome.PLAYER_WIN:
                InstancedMonoBehaviour<TopMenuHandler>.Instance.ShowHideTopMenu(true);
                // Character stats are saved before the overlay fades. The adventure camera comes
                // back only after the fade-in completes.
                this.GetChallenge<CombatChallenge>().SaveCharacterStats();
                if (!UseSceneDefaultOverlays)
                {
                    this.WinOverlay.FadeIn(delegate ()
                    {
                        this.Challenge.SetCameraEnabled(false);
                        this.Challenge.StartedFromAdventure.Camera.gameObject.SetActive(true);
                        this.WinOverlay.FadeOut();
                    });
                }
                else
                {
                    InstancedMonoBehaviour<LevelScript>.Instance.AdventureCombatWinOverlay.FadeIn(delegate ()
                    {
                        this.Challenge.SetCameraEnabled(false);
                        this.Challenge.StartedFromAdventure.Camera.gameObject.SetActive(true);
                        InstancedMonoBehaviour<LevelScript>.Instance.AdventureCombatWinOverlay.FadeOut();
                    });
                }
                break;
            case ChallengeOutcome.PLAYER_LOSS:
                break;
            case ChallengeOutcome.PLAYER_FLEE:
                InstancedMonoBehaviour<TopMenuHandler>.Instance.ShowHideTopMenu(true);
                this.GetChallenge<CombatChallenge>().SaveCharacterStats();
                if (!UseSceneDefaultOverlays)
                {
                    this.WinOverlay.FadeIn(delegate ()
                    {
                        this.Challenge.SetCameraEnabled(false);
                        this.Challenge.StartedFromAdventure.Camera.gameObject.SetActive(true);
                        this.WinOverlay.FadeOut();
                    });
                }
                else
                {
                    InstancedMonoBehaviour<LevelScript>.Instance.AdventureCombatWinOverlay.FadeIn(delegate ()
                    {
                        this.Challenge.SetCameraEnabled(false);
                        this.Challenge.StartedFromAdventure.Camera.gameObject.SetActive(true);
                        InstancedMonoBehaviour<LevelScript>.Instance.AdventureCombatWinOverlay.FadeOut();
                    });
                }
                break;
        }
    }

    private void HandlePlayerLoss()
    {
        InstancedMonoBehaviour<ComicCamera>.Instance.DisplayRestartButton(HandleRestart);
    }

    /// <summary>
    /// Restarts the challenge with isRestart set to true, then hides the restart button and the
    /// game-over overlay.
    /// </summary>
    private void HandleRestart()
    {
        Debug.Log("Restart!");
        InstancedMonoBehaviour<ComicCamera>.Instance.HideRestartButton();
        this.Challenge.StartChallenge(true);
        this.GameOverOverlay.FadeOut();
    }

    public override void ChallengeStarted(bool isRestart)
    {
        base.ChallengeStarted(isRestart);
        InstancedMonoBehaviour<ComicInputHandler>.Instance.Lock(ComicInputHandler.LockType.ADVENTURE_MOVEMENT);
        this.Challenge.InputEnabled = true;
        InstancedMonoBehaviour<TopMenuHandler>.Instance.ShowHideTopMenu(false);
        // The active music clip's name is captured before the fade, so ChallengeFinished can fade
        // back to it.
        if (FadeToSong != string.Empty)
        {
            oldSong = InstancedMonoBehaviour<SoundManager>.Instance.GetManager("MUSIC").ActiveSource.clip.name;
            InstancedMonoBehaviour<SoundManager>.Instance.GetManager<MultiTrackSoundClipMananger>("MUSIC").FadeToClip(FadeToSong, SoundManager.MUSIC_VOLUME);
        }
        // Enables the challenge camera and hides the adventure camera. The overlay callbacks
        // reverse this at the end.
        this.Challenge.SetCameraEnabled(true);
        this.Challenge.StartedFromAdventure.Camera.gameObject.SetActive(false);
    }
}
