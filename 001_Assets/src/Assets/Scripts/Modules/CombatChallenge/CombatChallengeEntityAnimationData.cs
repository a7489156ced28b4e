/*
 * Returns the delay for one attack from an inspector list, letting a CombatChallengeEntityType on
 * the same object adjust it.
 */
using UnityEngine;
using System.Collections.Generic;

public class CombatChallengeEntityAnimationData : MonoBehaviour {
    public List<float> AttackDelays;

    public float GetAttackDelay( int index ) {
        CombatChallengeEntityType entityType = GetComponent<CombatChallengeEntityType>();
        // An index past the end of the list starts from 0.0, which the entity type may still
        // replace.
        if ( index >= AttackDelays.Count ) {
            if ( entityType ) {
                return entityType.OverwriteAttackDelay( 0.0f, index );
            }
            return 0.0f;
        }
        if ( entityType ) {
            return entityType.OverwriteAttackDelay( AttackDelays[ index ], index );
        }
        return AttackDelays[ index ];
    }
}
