/*
 * Drives one combatant in a turn-based challenge. Initialize wires up the sibling combat-data,
 * particle and AI components and merges any saved player-character stats. The challenge then calls
 * StartOfTurn, TakeDamage, Stun and StunEnded, while Update advances any pending move every frame.
 * Incoming damage goes through the entity type's modifier first, then the combat data's reduction,
 * and the final amount is reported through OnDamaged. Stun is a turn counter that also decides the
 * idle clip, and sounds go to a sibling sound component that is looked up on each call.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CombatChallengeEntity : MonoBehaviour {
    // basic info
    public string Name;
    public int Level;
    public bool IsAI = true; // is CPU controlled
    public CombatChallengeAI AI;
    public List<string> Abilities;
    public MinimumStunLevel MinimumStunLevel;
    public string AttackAbility = string.Empty;

    public Animation Animation; // reference to the characters animations
    public StunnedEffect StunnedEffect; // the effect that shows when character is stunned
    /// <summary>
    /// Looked up in Initialize; Update null-checks it, so movement still works on entities without
    /// a particle component.
    /// </summary>
    CombatChallengeEntityParticles particleHandler;
    CombatChallengeEntityType entityType;

    // Sockets - effects can attach to
    public List<SocketData> Sockets;

    // Damaged event link
    public Action<CombatChallengeEntity, CombatChallengeEntity, int, string, DamageType> OnDamaged; // entity, damageTaken

    /// <summary>
    /// Assigned from the sibling component in Initialize. When it is missing, IsAlive reports true
    /// and TakeDamage skips the stat-based reduction.
    /// </summary>
    public CombatChallengeEntityCombatData CombatStats;
    public bool IsDefending;

    #region Movement

    /// <summary>
    /// Holds the destination of a POINT move. For a TARGET move, Update recomputes it every frame
    /// as the offset stop point, and IsAtTarget measures against it.
    /// </summary>
    Vector3 targetPoint = Vector3.zero;
    public float MovementSpeed = 5.0f;
    public bool DisplayMovementParticles = true;
    public enum MoveToType { POINT, TARGET, NOTHING };
    public MoveToType moveToType = MoveToType.NOTHING;

    #endregion

    /// <summary>
    /// Caches the first successful lookup. If the component is absent, the field stays null and
    /// every access repeats GetComponent.
    /// </summary>
    public CombatChallengeEntityType EntityType {
        get {
            if ( entityType == null ) {
                entityType = GetComponent<CombatChallengeEntityType>();
            }
            return entityType;
        }
    }

    /// <summary>
    /// CombatStats must be fetched before LoadCharacterStats writes into it, and the AI is
    /// initialized last so it sees the loaded stats and abilities. Resetting stunnedCount and
    /// ending the stunned effect clears stun left over from an earlier challenge.
    /// </summary>
    public void Initialize( CombatChallenge challenge ) {
        particleHandler = GetComponent<CombatChallengeEntityParticles>();
        CombatStats = GetComponent<CombatChallengeEntityCombatData>();
        Challenge = challenge;
        stunnedCount = 0;

        if ( StunnedEffect != null )
            StunnedEffect.End();

        // Works on an array snapshot of the buff components, so removing buffs inside the loop
        // does not change what it iterates.
        ClearBuffs();

        LoadCharacterStats();

        if ( AI ) {
            AI.Initialize( this, challenge );
        }
    }

    private void ClearBuffs() {
        BaseBuff[] buffs = GetComponents<BaseBuff>();
        for ( int i = buffs.Length - 1; i >= 0; i-- ) {
            buffs[i].Remove();
        }
    }

    void Awake() {
        PlayIdleAnimation( false, 0, false );
    }

    /// <summary>
    /// Does nothing when no team member matches Name, so the entity keeps its inspector values.
    /// Otherwise it overwrites stats and hitpoints and appends abilities; Abilities must already be
    /// a non-null list.
    /// </summary>
    private void LoadCharacterStats() {
        PlayerCharacter pc = PlayerTeam.Instance.GetCharacter(Name);
        if(pc != null)
        {
            Debug.Log("Loading additional abilities");
            CombatStats.Load(pc);

            // Skips abilities already in the list. For example, merging [Fire, Heal] into [Fire]
            // yields [Fire, Heal].
            foreach(var ability in pc.AdditionalAbilities)
            {
                if (Abilities.Contains(ability))
                    continue;
                Debug.Log("Loading additional ability: " + ability);
                Abilities.Add(ability);
            }
        }
    }

    public void SaveCharacterStats() {
        PlayerCharacter pc = PlayerTeam.Instance.GetCharacter(Name);
        if (pc != null) {
            CombatStats.Save(pc);
        }
    }

    protected CombatChallenge Challenge { get; set; }

    public void UseAbility( Ability a, AbilityContext context, Action<AbilityContext> onFinished ) {
        a.Cast( context, onFinished );
    }

    /// <summary>
    /// Number of turns the stun lasts. Stun raises it, StunEnded lowers it, and any positive value
    /// counts as stunned.
    /// </summary>
    protected int stunnedCount;
    public bool IsStunned {
        get {
            return stunnedCount > 0;
        }
    }

    public bool IsAlive {
        get {
            if ( CombatStats == null )
                return true;
            return CombatStats.IsAlive;
        }
    }

    public bool IsPlayerControlled {
        get {
            // An entity is player controlled only when it has no AI component and IsAI is false.
            return AI == null && !IsAI;
        }
    }

    public bool IsProtected {
        get {
            List<BaseBuff> buffs = GetBuffs();
            foreach ( BaseBuff b in buffs ) {
                if ( b is ProtectBuff ) {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Perform movement towards a given point.
    /// </summary>
    /// <param name="point">The point to move towards.</param>
    /// <param name="movementSpeed">The speed in units/second to move at.</param>
    /// <param name="displayMovingParticles">If movement partciles should be shown.</param>
    public void MoveToPoint( Vector3 point, float movementSpeed, bool displayMovingParticles = true ) {
        targetPoint = point;
        MovementSpeed = movementSpeed;
        DisplayMovementParticles = displayMovingParticles;
        moveToType = MoveToType.POINT;
    }

    // target offset is used as a distance from target to stop the entity before it gets to the target (this prevents entity from overlapping the player)
    public void MoveToTarget( Transform t, float speed, float offset = 0, bool displayMovingParticles = true ) {
        // t must be non-null because its position is read here and on every Update while moving.
        targetTransform = t;
        targetDistance = offset;
        targetPoint = targetTransform.position;
        MovementSpeed = speed;
        DisplayMovementParticles = displayMovingParticles;
        moveToType = MoveToType.TARGET;
    }

    void Update() {
        switch ( moveToType ) {
            case MoveToType.POINT:
                Vector3 delta = targetPoint - transform.position;
                float dist = delta.magnitude;
                delta.Normalize();
                Debug.DrawLine( transform.position, targetPoint, Color.red );

                // When the remaining distance is smaller than one frame's step, the entity snaps
                // onto the point and stops, so it never overshoots. For example, at speed 5 and
                // deltaTime 0.02 the step is 0.1, so a remaining distance of 0.08 snaps.
                if ( dist < ( MovementSpeed * Time.deltaTime ) ) {
                    transform.position += delta * ( dist );
                    moveToType = MoveToType.NOTHING;
                    if (particleHandler && DisplayMovementParticles) {
                        particleHandler.MovementUpdate(false);
                    }
                } else {
                    transform.position += delta * MovementSpeed * Time.deltaTime;
                    if (particleHandler && DisplayMovementParticles) {
                        particleHandler.MovementUpdate(true);
                    }
                }
                break;
            case MoveToType.TARGET:
                // Follows a moving target by re-reading its position every frame. The stop point
                // is pulled back toward this entity by targetDistance along the line between them,
                // so an offset of 1 halts one unit short.
                targetPoint = targetTransform.position;
                Vector3 delta2 = targetPoint - transform.position;
                float dist2 = delta2.magnitude;
                delta2.Normalize();

                targetPoint = targetPoint - delta2 * targetDistance;
                dist2 = Vector3.Distance( transform.position, targetPoint );

                Debug.DrawLine( transform.position, targetPoint, Color.red );

                if ( dist2 < ( MovementSpeed * Time.deltaTime ) ) {
                    transform.position += delta2 * ( dist2 ); // plants it directly on the position instead of a last speed-based step
                    moveToType = MoveToType.NOTHING;
                    if (particleHandler && DisplayMovementParticles) {
                        particleHandler.MovementUpdate(false);
                    }
                } else {
                    transform.position += delta2 * MovementSpeed * Time.deltaTime;
                    if (particleHandler && DisplayMovementParticles) {
                        particleHandler.MovementUpdate(true);
                    }
                }
                break;
            default:
                // When no move is pending, the particles are told that movement has stopped on
                // every frame.
                if (particleHandler && DisplayMovementParticles) {
                    particleHandler.MovementUpdate(false);
                }
                break;
        }
    }

    public void LookAtPoint( Vector3 point ) {
        transform.LookAt( point );
    }

    public virtual void BuffApplied( BaseBuff buff ) { }

    public virtual void BuffRemoved( BaseBuff baseBuff ) { }



    Transform targetTransform;
    float targetDistance;

    public DamageType BaseAttackDamageType;

    #region Buffs

    public List<BaseBuff> GetBuffs() {
        return new List<BaseBuff>( GetComponents<BaseBuff>() );
    }

    #endregion
    // entity events
    public virtual void StartOfTurn() {
        // Defending lasts only until the owner's next turn. It is cleared before the idle clip is
        // chosen, so the defensive stance is replaced.
        if ( IsDefending ) {
            IsDefending = false;
        }

        PlayIdleAnimation( false, 0.1f );

        // GetBuffs returns a new list, so buffs that remove themselves in OwnerStartOfTurn do not
        // disturb the loop.
        List<BaseBuff> buffs = GetBuffs();
        foreach ( BaseBuff b in buffs ) {
            b.OwnerStartOfTurn();
        }
    }

    public virtual void TakeDamage( CombatChallengeEntity by, int amount, string customMessage = "", DamageType damageType = DamageType.NORMAL ) {
        if ( EntityType != null ) {
            // The type modifier runs first and the combat data's reduction runs on its output. The
            // amount passed to OnDamaged is therefore the final one, or just the modified amount
            // when there is no combat data.
            amount = EntityType.GetDamageTakenMod( by, damageType, amount );
        }

        if ( CombatStats != null ) {
            amount = CombatStats.TakeDamage( by, amount, damageType );
        }

        // Buffs are stripped on death so that none of them act on a dead entity.
        if ( !IsAlive ) {
            ClearBuffs();
        }

        PlayHitSound();

        // Every hit grants one spirit, whatever the damage amount.
        int spiritGained = 1;
        PlayerInventory.Instance.GainSpirit( spiritGained );

        // Any hit ends a stun completely rather than shortening it by one turn.
        if ( IsStunned ) {
            StunEnded( true );
        }

        if ( OnDamaged != null ) {
            OnDamaged( this, by, amount, customMessage, damageType );
        }
    }

    public bool IsAtTarget {
        get {
            // Compares against targetPoint, which a TARGET move keeps refreshing, with a tolerance
            // of 0.05 units.
            return Vector3.Magnitude( targetPoint - transform.position ) <= 0.05f;
        }
    }

    /// <summary>
    /// Signed angle in degrees between two directions as seen around axis. Both directions are
    /// flattened onto the plane perpendicular to axis, and the sign comes from which way their
    /// cross product faces. For example, forward to right around up gives +90, and right to forward
    /// gives -90.
    /// </summary>
    public static float AngleAroundAxis( Vector3 dirA, Vector3 dirB, Vector3 axis ) {
        dirA = dirA - Vector3.Project( dirA, axis );
        dirB = dirB - Vector3.Project( dirB, axis );

        float angle = Vector3.Angle(dirA, dirB);
        return angle * (Vector3.Dot(axis, Vector3.Cross(dirA, dirB)) < 0 ? -1 : 1);
    }


    #region Animations

    public void PlayDamageTakenAnimation() {
        string hitAnim = "LightHit";

        if ( CombatStats.IsHealthCritical && Animation[ "CriticalStanceHit" ] ) {
            hitAnim = "CriticalStanceHit";
        }

        // Stops a hit clip that is already playing, so a repeated hit restarts it instead of
        // continuing.
        if ( Animation.IsPlaying( hitAnim ) ) {
            Animation.Rewind();
            Animation.Stop();
        }

        PlayAnimation( hitAnim, false, 0.1f );

        PlayIdleAnimation( true, 0.1f );
    }

    public void PlayDeathAnimation() {
        string deathAnim = "Death";
        if ( CombatStats.IsHealthCritical && Animation[ "CriticalStanceDeath" ] ) {
            deathAnim = "CriticalStanceDeath";
        }
        PlayAnimation( deathAnim, false, 0.1f );
    }

    /// <summary>
    /// Picks the clip by priority: Idle, then DefensiveStance when defending, then CriticalStance
    /// when health is critical and not defending, then Stunned when allowed. A clip is chosen only
    /// if it exists, and plain Idle starts at a random phase. Awake passes false for
    /// canUseStunnedAnimation.
    /// </summary>
    public void PlayIdleAnimation( bool queue, float crossfadeTime = 0.0f, bool canUseStunnedAnimation = true) {
        string idleAnim = "Idle";

        if ( IsDefending )
            idleAnim = "DefensiveStance";

        if ( CombatStats && CombatStats.IsHealthCritical && Animation[ "CriticalStance" ] && !IsDefending ) {
            idleAnim = "CriticalStance";
        }

        if ( IsStunned && canUseStunnedAnimation ) {
            if ( Animation[ "Stunned" ] != null ) {
                idleAnim = "Stunned";
            }
        }

        bool randomizeStart = false;
        if ( idleAnim == "Idle" ) {
            randomizeStart = true;
        }

        // A dead entity is held on the last frame of Death instead of idling.
        if ( CombatStats != null && !CombatStats.IsAlive ) {
            Animation.Play( "Death" );
            Animation[ "Death" ].normalizedTime = 1.0f;
            return;
        }

        PlayAnimation( idleAnim, queue, crossfadeTime, randomizeStart );
    }

    public void PlayAnimationFollowedByIdle( string animName, bool queue, float crossfadeTime = 0.0f, bool randomizeStart = false ) {
        PlayAnimation( animName, queue, crossfadeTime, randomizeStart );
        PlayIdleAnimation( true, 0.1f );
    }

    /// <summary>
    /// The entity type can remap the name first. A missing clip is logged and ignored, a positive
    /// crossfade blends instead of cutting, and queue waits for the current clip to finish.
    /// </summary>
    public void PlayAnimation( string animName, bool queue, float crossfadeTime = 0.0f, bool randomizeStart = false ) {
        CombatChallengeEntityType entityType = GetComponent<CombatChallengeEntityType>();
        if ( entityType ) {
            animName = entityType.OverwriteAnimation( animName );
        }

        AnimationState anim = Animation[ animName ];
        if ( anim == null ) {
            Debug.Log( "Tried to play animation: " + animName + " but animation was not available on " + gameObject );
            return;
        }
        if ( randomizeStart ) {
            Animation[ animName ].normalizedTime = UnityEngine.Random.Range( 0.0f, 1.0f );
        }
        if ( crossfadeTime > 0.0f ) {
            if ( queue ) {
                Animation.CrossFadeQueued( animName, crossfadeTime );
            } else {
                Animation.CrossFade( animName, crossfadeTime );
            }
        } else {
            if ( queue ) {
                Animation.PlayQueued( animName );
            } else {
                Animation.Play( animName );
            }
        }
    }

    public string BeginAttackAnimation() {
        string animStr = GetComboAnimation( 1 );
        PlayAnimation( animStr, false, 0.1f );
        return animStr;
    }

    public void EndTurn() {
        Challenge.EndTurn( this );
    }

    /// <summary>
    /// Falls back to Attack1 when the numbered clip is missing, so GetComboAnimation(3) on an
    /// entity with only Attack1 returns Attack1 before remapping.
    /// </summary>
    public string GetComboAnimation( int i ) {
        string animation = string.Empty;

        if ( Animation[ "Attack" + i ] == null ) {
            animation = "Attack1";
        } else {
            animation = "Attack" + i;
        }

        return OverwriteAnimationHelper( animation );
    }
     
    string OverwriteAnimationHelper(string anim)
    {
        var entType = GetComponent<CombatChallengeEntityType>();
        if(entType)
        {
            return entType.OverwriteAnimation(anim);
        }
        return anim;
    }


    #endregion


    #region Effects

    public virtual void Stun( int turns ) {
        if ( !IsAlive )
            return;

        // Keeps the longer stun rather than adding them: Stun(2) while three turns remain leaves
        // three, and Stun(3) at one turn raises it to three. Dead entities are ignored.
        if ( turns > stunnedCount ) {
            stunnedCount = turns;
        }

        if ( StunnedEffect != null ) {
            StunnedEffect.Start();
        }

        Array.ForEach( GetComponents<CombatChallengeEntityType>(), x => x.Stunned() );
    }

    public virtual void StunEnded( bool removeCompletely = false ) {
        if ( !IsStunned )
            return;

        // Removes one turn per call; removeCompletely clears all of them. The effect ends and the
        // idle clip plays only once the count reaches zero.
        stunnedCount--;

        if ( removeCompletely ) {
            stunnedCount = 0;
        }

        if ( IsStunned )
            return;

        PlayIdleAnimation( false, 0.2f );

        if ( StunnedEffect != null ) {
            StunnedEffect.End();
        }

        Array.ForEach( GetComponents<CombatChallengeEntityType>(), x => x.StunEnded() );
    }

    public void BegunAttackAnimation() {
        Array.ForEach( GetComponents<CombatChallengeEntityType>(), x => x.BegunAttackAnimation() );
    }

    public void EndedAttackAnimation() {
        Array.ForEach( GetComponents<CombatChallengeEntityType>(), x => x.EndedAttackAnimation() );
    }

    #endregion

    #region Sounds

    public void PlayRunningSound() {
        CombatChallengeEntitySoundData sounds = GetComponent<CombatChallengeEntitySoundData>();
        if ( sounds ) {
            sounds.PlayRunningSound();
        }
    }

    public void StopRunningSound() {
        CombatChallengeEntitySoundData sounds = GetComponent<CombatChallengeEntitySoundData>();
        if ( sounds ) {
            sounds.StopRunningSound();
        }
    }

    public void PlayAttackSound( int index ) {
        CombatChallengeEntitySoundData sounds = GetComponent<CombatChallengeEntitySoundData>();
        if ( sounds ) {
            sounds.PlayAttackSound( index );
        }
    }

    public void PlayRandomAttackSound() {
        CombatChallengeEntitySoundData sounds = GetComponent<CombatChallengeEntitySoundData>();
        if ( sounds ) {
            sounds.PlayRandomAttackSound();
        }
    }

    public void PlayHitSound() {
        CombatChallengeEntitySoundData sounds = GetComponent<CombatChallengeEntitySoundData>();
        if ( sounds ) {
            sounds.PlayRandomHitSound();
        }
    }

    #endregion

    #region Combat Utility

    public void ExecuteProtection( Vector3 from ) {
        // Finds the first ProtectBuff on the entity, if any; nothing happens when there is none.
        ProtectBuff protectBuff = (ProtectBuff)GetBuffs().Find( x => x is ProtectBuff );
        if ( protectBuff ) {
            protectBuff.ExecuteProtect( from );
        }
    }

    public ProtectBuff GetProtection() {
        return (ProtectBuff)GetBuffs().Find( x => x is ProtectBuff );
    }

    public string GetAttackAbility() {
        // Only the empty string falls back to ATTACK; any other value, including null, is returned
        // unchanged.
        if ( AttackAbility == string.Empty ) {
            return "ATTACK";
        }

        return AttackAbility;
    }

    public bool IsFriendly( CombatChallengeEntity target ) {
        // Friendliness compares only the IsAI flags, so two AI entities are friendly to each
        // other.
        return IsAI == target.IsAI;
    }
    #endregion
}
