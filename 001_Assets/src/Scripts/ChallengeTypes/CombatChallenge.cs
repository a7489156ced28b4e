/*
 * Runs a turn-based combat encounter as a state machine that Update advances once per frame.
 * Starting the challenge collects the child entities, restores their hitpoints and sets the state
 * to INITIALIZING. Update then picks the next living, non-stunned entity. AI turns go through a
 * one-second pause, and player turns wait for mouse clicks or GUI selections. A chosen ability
 * becomes an AbilityContext kept in currentContext; once it is finished it is executed, and
 * OnFinishedAbility either ends the turn or hands control back. TURN_ENDING ends the challenge
 * when one side is wiped out and otherwise loops back to INITIALIZING, with attached
 * ChallengeScripts notified along the way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// concrete implementation that gets context from gui selections rather than being hardcoded
public class CombatChallenge : Challenge
{
    /// <summary>
    /// List order is turn order. It is filled from child components at start and by
    /// AddEntityToChallenge, and no entity is ever removed from it here.
    /// </summary>
    public List<CombatChallengeEntity> Entities = new List<CombatChallengeEntity>();
    /// <summary>
    /// -1 means no active entity. INITIALIZING increments it and wraps it to 0, so the first turn
    /// after a start lands on index 0.
    /// </summary>
    protected int activeEntityIndex;

    public ActiveEntityMarker ActiveEntityMarker;

    public enum CombatChallengeState
    {
        INITIALIZING,
        AI_TURN_INIT,
        PLAYER_TURN_INIT,
        AI_TURN_INIT_PAUSE,
        AI_TURN,
        PLAYER_TURN,
        TURN_ENDING,
        FINISHING,
        PAUSED,
    }

    /// <summary>
    /// The switch in Update has no FINISHING case, so a challenge left in this state does nothing
    /// until InternalStartChallenge sets INITIALIZING.
    /// </summary>
    public CombatChallengeState State = CombatChallengeState.FINISHING;

    public bool AutoDefendButton = true;
    public bool ReviveAfterFinished = true;

    public bool AllowDefendClicking = true;
    public bool AllowAttackClicking = true;

    protected AbilityContext currentContext;

    public float StartingDelay = 0f;

    /// <summary>
    /// Only Update checks this flag, so a running AIPause coroutine or a delayed start can still
    /// change State while paused.
    /// </summary>
    bool isPaused = false;

    /// <summary>
    /// Editor test hook: copies the level's cheating flag into the tutorial attack flag, then
    /// starts as a restart so that StartingDelay is skipped.
    /// </summary>
    [ContextMenu("Hello")]
    void Test()
    {
        if (Application.isPlaying)
        {
            if (LevelScript.IsAvailable)
            {
                if(LevelScript.TriggerCheating)
                {
                    LevelScript.GetScript<TutorialScript>().UseTutorialAttack = true;
                }
                else
                {
                    LevelScript.GetScript<TutorialScript>().UseTutorialAttack = false;
                }
            }
            StartChallenge(true);
        }
        
    }

    /// <summary>
    /// Returns null before the first turn. The code in Update assumes INITIALIZING has already set
    /// a valid index.
    /// </summary>
    public CombatChallengeEntity ActiveEntity
    {
        get
        {
            if (activeEntityIndex < 0)
            {
                return null;
            }
            return Entities[activeEntityIndex];
        }
    }

    public CombatChallengeEntity Taltaren
    {
        get { return GetEntity("Taltaren"); }
    }

    /// <summary>
    /// Restores the saved spirit, clears the marker, (re)hooks every child entity, builds the GUI,
    /// then schedules INITIALIZING and tells the scripts the challenge is initialized.
    /// </summary>
    protected override void InternalStartChallenge(bool isRestart)
    {

        // Load Saved Spirit Values.
        InstancedMonoBehaviour<PlayerInventory>.Instance.CurrentSpirit = InstancedMonoBehaviour<PlayerInventory>.Instance.SavedSpirit;

        activeEntityIndex = -1;

        if (!ActiveEntityMarker)
        {
            ActiveEntityMarker = GetComponentInChildren<ActiveEntityMarker>();
        }
        if (ActiveEntityMarker)
        {
            ActiveEntityMarker.Disable();
        }

        // Each child gets its damage callback and Initialize call again. The Contains check stops
        // a restart from adding duplicates.
        foreach (CombatChallengeEntity e in GetComponentsInChildren<CombatChallengeEntity>())
        {
            e.OnDamaged = EntityDamaged;

            e.Initialize(this);
            if (!Entities.Contains(e))
            {
                Entities.Add(e);
            }

            // AI entities return at full health. Player entities copy max and current hitpoints
            // from their PlayerTeam character, so damage carries over between challenges;
            // GetCharacter must find a character with the entity's Name.
            if (e.IsAI)
            {
                e.CombatStats.Hitpoints = e.CombatStats.MaxHitpoints;
            }
            else
            {     
                // Important to empower existing Characters.
                e.CombatStats.MaxHitpoints = InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter(e.Name).MaxHitpoints;
                e.CombatStats.Hitpoints = InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter(e.Name).Hitpoints;
            }

            e.IsDefending = false;
            e.StunEnded(false);
            e.PlayIdleAnimation(false);
        }

        if (Gui != null)
        {
            Debug.Log("Initializing gui");
            Gui.Initialize(this, ChallengeGUI.CombatChallengeGUIEnabledFeatures.ALL);
        }

        // On a fresh start with a delay, State keeps its previous value for StartingDelay seconds,
        // so Update idles. A restart skips the delay.
        if (StartingDelay > 0.0f)
        {
            if (isRestart)
            {
                State = CombatChallengeState.INITIALIZING;
            }
            else
            {

                LAHelpers.ExecuteIn(this, StartingDelay, () =>
                                         {
                                             State = CombatChallengeState.INITIALIZING;
                                         });

            }
        }
        else
        {
            State = CombatChallengeState.INITIALIZING;
        }

        // Adding Foreach Loop to Set certain goals complete when entering a challenge.
        ChallengeScripts.ForEach(x => x.ChallengeInitialized(this));
    }

    /// <summary>
    /// Inserts before enterBefore, or appends when enterBefore is not in the list. Example: [A,B,C]
    /// with C active at 2, inserting X before B (index 1) gives [A,X,B,C], and the index moves to 3
    /// so C stays active.
    /// </summary>
    public void AddEntityToChallenge(CombatChallengeEntity entity, CombatChallengeEntity enterBefore)
    {
        entity.OnDamaged = EntityDamaged;

        entity.Initialize(this);
        if (!Entities.Contains(entity))
        {
            int index = Entities.IndexOf(enterBefore);
            Entities.Insert(index < 0 ? Entities.Count : index, entity);
            if (index >= 0 && index <= activeEntityIndex)
            {
                activeEntityIndex++;
            }
        }

        entity.IsDefending = false;
        entity.StunEnded(false);
        entity.PlayIdleAnimation(false);
    }

    private void ItemSelected(object[] data)
    {
        Debug.Log("LOL");
    }

    /// <summary>
    /// Wraps the id in an object array to match SpellSelected's parameter.
    /// </summary>
    public void SelectAbility(string id)
    {
        SpellSelected(new object[] {id});
    }

    public void SelectItem(string id)
    {
        ItemSelected(new object[] {id});
    }

    /// <summary>
    /// Builds the ITEM ability's context for the active entity. GetContext must return an
    /// ItemAbilityContext, or the casts throw. ItemIndex is kept so OnFinishedAbility can mark that
    /// equipped slot as used.
    /// </summary>
    public void SelectItemFromIndex(int index)
    {
        currentContext = InstancedMonoBehaviour<AbilityData>.Instance.GetAbility("ITEM").GetContext(ActiveEntity);

        ((ItemAbilityContext) currentContext).Item = InstancedMonoBehaviour<PlayerInventory>.Instance.EquippedItems[index];
        ((ItemAbilityContext) currentContext).ItemIndex = index;
        
        if (currentContext.IsFinished)
        {
            ExecuteContext(currentContext);
        }
    }

    /// <summary>
    /// Resolves the chosen ability, checks its spirit cost and stores its context. The context runs
    /// at once if it needs no more targets; otherwise later clicks fill it in.
    /// </summary>
    private void SpellSelected(object[] data)
    {
        Debug.Log("Selected ability for challenge: " + name + " " + data[0]);
        string spellId = (string) data[0];

        // A case-insensitive "attack" is swapped for the entity's own AttackAbility when that is
        // non-empty.
        if (spellId.ToLower() == "ATTACK".ToLower() && ActiveEntity.AttackAbility != string.Empty)
        {
            spellId = ActiveEntity.AttackAbility;
        }


        Debug.Log("Selected ability for challenge: " + spellId);

        AbilityContext context = InstancedMonoBehaviour<AbilityData>.Instance.GetAbility(spellId).GetContext(ActiveEntity);

        // Check Spirit cost of ability first and exit if player can't afford it!
        Ability casting = InstancedMonoBehaviour<AbilityData>.Instance.GetAbility(spellId);

        // Returning here leaves any earlier currentContext in place and notifies no script. The
        // spirit is actually spent later, in OnFinishedAbility.
        if (casting.spiritCost > InstancedMonoBehaviour<PlayerInventory>.Instance.CurrentSpirit)
        {
            return;
        }

        currentContext = context;
        currentContext.Challenge = this;
        currentContext.Caster = ActiveEntity;
        //hack for now since we're initializing with nothing
        if (currentContext.SpellId == string.Empty)
        {
            currentContext.SpellId = spellId;
        }
        if (currentContext.IsFinished)
        {
            ExecuteContext(currentContext);
        }

        // Scripts hear of the selection even when the context has already been executed above.
        ChallengeScripts.ForEach(x => x.AbilitySelected(currentContext));
    }

    // give abilities a way to call another combat ability to be executed not by user input
    public void ExecuteNonCombatAbility(string abilityId, CombatChallengeEntity caster, params CombatChallengeEntity[] targets)
    {
        // Skips ExecuteContext, so State is not moved to AI_TURN or PLAYER_TURN and no script can
        // veto. OnFinishedAbility still runs afterwards, changing State and spending spirit.
        AbilityContext context = InstancedMonoBehaviour<AbilityData>.Instance.GetAbility(abilityId).GetContext(caster);
        Debug.Log(context);
        foreach (CombatChallengeEntity target in targets)
        {
            context.AddTarget(target);
        }
        if (context.SpellId == string.Empty)
        {
            context.SpellId = abilityId;
        }
        context.Execute(OnFinishedAbility);
    }

    private void AISpellSelected(AbilityContext context)
    {
        ChallengeScripts.ForEach(x => x.AbilitySelected(context));
    }

    private void EntityDamaged(CombatChallengeEntity e, CombatChallengeEntity by, int amount, string customMessage, DamageType type)
    {
        float ratio = (float)amount / (float)e.CombatStats.MaxHitpoints;
        ratio = Mathf.Clamp(ratio * 2.0f, 0.5f, 1.25f);

        // A killed entity has its stun cleared before the death animation, and the scripts get
        // EntityKilled instead of EntityDamaged.
        if (!e.IsAlive)
        {
            // play death animation
            e.StunEnded(false);
            e.PlayDeathAnimation();
            ChallengeScripts.ForEach(x => x.EntityKilled(e, by));
        }
        else
        {
            // show damage
            e.PlayDamageTakenAnimation();

            ChallengeScripts.ForEach(x => x.EntityDamaged(e, by, amount));
        }
    }

    /// <summary>
    /// Does nothing until the challenge has started or while it is paused; otherwise it runs one
    /// step of the state machine.
    /// </summary>
    protected virtual void Update()
    {
        if (!IsStarted)
        {
            return;
        }
        if (isPaused)
        {
            return;
        }
        // Debug shortcut: deals 1000 damage to every AI, credited to Taltaren, and jumps to
        // TURN_ENDING so the win check runs this frame.
        if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.Y))
        {
            foreach(CombatChallengeEntity e in Entities)
            {
                if(e.IsAI)
                {
                    e.TakeDamage(GetEntity("Taltaren"), 1000, string.Empty);
                }
            }
            State = CombatChallengeState.TURN_ENDING;
        }
        switch (State)
        {
            // Steps forward at most Entities.Count times, skipping the dead. A stunned entity has
            // its stun cleared and loses this turn. Example: [P,A1,A2] with P active and A1
            // stunned: A1's stun ends and A2 acts.
            case CombatChallengeState.INITIALIZING:
                // get the next entity that still has get turns


                for (int j = 0; j < Entities.Count; j++)
                {
                    activeEntityIndex++;
                    if (activeEntityIndex >= Entities.Count)
                    {
                        activeEntityIndex = 0;
                    }
                    if (!ActiveEntity.IsAlive)
                    {
                        continue;
                    }
                    if (ActiveEntity.IsStunned)
                    {
                        ActiveEntity.StunEnded(false);
                    }
                    else
                    {
                        //sound
                        SoundManager.Instance.GetManager("UI").PlayClip("endturn5");
                        break;
                    }
                }
                // Clearing the context means a click with no ability chosen falls back to the
                // default attack or defend in HandleEntityClickedNoContext.
                currentContext = null;
                State = CombatChallengeState.PLAYER_TURN_INIT;

                ChallengeScripts.ForEach(x => x.NewTurn(ActiveEntity));

                // The entity may die during its own start of turn. The check below then sends it
                // straight to TURN_ENDING.
                ActiveEntity.StartOfTurn();
                if (!ActiveEntity.IsAlive)
                {
                    State = CombatChallengeState.TURN_ENDING;
                }
                else if (ActiveEntity.IsAI)
                {
                    // State waits in AI_TURN_INIT_PAUSE until AIPause sets AI_TURN_INIT one second
                    // later.
                    State = CombatChallengeState.AI_TURN_INIT_PAUSE;
                    StartCoroutine(AIPause());
                }


                if (State == CombatChallengeState.PLAYER_TURN_INIT)
                {
                    // A non-AI entity that still has an AI component is played automatically, so
                    // player input stays off.
                    if (!ActiveEntity.AI)
                    {
                        InputEnabled = true;
                        if (AutoDefendButton && AllAIStunned() && CanFlee)
                        {
                        }
                    }
                    else
                    {
                        InputEnabled = false;
                    }
                }
                break;
            case CombatChallengeState.AI_TURN_INIT_PAUSE:
                break;
            // DoTurn is called on every frame the state stays AI_TURN_INIT; ExecuteContext or
            // EndTurn is what moves the state on. An IsAI entity without an AI component simply
            // ends its turn.
            case CombatChallengeState.AI_TURN_INIT:
                if (ActiveEntityMarker)
                {
                    ActiveEntityMarker.Enable(ActiveEntity);
                }
                Debug.Log("AI turn init");
                if (ActiveEntity.AI)
                {
                    ActiveEntity.AI.DoTurn();
                }
                else
                {
                    State = CombatChallengeState.TURN_ENDING;
                }
                break;
            // Also serves allies that have an AI component. Human players act here through mouse
            // clicks on entities.
            case CombatChallengeState.PLAYER_TURN_INIT:
                if (ActiveEntityMarker)
                {
                    ActiveEntityMarker.Enable(ActiveEntity);
                }
                if (ActiveEntity.AI)
                {
                    ActiveEntity.AI.DoTurn();
                }
                else
                {


                    // Clicks are ignored while an NGUI object is hovered or selected. The physics
                    // ray reaches 50 units from the challenge camera.
                    if (Input.GetMouseButtonDown(0) && InputEnabled &&
                        UICamera.hoveredObject == null && UICamera.selectedObject == null)
                    {

                        if (Camera.rect.height >= 0)
                        {
                            Ray ray = Camera.ScreenPointToRay(Input.mousePosition);
                            RaycastHit hit;
                            if (Physics.Raycast(ray, out hit, 50f))
                            {
                                GameObject hoveredObj = hit.collider.gameObject;
                                CombatChallengeEntity target = hoveredObj.GetComponent<CombatChallengeEntity>();
                                if (target != null)
                                {
                                    EntityClicked(target);
                                }
                            }
                        }
                    }
                }

                break;
            // Waiting state: OnFinishedAbility moves the challenge on once the executed ability
            // finishes.
            case CombatChallengeState.AI_TURN:
                if (ActiveEntityMarker)
                {
                    ActiveEntityMarker.Disable();
                }
                //chill until ai finishes
                break;
            case CombatChallengeState.PLAYER_TURN:
                InputEnabled = false;
                if (ActiveEntityMarker)
                {
                    ActiveEntityMarker.Disable();
                }
                //chill until user finishes
                break;
            // Resets the finished context, then checks whether either side has been wiped out.
            case CombatChallengeState.TURN_ENDING:
                if (currentContext != null)
                {
                    currentContext.Reset();
                }
                // The win is checked first, so if both sides died in the same turn the player
                // wins.
                bool allAIDead = Entities.FindAll(x => x.IsAlive && x.IsAI).Count <= 0;
                if (allAIDead)
                {
                    Debug.Log("ALL AI DEAD");
                    ChallengeScripts.ForEach(x => x.AllAIDead());
                    EndChallenge(ChallengeOutcome.PLAYER_WIN);
                    State = CombatChallengeState.FINISHING;
                }
                else
                {
                    // Allies only count if they have no AI component, so AI-driven allies alone
                    // cannot keep the player from losing.
                    bool allAlliesDead = Entities.FindAll(x => x.IsAlive && !x.IsAI && x.AI == null).Count <= 0;
                    if (allAlliesDead)
                    {
                        ChallengeScripts.ForEach(x => x.AllPlayerDead());
                        EndChallenge(ChallengeOutcome.PLAYER_LOSS);
                        State = CombatChallengeState.FINISHING;
                    }
                    else
                    {
                        State = CombatChallengeState.INITIALIZING;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Dead entities are ignored. With no living AI this returns true.
    /// </summary>
    public bool AllAIStunned()
    {
        foreach (CombatChallengeEntity e in Entities)
        {
            if (!e.IsAlive)
            {
                continue;
            }
            if (e.IsAI && !e.IsStunned)
            {
                return false;
            }
        }
        Debug.Log("All AIs stunned");
        return true;
    }

    public IEnumerator AIPause()
    {
        yield return new WaitForSeconds(1f);
        State = CombatChallengeState.AI_TURN_INIT;
    }

    /// <summary>
    /// The default action on a click: attack for an AI target and defend for anyone else, after
    /// which the flags may swap it. With both flags false, the defend-then-attack swaps always end
    /// on ADEFEND. It executes directly, with no script veto.
    /// </summary>
    private void HandleEntityClickedNoContext(CombatChallengeEntity target)
    {
        if (ActiveEntity == target)
        {
            return;
        }

        string abilityId = (target.IsAI) ? AbilityData.ATTACK : AbilityData.ADEFEND;
        if (!AllowDefendClicking && abilityId == AbilityData.ADEFEND)
        {
            abilityId = AbilityData.ATTACK;
        }
        if (!AllowAttackClicking && abilityId == AbilityData.ATTACK)
        {
            abilityId = AbilityData.ADEFEND;
        }

        currentContext = InstancedMonoBehaviour<AbilityData>.Instance.GetAbility(abilityId).GetContext(ActiveEntity);
        currentContext.Challenge = this;
        currentContext.Caster = ActiveEntity;

        currentContext.AddTarget(target);
        currentContext.Execute(OnFinishedAbility);
    }

    /// <summary>
    /// The click event is broadcast even when the checks below then ignore the click.
    /// </summary>
    private void EntityClicked(CombatChallengeEntity combatChallengeEntity)
    {
        EventMessageSystem.MessageEventEventCustomEvent.Send("Combat:Entity:Clicked", new object[] { combatChallengeEntity });

        if (UICamera.hoveredObject != null && UICamera.selectedObject != null)
        {
            return;
        }

        if (!Entities.Contains(combatChallengeEntity))
        {
            return;
        }
        // Only a human-controlled active entity in PLAYER_TURN_INIT reacts. A pending context
        // collects the clicked entity as a target and runs once complete.
        if (!ActiveEntity.IsAI && State == CombatChallengeState.PLAYER_TURN_INIT)
        {
            if (currentContext == null && InputEnabled)
            {
                HandleEntityClickedNoContext(combatChallengeEntity);
            }
            else
            {
                if (currentContext != null)
                {
                    currentContext.AddTarget(combatChallengeEntity);
                    if (currentContext.IsFinished)
                    {
                        ExecuteContext(currentContext);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Strips every buff and, if ReviveAfterFinished, heals player entities at exactly 0 hitpoints
    /// by 1 before the base class and GUI are told.
    /// </summary>
    public override void EndChallenge(ChallengeOutcome outcome)
    {
        Debug.Log("End challenge: " + outcome);
        State = CombatChallengeState.FINISHING;

        // HACK: remove buffs that are left at the end of a challenge
        foreach (CombatChallengeEntity entity in Entities)
        {
            List<BaseBuff> buffs = entity.GetBuffs();
            // Iterating from the end keeps the indices valid if Remove takes the buff out of this
            // same list.
            for (int i = buffs.Count - 1; i >= 0; i--)
            {
                buffs[i].Remove();
            }
            if (!entity.IsAI && entity.CombatStats.Hitpoints == 0 && ReviveAfterFinished)
            {
                entity.CombatStats.Heal(entity, 1);
            }
        }

        base.EndChallenge(outcome);
        if (Gui != null)
        {
            Gui.ChallengeEnded(this, outcome);
        }
    }

    /// <summary>
    /// The end-of-ability callback. A turn-using ability ends the turn; any other ability returns
    /// to PLAYER_TURN_INIT with input on, even when an AI cast it.
    /// </summary>
    private void OnFinishedAbility(AbilityContext usedAbility)
    {
        if (usedAbility.UsesTurn)
        {
            State = CombatChallengeState.TURN_ENDING;
        }
        else
        {
            InputEnabled = true;
            State = CombatChallengeState.PLAYER_TURN_INIT;
        }
        // A context that still holds targets is kept as currentContext, and TURN_ENDING resets it.
        if (usedAbility.TargetCount <= 0)
        {
            currentContext = null;
        }
        // Spirit is spent here, after the ability finishes, for any caster whose ability has a
        // cost.
        Ability ability = AbilityData.Instance.GetAbility(usedAbility.SpellId);
        if (ability != null && ability.spiritCost > 0)
        {
            InstancedMonoBehaviour<PlayerInventory>.Instance.RemoveSpirit(ability.spiritCost);
        }
        if (usedAbility is ItemAbilityContext)
        {
            ItemAbilityContext ctx = (ItemAbilityContext)usedAbility;
            if (ctx.WasUsed)
            {
                InstancedMonoBehaviour<PlayerInventory>.Instance.EquippedItemsUsed[ctx.ItemIndex] = true;
            }
        }
    }

    /// <summary>
    /// Ignored unless called for the active entity while it is still in its turn-init state.
    /// </summary>
    public void EndTurn(CombatChallengeEntity combatChallengeEntity)
    {
        if (ActiveEntity == combatChallengeEntity)
        {
            if (State == CombatChallengeState.AI_TURN_INIT || State == CombatChallengeState.PLAYER_TURN_INIT)
            {
                State = CombatChallengeState.TURN_ENDING;
            }
        }
    }

    /// <summary>
    /// Case-insensitive match on Name; returns the first hit, or null when nothing matches.
    /// </summary>
    public CombatChallengeEntity GetEntity(string pname)
    {
        foreach (CombatChallengeEntity e in Entities)
        {
            if (e.Name.ToLower() == pname.ToLower())
            {
                return e;
            }
        }
        return null;
    }

    /// <summary>
    /// The central entry point for running a context: it fills in a missing Challenge, records the
    /// context, and tells the scripts when an AI is the caster.
    /// </summary>
    public void ExecuteContext(AbilityContext abilityContext)
    {
        if (abilityContext == null)
        {
            return;
        }

        if (abilityContext.Challenge == null)
        {
            abilityContext.Challenge = this;
        }

        currentContext = abilityContext;

        if (abilityContext.Caster.IsAI)
        {
            AISpellSelected(abilityContext);
        }

        Debug.Log("Executing " + abilityContext.SpellId + " with targetcount: " + abilityContext.TargetCount);
        // State moves to AI_TURN or PLAYER_TURN before the scripts are asked. On a veto the
        // challenge stays in that waiting state until something else changes it.
        if (ActiveEntity.IsAI)
        {
            State = CombatChallengeState.AI_TURN;
        }
        else
        {
            State = CombatChallengeState.PLAYER_TURN;
        }
        bool canExecute = true;

        // Every script is asked without stopping early, so each one sees the context; any single
        // false blocks execution.
        foreach (ChallengeScript script in ChallengeScripts)
        {
            if (!script.ExecutingContext(abilityContext))
            {
                canExecute = false;
            }
        }

        if (canExecute)
        {
            abilityContext.Execute(OnFinishedAbility);
        }

    }

    /// <summary>
    /// Writes the stats back only for player entities that have a matching PlayerTeam character.
    /// </summary>
    public void SaveCharacterStats()
    {
        foreach (CombatChallengeEntity entity in Entities)
        {
            if (entity.IsAI)
            {
                continue;
            }
            PlayerCharacter pc = InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter(entity.Name);
            if (pc)
            {
                entity.SaveCharacterStats();
            }
        }
    }

    private void FleeAttempted(object[] data)
    {
        TryFlee();
    }

    /// <summary>
    /// Fleeing is only possible during a player-turn-init phase and ends the challenge as
    /// PLAYER_FLEE.
    /// </summary>
    public override void TryFlee()
    {
        if (State == CombatChallengeState.PLAYER_TURN_INIT)
        {
            EndChallenge(ChallengeOutcome.PLAYER_FLEE);
        }
    }

    public void Pause()
    {
        isPaused = true;
    }

    public void Unpause()
    {
        isPaused = false;
    }

    /// <summary>
    /// Returns entities on the same side by IsAI, including the given entity itself. Dead ones are
    /// left out unless mustBeAlive is false.
    /// </summary>
    public List<CombatChallengeEntity> GetAllies(CombatChallengeEntity entity, bool mustBeAlive = true)
    {
        List<CombatChallengeEntity> entities = new List<CombatChallengeEntity>();
        foreach (CombatChallengeEntity e in Entities)
        {
            if (e.IsAI == entity.IsAI)
            {
                if (mustBeAlive && !e.IsAlive)
                {
                    continue;
                }
                entities.Add(e);
            }
        }
        return entities;
    }
}
