/*
 * Models one combatant in a turn-based challenge: its stats, health, stun count, buffs and facing,
 * and how its animations are chosen and played. EntityStats supplies the damage, damage-reduction,
 * crit and evade numbers, and both it and the entity can be filled from a PlayerCharacter.
 * Movement coroutines step the transform toward a point each frame and then return to idle. Facing
 * is split in two: LookAtPoint and LookAtPointSmooth set WantedForward, and Update turns toward it
 * while the challenge is started. Every clip request goes through GetAnimation, which resolves
 * prefixed or suffixed clip names before falling back to the plain name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class AnimationData
{
    public string Attack1 = "Attack1";
    public float Attack1HitPercentage = 0.5f;

    public string AttackToIdle1 = "AttackToIdle1";

    public string Death = "Death";

    public string DefensiveStance = "DefensiveStance";

    public string Idle = "Idle";
    public string IdleCritical = "IdleCritical";

    public string Run = "Run";

    public string Withdraw = "Withdraw";
    public string WithdrawToIdle = "WithdrawToIdle";
}

[Serializable]
public class EntityStats
{
    public float CriticalStrikeChance = 0.05f;

    public int Defense = 5;

    public float EvadeChance = 0.05f;

    public int Intellect = 5;

    public int Speed = 5;

    public int Strength = 5;

    /// <summary>
    /// Damage is twice Strength, so the default Strength of 5 gives 10.
    /// </summary>
    public int BaseDamage
    {
        get { return DamageFormula(this); }
    }

    /// <summary>
    /// Defense 5 gives 1 - (5/25)*0.75 = 0.85 of damage taken, and Defense 25 gives 0.25. The
    /// reduction is capped at 0.85, which is reached from about Defense 28.3, so the result never
    /// drops below 0.15. Negative Defense clamps to no reduction, giving 1.
    /// </summary>
    public float DamageTakenPercent
    {
        get { return DamageTakenFormula(this); }
    }

    private static int DamageFormula(EntityStats data)
    {
        return data.Strength*2;
    }

    private static float DamageTakenFormula(EntityStats data)
    {
        return 1f - Mathf.Clamp((data.Defense/25f)*0.75f, 0f, 0.85f);
    }

    /// <summary>
    /// Random.value lies in the inclusive range [0,1], so a chance of 0.05 succeeds on about 5% of
    /// rolls.
    /// </summary>
    public bool RollCrit()
    {
        return Random.value <= CriticalStrikeChance;
    }

    public bool RollEvade()
    {
        return Random.value <= EvadeChance;
    }

    /// <summary>
    /// The null check covers both null and destroyed Unity objects. Only the four integer stats are
    /// copied, so the crit and evade chances keep their current values.
    /// </summary>
    public void LoadFromTeamMember(PlayerCharacter teamChar)
    {
        if (!teamChar)
        {
            return;
        }

        Strength = teamChar.CombatChallengeData.Strength;
        Speed = teamChar.CombatChallengeData.Speed;
        Defense = teamChar.CombatChallengeData.Defense;
        Intellect = teamChar.CombatChallengeData.Intellect;
    }
}

public class UpdatedCombatChallengeEntity : MonoBehaviour
{
    public int ActionsLeft = 1;

    public string AnimationAffix = string.Empty;

    public string AnimationPrefix = string.Empty;

    public Animation Animation;

    public AnimationData AnimationData;

    public string AttackSkill = "ATTACK";

    public GameObject Center;

    public EntityStats EntityStats;

    public int Health = 100;
    public int MaxHealth = 100;

    public bool IsDefending;

    public string Name;
    public string NameLocalizationId;
    /// <summary>
    /// When the localization id is empty, the raw Name is shown as it stands.
    /// </summary>
    public string LocalizedName
    {
        get
        {
            return NameLocalizationId == String.Empty ? Name : LocalizationData.GetData(NameLocalizationId);
        }
    }

    public bool OnPlayerTeam = true;

    public bool Stunned
    {
        get { return StunCount > 0; }
    }

    public GameObject StunEffect;

    public int StunCount = 0;

    /// <summary>
    /// Positive values add turns and negative values remove them. The total is clamped to 0..100,
    /// so StartOfTurn's -1 counts down, and TakeDamage's -100 always clears the stun. Dead entities
    /// ignore the call, which leaves their stun effect untouched.
    /// </summary>
    public void UpdateStun(int turns)
    {
        if (!Alive)
        {
            return;
        }


        StunCount += turns;
        StunCount = Mathf.Clamp(StunCount, 0, 100);

        Debug.Log("Stunning! " + StunCount + " " + Stunned + " " + StunEffect);

        // The effect object, if assigned, follows Stunned, so its visibility always matches the
        // clamped count.
        if (StunEffect)
        {
            if (Stunned)
            {
                StunEffect.SetActive(true);
            }
            else
            {
                StunEffect.SetActive(false);
            }
        }
    }

    public UpdatedCombatChallenge Challenge;

    /// <summary>
    /// The setter truncates: with MaxHealth 100, setting 0.555 gives Health 55.
    /// </summary>
    public float HealthPercent
    {
        get { return Health / (float)MaxHealth; }
        set { Health = (int)(MaxHealth * value); }
    }

    public bool Alive
    {
        // Any positive Health counts as alive, since HealthPercent is positive exactly when Health
        // is.
        get { return HealthPercent > 0f; }
    }

    public GameObject TargetIndicator;

    private EntityAnimation currentAnimationState;
    private EntityAnimation currentState;

    public DamageType BaseAttackDamageType;

    public ParticleSystem RunParticles;
    public GameObject FeetSocket;
    public GameObject CastingParticles;

    public SoundData SoundData = new SoundData();

    public Vector3 WantedForward;

    private void Start()
    {
        WantedForward = transform.forward;
    }
    #region Attack

    public virtual Ability AttackAbility
    {
        get { return InstancedMonoBehaviour<AbilityData>.Instance.GetAbility(AttackSkill); }
    }

    #endregion

    /// <summary>
    /// Player-team entities with a CombatChallengeAI attached are driven by the AI rather than by
    /// the player.
    /// </summary>
    public bool PlayerControlled
    {
        get { return OnPlayerTeam && CombatChallengeAI == null; }
    }

    public CombatChallengeAI CombatChallengeAI;

    public bool IsFriendly(UpdatedCombatChallengeEntity target)
    {
        return OnPlayerTeam == target.OnPlayerTeam;
    }

    /// <summary>
    /// A ProtectBuff counts only while the entity that applied it is still alive.
    /// </summary>
    public bool IsProtected
    {
        get
        {
            foreach (var buff in GetBuffs())
            {
                if (buff is ProtectBuff && (buff as ProtectBuff).AppliedBy.Alive)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Returns the first ProtectBuff found, or null if there is none. Unlike IsProtected, it does
    /// not check whether the buff's applier is alive.
    /// </summary>
    public ProtectBuff GetProtection()
    {
        return (ProtectBuff)GetBuffs().Find(x => x is ProtectBuff);
    }

    #region Movement

    /// <summary>
    /// The Transform's position is re-read every frame, so the entity follows a target that moves.
    /// The loop ends when the entity is within 0.1 units of the stop point, or when one more step
    /// would reach or pass it, in which case it snaps to the point. Idle then plays.
    /// </summary>
    public virtual IEnumerator RunTo(Transform t, float speed, float offset = 0, bool displayMovingParticles = true, string moveType = "")
    {
        PlayRunAnimation(false, 0.1f);
        LookAtPoint(t.transform.position);

        while (true)
        {
            if (Vector3.Distance(transform.position, TargetPosition(t.position, offset)) <= 0.1f)
            {
                if (RunParticles)
                {
                    RunParticles.enableEmission = false;
                }

                break;
            }
            // If this frame's step would cover the remaining distance, the entity snaps to the
            // stop point instead of moving.
            Vector3 dir = TargetPosition(t.position, offset) - transform.position;
            if (dir.magnitude <= speed * Time.deltaTime)
            {
                if (RunParticles)
                {
                    RunParticles.enableEmission = false;
                }

                transform.position = TargetPosition(t.position, offset);
                break;
            }
            if (RunParticles)
            {
                RunParticles.enableEmission = true;
            }
            Vector3 newPos = Vector3.MoveTowards(transform.position, TargetPosition(t.position, offset), Time.deltaTime * speed);
            transform.position = newPos;
            yield return new WaitForEndOfFrame();
        }

        PlayIdleAnimation(true, false, 0.1f);
    }

    /// <summary>
    /// Does the same as the Transform overload, but aims at a fixed point.
    /// </summary>
    public virtual IEnumerator RunTo(Vector3 t, float speed, float offset = 0, bool displayMovingParticles = true, string moveType = "")
    {
        PlayRunAnimation(false, 0.1f);
        LookAtPoint(t);

        while (true)
        {
            if (Vector3.Distance(transform.position, TargetPosition(t, offset)) <= 0.1f)
            {
                if (RunParticles)
                {
                    RunParticles.enableEmission = false;
                }

                break;
            }
            Vector3 dir = TargetPosition(t, offset) - transform.position;
            if (dir.magnitude <= speed * Time.deltaTime)
            {
                if (RunParticles)
                {
                    RunParticles.enableEmission = false;
                }

                transform.position = TargetPosition(t, offset);
                break;
            }
            if (RunParticles)
            {
                RunParticles.enableEmission = true;
            }
            Vector3 newPos = Vector3.MoveTowards(transform.position, TargetPosition(t, offset), Time.deltaTime * speed);
            transform.position = newPos;
            yield return new WaitForEndOfFrame();
        }

        PlayIdleAnimation(true, false, 0.1f);
    }

    /// <summary>
    /// Travels with the Withdraw clip set up by PlayJumpAnimation. It does not turn to face the
    /// point or use run particles, and it snaps to the stop point once within 0.1 units.
    /// </summary>
    public virtual IEnumerator JumpToPoint(Vector3 t, float speed, float offset = 0, bool displayMovingParticles = true, string moveType = "")
    {
        PlayJumpAnimation(false, 0.1f);

        Debug.Log("starting jump");

        while (true)
        {
            var d = Vector3.Distance(transform.position, TargetPosition(t, offset));

            if (d <= 0.1f)
            {
                transform.position = TargetPosition(t, offset);
                break;
            }

            Vector3 newPos = Vector3.MoveTowards(transform.position, TargetPosition(t, offset), Time.deltaTime * speed);

            transform.position = newPos;
            yield return new WaitForEndOfFrame();
        }

        Debug.Log("finished jump");

        PlayIdleAnimation(true, false, 0.1f);
    }

    #endregion

    /// <summary>
    /// Gives the point offset units short of the target, on the side the entity is on now. With the
    /// target at (0,0,0), the entity at (10,0,0) and offset 2, the result is (2,0,0). If the entity
    /// sits exactly on the target, the normalized direction is zero and the target itself is
    /// returned.
    /// </summary>
    private Vector3 TargetPosition(Vector3 targetPos, float offset)
    {
        return targetPos + (transform.position - targetPos).normalized * offset;
    }

    #region Unity Methods

    private void Update()
    {
        if (Challenge != null && Challenge.IsStarted)
        {
            // Turns the forward vector toward WantedForward at 3 units per second. That is why
            // LookAtPointSmooth only needs to set WantedForward.
            transform.forward = Vector3.MoveTowards(transform.forward, WantedForward, Time.deltaTime * 3f);
        }       
    }

    #endregion

    #region Animation

    /// <summary>
    /// Looks up clips in this order: prefix+name+affix, then prefix+name, then the plain name. With
    /// prefix "Orc_", affix "_2" and name "Idle", it tries "Orc_Idle_2", then "Orc_Idle", then
    /// "Idle". A missing clip yields null.
    /// </summary>
    public virtual AnimationState GetAnimation(string anim)
    {
        if (AnimationPrefix == string.Empty && AnimationAffix == string.Empty)
        {
            return Animation[anim];
        }

        if (Animation[AnimationPrefix + anim + AnimationAffix])
        {
            return Animation[AnimationPrefix + anim + AnimationAffix];
        }

        if (Animation[AnimationPrefix + anim])
        {
            return Animation[AnimationPrefix + anim];
        }

        return Animation[anim];
    }

    /// <summary>
    /// When context matters, death comes first, then stun, then defending, then plain idle. Death
    /// and stun play only if GetAnimation resolves a clip, and the early returns leave
    /// currentAnimationState as it was.
    /// </summary>
    public virtual void PlayIdleAnimation(bool contextSensitive = true, bool queue = false, float crossFade = 0.1f, bool randomStart = false, PlayMode mode = PlayMode.StopSameLayer, QueueMode queueMode = QueueMode.CompleteOthers)
    {
        if (contextSensitive)
        {
            if (!Alive)
            {
                if (StunEffect != null)
                {
                    StunEffect.SetActive(false);
                }

                // The death clip is rewound to its start and given normal speed, so it plays from
                // the beginning each time.
                GetAnimation("Death").time = 0f;
                GetAnimation("Death").normalizedSpeed = 1f;

                PlayAnimation("Death", queue, crossFade, randomStart);

                return;
            }

            if (Stunned && GetAnimation("Stunned") != null)
            {
                PlayAnimation("Stunned", queue, crossFade, randomStart);
                return;
            }

            if (IsDefending && GetAnimation("DefensiveStance"))
            {
                Debug.Log("IDLE 4");
                PlayAnimation("DefensiveStance", queue, crossFade, randomStart);
                return;
            }

            PlayAnimation("Idle", queue, crossFade, randomStart);
        }
        else
        {
            PlayAnimation("Idle", queue, crossFade, randomStart);
        }

        currentAnimationState = EntityAnimation.IDLE;
    }

    /// <summary>
    /// Returns the resolved clip name, which can include the prefix or affix, rather than
    /// "Attack1".
    /// </summary>
    public virtual string PlayAttackAnimation1(bool queue = false, float crossFade = 0)
    {
        PlayAnimation("Attack1", queue, crossFade);
        return GetAnimation("Attack1").name;
    }

    public virtual void AttackFinished()
    {
        
    }

    public virtual void PlayAttackToIdle1(bool queue = false, float crossFade = 0.1f)
    {
        PlayAnimation("AttackToIdle1", queue, crossFade, false);
        // Idle is queued, so it starts after the transition clip ends.
        PlayAnimation("Idle", true, crossFade, false);
    }

    public virtual void PlayRunAnimation(bool queue = false, float crossFade = 0.1f)
    {
        PlayAnimation("Run", queue, crossFade, false);
        currentAnimationState = EntityAnimation.RUN;
    }

    /// <summary>
    /// All clips are stopped first, so the hit reaction replaces whatever was playing. A living
    /// entity plays LightHit with idle queued after it at a random start; a dead one goes straight
    /// to the death handling in PlayIdleAnimation.
    /// </summary>
    public void PlayDamageTakenAnimation(int damage)
    {
        Animation.Stop();

        if (Alive)
        {
            PlayAnimation("LightHit");
            PlayIdleAnimation(true, true, 0.1f, true);
        }
        else
        {
            PlayIdleAnimation(true, false, 0.1f);
        }
    }

    public void PlayDamageTakenAnimationAndTurnTowards(int damage, Vector3 turnTowards)
    {
        Animation.Stop();

        Debug.Log(Alive);
        if (Alive)
        {
            PlayAnimation("LightHit");

            var lightHitLength = GetAnimation("LightHit").length;

            // The turn starts at 95% of the LightHit length, and Alive is checked again then,
            // because the entity can die before the delay ends.
            LAHelpers.ExecuteIn(lightHitLength*0.95f, () =>
            {
                if (Alive)
                {
                    LookAtPointSmooth(turnTowards);
                }
            });

            PlayIdleAnimation(true, true, 0.1f, true);
        }
        else
        {
            PlayIdleAnimation(true, false, 0.1f);
        }
    }

    /// <summary>
    /// Coming from idle, IdleToWithdraw plays and Withdraw is queued after it; from any other
    /// state, Withdraw is crossfaded in directly. The state then becomes JUMP.
    /// </summary>
    public virtual void PlayJumpAnimation(bool queue = false, float crossFade = 0.1f)
    {
        Animation.Stop();

        if (currentAnimationState == EntityAnimation.IDLE)
        {
            Animation.Stop();

            PlayAnimation("IdleToWithdraw");
            PlayAnimation("Withdraw", true);
        }
        else
        {
            PlayAnimation("Withdraw", queue, crossFade);
        }

        currentAnimationState = EntityAnimation.JUMP;
    }

    #endregion

    public void StartOfTurn()
    {
        // Each turn removes one stun turn, so UpdateStun(2) followed by two StartOfTurn calls
        // clears the stun.
        UpdateStun(-1);

        PlayIdleAnimation(true, false, 0.1f, true);
    }

    public void PlayAnimation(string animName, bool queue = false, float crossfadeTime = 0f, bool randomizedStart = false, bool forceRestart = false, PlayMode mode = PlayMode.StopSameLayer, QueueMode queueMode = QueueMode.CompleteOthers)
    {
        // The name is resolved through GetAnimation, and a.name is used below, so prefixed clips
        // are the ones actually played.
        var a = GetAnimation(animName);

        if (a == null)
        {
            Debug.Log("Tried to play animation: " + animName + " but animation was not available on " + gameObject);
            return;
        }

        if (randomizedStart)
        {
            // A random normalized time starts the clip at a random point, so idles played on
            // several entities do not line up.
            a.normalizedTime = UnityEngine.Random.Range(0f, 1f);
        }

        // A positive crossfade time blends into the clip; zero or less plays it at once. Each path
        // has a queued and an immediate form.
        if (crossfadeTime > 0f)
        {
            if (queue)
            {
                Animation.CrossFadeQueued(a.name, crossfadeTime, queueMode, mode);
            }
            else
            {
                Animation.CrossFade(a.name, crossfadeTime, mode);
            }
        }
        else
        {
            if (queue)
            {
                Animation.PlayQueued(a.name, queueMode, mode);
            }
            else
            {
                Animation.Play(a.name, mode);
            }
        }
    }

    /// <summary>
    /// Any hit clears a stun, whatever the amount.
    /// </summary>
    public void TakeDamage(int reducedAmount)
    {
        if (Stunned)
        {
            UpdateStun(-100);
        }

        Health -= reducedAmount;
        // Health stays within 0..MaxHealth: Health 30 hit for 45 gives -15, which clamps to 0. A
        // negative amount heals, but only up to MaxHealth.
        Health = Mathf.Clamp(Health, 0, MaxHealth);

        if (Health <= 0)
        {
            Debug.Log("removing buffs");
            // GetBuffs returns a fresh list, so removing buffs does not change the list being
            // looped over.
            var buffs = GetBuffs();
            for (int i = buffs.Count - 1; i >= 0; i--)
            {
                if (buffs[i].RemoveOnDeath)
                {
                    buffs[i].Remove();
                }
            }
        }
    }

    public void BuffApplied(BaseBuff baseBuff)
    {
    }

    public void BuffRemoved(BaseBuff baseBuff)
    {
    }

    /// <summary>
    /// Health and its maximum come from the PlayerCharacter, then the stats are copied through
    /// EntityStats.
    /// </summary>
    public void LoadFromTeamMember(PlayerCharacter teamChar)
    {
        Health = teamChar.Hitpoints;
        MaxHealth = teamChar.MaxHitpoints;

        this.EntityStats.LoadFromTeamMember(teamChar);
    }

    public virtual void MovingToAttack()
    {
        // Each BaseBuff component on this object is told that its owner is leaving to attack.
        // ReturnedFromAttack sends the matching notice afterward.
        var buffs = GetComponents<BaseBuff>();

        foreach (var buff in buffs)
        {
            buff.OwnerMovingToAttack();
        }
    }

    public virtual void ReturnedFromAttack()
    {
        var buffs = GetComponents<BaseBuff>();

        foreach (var buff in buffs)
        {
            buff.OwnerReturnedFromAttack();
        }
    }

    /// <summary>
    /// Builds a new list on each call, so callers can change it without touching the components.
    /// </summary>
    public List<BaseBuff> GetBuffs()
    {
        var buffs = GetComponents<BaseBuff>();
        return new List<BaseBuff>(buffs);
    }

    public string GetRandomBaseAttackSound()
    {
        // Returns an empty string when no clips are configured; otherwise returns the name of a
        // randomly chosen clip.
        return SoundData.BaseAttackSounds.Count <= 0 ? String.Empty : ExtRandom<AudioClip>.Choice(SoundData.BaseAttackSounds).name;
    }

    public string GetRandomBaseHitSound()
    {
        return SoundData.BaseHitSounds.Count <= 0 ? String.Empty : ExtRandom<AudioClip>.Choice(SoundData.BaseHitSounds).name;
    }

    public void DisplayCastingParticles()
    {
        if (CastingParticles != null)
        {
            // The spawned particle object is destroyed 3 seconds later. Nothing is spawned when
            // CastingParticles is unassigned.
            Destroy(
                LAHelpers.Instantiate(this, CastingParticles, FeetSocket, Vector3.zero,
                    new Vector3(0.75f, 0.75f, 0.75f)), 3f);
        }
    }

    public void LookAtPoint(Vector3 position)
    {
        var dirInPlane = position - transform.position;
        // The height difference is zeroed so that only rotation around the vertical axis changes.
        dirInPlane.y = 0;

        transform.forward = dirInPlane.normalized;
        // WantedForward is set together with the snapped facing, so Update does not turn the
        // entity back toward an older direction.
        WantedForward = dirInPlane;
    }

    public void LookAtPointSmooth(Vector3 position)
    {
        // Only WantedForward is set here; Update then turns the entity gradually.
        var dirInPlane = position - transform.position;
        dirInPlane.y = 0;

        WantedForward = dirInPlane;
    }

    public string GetRandomWeaponConnect()
    {
        // Picks one of four fixed hit sound names.
        return ExtRandom<string>.ChoiceParams("hit_blunt_1", "hit_blunt_2", "hit_blunt_3", "hit_blunt_4");
    }
}
