/*
 * Launches a combat challenge from an adventure scene and reacts to its outcome. A win or loss
 * overlay is placed relative to the adventure camera's top-left lock and faded in. Once the
 * fade-in completes, the overlay swaps the combat camera back to the adventure camera and unlocks
 * adventure movement. On any outcome except PLAYER_LOSS, the success object and the configured
 * collider are disabled and the linked adventure entities are updated or hidden. The outcome is
 * finally sent to an optional receiver.
 */
using System.Collections.Generic;

using UnityEngine;

public class TriggerActionStartCombat : GenericTriggerAction
{
    /// <summary>
    /// Pairs a combat entity with its adventure-scene Animation so the adventure view can reflect
    /// how the combat left that entity.
    /// </summary>
    [System.Serializable]
    public class AdventureEntityLink
    {
        public UpdatedCombatChallengeEntity ChallengeEntity;
        public Animation AdventureEntity;
        public GameObject StunnedEffect;

        public bool AllowStun = true;

        public bool AllowDeath = true;

        public string DeathAnimation = "Death";

        public string StunnedAnimation = "Stunned";

        public void UpdateState()
        {
            // Death is checked before stun. A living, unstunned entity is left as it is, and
            // StunnedEffect must be assigned whenever a stun can happen.
            if(!ChallengeEntity.Alive)
            {
                AdventureEntity.Play(DeathAnimation);
                // normalizedTime 1 jumps to the clip's last frame, so the end pose shows
                // immediately instead of replaying the animation.
                AdventureEntity[DeathAnimation].normalizedTime = 1f;
            }
            else if(ChallengeEntity.Stunned)
            {
                AdventureEntity.Play(StunnedAnimation);
                AdventureEntity[StunnedAnimation].normalizedTime = 1f;

                StunnedEffect.SetActive(true);
            }
        }
    }

    public Challenge ChallengeToStart;
    public Adventure FromAdventure;

    public GameObject OutcomeReceiver;
    public string MessageMethodName;

    public Collider ColliderToDisable;

    public GameObject DisableOnSuccess;

    public List<AdventureEntityLink> EntityLinks = new List<AdventureEntityLink>();

    bool enableLinks;

    public override void DoAction(TriggerBase b)
    {
        // This must be set before starting, because ReportFinished reads the adventure camera
        // through challenge.StartedFromAdventure.
        ChallengeToStart.StartedFromAdventure = FromAdventure;
        LevelScript.StartNewAdventureChallenge(ChallengeToStart, (challenge, outcome) =>
        {
            // Every outcome other than PLAYER_LOSS counts as success here.
            if(outcome != ChallengeOutcome.PLAYER_LOSS && DisableOnSuccess != null)
            {
                DisableOnSuccess.SetActive(false);
            }
            // ReportFinished runs only when the challenge reports its end. b.Use below runs
            // immediately after launching.
            ReportFinished(challenge, outcome);
        });

        b.Use();
    }

    void ReportFinished(Challenge challenge, ChallengeOutcome outcome)
    {
        if(outcome == ChallengeOutcome.PLAYER_LOSS)
        {
            var topLeft = challenge.StartedFromAdventure.Camera.GetComponent<CameraLock>().TopLeftLock;
            // The overlay sits 5 units right of and 2.5 below the top-left lock. For example, a
            // lock at (10, 20, 0) gives (15, 17.5, 0).
            InstancedMonoBehaviour<LevelScript>.Instance.AdventureCombatLoseOverlay.transform.position = topLeft.transform.position + new Vector3(5, -2.5f, 0);
            // Alpha 0 makes the overlay start fully transparent, so FadeIn ramps up from
            // invisible.
            InstancedMonoBehaviour<LevelScript>.Instance.AdventureCombatLoseOverlay.renderer.material.color = new Color(1, 1, 1, 0);
            // The camera swap and input unlock wait for this fade-in callback, so they happen
            // while the overlay covers the view.
            InstancedMonoBehaviour<LevelScript>.Instance.AdventureCombatLoseOverlay.FadeIn(() =>
            {
                if (challenge.StartedFromAdventure != null)
                    challenge.Camera.GetComponent<CameraLock>().TopLeftLock = null;

                challenge.Camera.enabled = false;
                challenge.StartedFromAdventure.Camera.enabled = true;

                InstancedMonoBehaviour<LevelScript>.Instance.AdventureCombatLoseOverlay.FadeOut(null, 1f);

                InstancedMonoBehaviour<ComicInputHandler>.Instance.Unlock(ComicInputHandler.LockType.ADVENTURE_MOVEMENT);
            }, 1);
        }
        else
        {
            var topLeft = challenge.StartedFromAdventure.Camera.GetComponent<CameraLock>().TopLeftLock;
            InstancedMonoBehaviour<LevelScript>.Instance.AdventureCombatWinOverlay.transform.position = topLeft.transform.position + new Vector3(5, -2.5f, 0);
            InstancedMonoBehaviour<LevelScript>.Instance.AdventureCombatWinOverlay.renderer.material.color = new Color(1, 1, 1, 0);
            InstancedMonoBehaviour<LevelScript>.Instance.AdventureCombatWinOverlay.FadeIn(() =>
            {
                if(challenge.StartedFromAdventure != null)
                    challenge.Camera.GetComponent<CameraLock>().TopLeftLock = null;

                challenge.Camera.enabled = false;
                challenge.StartedFromAdventure.Camera.enabled = true;

                InstancedMonoBehaviour<LevelScript>.Instance.AdventureCombatWinOverlay.FadeOut(null, 1f);

                InstancedMonoBehaviour<ComicInputHandler>.Instance.Unlock(ComicInputHandler.LockType.ADVENTURE_MOVEMENT);
            }, 1);
        }

        // These changes apply at once, before the overlay has finished fading.
        if (outcome != ChallengeOutcome.PLAYER_LOSS)
        {
            if (ColliderToDisable != null)
            {
                ColliderToDisable.enabled = false;
            }

            if (enableLinks)
            {
                foreach (var link in EntityLinks)
                {
                    link.UpdateState();
                }
            }
            else
            {
                // Each linked adventure entity's GameObject is deactivated here.
                foreach (var link in EntityLinks)
                {
                    link.AdventureEntity.gameObject.SetActive(false);
                }
            }
        }

        if (OutcomeReceiver != null)
        {
            // The receiver method gets the ChallengeOutcome as its argument. A missing method is
            // ignored.
            OutcomeReceiver.SendMessage(MessageMethodName, outcome, SendMessageOptions.DontRequireReceiver);
        }
    }
}
