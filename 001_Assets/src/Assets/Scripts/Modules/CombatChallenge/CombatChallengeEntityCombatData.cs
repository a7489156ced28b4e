/*
 * Holds an entity's hitpoints and derives its combat numbers from Stats and Weapon through static
 * formulas. TakeDamage scales incoming damage by defense and DamageTakenPercent and then floors
 * hitpoints at zero. Load and Save copy state to and from a PlayerCharacter; Save writes back
 * Hitpoints but not MaxHitpoints.
 */
using UnityEngine;

public class CombatChallengeEntityCombatData : MonoBehaviour {
    #region Health

    public int Hitpoints;
    public int MaxHitpoints;
    public float DamageTakenPercent = 1;
    public bool IsAlive {
        get {
            return Hitpoints > 0;
        }
    }

    public float HealthPercentage {
        get {
            return ( (float)Hitpoints / (float)MaxHitpoints );
        }
    }

    public bool IsHealthCritical {
        get {
            return HealthPercentage <= 0.3f;
        }
    }

    #endregion

    public CombatChallengeEntity Owner;

    void Awake() {
        Owner = GetComponent<CombatChallengeEntity>();
    }

    public virtual int TakeDamage( CombatChallengeEntity by, int amount, DamageType damageType ) {

        // For example, Defense 20 gives a reduction of 0.6, so 50 damage with DamageTakenPercent 1
        // becomes (int)(0.4 × 50) = 20. MAGIC damage ignores both the reduction and
        // DamageTakenPercent.
        int reducedDamage = (int)( ( 1.0f - CalculateDamageReduction() ) * amount * DamageTakenPercent );

        if ( damageType == DamageType.MAGIC ) {
            // magic doesnt respect damage reduction
            reducedDamage = amount;
        }

        Debug.Log( "Took " + reducedDamage + " damage - reduced from " + amount );

        Hitpoints -= reducedDamage;

        if ( Hitpoints <= 0 ) {
            Hitpoints = 0;
        }

        return reducedDamage;
    }

    public virtual void Heal( CombatChallengeEntity by, int amount ) {
        // Clamped between zero and MaxHitpoints. Replaying idle lets the critical stance end once
        // health rises above 30%.
        Hitpoints = Mathf.Clamp( Hitpoints + amount, 0, MaxHitpoints );

        Debug.Log( "Healed for " + amount );

        Owner.PlayIdleAnimation( false, 0.5f );
    }

    public virtual int CalculateDamage() {
        if ( Input.GetKey( KeyCode.RightShift ) ) {
            return 1000;
        } else if ( Input.GetKey( KeyCode.RightControl ) ) {
            return 5;
        }

        return DamageFormula( this );
    }

    public virtual float CalculateDamageReduction() {
        return DefenseFormula( this );
    }

    public virtual float CalculateCritChance() {
        return CritChanceFormula( this );
    }

    public virtual float CalculateEvadeChance() {
        return EvadeChanceFormula( this );
    }

    #region Stats
    // placeholder stats and formulas

    // multipliers
    public CombatChallengeEntityStats Stats;
    public CombatChallengeEntityWeapon Weapon;

    private static int DamageFormula( CombatChallengeEntityCombatData data ) {
        // For example, Strength 10 with WeaponDamage 7 gives 27.
        return data.Stats.Strength * 2 + data.Weapon.WeaponDamage;
    }

    private static float DefenseFormula( CombatChallengeEntityCombatData data ) {
        // Reduction is capped at 0.85, which is reached near Defense 28.3, and negative defense is
        // floored at 0.
        return Mathf.Clamp( ( data.Stats.Defense / 25f ) * 0.75f, 0f, 0.85f );
    }

    private static float CritChanceFormula( CombatChallengeEntityCombatData data ) {
        return data.Stats.BaseCritChance;
    }

    private static float EvadeChanceFormula( CombatChallengeEntityCombatData data ) {
        // Speed 25 adds 0.45 to the base chance, and this value is not capped.
        return data.Stats.BaseEvadeChance + ( data.Stats.Speed / 25f ) * 0.45f;
    }
    #endregion

    #region Save/Load

    public void Load( PlayerCharacter playerCharacter ) {
        Stats.Load( playerCharacter );

        this.Hitpoints = playerCharacter.Hitpoints;
        this.MaxHitpoints = playerCharacter.MaxHitpoints;
    }

    public void Save( PlayerCharacter playerCharacter ) {
        Stats.Save( playerCharacter );

        playerCharacter.Hitpoints = Hitpoints;
    }

    #endregion
}
