/*
 * Turns the assigned movement particles on or off as the entity starts or stops moving, and plays
 * an optional spell-cast effect on request. MovementUpdate compares the new moving flag with the
 * one kept from the previous call, sets emission, and then stores the new flag for the next call.
 */
using UnityEngine;

public class CombatChallengeEntityParticles : MonoBehaviour {
    bool isMoving;

    public ParticleSystem MovingParticles;
    public SpellCastEffect SpellCastEffect;

    public void MovementUpdate( bool startedMoving ) {
        if ( MovingParticles == null ) {
            return;
        }

        int state = MovementState( startedMoving );
        switch ( state ) {
            case 0:
                MovingParticles.enableEmission = true;
                break;
            case 1:
                MovingParticles.enableEmission = false;
                break;
            case 2:
                MovingParticles.enableEmission = true;
                break;
            case 3:
                MovingParticles.enableEmission = false;
                break;
        }

        isMoving = startedMoving;
    }

    /// <summary>
    /// Codes the previous and new flags as 0 started, 1 stopped, 2 still moving and 3 still idle.
    /// In every case emission ends up matching the new flag.
    /// </summary>
    private int MovementState( bool startedMoving ) {
        if ( !isMoving && startedMoving ) {
            return 0;
        } else if ( isMoving && !startedMoving ) {
            return 1;
        } else if ( isMoving && startedMoving ) {
            return 2;
        } else {
            return 3;
        }
    }

    public void DisplayCastingParticles() {
        if ( SpellCastEffect == null ) {
            return;
        }

        SpellCastEffect.Play();
    }
}
