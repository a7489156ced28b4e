/*
 * Specializes a combat entity type whose summoned weapon state changes its visuals, animation
 * choice, first-attack timing and damage. While any of the four sword states is set, animation
 * names try a "_1"-prefixed clip and attack index 0 waits 0.6. A summoned sword or shield triples
 * damage against targets named Shadow Minion or Shadow Boss. EnableSword only toggles objects and
 * never assigns WeaponState.
 */
using System;
using UnityEngine;

public class TaltarenEntity : CombatChallengeEntityType {
    public enum TaltarenWeaponState {
        BASIC,
        NORMAL_SWORD_1,
        NORMAL_SWORD_2,
        NORMAL_SWORD_3,
        NORMAL_SHIELD,
        CRYSTAL_SWORD,
        CRYSTAL_SHIELD
    }

    /// <summary>
    /// Every override below reads this field. EnableSword acts on its argument instead, so callers
    /// keep the two in step.
    /// </summary>
    public TaltarenWeaponState WeaponState;

    public GameObject CrystalShieldObject;
    public GameObject CrystalSword;
    public GameObject Sword1;
    public GameObject Sword2;
    public GameObject Sword3;

    public override string OverwriteAnimation( string currentAnimation ) {
        if ( WeaponState == TaltarenWeaponState.CRYSTAL_SWORD ||
            WeaponState == TaltarenWeaponState.NORMAL_SWORD_1 ||
            WeaponState == TaltarenWeaponState.NORMAL_SWORD_2 ||
            WeaponState == TaltarenWeaponState.NORMAL_SWORD_3 ) {
            Debug.Log("Overwriting " + currentAnimation + " With _1" + currentAnimation);
            // The base lookup is used when no clip of that name exists. For example, "Attack"
            // becomes "_1Attack" only if that clip is present.
            if (Owner.Animation["_1" + currentAnimation]) {
                return "_1" + currentAnimation;
            }
        }

        return base.OverwriteAnimation( currentAnimation );
    }

    public override float OverwriteAttackDelay( float currentDelay, int index ) {
        if ( WeaponState == TaltarenWeaponState.CRYSTAL_SWORD ||
            WeaponState == TaltarenWeaponState.NORMAL_SWORD_1 ||
            WeaponState == TaltarenWeaponState.NORMAL_SWORD_2 ||
            WeaponState == TaltarenWeaponState.NORMAL_SWORD_3 ) {
            // Only the first attack is retimed. Other indices and non-sword states fall through to
            // the base override.
            if ( index == 0 ) {
                Debug.Log("Overwrite attack delay for crystal sword");
                return 0.6f;
            }
        }
        
        return base.OverwriteAttackDelay( currentDelay, index );
    }

    public override float GetDamageMod( CombatChallengeEntity target ) {
        // Targets without an entity type get the base modifier before any name check.
        if ( target.EntityType == null )
            return base.GetDamageMod( target );

        if (HasShieldSummoned() || HasSwordSummoned()) {
            // The match is on the exact name. For example, a target named "Shadow Boss" takes 3.0
            // while a sword or shield is summoned.
            if (target.Name == "Shadow Minion" || target.Name == "Shadow Boss") {
                return 3.0f;
            }
        }

        return base.GetDamageMod(target);
    }

    public bool HasSwordSummoned() {
        return WeaponState == TaltarenWeaponState.CRYSTAL_SWORD ||
            WeaponState == TaltarenWeaponState.NORMAL_SWORD_1 ||
            WeaponState == TaltarenWeaponState.NORMAL_SWORD_2 ||
            WeaponState == TaltarenWeaponState.NORMAL_SWORD_3;
    }

    public bool HasShieldSummoned() {
        return WeaponState == TaltarenWeaponState.CRYSTAL_SHIELD ||
            WeaponState == TaltarenWeaponState.NORMAL_SHIELD;
    }

    
    /// <summary>
    /// For a sword state, shows exactly one sword object, and for BASIC hides all four. Shield
    /// states change nothing, and CrystalShieldObject is never touched here.
    /// </summary>
    public void EnableSword(TaltarenWeaponState stateSword) {
        switch (stateSword) {
            case TaltarenWeaponState.BASIC:
                Sword1.SetActive( false );
                Sword2.SetActive( false );
                Sword3.SetActive( false );
                CrystalSword.SetActive( false );
                break;
            case TaltarenWeaponState.NORMAL_SWORD_1:
                Sword1.SetActive( true );
                Sword2.SetActive( false );
                Sword3.SetActive( false );
                CrystalSword.SetActive( false );
                break;
            case TaltarenWeaponState.NORMAL_SWORD_2:
                Sword1.SetActive( false );
                Sword2.SetActive( true );
                Sword3.SetActive( false );
                CrystalSword.SetActive( false );
                break;
            case TaltarenWeaponState.NORMAL_SWORD_3:
                Sword1.SetActive( false );
                Sword2.SetActive( false );
                Sword3.SetActive( true );
                CrystalSword.SetActive( false );
                break;
            case TaltarenWeaponState.CRYSTAL_SWORD:
                Sword1.SetActive( false );
                Sword2.SetActive( false );
                Sword3.SetActive( false );
                CrystalSword.SetActive( true );
                break;
            case TaltarenWeaponState.NORMAL_SHIELD:
            case TaltarenWeaponState.CRYSTAL_SHIELD:
                break;
            default:
                throw new ArgumentOutOfRangeException( "stateSword" );
        }
    }

}
