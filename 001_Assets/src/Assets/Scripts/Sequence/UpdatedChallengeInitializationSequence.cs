/*
 * Runs a per-challenge setup routine chosen by name. Execute starts the coroutine named in
 * MethodToUse and passes it the challenge. Each routine does its scene setup and then calls
 * challenge.InitializeFinished with IsRestartPlay, handing control back.
 */
using UnityEngine;
using System.Collections;
using System;

public class UpdatedChallengeInitializationSequence : MonoBehaviour
{
    public string MethodToUse;

    public void Execute(UpdatedCombatChallenge updatedCombatChallenge)
    {
        // StartCoroutine with a string looks the coroutine up by name on this component, so
        // MethodToUse must exactly match one of the method names below.
        StartCoroutine(MethodToUse, updatedCombatChallenge);
    }

    IEnumerator C1P1_Challenge2(UpdatedCombatChallenge challenge)
    {
        // The walk-out intro plays only on a first run; a restart goes straight to
        // InitializeFinished.
        if (!challenge.IsRestartPlay)
        {
            // The camera pose is saved so it can be restored after the 3 second follow shot.
            var originalPos = challenge.Camera.transform.position;
            var originalRot = challenge.Camera.transform.rotation;

            //move tlob a couple paces out
            challenge.Camera.GetComponent<ChallengeCameraPather>().FollowTarget(challenge.Taltaren, new Vector3(0.7f, 0.35f, 0), Quaternion.Euler(35, 275, 0));
            // Run targets are offsets in the challenge's local space turned into world points, and
            // both runs go at once.
            StartCoroutine(challenge.Tlob.RunTo(challenge.transform.localToWorldMatrix.MultiplyPoint(new Vector3(10, 0, 13)), 3, 0, true, string.Empty));
            StartCoroutine(challenge.Taltaren.RunTo(challenge.transform.localToWorldMatrix.MultiplyPoint(new Vector3(11.1f, 0, 13.5f)), 3, 0, true, string.Empty));
            yield return new WaitForSeconds(3);
            challenge.Camera.GetComponent<ChallengeCameraPather>().MoveToPoint(originalPos, originalRot);
            yield return new WaitForSeconds(0.5f);
        }
        challenge.InitializeFinished(challenge.IsRestartPlay);
    }

    IEnumerator C1P1_Challenge3(UpdatedCombatChallenge challenge)
    {
        // The shield buff is applied on every init, restarts included, with the GooShield child's
        // script as its particle.
        var buff = BaseBuff.ApplyBuff<TlobShieldBuff>(challenge.Taltaren, challenge.Tlob);
        buff.ShieldParticle = challenge.transform.FindChild("GooShield").GetComponent<GooShieldScript>();
        challenge.InitializeFinished(challenge.IsRestartPlay);
        yield break;
    }

    IEnumerator C1P2_ShadowMinions(UpdatedCombatChallenge challenge)
    {
        if (PlayerCharacter.Taltaren.AdditionalAbilities.Contains("TALTAREN_SUMMON_SWORD"))
        {
            challenge.ExecuteNonCombatAbility("TALTAREN_SUMMON_SWORD", challenge.Taltaren);
        }
        else
        {
            challenge.ExecuteNonCombatAbility("TALTAREN_SUMMON_SHIELD", challenge.Taltaren);
        }
        challenge.InitializeFinished(challenge.IsRestartPlay);
        yield break;
    }

    IEnumerator C1P2_ShadowBoss(UpdatedCombatChallenge challenge)
    {
        Debug.Log("Shadow boss init + " + challenge.IsRestartPlay);

        // On a restart, every summoned shadow minion found in the scene is destroyed before
        // handing back.
        if (challenge.IsRestartPlay)
        {
            var minions = GameObject.FindObjectsOfType<UpdatedCombatChallengeEntity_SummonedShadowMinion>();

            for (int i = 0; i < minions.Length; i++)
            {
                Destroy(minions[i].gameObject);
            }
        }

        challenge.InitializeFinished(challenge.IsRestartPlay);
        yield break;
    }

}
