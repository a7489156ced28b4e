using UnityEngine;
using System.Collections;

/// <summary>
/// Class for the basic melee attack
/// </summary>
public class BaseAttackAbility : MeleeAbility {
    public GameObject HitParticle;
    public GameObject CritParticle;
    public float PlayerBaseMissChanceIfTapFail = 0.07f;
    public float EnemyBaseMissChanceIfTapFail = 0.07f;
    public float BaseCritChanceIfTapSuccess = 0.1f;
    public float BaseCritChanceDamageIncrease = 1.5f;

    /// <summary>
    /// Each step waits for the previous coroutine to finish: approach, strike, return, then Finish.
    /// </summary>
    protected override IEnumerator CastChain(AbilityContext context) {

        // Recorded before moving, so the return jump lands back on the starting spot.
        context.OriginPoint = context.NewCaster.transform.position;

        if (this.CanBeProtected && context.NewGetTarget(0).IsProtected) {
            yield return StartCoroutine(this.MoveToProtectedTargetChain(context));
        } else {
            yield return StartCoroutine(this.MoveToTargetChain(context));
        }

        yield return StartCoroutine(this.ExecuteAbilityChain(context));

        yield return StartCoroutine(this.MoveToOriginalChain(context));

        this.Finish(context);
    }

    protected override IEnumerator MoveToTargetChain(AbilityContext context) {
        var caster = context.NewCaster;
        var target = context.NewGetTarget(0);

        caster.MovingToAttack();

        yield return StartCoroutine(caster.RunTo(target.transform, 3f, 1f, true, "MoveToAttack"));
    }

    protected override IEnumerator MoveToOriginalChain(AbilityContext context) {
        var caster = context.NewCaster;
        yield return StartCoroutine(caster.JumpToPoint(context.OriginPoint, 6f, moveType: "ReturnFromAttack"));

        caster.ReturnedFromAttack();
    }

    public override AbilityContext GetContext(CombatChallengeEntity caster) {
        var firstContext = base.GetContext(caster);

        Debug.Log(LevelScript.UseTutorialAttack);
        // Only the SpellId changes for the tutorial, and both GetContext overloads apply the same
        // rule.
        if (LevelScript.UseTutorialAttack) {
            firstContext.SpellId = "TUT_ATTACK";
        }

        return firstContext;
    }

    public override AbilityContext GetContext(UpdatedCombatChallengeEntity caster) {
        var firstContext = base.GetContext(caster);

        if (LevelScript.UseTutorialAttack) {
            firstContext.SpellId = "TUT_ATTACK";
        }

        return firstContext;
    }

    protected override IEnumerator ExecuteAbilityChain(AbilityContext context) {
        if (context.NewCaster.OnPlayerTeam) {
            // This is the player and we are on the player's team
            yield return StartCoroutine(this.ExecuteAbilityChainPlayer(context));
        } else {
            // We are on the monster's team
            yield return StartCoroutine(this.ExecuteAbilityChainAI(context));
        }
    }

    protected virtual void OnAttackExecuted(AbilityContext context, bool hit = true) {
    }

    private IEnumerator ExecuteAbilityChainAI(AbilityContext context) {
        yield return new WaitForSeconds(0.2f);

        var caster = context.NewCaster;
        var target = context.NewGetTarget(0);

        // cache this for later
        bool defending = target.IsDefending;

        // Play the appropriate attack animation, recorded time

        string attackAnim = caster.PlayAttackAnimation1();

        // reset back to idle
        caster.Animation[attackAnim].speed = defending ? 0.05f : 1f;
        caster.PlayIdleAnimation(queue: true, crossFade: 0.1f);

        // This is the clip length at normal speed, so the timings below do not depend on the
        // slowed playback.
        float totalAnimationTime = caster.Animation[attackAnim].length;

        float preHitPercent = 0f;
        preHitPercent = caster.AnimationData.Attack1HitPercentage;

        float postHitPercent = 1f - preHitPercent;
        // A 1.5 s clip with hit percentage 0.4 gives 0.6 s before the hit and 0.9 s after, of
        // which only half is waited.
        float preHitTime = totalAnimationTime * preHitPercent;
        float postHitTime = totalAnimationTime * postHitPercent;

        // Only a faster attacker speeds up the circle. Caster 50 against target 35 gives a diff of
        // 15 and a speed of 1.5x, while a slower attacker stays at 1x.
        int speedDiff = caster.EntityStats.Speed - target.EntityStats.Speed;

        // doesn't need to be any more sensitive than this
        speedDiff = Mathf.Clamp(speedDiff, 0, 30);

        // 1x - 2x speed
        float speed = 1 + 1 * (speedDiff / 30f);

        var tapResult = TapCircleResult.FAILED;
        if (defending) {
            // Any result other than FAILED counts as a block: the caster is stunned for 2, the
            // player inventory gains 1 spirit, and no damage is dealt below.
            var circle = ChallengeGUI.Instance.QTEHandler.CreateTapCircle(target, 0, "ComboAttack", delegate(QTETapCircle id, TapCircleResult result) {
                tapResult = result;

                if (result != TapCircleResult.FAILED) {
                    // Shadow casters are stunned only when the target is a Taltaren entity with a
                    // shield summoned. Otherwise NoEffect is shown, but the spirit is still
                    // granted.
                    if (caster.Name == "Shadow Boss" || caster.Name == "Shadow Minion") {
                        HandleShadowBossStun(caster, target);
                    } else {
                        DamageTextHandler.Instance.DisplayText(caster, LocalizationData.GetData("Stunned") + " (2)", Color.green);
                        caster.UpdateStun(2);
                    }

                    // reward taltaren for making the block with extra spirit
                    PlayerInventory.Instance.GainSpirit(1);
                }
            }, soundNum: 1, speed: speed);

            // we need to land NOW
            yield return new WaitForSeconds(1f - preHitTime);

            // reset animation speed so that the cast lands at the right time
            caster.Animation[attackAnim].speed = 1;

            // Both waits together always total one second from the circle appearing, and only the
            // last preHitTime runs at normal speed, so the hit frame lines up with the landing.
            yield return new WaitForSeconds(preHitTime);
        } else {
            yield return new WaitForSeconds(preHitTime);
        }

        // do damage
        if (tapResult == TapCircleResult.FAILED) {
            // Reached only when the block failed.
            var challenge = (UpdatedCombatChallenge)context.Challenge;
            challenge.HandleAttack(caster, target, true, caster.BaseAttackDamageType);
        }

        // The hit flag is false whenever the block succeeded.
        this.OnAttackExecuted(context, tapResult == TapCircleResult.FAILED);

        // appropriate wait time for the animation to finish
        yield return new WaitForSeconds(postHitTime / 2);

        // Reset back to idle
        caster.AttackFinished();
        yield return new WaitForSeconds(1f);
    }

    private void HandleShadowBossStun(UpdatedCombatChallengeEntity caster, UpdatedCombatChallengeEntity target) {
        var taltaren = target as UpdatedCombatChallengeEntity_Taltaren;
        if (taltaren != null && taltaren.HasShieldSummoned()) {
            DamageTextHandler.Instance.DisplayText(caster, LocalizationData.GetData("Stunned") + " (2)", Color.green);
            caster.UpdateStun(2);
        } else {
            DamageTextHandler.Instance.DisplayText(caster, LocalizationData.GetData("NoEffect"), Color.white);
        }
    }

    private IEnumerator ExecuteAbilityChainPlayer(AbilityContext context) {
        var caster = context.NewCaster;
        var target = context.NewGetTarget(0);

        // Play the appropriate attack animation, recorded time
        string attackAnim = caster.PlayAttackAnimation1();

        // At equal speeds, this is the speed we play the animation at.
        // Remove this line if you want the animation to play at full speed.
        caster.Animation[attackAnim].speed = 0.05f;

        float totalAnimationTime = caster.Animation[attackAnim].length;

        float preHitPercent = 0f;
        preHitPercent = caster.AnimationData.Attack1HitPercentage;

        float postHitPercent = 1f - preHitPercent;
        float preHitTime = totalAnimationTime * preHitPercent;
        float postHitTime = totalAnimationTime * postHitPercent;

        // targets speed - nates speed -> -30 to 30
        int speedDiff = target.EntityStats.Speed - caster.EntityStats.Speed;

        // doesn't need to be any more sensitive than this
        speedDiff = Mathf.Clamp(speedDiff, 0, 30);

        // 1x - 2x speed
        float speed = 1 + 1 * (speedDiff / 30f);

        Debug.Log("speed: " + speed + " diff: " + speedDiff);

        // Here the subtraction is reversed, so a faster target speeds up the circle: target 40
        // against caster 25 gives a diff of 15 and a speed of 1.5x.
        var tapResult = TapCircleResult.FAILED;
        var circle = ChallengeGUI.Instance.QTEHandler.CreateTapCircle(target, 0, "ComboAttack", (id, result) => {
            tapResult = result;
        }, soundNum: 1, speed: speed);

        yield return new WaitForSeconds(1f - preHitTime);

        // sets it back, otherwise the animation would still be slow.
        caster.Animation[attackAnim].speed = 1;

        yield return new WaitForSeconds(preHitTime);

        // 2 is a critical hit
        var challenge = (UpdatedCombatChallenge)context.Challenge;

        // A failed tap still hits at normal damage, so this path never misses.
        float critMultiplier = (tapResult != TapCircleResult.FAILED ? 2 : 1); // Critical hit if not a miss
        challenge.HandleAttack(caster, target, false, caster.BaseAttackDamageType, damagePercent: critMultiplier);

        this.OnAttackExecuted(context);

        // appropriate wait time for the animation to finish
        yield return new WaitForSeconds(postHitTime / 2);

        // Reset back to idle
        caster.PlayAttackToIdle1();
        yield return new WaitForSeconds(1f);
    }
}
