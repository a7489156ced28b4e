/*
 * Runs a turn-based combat encounter on top of Challenge. Starting it swaps the music, locks comic
 * input, gathers the child entities and runs an optional init sequence; InitializeFinished then
 * loads the characters and opens the GUI. Update drives the turns: when the player's
 * hand-controlled units have no actions left, the enemy turn begins. Player-team units with
 * actions act first, then enemies, one DoTurn at a time, and the player turn returns when no unit
 * can act. Clicks build currentContext, ExecuteContext runs it, and contextFinished spends the
 * action and checks for a win or loss.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UpdatedCombatChallenge : Challenge {
    /// <summary>
    /// Rebuilt from child components on each start, and AddEntity appends to it. List order
    /// matters, because the turn-picking helpers return the first matching entity.
    /// </summary>
    [HideInInspector]
    public List<UpdatedCombatChallengeEntity> CombatChallengeEntities = new List<UpdatedCombatChallengeEntity>();
    public AudioClip ChallengeSoundtrack;
    /// <summary>
    /// Saved only when ChallengeSoundtrack is set, and restored in EndChallenge under the same
    /// condition.
    /// </summary>
    private AudioClip SoundtrackBeforeChallenge;
    private float SoundtrackVolumeBeforeChallenge;
    public ECombatChallengeType CombatChallengeType;

    public TriggerActionMessageGiveItem.ItemType ItemReward = TriggerActionMessageGiveItem.ItemType.HEALING_POTION;

    [Range(0, 1)]
    public float ItemRewardPercent = 0.7f;

    [EnumFlags]
    public ChallengeGUI.CombatChallengeGUIEnabledFeatures EnabledGUIFeatures = ChallengeGUI.CombatChallengeGUIEnabledFeatures.ALL;

    /// <summary>
    /// Set by ExecuteContext and cleared by contextFinished or EndTurn. While it is set, Update
    /// neither advances turns nor reads input.
    /// </summary>
    [HideInInspector]
    public bool IsExecutingAction;

    [HideInInspector]
    public bool IsPlayerTurn = true;

    [HideInInspector]
    public bool IsRestartPlay;

    /// <summary>
    /// Stays false until InitializeFinished runs, so Update stays idle through the init sequence.
    /// </summary>
    [HideInInspector]
    public bool IsStartedFinished;

    /// <summary>
    /// While this is true, ExecuteContext defers each context to ContextWait instead of running it.
    /// </summary>
    [HideInInspector]
    public bool WaitExecutingContext;

    /// <summary>
    /// Ability the player is currently choosing targets for. Null means no pending selection, and
    /// every target indicator is hidden.
    /// </summary>
    private AbilityContext currentContext;

    public OutcomePanelHandler OutcomePanelHandler;
    /// <summary>
    /// Stops Update from starting a second AI DoTurn while one is running. contextFinished, EndTurn
    /// and PlayerTurnStarted clear it.
    /// </summary>
    protected bool aiIsExecuting;

    public UpdatedChallengeInitializationSequence InitSequence;
    /// <summary>
    /// Makes EndChallenge run once, even though both flee and the win/loss checks in
    /// contextFinished call it.
    /// </summary>
    private bool hasEnded;
    public enum ECombatChallengeType {
        COMIC, ADVENTURE
    }

    /// <summary>
    /// Points at the running challenge from InternalStartChallenge until EndChallenge.
    /// </summary>
    public static UpdatedCombatChallenge ActiveChallenge = null;

    #region Properties

    /// <summary>
    /// Searches by name on every access and returns null if no entity has that name.
    /// </summary>
    public UpdatedCombatChallengeEntity Taltaren {
        get { return CombatChallengeEntities.Find(x => x.Name == "Taltaren"); }
    }

    public UpdatedCombatChallengeEntity Tlob {
        get { return CombatChallengeEntities.Find(x => x.Name == "Tlob"); }
    }

    #endregion
    #region Contextmenu

    [ContextMenu("Force Start")]
    void Test() {
        if (Application.isPlaying) {
            if (LevelScript.IsAvailable) {
                if (LevelScript.TriggerCheating) {
                    LevelScript.GetScript<TutorialScript>().UseTutorialAttack = true;
                } else {
                    LevelScript.GetScript<TutorialScript>().UseTutorialAttack = false;
                }
            }
            StartChallenge(true, null, false);
        }
    }

    #endregion

    /// <summary>
    /// When no Camera is assigned, uses the child ChallengeCameraPather's camera, and the first
    /// child of that camera's transform as the viewport camera.
    /// </summary>
    private void Start() {
        if (Camera == null) {
            Camera = GetComponentInChildren<ChallengeCameraPather>().camera;
            ViewportCamera = Camera.transform.GetChild(0).camera;
        }
    }


    protected override void InternalStartChallenge(bool isRestart) {
        if (ChallengeSoundtrack != null) {
            // Clip and volume are read before the fade, so EndChallenge can fade back to the music
            // that was playing.
            SoundtrackBeforeChallenge = InstancedMonoBehaviour<SoundManager>.Instance.GetManager<MultiTrackSoundClipMananger>("MUSIC").CurrentMainSource.clip;
			SoundtrackVolumeBeforeChallenge = InstancedMonoBehaviour<SoundManager>.Instance.GetManager<MultiTrackSoundClipMananger>("MUSIC").CurrentMainSource.volume;
            InstancedMonoBehaviour<SoundManager>.Instance.GetManager<MultiTrackSoundClipMananger>("MUSIC").FadeToClip(ChallengeSoundtrack, SoundManager.MUSIC_VOLUME, 0);
        }
        IsRestartPlay = isRestart;
        hasEnded = false;
        IsStartedFinished = false;
        // Comic input stays locked for the whole fight; EndChallenge unlocks it one second after
        // ending.
        InstancedMonoBehaviour<ComicInputHandler>.Instance.Lock(ComicInputHandler.LockType.ALL);
        IsPlayerTurn = true;
        if (StartedFromAdventure != null) {
            Camera.GetComponent<CameraLock>().TopLeftLock = StartedFromAdventure.Camera.GetComponent<CameraLock>().TopLeftLock;
        }

        ActiveChallenge = this;

        // Clearing first means a restart re-collects entities instead of keeping stale ones. The
        // Contains check skips any entity already listed.
        CombatChallengeEntities.Clear();
        InputEnabled = true;

        foreach (var entity in GetComponentsInChildren<UpdatedCombatChallengeEntity>()) {
            if (!CombatChallengeEntities.Contains(entity)) {
                entity.ActionsLeft = 1;
                entity.IsDefending = false;
                entity.Challenge = this;
                // Only enemies are reset to full health; player-team units keep their current
                // health.
                if (!entity.OnPlayerTeam) {
                    entity.HealthPercent = 1;
                }
                if (entity.CombatChallengeAI != null) {
                    entity.CombatChallengeAI.Initialize(entity, this);
                }

                CombatChallengeEntities.Add(entity);
            }
        }
        // With an init sequence, InitializeFinished is not called here, and Update stays idle
        // until IsStartedFinished becomes true.
        if (InitSequence != null) {
            InitSequence.Execute(this);
        } else {
            InitializeFinished(isRestart);
        }
    }

    /// <summary>
    /// Final start step: loads saved characters (restart-aware), opens the GUI with the chosen
    /// features, notifies the observer and puts every unit into idle. It only then marks the start
    /// as finished.
    /// </summary>
    public void InitializeFinished(bool isRestart) {
        CombatChallengeCharacterLoadSaveHelper.LoadCharacters(this, isRestart);
        InstancedMonoBehaviour<ChallengeGUI>.Instance.Initialize(this, EnabledGUIFeatures);
        InstancedMonoBehaviour<ChallengeObserver>.Instance.OnStarted(this, false);
        foreach (var unit in CombatChallengeEntities) {
            unit.PlayIdleAnimation(true, false, 0f, true, PlayMode.StopAll, QueueMode.PlayNow);
        }
        IsStartedFinished = true;
    }

    /// <summary>
    /// The log runs before the guard, so repeated calls still log, but everything after runs only
    /// once.
    /// </summary>
    public override void EndChallenge(ChallengeOutcome outcome) {
        Debug.Log("Ending challenge", this);
        if (hasEnded) {
            return;
        }
        hasEnded = true;
        Debug.Log("End challenge: " + outcome);
        LAHelpers.ExecuteIn(1f, () => {
            InstancedMonoBehaviour<ComicInputHandler>.Instance.Unlock(ComicInputHandler.LockType.ALL);
        }, null);
        // Strips every buff flagged RemoveOnDeath from all units, whatever the outcome.
        foreach (var unit in CombatChallengeEntities) {
            List<BaseBuff> buffs = unit.GetBuffs();
            for (int i = 0; i < buffs.Count; i++) {
                if (buffs[i].RemoveOnDeath) {
                    buffs[i].Remove();
                }
            }
        }
        InstancedMonoBehaviour<ChallengeGUI>.Instance.End(this);
        // A loss skips saving, traits and the reward screen. A win awards the Warrior trait, and
        // any other non-loss outcome, such as fleeing, awards Pascifist.
        if (outcome != ChallengeOutcome.PLAYER_LOSS) {
            CombatChallengeCharacterLoadSaveHelper.SaveCharacters(this, outcome);
            Trait.TraitType traitType = Trait.TraitType.Pascifist;
            if (outcome == ChallengeOutcome.PLAYER_WIN) {
                traitType = Trait.TraitType.Warrior;
            }
            bool alreadyHaveTrait = false;
            // In comic challenges with a "Traits Lock" display, the trait is given with an icon.
            // Otherwise the point is added directly, so only one of the two paths grants it.
            if (CombatChallengeType == ECombatChallengeType.COMIC) {
                CameraLock cameraLock = GetComponentInChildren<CameraLock>();
                if (cameraLock) {
                    Transform traitDisplay = cameraLock.TopLeftLock.transform.FindChild("Traits Lock");
                    if (traitDisplay) {
                        alreadyHaveTrait = true;
                        LevelScript.GiveTraitsWithIcon(PlayerCharacter.Taltaren, traitType, 1, traitDisplay);
                    }
                }
            }
            if (!alreadyHaveTrait) {
                InstancedMonoBehaviour<PlayerTeam>.Instance.Taltaren.AddPointToTrait(traitType, 1);
            }
            // Example: with ItemRewardPercent 0.7, a roll of 0.85 sends NONE instead of the item,
            // and a roll of 0.4 sends ItemReward.
            bool withholdItem = Random.value > ItemRewardPercent;
            InstancedMonoBehaviour<ChallengeClearedMenuScreen>.Instance.Display(ExperienceReward, withholdItem ? TriggerActionMessageGiveItem.ItemType.NONE : ItemReward, traitType, () => {
                OutcomePanelHandler.HandleOutcome(outcome, true);
            });
        }

        if (ChallengeSoundtrack != null) {
            // The previous music resumes at one of five offsets in seconds, chosen at random.
            float randomStartTime = ExtRandom<float>.Choice(new[] {
                0f, 11f, 26f, 43f, 53f,
            });
            InstancedMonoBehaviour<SoundManager>.Instance.GetManager<MultiTrackSoundClipMananger>("MUSIC").FadeToClip(SoundtrackBeforeChallenge, SoundtrackVolumeBeforeChallenge, randomStartTime);
			this.Print("Test");
        }
        ActiveChallenge = null;
        InputEnabled = false;
        base.EndChallenge(outcome);
    }

    /// <summary>
    /// Guards run in order: not started, still initializing, or an action in progress each skip the
    /// frame, including input handling.
    /// </summary>
    protected virtual void Update() {
        if (!IsStarted) {
            return;
        }
        if (!IsStartedFinished) {
            return;
        }
        if (IsExecutingAction) {
            return;
        }
        // Hands over to the AI side once no hand-controlled player unit has an action.
        // AI-controlled units on the player team are ignored here.
        if (IsPlayerTurn && !PlayerHasActionsLeft(true)) {
            AITurnStarted();
        }
        if (!IsPlayerTurn) {
            if (aiIsExecuting) {
                return;
            }
            // Player-team units with actions go before enemies. Each DoTurn is expected to end in
            // contextFinished or EndTurn, which clears aiIsExecuting.
            var playerAI = GetPlayerAIWithTurnLeft();
            if (playerAI) {
                aiIsExecuting = true;
                playerAI.CombatChallengeAI.DoTurn();
            } else {
                var enemyAI = GetAIWithTurnLeft();

                // No enemy can act, whether dead, stunned or out of actions, so control returns to
                // the player.
                if (enemyAI == null) {
                    PlayerTurnStarted();
                } else {
                    Debug.Log("AI EXECUTING TURN");
                    aiIsExecuting = true;
                    enemyAI.CombatChallengeAI.DoTurn();
                }
            }
        }
        // Reached on AI turns too; HandleEntityClicked ignores everything but enemy health-bar
        // updates unless IsPlayerTurn is set.
        HandleInput();
    }

    /// <summary>
    /// Resets actions for every live player-team unit, including AI-controlled ones, then ticks
    /// buffs only for hand-controlled units, since GetEntities(true) skips AI units. A buff that
    /// kills its owner stops the remaining buffs, and StartOfTurn runs only for survivors.
    /// </summary>
    protected void PlayerTurnStarted() {
        aiIsExecuting = false;
        IsPlayerTurn = true;
        Debug.Log("PLAYER TURN");

        InstancedMonoBehaviour<ChallengeGUI>.Instance.DisplayPlayerTurnPanel();
        ResetUnitsForTurn(true);
        foreach (var entity in GetEntities(true)) {
            var buffs = entity.GetComponents<BaseBuff>();
            foreach (var buff in buffs) {
                buff.OwnerStartOfTurn();
                if (!entity.Alive) {
                    break;
                }
            }
            if (entity.Alive) {
                entity.StartOfTurn();
            }
        }
    }

    /// <summary>
    /// Resets and ticks buffs only for enemy units; player-team AI units keep the action they got
    /// at the start of the player turn.
    /// </summary>
    protected void AITurnStarted() {
        IsPlayerTurn = false;
        ResetUnitsForTurn(false);
        foreach (var entity in GetEntities(false)) {
            var buffs = entity.GetComponents<BaseBuff>();
            foreach (var buff in buffs) {
                buff.OwnerStartOfTurn();
                if (!entity.Alive) {
                    break;
                }
            }
            if (entity.Alive) {
                entity.StartOfTurn();
            }

        }

    }

    /// <summary>
    /// Lazy iterator over the team, alive-only by default. For the player side it also drops units
    /// that have a CombatChallengeAI.
    /// </summary>
    public IEnumerable<UpdatedCombatChallengeEntity> GetEntities(bool playerEntities, bool onlyAlive = true) {
        foreach (var entity in CombatChallengeEntities) {
            if (onlyAlive) {
                if (!entity.Alive) {
                    continue;
                }
            }
            if (playerEntities) {
                if (entity.CombatChallengeAI) {
                    continue;
                }
            }

            if (entity.OnPlayerTeam == playerEntities) {
                yield return entity;
            }
        }
    }

    void ResetUnitsForTurn(bool playerUnits) {
        foreach (var entity in CombatChallengeEntities) {
            if (entity.OnPlayerTeam == playerUnits && entity.Alive) {
                entity.ActionsLeft = 1;
                entity.IsDefending = false;
                entity.PlayIdleAnimation(true, false, 0.2f, true, PlayMode.StopSameLayer, QueueMode.CompleteOthers);
            }
        }
    }

    /// <summary>
    /// Counts through GetEntities, so the player side counts only live hand-controlled units, and
    /// the loss check in contextFinished depends on those alone.
    /// </summary>
    protected int TeamUnitsLeft(bool playerUnits) {
        int toReturn = 0;
        foreach (var entity in GetEntities(playerUnits)) {
            toReturn++;
        }
        return toReturn;
    }

    /// <summary>
    /// Damage goes: attacker base damage, changed in turn by each target buff's OwnerAttacked, then
    /// multiplied by the target's DamageTakenPercent and damagePercent and rounded. A crit then
    /// doubles it, and cheating multiplies it by 200. Example: base 10, no buffs,
    /// DamageTakenPercent 0.8, damagePercent 1 gives 8, or 16 on a crit.
    /// </summary>
    public void HandleAttack(UpdatedCombatChallengeEntity attacker, UpdatedCombatChallengeEntity target, bool shouldBeReduced = false,
		DamageType type = DamageType.NORMAL, string customPrefix = "", string customAffix = "", float damagePercent = 1) {
        var damage = attacker.EntityStats.BaseDamage;
        var buffs = target.GetBuffs();
        foreach (var buff in buffs) {
            damage = buff.OwnerAttacked(attacker, damage, type);
        }
        damage = Mathf.RoundToInt(damage * target.EntityStats.DamageTakenPercent * damagePercent);
        bool isCrit = false;
        if (attacker.EntityStats.RollCrit()) {
            damage = damage * 2;
            isCrit = true;
        }
        if (LevelScript.TriggerCheating) {
            damage = damage * 200;
        }
        // Each hit grants one spirit, the resource ActionSelected checks and ExecuteContext
        // spends.
        InstancedMonoBehaviour<PlayerInventory>.Instance.GainSpirit(1);
        if (isCrit) {
            // Spawned particles are destroyed after 5 seconds. A crit uses the hard particles,
            // larger red text and a stronger shake.
            Object.Destroy(Object.Instantiate(InstancedMonoBehaviour<AbilityData>.Instance.HitParticlesHard,
                target.Center.transform.position, target.transform.rotation), 5);
            InstancedMonoBehaviour<DamageTextHandler>.Instance.DisplayText(target, damage.ToString(), Color.red, 1.25f);
            InstancedMonoBehaviour<ComicCamera>.Instance.CameraShake(0.25f, 0.2f);
        } else {
            Object.Destroy(Object.Instantiate(InstancedMonoBehaviour<AbilityData>.Instance.HitParticlesNormal,
                target.Center.transform.position, target.transform.rotation), 5);
            InstancedMonoBehaviour<DamageTextHandler>.Instance.DisplayText(target, damage.ToString(), NGUIMath.HexToColor(0xFFCC00FF), 1f);
            InstancedMonoBehaviour<ComicCamera>.Instance.CameraShake(0.25f, 0.05f);
        }
        SoundManager.PlaySound("SPELL", attacker.GetRandomBaseAttackSound(), SoundManager.EFFECT_SOUND);
        SoundManager.PlaySound("HIT", target.GetRandomBaseHitSound(), SoundManager.EFFECT_SOUND);
        SoundManager.PlaySound("WEAPON", target.GetRandomWeaponConnect(), SoundManager.EFFECT_SOUND);

        target.TakeDamage(damage);
        if (attacker != null) {
            target.PlayDamageTakenAnimationAndTurnTowards(damage, attacker.transform.position);
        } else {
            target.PlayDamageTakenAnimation(damage);
        }
    }

    /// <summary>
    /// Applies a fixed amount and ignores dead targets. Buff and DamageTakenPercent reduction
    /// happen only when shouldBeReduced is true, so 10 with DamageTakenPercent 0.5 becomes 5. A
    /// default customColor selects the gold text colour.
    /// </summary>
    public void HandleDamage(UpdatedCombatChallengeEntity source, UpdatedCombatChallengeEntity target, int amount,
        bool shouldBeReduced = false, DamageType type = DamageType.NORMAL, string customPrefix = "", string customAffix = "", Color customColor = default(Color)) {
        if (!target.Alive) {
            return;
        }
        if (shouldBeReduced) {
            var buffs = target.GetBuffs();
            foreach (var buff in buffs) {
                amount = buff.OwnerAttacked(source, amount, type);
            }

            amount = Mathf.RoundToInt(amount * target.EntityStats.DamageTakenPercent);
        }
        Color textDisplayColor = customColor == default(Color) ? NGUIMath.HexToColor(0xFFCC00FF) : customColor;
        InstancedMonoBehaviour<DamageTextHandler>.Instance.DisplayText(target, customPrefix + " " + amount + " " + customAffix,
            textDisplayColor, 1f);
        InstancedMonoBehaviour<PlayerInventory>.Instance.GainSpirit(1);
        target.TakeDamage(amount);
        if (source != null) {
            target.PlayDamageTakenAnimationAndTurnTowards(amount, source.transform.position);
        } else {
            target.PlayDamageTakenAnimation(amount);
        }
    }

    /// <summary>
    /// Heals by applying negative damage, and does nothing to dead targets.
    /// </summary>
    public void HandleHeal(UpdatedCombatChallengeEntity source, UpdatedCombatChallengeEntity target, int amount, string customPrefix = "", string customAffix = "") {
        if (!target.Alive) {
            return;
        }
        InstancedMonoBehaviour<DamageTextHandler>.Instance.DisplayText(target, customPrefix + " " + amount + " " + customAffix, Color.green, 1f);
        target.TakeDamage(-amount);
    }

    /// <summary>
    /// Same as HandleHeal but without the Alive check, so it can act on dead targets.
    /// </summary>
    public void HandleRevive(UpdatedCombatChallengeEntity source, UpdatedCombatChallengeEntity target, int amount, string customPrefix = "", string customAffix = "") {
        InstancedMonoBehaviour<DamageTextHandler>.Instance.DisplayText(target, customPrefix + " " + amount + " " + customAffix, Color.green, 1f);
        target.TakeDamage(-amount);
    }
    /// <summary>
    /// Returns the first live, unstunned enemy with an action, in list order, or null.
    /// </summary>
    protected UpdatedCombatChallengeEntity GetAIWithTurnLeft() {
        foreach (var entity in CombatChallengeEntities) {
            if (entity.Alive && !entity.OnPlayerTeam && entity.ActionsLeft > 0 && !entity.Stunned) {
                return entity;
            }
        }
        return null;
    }

    /// <summary>
    /// Same as GetAIWithTurnLeft, but for the player team, whether or not the unit has an AI.
    /// </summary>
    protected UpdatedCombatChallengeEntity GetPlayerAIWithTurnLeft() {
        foreach (var entity in CombatChallengeEntities) {
            if (entity.OnPlayerTeam && entity.Alive && entity.ActionsLeft > 0 && !entity.Stunned) {
                return entity;
            }
        }
        return null;
    }

    /// <summary>
    /// Does not check Alive or Stunned; it depends only on ActionsLeft and team.
    /// </summary>
    protected bool PlayerHasActionsLeft(bool excludeAIControlled) {
        foreach (var entity in CombatChallengeEntities) {
            if (excludeAIControlled && entity.CombatChallengeAI != null) {
                continue;
            }
            if (entity.OnPlayerTeam) {
                if (entity.ActionsLeft > 0) {
                    return true;
                }
            }


        }
        return false;
    }

    /// <summary>
    /// Ignores entities of other challenges and input while CanDoInput is false. Clicking an enemy
    /// refreshes its health bar even outside the player turn.
    /// </summary>
    void HandleEntityClicked(UpdatedCombatChallengeEntity updatedCombatChallengeEntity) {
        if (updatedCombatChallengeEntity.Challenge != this) {
            return;
        }
        if (!CanDoInput) {
            return;
        }
        if (!updatedCombatChallengeEntity.OnPlayerTeam) {
            InstancedMonoBehaviour<ChallengeGUI>.Instance.UpdateEnemyHealthBar(updatedCombatChallengeEntity);
        }

        // With a pending context, a valid click adds a target and executes once the context is
        // complete. Clicking the wheel's current unit cancels back to the main actions, and
        // clicking another player unit cancels and opens the wheel on it. With no context, only
        // hand-controlled player units open the wheel.
        if (IsPlayerTurn) {
            if (currentContext != null) {
                if (currentContext.NewTargetValidator(currentContext, updatedCombatChallengeEntity)) {
                    Debug.Log("Adding new target");
                    SoundManager.PlaySound("UI", "final_normal_choice", SoundManager.EFFECT_SOUND);
                    currentContext.AddNewTarget(updatedCombatChallengeEntity);
                    InstancedMonoBehaviour<ChallengeObserver>.Instance.OnTargetSelectedForAbility(this, updatedCombatChallengeEntity);
                    if (currentContext.NewIsFinished) {
                        Debug.Log("Finished! " + currentContext.SpellId);
                        ExecuteContext(currentContext);
                    }
                } else if (InstancedMonoBehaviour<ActionWheel>.Instance.Target == updatedCombatChallengeEntity) {
                    InstancedMonoBehaviour<ActionWheel>.Instance.DisplayMainActions();
                    
                    currentContext = null;
                    UpdateTargetIndicators();
                } else if (updatedCombatChallengeEntity.OnPlayerTeam) {
                    currentContext = null;
                    UpdateTargetIndicators();
                    InstancedMonoBehaviour<ActionWheel>.Instance.InitializeOnUnitAndDisplayIfNew(updatedCombatChallengeEntity, this);
                }
            } else if (updatedCombatChallengeEntity.OnPlayerTeam && updatedCombatChallengeEntity.CombatChallengeAI == null) {
                currentContext = null;
                UpdateTargetIndicators();
                InstancedMonoBehaviour<ActionWheel>.Instance.InitializeOnUnitAndDisplayIfNew(updatedCombatChallengeEntity, this);
            }
        }
    }

    /// <summary>
    /// Reacts only to left clicks that are not over an NGUI element, raycasting up to 50 units from
    /// the challenge camera.
    /// </summary>
    protected void HandleInput() {
        if (!InputEnabled) {
            return;
        }
        if (Input.GetMouseButtonDown(0) && InputEnabled && UICamera.hoveredObject == null && UICamera.selectedObject == null) {
            if (Camera.rect.height >= 0) {

                Ray ray = Camera.ScreenPointToRay(Input.mousePosition);
                RaycastHit info;
                if (Physics.Raycast(ray, out info, 50)) {
                    GameObject hit = info.collider.gameObject;
                    var entity = hit.GetComponent<UpdatedCombatChallengeEntity>();
                    if (entity) {
                        HandleEntityClicked(entity);
                    } else if (currentContext != null) {
                        InstancedMonoBehaviour<ActionWheel>.Instance.InitializeOnUnitAndDisplayIfNew(currentContext.NewCaster, this);
                        currentContext = null;
                        SoundManager.PlaySound("UI", "woodblock_disabled", SoundManager.EFFECT_SOUND);
                        UpdateTargetIndicators();
                    }
                }
            }
        }
    }

    /// <summary>
    /// "flee" and "attack" match without regard to case. Attack is replaced by the caster's
    /// AttackSkill before the lookup.
    /// </summary>
    public void ActionSelected(string id, UpdatedCombatChallengeEntity caster) {
        if (id.ToLower() == "flee") {
            EndChallenge(ChallengeOutcome.PLAYER_FLEE);
            return;
        }
        if (id.ToLower() == ("ATTACK".ToLower())) {
            id = caster.AttackSkill;
        }
        var context = InstancedMonoBehaviour<AbilityData>.Instance.GetAbility(id).GetContext(caster);
        // The cost is looked up from the context's SpellId, which can differ from the requested
        // id. If spirit is short, the selection is dropped silently; the cost itself is deducted
        // later in ExecuteContext.
        var ability = InstancedMonoBehaviour<AbilityData>.Instance.GetAbility(context.SpellId);
        if (InstancedMonoBehaviour<PlayerInventory>.Instance) {
            if (ability.spiritCost > InstancedMonoBehaviour<PlayerInventory>.Instance.CurrentSpirit) {
                return;
            }
        }
        currentContext = context;
        currentContext.Challenge = this;
        InstancedMonoBehaviour<ChallengeObserver>.Instance.OnAbilitySelected(this, currentContext);
        Debug.Log(currentContext.IsFinished);
        // Abilities that need no targets run at once; otherwise the valid targets are highlighted.
        if (currentContext.IsFinished) {
            ExecuteContext(currentContext);
        } else {
            UpdateTargetIndicators();
        }
    }

    /// <summary>
    /// Shows each entity's indicator only when the pending context would accept it as a new target.
    /// </summary>
    void UpdateTargetIndicators() {
        Debug.Log("Updating target indicators");
        foreach (var entity in CombatChallengeEntities) {
            if (currentContext == null) {
                entity.TargetIndicator.SetActive(false);
            } else if (currentContext.NewTargetValidator(currentContext, entity)) {
                entity.TargetIndicator.SetActive(true);
            } else {
                entity.TargetIndicator.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Runs an ability outside the turn flow. It does not spend spirit, set IsExecutingAction or
    /// call contextFinished, because Execute gets a null callback, so no action is consumed.
    /// </summary>
    public void ExecuteNonCombatAbility(string abilityId, UpdatedCombatChallengeEntity caster,
        params UpdatedCombatChallengeEntity[] targets) {
        var context = InstancedMonoBehaviour<AbilityData>.Instance.GetAbility(abilityId).GetContext(caster);
        Debug.Log(context);
        foreach (var entity in targets) {
            context.AddNewTarget(entity);
        }
        // Falls back to the requested id when the context has no SpellId.
        if (context.SpellId == string.Empty) {
            context.SpellId = abilityId;
        }
        context.Execute(null);
    }


    /// <summary>
    /// Deducts spirit only for player-controlled casters with a positive cost. The pending context
    /// is then cleared, and the indicators are refreshed after Execute is called.
    /// </summary>
    public void ExecuteContext(AbilityContext abilityContext) {
        if (WaitExecutingContext) {
            StartCoroutine(ContextWait(abilityContext));
            return;
        }
        IsExecutingAction = true;
        Debug.Log("Executing");
        if (abilityContext.Challenge == null) {
            abilityContext.Challenge = this;
        }
        var ability = InstancedMonoBehaviour<AbilityData>.Instance.GetAbility(abilityContext.SpellId);
        if (ability != null && abilityContext.NewCaster.PlayerControlled && ability.spiritCost > 0) {
            Debug.Log(ability.spiritCost + " " + ability.ID);
            InstancedMonoBehaviour<PlayerInventory>.Instance.RemoveSpirit(ability.spiritCost);
        }

        abilityContext.Execute(contextFinished);
        currentContext = null;
        UpdateTargetIndicators();
    }

    /// <summary>
    /// Polls every 0.25 seconds until the flag clears, then retries through ExecuteContext.
    /// </summary>
    private IEnumerator ContextWait(AbilityContext abilityContext) {
        while (WaitExecutingContext) {
            yield return new WaitForSeconds(0.25f);
        }
        ExecuteContext(abilityContext);
    }

    /// <summary>
    /// Ends the running action and clears the AI lock. It spends one action when the context
    /// UsesTurn and marks a used item's equipped slot. Loss is checked before win, so if both sides
    /// are wiped out the outcome is PLAYER_LOSS.
    /// </summary>
    protected virtual void contextFinished(AbilityContext obj) {
        var ability = InstancedMonoBehaviour<AbilityData>.Instance.GetAbility(obj.SpellId);
        Debug.Log("finished");
        IsExecutingAction = false;
        if (aiIsExecuting) {
            aiIsExecuting = false;
        }
        if (obj.UsesTurn) {
            obj.NewCaster.ActionsLeft--;
        }
        if (obj is ItemAbilityContext) {
            var objCast = (ItemAbilityContext)obj;
            if (objCast.WasUsed) {
                InstancedMonoBehaviour<PlayerInventory>.Instance.EquippedItemsUsed[objCast.ItemIndex] = true;
                InstancedMonoBehaviour<ChallengeObserver>.Instance.OnItemUsed(this, objCast.Item);
            }
        }
        if (TeamUnitsLeft(true) <= 0) {
            EndChallenge(ChallengeOutcome.PLAYER_LOSS);
        } else if (TeamUnitsLeft(false) <= 0) {
            EndChallenge(ChallengeOutcome.PLAYER_WIN);
        }
    }

    /// <summary>
    /// Fleeing needs CanFlee and no live enemy that is unstunned, which includes the case with no
    /// live enemies.
    /// </summary>
    public bool IsFleeAvailable() {
        return CanFlee && GetEntities(false).Count(
            x => !x.Stunned) == 0;
    }

    /// <summary>
    /// Friendliness is judged from the given entity with IsFriendly; only live entities are
    /// returned.
    /// </summary>
    public List<UpdatedCombatChallengeEntity> GetAliveAllies(UpdatedCombatChallengeEntity taltaren) {
        List<UpdatedCombatChallengeEntity> toReturn = new List<UpdatedCombatChallengeEntity>();
        foreach (var entity in CombatChallengeEntities) {
            if (taltaren.IsFriendly(entity) && entity.Alive) {
                toReturn.Add(entity);
            }
        }
        return toReturn;
    }

    /// <summary>
    /// Forces the unit out of actions and clears pending and executing state, so the next Update
    /// can move the turn on.
    /// </summary>
    public void EndTurn(UpdatedCombatChallengeEntity owner) {
        owner.ActionsLeft = 0;

        aiIsExecuting = false;
        currentContext = null;
        IsExecutingAction = false;
        UpdateTargetIndicators();
    }

    /// <summary>
    /// Builds an "ITEM" context for the chosen item and slot. Items used on selection target the
    /// caster at once; otherwise the player picks targets. No spirit check is made here.
    /// </summary>
    public void ItemSelected(UpdatedCombatChallengeEntity caster, Item item, int itemIndex) {
        currentContext = InstancedMonoBehaviour<AbilityData>.Instance.GetAbility("ITEM").GetContext(caster);
        ((ItemAbilityContext)currentContext).Item = item;
        ((ItemAbilityContext)currentContext).ItemIndex = itemIndex;
        this.Print(item.UsedOnSelected + " " + currentContext.NewIsFinished);
        if (item.UsedOnSelected) {
            currentContext.AddNewTarget(caster);
        }
        if (currentContext.NewIsFinished) {
            ExecuteContext(currentContext);
        } else {
            UpdateTargetIndicators();
        }
    }

    /// <summary>
    /// Adds an entity mid-fight. Unlike the start loop, it does not reset ActionsLeft or health and
    /// does not skip an entity already listed.
    /// </summary>
    public void AddEntity(UpdatedCombatChallengeEntity e) {
        e.IsDefending = false;
        e.Challenge = this;
        if (e.CombatChallengeAI != null) {
            e.CombatChallengeAI.Initialize(e, this);
        }
        CombatChallengeEntities.Add(e);
    }
}
