/*
 * Plays an entity's running, attack and hit clips by name through SoundManager channels keyed
 * "RUNNING", "SPELL" and "HIT". Attack clips can be picked by index or at random. Hit clips are
 * picked only at random and are passed with an extra 0.5 argument.
 */
using UnityEngine;
using System.Collections.Generic;

public class CombatChallengeEntitySoundData : MonoBehaviour {
    public string RunningSound;
    public List<string> AttackSounds;
    public List<string> HitSounds;

    public void PlayRunningSound() {
        if ( RunningSound == string.Empty )
            return;
        SoundManager.Instance.GetManager( "RUNNING" ).PlayClip( RunningSound );
    }

    public void StopRunningSound() {
        SoundManager.Instance.GetManager( "RUNNING" ).Stop();
    }

    public void PlayAttackSound( int index ) {
        if ( index >= AttackSounds.Count )
            return;
        SoundManager.Instance.GetManager( "SPELL" ).PlayClip( AttackSounds[ index ] );
    }

    public void PlayRandomAttackSound() {
        if ( AttackSounds.Count == 0 )
            return;
        // Random.Range with int arguments excludes the maximum, so the index runs from 0 to
        // Count-1.
        string clipName = AttackSounds[ UnityEngine.Random.Range( 0, AttackSounds.Count ) ];
        SoundManager.Instance.GetManager( "SPELL" ).PlayClip( clipName );
    }

    public void PlayRandomHitSound() {
        if ( HitSounds.Count == 0 )
            return;
        string clipName = HitSounds[ UnityEngine.Random.Range( 0, HitSounds.Count ) ];
        SoundManager.Instance.GetManager( "HIT" ).PlayClip( clipName, 0.5f );
    }
}
