/*
 * Builds a complete comic fight scene in code and drives it with the test engine's steps, timed
 * runs and taps to check how Taltaren and Tlob fight a slime. BuildFight wires up every object a
 * scene would hold and returns them in a Fight. Begin starts the fight, and Attack, Defend, Press,
 * TapCircle and NextPlayerTurn replay what a player does, one turn at a time. Each test builds its
 * own fight, can change it through the setup callback before the scene activates, and then asserts
 * on health, stun, spirit, GUI labels and outcome. The damage figures in the comments depend on
 * Entity setting critical strike chance to zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Fights (J16-J18, J21-J23): Taltaren and Tlob against a slime in a comic panel, played by taps.
public partial class FightTests : GameTest
{
    // The objects of a fight built by BuildFight.
    protected class Fight
    {
        /// <summary>
        /// Scene is the root that BuildFight fills and activates last. WinPanel and FleePanel are
        /// the panels the outcome handler switches on. RetryButton sends its tap to the level
        /// script.
        /// </summary>
        public GameObject Scene, Ui, RetryButton, WinPanel, FleePanel;
        /// <summary>
        /// The remaining fields point into the built hierarchy, so tests can reach each fighter,
        /// the GUI and the rewards without searching the scene.
        /// </summary>
        public UpdatedCombatChallenge Challenge;
        public UpdatedCombatChallengeEntity_Taltaren Taltaren;
        public UpdatedCombatChallengeEntity Tlob;
        public UpdatedCombatChallengeEntity_Slime Slime;
        public DefaultCombatAI SlimeAI;
        public ChallengeGUI Gui;
        public ActionWheel Wheel;
        public ChallengeClearedMenuScreen Cleared;
        public AbilityData Abilities;
        public LevelScript Level;
        public PlayerInventory Inventory;
    }

    // A child object under parent at local, inactive while its parent is.
    protected static GameObject Child(string name, GameObject parent, Vector3 local = default(Vector3))
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.transform.localPosition = local;
        return go;
    }

    /// <summary>
    /// Each component gets its own named child, so several components of one type can sit under one
    /// parent and still be told apart by name.
    /// </summary>
    protected static T Add<T>(string name, GameObject parent) where T : Component
    {
        return Child(name, parent).AddComponent<T>();
    }

    // A fighter with the animation states, collider, center and markers the fight code looks up.
    protected static T Entity<T>(GameObject challenge, string name, float x, bool onPlayerTeam) where T : UpdatedCombatChallengeEntity
    {
        // Fighters are placed by x only, relative to the challenge root. BuildFight puts Tlob at
        // -3.5, Taltaren at -2 and the slime at 2, so the sides face each other across the origin.
        GameObject go = Child(name, challenge, new Vector3(x, 0, 0));
        // The collider spans from the feet to two units up, so a tap on the fighter's object can
        // hit it.
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.center = Vector3.up;
        box.size = new Vector3(1, 2, 1);
        Animation anim = go.AddComponent<Animation>();
        // One empty clip for each state the fight code plays, named after that state, so every
        // IsPlaying check in the tests can match.
        foreach (string clip in "Idle Run Attack1 AttackToIdle1 IdleToWithdraw Withdraw LightHit Death DefensiveStance Stunned SpellCure".Split(' '))
            anim.AddClip(new AnimationClip { name = clip }, clip);
        T e = go.AddComponent<T>();
        e.Name = name;
        e.OnPlayerTeam = onPlayerTeam;
        e.Animation = anim;
        e.AnimationData = new AnimationData();
        // Critical strike chance is zero, so damage is fixed. Only the test that sets the chance
        // to 1 sees doubled crits.
        e.EntityStats = new EntityStats { CriticalStrikeChance = 0f };
        e.Center = Child("Center", go, Vector3.up);
        e.TargetIndicator = Child("TargetIndicator", go);
        // The stun effect starts hidden, so tests can read activeSelf to see whether a stun is
        // showing.
        e.StunEffect = Child("StunEffect", go);
        e.StunEffect.SetActive(false);
        return e;
    }

    // An ability of the fight's AbilityData.
    protected static T Ability<T>(Fight f, string id, TargetingType targets, int targetCount = 1) where T : Ability
    {
        // Every ability is a component on the one AbilityData object. The tests later find them by
        // ID, as in GetAbility("DEFEND").
        T a = f.Abilities.gameObject.AddComponent<T>();
        a.ID = id;
        a.TargetingType = targets;
        // targetCount defaults to 1. DEFEND passes 0 because it targets only its user.
        a.TargetCount = targetCount;
        return a;
    }

    static ChallengeGUIHealthBar HealthBar(string name, GameObject parent)
    {
        var bar = Add<ChallengeGUIHealthBar>(name, parent);
        // The bar gets its own panel plus sprite and labels. Tests read CurHealth.text to check
        // the health shown after a frame.
        bar.Panel = bar.gameObject.AddComponent<UIPanel>();
        bar.HealthBar = Add<UISprite>("Bar", bar.gameObject);
        bar.Name = Add<UILabel>("Name", bar.gameObject);
        bar.CurHealth = Add<UILabel>("Cur", bar.gameObject);
        bar.MaxHealth = Add<UILabel>("Max", bar.gameObject);
        return bar;
    }

    // An action wheel button: NGUI sends its click to OnPressUp.
    static ActionWheelButton WheelButton(string action, GameObject wheel)
    {
        var b = Add<ActionWheelButton>(action, wheel);
        // Action is the key Press searches by, and it is also the name of the button's object.
        b.Action = action;
        b.IconSprite = b.gameObject.AddComponent<UISprite>();
        var msg = b.gameObject.AddComponent<UIButtonMessage>();
        msg.target = b.gameObject;
        msg.functionName = "OnPressUp";
        // The cost label is created but not stored. It only has to exist among the button's
        // children.
        Add<UILabel>("CostLabel", b.gameObject);
        return b;
    }

    // A comic fight as its scene holds it, not started: the comic camera with the fight's panel in its
    // top-left corner, the fight (Taltaren, Tlob with TlobHealingAI, a slime with DefaultCombatAI) with its
    // camera, the abilities (ATTACK, DEFEND, TLOB_HEAL), the fight GUI (bars, tap circles, action wheel,
    // damage text, cleared screen, retry button), the party, inventory, sounds and a level script of type
    // TLevel. setup runs before the scene wakes, to change what a scene would hold.
    protected static Fight BuildFight<TLevel>(Action<Fight> setup = null, Type challenge = null) where TLevel : LevelScript
    {
        // The Fight is filled in as objects are made, so the setup callback receives references to
        // everything.
        var f = new Fight();
        Team();
        GameObject scene = f.Scene = Make("Scene");
        // The comic camera sits ten units back from the scene and is orthographic, away from the
        // fight's own camera.
        GameObject comic = Child("ComicCamera", scene, new Vector3(0, 0, -10));
        comic.AddComponent<Camera>().orthographic = true;
        ComicCamera comicCamera = comic.AddComponent<ComicCamera>();
        comicCamera.ShakeObject = Child("Shake", comic);
        comicCamera.CombatChallengeLoadingScreen = Child("Loading", comic);
        // The loading screen holds a "ChallengeAnimation" clip. The comic-event test asserts that
        // this clip plays when a fight is entered from a panel.
        comicCamera.CombatChallengeLoadingScreen.AddComponent<Animation>().AddClip(new AnimationClip(), "ChallengeAnimation");
        ComicInputHandler input = Add<ComicInputHandler>("ComicInputHandler", scene);
        input.ComicCamera = comic;
        input.EventCollection = new List<ComicPanelEventCollection>();
        CameraLockObject topLeft = Add<CameraLockObject>("TopLeftLock", scene);
        topLeft.transform.localPosition = new Vector3(-20f / 3f, 5, 0);
        topLeft.HealthLock = Child("HealthLock", topLeft.gameObject);
        topLeft.EnemyHealthLock = Child("EnemyHealthLock", topLeft.gameObject);

        // The fight root is 100 units to the side of the comic. Its name is the one
        // SlimeFightLevel passes to StartComicChallenge, so the lookup by name finds this fight.
        GameObject root = Child("Challenge01_Slime", scene, new Vector3(100, 0, 0));
        // challenge lets a test use a subtype of UpdatedCombatChallenge. The cast fails for any
        // other type.
        f.Challenge = (UpdatedCombatChallenge)root.AddComponent(challenge ?? typeof(UpdatedCombatChallenge));
        // Flee is allowed by default. Tests that need the defend button to stay on UPPER_0 turn it
        // off.
        f.Challenge.CanFlee = true;
        f.Challenge.ChallengeScripts = new List<ChallengeScript>();
        f.WinPanel = Child("WinPanel", scene);
        f.FleePanel = Child("FleePanel", scene);
        f.WinPanel.SetActive(false);
        f.FleePanel.SetActive(false);
        // HandleMethod is empty by default. BlobManScene replaces it with a level-script method
        // name.
        f.Challenge.OutcomePanelHandler = new OutcomePanelHandler
        {
            HandleMethod = string.Empty,
            ActivateOnWin = new List<GameObject> { f.WinPanel },
            ActivateOnFlee = new List<GameObject> { f.FleePanel },
        };
        // The fight camera is raised and placed behind the fighters. The comic-event test records
        // this position and expects the camera to return to it after the intro moves it.
        GameObject cam = Child("Camera", root, new Vector3(0, 2, -8));
        cam.AddComponent<Camera>().depth = 1;
        cam.AddComponent<CameraLock>().TopLeftLock = topLeft;
        cam.AddComponent<ChallengeCameraPather>();
        Child("Viewport", cam).AddComponent<Camera>().enabled = false;
        f.Taltaren = Entity<UpdatedCombatChallengeEntity_Taltaren>(root, "Taltaren", -2, true);
        // Each weapon is an inactive child of Taltaren.
        Func<string, GameObject> weapon = n => { GameObject w = Child(n, f.Taltaren.gameObject); w.SetActive(false); return w; };
        f.Taltaren.CrystalShieldObject = weapon("CrystalShield");
        f.Taltaren.CrystalSword = weapon("CrystalSword");
        f.Taltaren.Sword1 = weapon("Sword1");
        f.Taltaren.Sword2 = weapon("Sword2");
        f.Taltaren.Sword3 = weapon("Sword3");
        f.Tlob = Entity<UpdatedCombatChallengeEntity>(root, "Tlob", -3.5f, true);
        f.Tlob.CombatChallengeAI = f.Tlob.gameObject.AddComponent<TlobHealingAI>();
        f.Slime = Entity<UpdatedCombatChallengeEntity_Slime>(root, "Slime", 2, false);
        f.Slime.Face = Child("Face", f.Slime.gameObject).AddComponent<MeshRenderer>();
        // The slime's AI is stored twice: on the entity, and in Fight.SlimeAI for tests to reach.
        f.Slime.CombatChallengeAI = f.SlimeAI = f.Slime.gameObject.AddComponent<DefaultCombatAI>();
        f.SlimeAI.SkillData = new List<DefaultCombatAI.AISkillData>();
        // Set to 1. The block, heal and turn tests all expect the slime's hit to land on Taltaren.
        f.SlimeAI.ChanceToAttackTaltarenOutsideOfTutorial = 1f;

        f.Abilities = Add<AbilityData>("AbilityData", scene);
        // Both hit particle fields share one prefab object.
        f.Abilities.HitParticlesNormal = f.Abilities.HitParticlesHard = Engine.Prefab("Hit");
        // ATTACK may only target living enemies, which is why tapping Attack lights only the
        // slime's target indicator. TLOB_HEAL targets living friends.
        Ability<BaseAttackAbility>(f, "ATTACK", TargetingType.ENEMY | TargetingType.ALIVE);
        Ability<DefendAbility>(f, "DEFEND", TargetingType.SELF, 0);
        Ability<HealAbility>(f, "TLOB_HEAL", TargetingType.FRIENDLY | TargetingType.ALIVE).HealParticles = Engine.Prefab("Heal");

        f.Inventory = Add<PlayerInventory>("PlayerInventory", scene);
        Add<ChallengeObserver>("ChallengeObserver", scene);
        SoundManager sound = Add<SoundManager>("SoundManager", scene);
        sound.managers = new List<SoundClipManager>();
        sound.Clips = new List<AudioClip>();
        // Four sound channels, each an AudioSource child carrying a SoundClipManager.
        foreach (string m in new[] { "UI", "SPELL", "HIT", "WEAPON" })
            Add<AudioSource>(m, sound.gameObject).gameObject.AddComponent<SoundClipManager>();
        f.Level = Add<TLevel>("LevelScript", scene);
        f.Level.AdventureCombatLoseOverlay = Child("LoseOverlay", scene);
        f.Level.AdventureCombatLoseOverlay.AddComponent<MeshRenderer>();

        GameObject ui = f.Ui = Child("UI Root", scene);
        // The UI root gets a panel, under which the fight GUI, action wheel, cleared screen and
        // retry button are built.
        ui.AddComponent<UIPanel>();
        TutorialBox tutorial = Add<TutorialBox>("TutorialBox", ui);
        tutorial.Panel = tutorial.gameObject.AddComponent<UIPanel>();
        GameObject guiGo = Child("ChallengeGUI", ui);
        ChallengeGUI gui = f.Gui = guiGo.AddComponent<ChallengeGUI>();
        gui.SpiritBarAnchor = Add<AnchorLock>("SpiritAnchor", guiGo);
        gui.FriendlyHealthbarAnchor = Add<AnchorLock>("FriendlyAnchor", guiGo);
        gui.EnemyHealthbarAnchor = Add<AnchorLock>("EnemyAnchor", guiGo);
        gui.SpiritBar = Add<ChallengeGUISpiritBar>("SpiritBar", guiGo);
        gui.SpiritBar.Bar = Add<UISprite>("Bar", gui.SpiritBar.gameObject);
        gui.SpiritBar.TextLabel = Add<UILabel>("Text", gui.SpiritBar.gameObject);
        gui.PlayerTurnPanel = Add<UIPanel>("PlayerTurn", guiGo);
        // Two friendly bars. In these tests only Bar0 is bound, to Taltaren. Bar1 stays without a
        // target.
        gui.PlayerHealthBars = new List<ChallengeGUIHealthBar> { HealthBar("Bar0", guiGo), HealthBar("Bar1", guiGo) };
        gui.EnemyHealthbar = HealthBar("EnemyBar", guiGo);
        gui.QTEHandler = Add<QTEHandler>("QTE", guiGo);
        gui.QTEHandler.ChallengeGUI = gui;
        // The tap circle is a prefab that QTEHandler copies for each timed tap. Its ring and
        // outcome label are set up on the prefab.
        GameObject circle = Engine.Prefab("TapCircle");
        QTETapCircle tap = gui.QTEHandler.TapCirclePrefab = circle.AddComponent<QTETapCircle>();
        circle.AddComponent<UIAnchor>();
        tap.WhiteRing = Child("WhiteRing", circle);
        tap.WhiteRing.AddComponent<UISprite>();
        tap.OutcomeLabel = Add<UILabel>("Outcome", circle);
        // The outcome label's tweens are added disabled.
        tap.OutcomeLabel.gameObject.AddComponent<TweenAlpha>().enabled = false;
        tap.OutcomeLabel.gameObject.AddComponent<TweenPosition>().enabled = false;

        GameObject wheelGo = Child("ActionWheel", ui);
        ActionWheel wheel = f.Wheel = wheelGo.AddComponent<ActionWheel>();
        wheel.Anchor = wheelGo.AddComponent<UIAnchor>();
        // Three upper buttons, UPPER_0 to UPPER_2. The tests show UPPER_0 as defend (or flee once
        // flee is offered) and UPPER_2 as attack.
        wheel.ActionButtons = Enumerable.Range(0, 3).Select(i => WheelButton("UPPER_" + i, wheelGo)).ToList();
        // Six spell buttons. No test here presses one, but the wheel is given its full set.
        wheel.SpellButtons = Enumerable.Range(0, 6).Select(i => WheelButton("SPELL_" + i, wheelGo)).ToList();
        wheel.ItemButton = WheelButton("ITEMS", wheelGo);
        wheel.CloseButton = WheelButton("CLOSE", wheelGo).gameObject;
        wheel.InfoBox = Child("InfoBox", wheelGo);
        wheel.InfoBoxBG = Add<UISprite>("BG", wheel.InfoBox);
        wheel.InfoBoxLabel = Add<UILabel>("Label", wheel.InfoBox);

        GameObject text = Engine.Prefab("DamageText");
        DamageText damageText = text.AddComponent<DamageText>();
        damageText.Anchor = text.AddComponent<UIAnchor>();
        damageText.Text = Add<UILabel>("Label", text);
        // The damage text prefab goes to the handler. Tests find the spawned texts with
        // FindObjectsOfType<DamageText> and read their labels.
        Add<DamageTextHandler>("DamageTextHandler", ui).DamageTextPrefab = damageText;

        GameObject clearedGo = Child("ChallengeCleared", ui);
        // The cleared screen's labels and sprites are the ones the win and flee tests read: XP
        // text, level-up labels and the trait and item icons.
        ChallengeClearedMenuScreen cleared = f.Cleared = clearedGo.AddComponent<ChallengeClearedMenuScreen>();
        cleared.Panel = clearedGo.AddComponent<UIPanel>();
        cleared.ItemIconSprite = Add<UISprite>("ItemIcon", clearedGo);
        cleared.TraitsIcon = Add<UISprite>("TraitIcon", clearedGo);
        cleared.TaltarenXPBar = Add<UISprite>("TaltarenXP", clearedGo);
        cleared.TlobXPBar = Add<UISprite>("TlobXP", clearedGo);
        cleared.ItemNameLabel = Add<UILabel>("ItemName", clearedGo);
        cleared.ExperiencePointsLabel = Add<UILabel>("XP", clearedGo);
        cleared.TaltarenLevelUpLabel = Add<UILabel>("TaltarenLevelUp", clearedGo);
        cleared.TlobLevelUpLabel = Add<UILabel>("TlobLevelUp", clearedGo);

        f.RetryButton = Child("Retry Button", ui);
        // The retry button starts fully transparent. The loss test waits for its alpha to reach 1
        // before tapping it.
        f.RetryButton.AddComponent<UISprite>().alpha = 0;
        UIButtonMessage retry = f.RetryButton.AddComponent<UIButtonMessage>();
        // A tap sends ReplayButtonClicked to the level script's object, which restarts the fight.
        retry.target = f.Level.gameObject;
        retry.functionName = "ReplayButtonClicked";
        LevelJournal();

        // setup runs while the scene is still inactive, so fields it changes are in place when the
        // components first wake.
        if (setup != null)
            setup(f);
        // Activating the root wakes the whole hierarchy at once. The single step lets first-frame
        // work run before the test continues.
        scene.SetActive(true);
        Engine.Step();
        return f;
    }

    // The fight starts at once, as a StartChallengeEvent with Instant set starts it.
    protected static Fight Begin(Fight f)
    {
        // The fight starts without a loading screen or intro. One step later it is the player's
        // turn.
        f.Challenge.StartChallenge(true, null, false);
        Engine.Step();
        return f;
    }

    // Taps a button of the action wheel once the wheel shows it.
    protected static void Press(Fight f, string action)
    {
        // The wheel needs a moment to open after the tap on Taltaren. 0.2 seconds is the same wait
        // the tests use before reading button icons.
        Engine.Run(0.2f);
        // Inactive buttons are searched too, so a hidden button fails the Assert with a readable
        // message instead of being missing from First.
        ActionWheelButton b = f.Wheel.GetComponentsInChildren<ActionWheelButton>(true).First(x => x.Action == action);
        Assert.True(b.gameObject.activeInHierarchy, action + " is not shown");
        Engine.Tap(b.gameObject);
    }

    // Waits for a tap circle; taps it when the ring is inside the good zone, or else at once (a miss).
    protected static QTETapCircle TapCircle(bool good)
    {
        QTETapCircle c = null;
        // Waits, with a limit of 10, for a circle that has a Target. c is captured in the loop so
        // it can be used afterwards.
        Assert.True(Engine.RunUntil(() => (c = Object.FindObjectsOfType<QTETapCircle>().FirstOrDefault(x => x.Target != null)) != null, 10));
        if (good)
        {
            // The per-frame growth of MyTime is measured over one step, because frame length is
            // set by the engine.
            float before = c.MyTime;
            Engine.Step();
            float step = c.MyTime - before;                    // how far the ring shrinks in a frame
            // The check looks one frame ahead: it stops while MyTime is still short of 60 percent
            // of LifeTime by less than one step. For example, with LifeTime 1 and a step of 0.02,
            // it stops once MyTime reaches 0.58.
            Engine.RunUntil(() => c.MyTime + step >= 0.6f * c.LifeTime);
        }
        // With good false, the tap comes as soon as the circle appears. The tap-window test shows
        // that a tap that early fails.
        Engine.Tap(c.gameObject);
        return c;
    }

    // Taltaren attacks the slime: click him, attack, click the slime, tap the circle.
    protected static void Attack(Fight f, bool goodTap)
    {
        // Tapping Taltaren opens his wheel, UPPER_2 picks attack, and tapping the slime picks the
        // target and starts the action.
        Engine.Tap(f.Taltaren.gameObject);
        Press(f, "UPPER_2");
        Engine.Tap(f.Slime.gameObject);
        TapCircle(goodTap);
        // The action has ended once Taltaren has run back. Until then the next turn cannot begin.
        Assert.True(Engine.RunUntil(() => !f.Challenge.IsExecutingAction, 10));
    }

    protected static void Defend(Fight f)
    {
        Engine.Tap(f.Taltaren.gameObject);
        // Defending needs no target, so the turn continues with no further tap. The enemy's turn
        // follows, and the caller may tap its block circle.
        Press(f, "UPPER_0");
    }

    // Runs the enemies' turn until the player may act again (or the fight is over).
    protected static void NextPlayerTurn(Fight f)
    {
        // The wait covers both Tlob's and the slime's turns. It also ends when the fight is over,
        // because the slime can fall or Taltaren can die during them.
        Assert.True(Engine.RunUntil(() => !f.Challenge.IsStarted
            || (f.Challenge.IsPlayerTurn && f.Taltaren.ActionsLeft > 0 && !f.Challenge.IsExecutingAction), 20));
    }

    // Waits for the cleared screen to count up and show its item, then taps it away.
    protected static void CloseClearedScreen(Fight f)
    {
        // The item icon reaching full alpha marks the end of the count-up. The extra 0.2 seconds
        // is waited out before the tap that closes the screen.
        Assert.True(Engine.RunUntil(() => f.Cleared.ItemIconSprite.alpha == 1f, 20));
        Engine.Run(0.2f);
        Engine.Tap(f.Cleared.gameObject);
    }

    // SceneScript_C1_P2Updated as its scene holds it, with the comic event BlobManOutcome starts on a flee.
    static void BlobManScene(Fight f)
    {
        // The cast works only when BuildFight was called with SceneScript_C1_P2Updated as TLevel.
        var level = (SceneScript_C1_P2Updated)f.Level;
        // Empty lists stand where the scene holds objects to explode or keep.
        level.ExplodeObjects = new List<GameObject>();
        level.NotExplodeObjects = new List<GameObject>();
        ComicWaypoint wp = Add<ComicWaypoint>("Waypoint_BlobManFlee", f.Scene);
        wp.BackupNextWaypoints = new List<ComicWaypoint>();
        var events = Add<ComicPanelEventCollection>("BlobManFleeComicEvent", f.Scene);
        events.Events = new List<ComicPanelEvent>();
        events.Waypoint = wp;
        // The collection is conditional, and it starts with no events.
        // AssertHandledByBlobManOutcome counts its events to see whether the flee branch ran.
        events.Conditional = true;
        // An unlock event sits under the collection's object.
        Add<LockEvent>("Unlock", events.gameObject);
        // Naming the method tells the outcome handler to call BlobManOutcome on the level script
        // once the cleared screen closes.
        f.Challenge.OutcomePanelHandler.HandleMethod = "BlobManOutcome";
    }

    // The cleared screen is gone and SceneScript_C1_P2Updated.BlobManOutcome handled the outcome: the flee
    // comic event is started on a flee, and the outcome's panels are shown.
    static void AssertHandledByBlobManOutcome(Fight f, ChallengeOutcome outcome)
    {
        // A panel alpha of zero shows the cleared screen has closed.
        Assert.Equal(0f, f.Cleared.Panel.alpha);
        Assert.Equal(outcome, f.Challenge.OutcomePanelHandler.Outcome);
        Assert.Equal(outcome == ChallengeOutcome.PLAYER_WIN, f.WinPanel.activeSelf);
        Assert.Equal(outcome == ChallengeOutcome.PLAYER_FLEE, f.FleePanel.activeSelf);
        // The collection is found by the name BlobManScene gave its object.
        var fleeEvent = GameObject.Find("BlobManFleeComicEvent").GetComponent<ComicPanelEventCollection>();
        // One event after a flee, none after a win.
        Assert.Equal(outcome == ChallengeOutcome.PLAYER_FLEE ? 1 : 0, fleeEvent.Events.Count);
        Assert.Empty(Engine.Exceptions);
    }

    // J15: a fight started from a room that has nothing set to hide on a win still hands the room back.
    [Fact]
    public void AFightWonFromARoomWithNothingSetToHideStillReportsBackToTheRoom()
    {
        TriggerActionStartCombat start = null;
        BuildFight<LevelScript>(x =>
        {
            x.Level.AdventureModeChallengeBlackout = Add<MeshRenderer>("Blackout", x.Scene).gameObject;
            x.Level.AdventureCombatWinOverlay = Add<MeshRenderer>("WinOverlay", x.Scene).gameObject;
            x.Level.AdventureModeChallengeBorder = Child("Border", x.Scene);
            start = Add<TriggerActionStartCombat>("Enemy", x.Scene);
            start.FromAdventure = Add<Adventure>("Room", x.Scene);
            start.FromAdventure.Camera = start.FromAdventure.gameObject.AddComponent<Camera>();
            start.FromAdventure.gameObject.AddComponent<CameraLock>().TopLeftLock = Add<CameraLockObject>("Corner", x.Scene);
            start.ChallengeToStart = Add<Challenge>("RoomFight", x.Scene);
            start.ChallengeToStart.ChallengeScripts = new List<ChallengeScript>();
            start.ChallengeToStart.Camera = Add<Camera>("RoomFightCamera", start.ChallengeToStart.gameObject);
            start.ChallengeToStart.Camera.gameObject.AddComponent<CameraLock>();
            start.ColliderToDisable = start.gameObject.AddComponent<BoxCollider>();
        });
        // A fresh TriggerBase is passed as the trigger that fired the action.
        start.DoAction(start.gameObject.AddComponent<TriggerBase>());
        // 2.5 seconds is allowed for the room to hand over to the fight before IsStarted is
        // checked.
        Engine.Run(2.5f);
        Assert.True(start.ChallengeToStart.IsStarted);
        start.ChallengeToStart.EndChallenge(ChallengeOutcome.PLAYER_WIN);
        Engine.Run(3f);
        // After the win the room's trigger collider is off, the room fight's camera is off and
        // adventure movement is unlocked, all with no exceptions.
        Assert.False(start.ColliderToDisable.enabled);
        Assert.False(start.ChallengeToStart.Camera.enabled);
        Assert.False(ComicInputHandler.Instance.IsLocked(ComicInputHandler.LockType.ADVENTURE_MOVEMENT));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AComicPanelEventStartsTheFightThroughItsInitSequenceWithThePartyFromTheTeam()
    {
        ComicWaypoint wp = null;
        Fight f = BuildFight<LevelScript>(x =>
        {
            wp = Add<ComicWaypoint>("Waypoint_28", x.Scene);
            wp.BackupNextWaypoints = new List<ComicWaypoint>();
            var events = Add<ComicPanelEventCollection>("Panel28", x.Scene);
            events.Events = new List<ComicPanelEvent>();
            events.Waypoint = wp;
            StartChallengeEvent start = Add<StartChallengeEvent>("StartFight", events.gameObject);
            start.Challenge = x.Challenge;
            start.ExecuteOnArrival = true;
            // The init sequence runs the intro named C1P1_Challenge2. This is why the fight is
            // started but not yet finished starting for a while.
            x.Challenge.InitSequence = x.Challenge.gameObject.AddComponent<UpdatedChallengeInitializationSequence>();
            x.Challenge.InitSequence.MethodToUse = "C1P1_Challenge2";
        });
        // Team values set before the fight starts are what the fighters take on.
        PlayerTeam.Instance.Taltaren.Hitpoints = 50;
        PlayerTeam.Instance.Taltaren.CombatChallengeData.Defense = 3;
        Vector3 cameraAt = f.Challenge.Camera.transform.position;
        f.Challenge.Camera.enabled = false;                    // the scene holds it off until its fight
        var started = new List<bool>();
        // Started fires with true before initialization and again with false after it. The list
        // records that order.
        ChallengeObserver.Instance.Started += (c, beforeInitialization) => started.Add(beforeInitialization);

        // Arriving at the waypoint fires the event, because it is set to ExecuteOnArrival.
        ComicInputHandler.Instance.OnArrivedAtWaypoint(wp);
        Assert.True(ComicCamera.Instance.CombatChallengeLoadingScreen.animation.IsPlaying("ChallengeAnimation"));
        Assert.False(f.Challenge.Camera.enabled);
        // 2.1 seconds takes the test past the loading screen.
        Engine.Run(2.1f);
        Assert.True(f.Challenge.IsStarted);
        Assert.True(f.Challenge.Camera.enabled);               // shown once the loading screen is through
        Assert.Equal(new[] { true }, started);
        Assert.Same(f.Challenge, UpdatedCombatChallenge.ActiveChallenge);
        Assert.True(ComicInputHandler.Instance.IsLocked(ComicInputHandler.LockType.COMIC_MOVEMENT));
        Assert.False(f.Challenge.IsStartedFinished);
        Assert.Null(f.Gui.PlayerHealthBars[0].TargetEntity);
        Engine.Run(1f);
        // During the intro Taltaren moves forward along z and the camera leaves its resting spot.
        // Both are checked before the intro finishes.
        Assert.True(f.Taltaren.transform.localPosition.z > 2f);
        Assert.NotEqual(cameraAt, f.Challenge.Camera.transform.position);

        Assert.True(Engine.RunUntil(() => f.Challenge.IsStartedFinished, 3));
        // Once starting is finished, the camera is back where the scene placed it.
        Assert.Equal(cameraAt, f.Challenge.Camera.transform.position);
        // Health 50 is the team's hitpoints set above, while the maximum is 64. The stats list is
        // Strength, Speed, Defense and Intellect, where Defense 3 comes from the team data.
        Assert.Equal(50, f.Taltaren.Health);
        Assert.Equal(64, f.Taltaren.MaxHealth);
        Assert.Equal(27, f.Tlob.Health);
        Assert.Equal(new[] { 10, 15, 3, 5 }, new[] { f.Taltaren.EntityStats.Strength, f.Taltaren.EntityStats.Speed, f.Taltaren.EntityStats.Defense, f.Taltaren.EntityStats.Intellect });
        Assert.Equal(100, f.Slime.Health);
        Assert.Same(f.Taltaren, f.Gui.PlayerHealthBars[0].TargetEntity);
        Assert.Null(f.Gui.PlayerHealthBars[1].TargetEntity);
        Assert.Same(f.Challenge.Camera, f.Gui.ChallengeCamera);
        Engine.Step();
        // The bar's text changes only on the frame after the health is set, hence the extra step.
        Assert.Equal("50", f.Gui.PlayerHealthBars[0].CurHealth.text);
        Assert.Equal("0", f.Gui.SpiritBar.TextLabel.text);
        Assert.Equal(new[] { true, false }, started);
        Assert.Empty(Engine.Exceptions);
    }

    // A chapter's level script starting its comic fight by name, as SceneScript_C1_P1 does on leaving a panel.
    public class SlimeFightLevel : LevelScript
    {
        public void LeavePanel()
        {
            // The name matches the challenge root created in BuildFight. The true argument starts
            // it at once, as the next test's same-frame asserts show.
            StartComicChallenge("Challenge01_Slime", true);
        }
    }

    [Fact]
    public void TheLevelScriptStartsItsComicFightByNameUnlessItWasCompleted()
    {
        Fight f = BuildFight<SlimeFightLevel>();
        // A completed fight is not started again by name.
        f.Challenge.HasBeenCompleted = true;
        ((SlimeFightLevel)f.Level).LeavePanel();
        Assert.False(f.Challenge.IsStarted);

        f.Challenge.HasBeenCompleted = false;
        ((SlimeFightLevel)f.Level).LeavePanel();
        // With the flag cleared, one call is enough: the fight is started, finished starting and
        // on the player's turn before any frame runs.
        Assert.True(f.Challenge.IsStarted && f.Challenge.IsStartedFinished && f.Challenge.IsPlayerTurn);
        Assert.True(f.Challenge.Camera.enabled);
        Assert.Equal(64, f.Taltaren.Health);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ClickingTaltarenAttackAndTheSlimeRunsInAndAGoodTapDoublesTheHit()
    {
        Fight f = Begin(BuildFight<LevelScript>());
        Vector3 home = f.Taltaren.transform.position;
        Engine.Tap(f.Taltaren.gameObject);
        Engine.Run(0.2f);
        // Tapping Taltaren opens the main menu of the wheel for him, with the attack icon on
        // button 2.
        Assert.Equal("MAIN", f.Wheel.MenuState);
        Assert.Same(f.Taltaren, f.Wheel.Target);
        Assert.Equal("icon_attack", f.Wheel.ActionButtons[2].IconSprite.spriteName);
        Press(f, "UPPER_2");
        // Only the living enemy is marked as a possible target.
        Assert.True(f.Slime.TargetIndicator.activeSelf);
        Assert.False(f.Tlob.TargetIndicator.activeSelf);
        Engine.Tap(f.Slime.gameObject);
        Assert.Same(f.Slime, f.Gui.EnemyHealthbar.TargetEntity);
        Assert.True(f.Challenge.IsExecutingAction);

        TapCircle(true);
        // During the attack Taltaren stands about one unit from the slime, measured to the nearest
        // whole number.
        Assert.Equal(1f, Vector3.Distance(f.Taltaren.transform.position, f.Slime.transform.position), 1);
        Assert.True(Engine.RunUntil(() => f.Slime.Health < 100, 2));
        // The damage works out as 2 × 10 = 20, then 20 × 0.85 = 17, then 17 × 2 = 34, leaving the
        // slime at 66.
        Assert.Equal(100 - 34, f.Slime.Health);   // 2 x 10 strength, x 0.85 for defense 5, x 2 for the good tap
        Assert.Contains(Object.FindObjectsOfType<DamageText>(), t => t.Text.text == "34");
        // The hit earns one spirit, and the spirit bar shows it on the next frame.
        Assert.Equal(1, f.Inventory.CurrentSpirit);
        Engine.Step();
        Assert.Equal("66", f.Gui.EnemyHealthbar.CurHealth.text);
        Assert.Equal("1", f.Gui.SpiritBar.TextLabel.text);

        Assert.True(Engine.RunUntil(() => !f.Challenge.IsExecutingAction, 5));
        // Taltaren ends on his starting spot with no actions left.
        Assert.Equal(home, f.Taltaren.transform.position);
        Assert.Equal(0, f.Taltaren.ActionsLeft);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheSlimeAttacksADefendingTaltarenAGoodBlockStunsItForTwoTurnsAMissTakesTheHit()
    {
        // Flee is turned off, so UPPER_0 stays defend even while the slime is stunned.
        Fight f = Begin(BuildFight<LevelScript>(x => x.Challenge.CanFlee = false));
        Defend(f);
        Assert.True(f.Taltaren.IsDefending);
        QTETapCircle c = null;
        // The first circle on the slime's turn is the block circle, and it targets Taltaren.
        Assert.True(Engine.RunUntil(() => (c = Object.FindObjectOfType<QTETapCircle>()) != null, 10));
        Assert.Same(f.Taltaren, c.Target);
        Assert.True(f.Slime.Animation.IsPlaying("Attack1"));   // slowed down, not cut short by the idle
        TapCircle(true);
        NextPlayerTurn(f);
        Assert.Equal(64, f.Taltaren.Health);
        // A good block takes no damage, stuns the slime for two turns and earns one spirit.
        Assert.Equal(2, f.Slime.StunCount);
        Assert.True(f.Slime.StunEffect.activeSelf);
        Assert.Equal(1, f.Inventory.CurrentSpirit);

        Defend(f);                                              // no flee offered in this fight
        NextPlayerTurn(f);                                      // the stunned slime loses its turn
        Assert.Equal(1, f.Slime.StunCount);
        Assert.Empty(Object.FindObjectsOfType<QTETapCircle>());

        Defend(f);
        // A missed block: the slime's hit of 10 lands, and its stun has worn off.
        TapCircle(false);
        NextPlayerTurn(f);
        Assert.Equal(0, f.Slime.StunCount);
        Assert.False(f.Slime.StunEffect.activeSelf);
        Assert.Equal(64 - 10, f.Taltaren.Health);              // 2 x 5 strength, Taltaren has no defense
        // Spirit is 2 after the third turn, one more than after the good block.
        Assert.Equal(2, f.Inventory.CurrentSpirit);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TlobHealsTaltarenOnlyUnderThreeQuartersOfHisHealth()
    {
        Fight f = BuildFight<LevelScript>();
        // 48 of 64 is exactly 75 percent, which is not below three quarters, so Tlob does not heal
        // on this turn.
        PlayerTeam.Instance.Taltaren.Hitpoints = 48;
        Begin(f);
        Defend(f);
        NextPlayerTurn(f);
        Assert.Equal(48 - 10, f.Taltaren.Health);              // at 75% Tlob ended his turn; the slime hit

        Defend(f);
        Assert.True(Engine.RunUntil(() => f.Taltaren.Health > 38, 10));
        // At 38 Tlob heals. 38 + 55 = 93, which is capped at the maximum of 64.
        Assert.Equal(64, f.Taltaren.Health);                   // +55, up to his maximum
        Assert.True(f.Tlob.Animation.IsPlaying("SpellCure"));
        // The text is trimmed before the compare, so padding around "55" does not matter.
        Assert.Contains(Object.FindObjectsOfType<DamageText>(), t => t.Text.text.Trim() == "55");
        NextPlayerTurn(f);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void FleeIsOfferedOnceTheSlimeIsStunnedAndEndsTheFightForTheLevelScriptsHandler()
    {
        Fight f = Begin(BuildFight<SceneScript_C1_P2Updated>(BlobManScene));
        Engine.Tap(f.Taltaren.gameObject);
        Engine.Run(0.2f);
        // Before any stun, button 0 shows defend.
        Assert.Equal("icon_defend", f.Wheel.ActionButtons[0].IconSprite.spriteName);
        Press(f, "UPPER_0");
        // A good block stuns the slime, and that makes flee available.
        TapCircle(true);
        NextPlayerTurn(f);

        Engine.Tap(f.Taltaren.gameObject);
        Engine.Run(0.2f);
        // With every enemy stunned and flee allowed, button 0 turns into flee.
        Assert.Equal("flee_button", f.Wheel.ActionButtons[0].IconSprite.spriteName);
        Press(f, "UPPER_0");
        // Fleeing ends the fight at once, marks it completed, clears the active challenge and
        // gives one Pascifist trait point.
        Assert.False(f.Challenge.IsStarted);
        Assert.True(f.Challenge.HasBeenCompleted);
        Assert.Null(UpdatedCombatChallenge.ActiveChallenge);
        Assert.Equal(1, PlayerTeam.Instance.Taltaren.GetTraitPoints(Trait.TraitType.Pascifist));
        Assert.Equal("icon_pascifist", f.Cleared.TraitsIcon.spriteName);

        CloseClearedScreen(f);
        AssertHandledByBlobManOutcome(f, ChallengeOutcome.PLAYER_FLEE);
    }

    [Fact]
    public void WinningGivesXpWithLevelUpTheWarriorTraitAnItemAndHandsTheOutcomeToTheLevelScript()
    {
        Fight f = Begin(BuildFight<SceneScript_C1_P2Updated>(x =>
        {
            BlobManScene(x);
            // The slime's health is lowered to 60, so two good attacks of 34 each finish it: 60 →
            // 26 → dead.
            x.Slime.MaxHealth = 60;
            x.Challenge.ExperienceReward = 30;
            x.Challenge.ItemRewardPercent = 1f;
        }));
        Attack(f, true);
        NextPlayerTurn(f);
        Attack(f, true);
        Assert.False(f.Challenge.IsStarted);
        Assert.True(f.Challenge.HasBeenCompleted);
        PlayerCharacter taltaren = PlayerTeam.Instance.Taltaren;
        // Between the attacks the slime hits for 10, so 64 − 10 = 54, and the team keeps that
        // value.
        Assert.Equal(54, taltaren.Hitpoints);                  // his health is kept after the fight
        Assert.Equal(1, taltaren.GetTraitPoints(Trait.TraitType.Warrior));
        // An item reward chance of 1 means the win always gives one healing potion.
        Assert.Equal(1, f.Inventory.Items.OfType<HealingPotion>().Single().StackCount);

        Assert.True(Engine.RunUntil(() => f.Cleared.Panel.alpha == 1f, 2));
        Assert.True(Engine.RunUntil(() => f.Cleared.TaltarenLevelUpLabel.enabled, 10));
        Assert.Equal("30", f.Cleared.ExperiencePointsLabel.text);
        // 30 XP raises Taltaren to level 2, with 72 maximum hitpoints and no XP left over.
        Assert.Equal(2, taltaren.Level);
        Assert.Equal(72, taltaren.MaxHitpoints);
        Assert.Equal(0, taltaren.CurrentXp);
        CloseClearedScreen(f);
        // Tlob's level-up is checked after the screen closes.
        Assert.Equal(2, PlayerTeam.Instance.Tlob.Level);
        Assert.True(f.Cleared.TlobLevelUpLabel.enabled);
        AssertHandledByBlobManOutcome(f, ChallengeOutcome.PLAYER_WIN);
    }

    // A foe whose model holds its clips only under its animation prefix.
    [Fact]
    public void AFoeWithOnlyPrefixedClipsIdlesTakesAHitAndFallsOnThem()
    {
        Fight f = BuildFight<LevelScript>(x =>
        {
            // The old Animation is removed immediately, not at frame end, before its replacement
            // is added to the same object.
            Object.DestroyImmediate(x.Slime.Animation);
            x.Slime.Animation = x.Slime.gameObject.AddComponent<Animation>();
            foreach (string clip in new[] { "Idle", "LightHit", "Death" })
                x.Slime.Animation.AddClip(new AnimationClip(), "Big_" + clip);
            x.Slime.AnimationPrefix = "Big_";
            // Each attack does 17, so the slime goes 20 → 3 → dead, playing the hit clip and then
            // the death clip.
            x.Slime.MaxHealth = 20;
        });
        Begin(f);
        Assert.True(f.Slime.Animation.IsPlaying("Big_Idle"));
        f.Challenge.HandleAttack(f.Taltaren, f.Slime);
        Assert.True(f.Slime.Animation.IsPlaying("Big_LightHit"));
        f.Challenge.HandleAttack(f.Taltaren, f.Slime);
        Assert.False(f.Slime.Alive);
        Assert.True(f.Slime.Animation.IsPlaying("Big_Death"));
        Assert.Empty(Engine.Exceptions);
    }

    // The cleared screen shown where no party is, as its Display allows for.
    [Fact]
    public void TheClearedScreenWithNoPartyStillCountsUpShowsTheItemAndClosesOnATap()
    {
        Fight f = BuildFight<LevelScript>();
        // Unity destroys objects at the end of the frame, so a step is needed before the party is
        // really gone.
        Object.Destroy(PlayerTeam.Instance.gameObject);
        Engine.Step();
        bool closed = false;
        // The callback passed to Display runs when the screen is closed.
        f.Cleared.Display(30, TriggerActionMessageGiveItem.ItemType.HEALING_POTION, Trait.TraitType.Warrior, () => closed = true);
        CloseClearedScreen(f);
        Assert.Equal("30", f.Cleared.ExperiencePointsLabel.text);
        Assert.True(closed);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AfterALossTheRetryButtonRestartsTheFightWhichCanThenBeWon()
    {
        DefaultChallengeScript script = null;
        Fight f = Begin(BuildFight<LevelScript>(x =>
        {
            // The slime has 30 health and strength 40, so its hit of 2 × 40 = 80 kills Taltaren,
            // who has 64.
            x.Slime.MaxHealth = 30;
            x.Slime.EntityStats.Strength = 40;
            // The DefaultChallengeScript added here is expected to be the fight's only script
            // after the retry.
            script = x.Challenge.gameObject.AddComponent<DefaultChallengeScript>();    // as the scenes' fights hold
            script.FadeToSong = string.Empty;
            script.DisableMenu = false;
        }));
        Attack(f, false);
        // A missed tap does 17 damage, leaving 13 of 30.
        Assert.Equal(30 - 17, f.Slime.Health);                 // a missed tap: no doubling
        Assert.True(Engine.RunUntil(() => !f.Challenge.IsStarted, 10));
        Assert.False(f.Taltaren.Alive);
        Assert.False(f.Challenge.HasBeenCompleted);
        // After a loss, the team's hitpoints are not lowered.
        Assert.Equal(64, PlayerTeam.Instance.Taltaren.Hitpoints);
        // Just over one second passes before the retry button is fully shown.
        Engine.Run(1.1f);
        Assert.Equal(1f, f.RetryButton.GetComponent<UISprite>().alpha);

        Engine.Tap(f.RetryButton);
        Assert.True(f.Challenge.IsStarted && f.Challenge.IsPlayerTurn);
        // The level script's ReplayButtonPressed is back to null once the retry has run.
        Assert.Null(f.Level.ReplayButtonPressed);
        // The retry restores both sides to full health.
        Assert.Equal(64, f.Taltaren.Health);
        Assert.Equal(30, f.Slime.Health);
        Assert.Same(script, Assert.Single(f.Challenge.ChallengeScripts));  // the retry runs it once, not once per try
        // A good tap does 34, which is at least 30, so one attack wins.
        Attack(f, true);
        Assert.False(f.Challenge.IsStarted);
        Assert.True(f.Challenge.HasBeenCompleted);
        Assert.Equal(1, PlayerTeam.Instance.Taltaren.GetTraitPoints(Trait.TraitType.Warrior));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AfterTaltarenActsTlobThenTheSlimeTakeTheirTurnsAndTheNextTurnResetsActionsAndDefense()
    {
        Fight f = Begin(BuildFight<LevelScript>());
        Defend(f);
        var done = new List<string>();
        Assert.True(Engine.RunUntil(() =>
        {
            // Names are recorded in the order each fighter's actions reach zero, so the list shows
            // the turn order.
            foreach (var e in f.Challenge.CombatChallengeEntities)
                if (e.ActionsLeft == 0 && !done.Contains(e.Name))
                    done.Add(e.Name);
            return f.Challenge.IsPlayerTurn && f.Taltaren.ActionsLeft > 0 && !f.Challenge.IsExecutingAction;
        }, 20));
        Assert.Equal(new[] { "Taltaren", "Tlob", "Slime" }, done);
        // At the new turn Tlob has an action again, while the slime, acting last, still has none.
        Assert.Equal(1, f.Tlob.ActionsLeft);
        Assert.Equal(0, f.Slime.ActionsLeft);
        Assert.False(f.Taltaren.IsDefending);
        // The player-turn panel is fully shown again.
        Assert.Equal(1f, f.Gui.PlayerTurnPanel.alpha);
        // Nobody tapped the block circle, so it failed and the slime's 10 damage landed: 64 − 10 =
        // 54.
        Assert.Equal(54, f.Taltaren.Health);                   // the block circle was left alone
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AHitIsTwiceTheStrengthCutByDefenseUpTo85PercentDoubledByACritAndSpiritStaysWithinItsBounds()
    {
        Fight f = Begin(BuildFight<LevelScript>());
        // Defend now costs 3 spirit, and spirit starts at 0.
        f.Abilities.GetAbility("DEFEND").spiritCost = 3;
        Defend(f);
        Assert.False(f.Taltaren.IsDefending);                  // not enough spirit: nothing happens

        // Attack damage: 2 × 10 = 20, cut 15 percent at defense 5 to 17.
        f.Challenge.HandleAttack(f.Taltaren, f.Slime);
        Assert.Equal(100 - 17, f.Slime.Health);
        f.Slime.EntityStats.Defense = 50;
        // At defense 50 the cut reaches its 85 percent cap: 20 × 0.15 = 3.
        f.Challenge.HandleAttack(f.Taltaren, f.Slime);
        Assert.Equal(83 - 3, f.Slime.Health);
        // Each of the two hits above earned one spirit. With this one the total is 3, which meets
        // the cost, and defending spends it all.
        f.Inventory.GainSpirit(1);
        Defend(f);
        Assert.True(f.Taltaren.IsDefending);
        Assert.Equal(0, f.Inventory.CurrentSpirit);

        f.Slime.EntityStats.Defense = 0;
        f.Taltaren.EntityStats.CriticalStrikeChance = 1f;
        // With no defense and a certain crit: 20 × 1.5 = 30, doubled to 60, so 80 − 60 = 20.
        f.Challenge.HandleAttack(f.Taltaren, f.Slime, damagePercent: 1.5f);
        Assert.Equal(80 - 60, f.Slime.Health);
        // A plain hit with a crit does 40 against 20 left. Health stops at 0 and the slime is
        // down.
        f.Challenge.HandleAttack(f.Taltaren, f.Slime);
        Assert.Equal(0, f.Slime.Health);
        Assert.False(f.Slime.Alive);
        // Spirit is capped at 10. The two hits had brought it to 2, and adding 20 still gives 10.
        f.Inventory.GainSpirit(20);
        Assert.Equal(10, f.Inventory.CurrentSpirit);
        // Removing more spirit than the maximum throws.
        Assert.Throws<Exception>(() => f.Inventory.RemoveSpirit(11));
    }

    [Fact]
    public void FleeNeedsEveryLivingEnemyStunnedAndAFightThatAllowsIt()
    {
        UpdatedCombatChallengeEntity second = null;
        Fight f = Begin(BuildFight<LevelScript>(x =>
        {
            // A second enemy with its own AI joins before the fight wakes.
            second = Entity<UpdatedCombatChallengeEntity>(x.Challenge.gameObject, "Slime2", 4, false);
            second.CombatChallengeAI = second.gameObject.AddComponent<DefaultCombatAI>();
        }));
        f.Slime.UpdateStun(2);
        // One stunned enemy is not enough while another is alive and not stunned.
        Assert.False(f.Challenge.IsFleeAvailable());
        // Taking 200 damage kills the second enemy.
        second.TakeDamage(200);
        second.UpdateStun(2);
        Assert.Equal(0, second.StunCount);                     // the fallen are not stunned and do not count
        Assert.True(f.Challenge.IsFleeAvailable());
        // Two turn starts wear off a stun of two.
        f.Slime.StartOfTurn();
        f.Slime.StartOfTurn();
        Assert.False(f.Challenge.IsFleeAvailable());
        f.Slime.UpdateStun(2);
        // Any damage ends the stun.
        f.Slime.TakeDamage(1);                                 // a hit wakes it
        Assert.False(f.Slime.Stunned);
        f.Slime.UpdateStun(2);
        // Even with every living enemy stunned, a fight that forbids fleeing offers no flee.
        f.Challenge.CanFlee = false;
        Assert.False(f.Challenge.IsFleeAvailable());
    }

    [Fact]
    public void ATapCircleIsGoodOnlyInsideItsWindowWhichASpeedierFoeShortensAndFailsWhenLeftAlone()
    {
        Fight f = Begin(BuildFight<LevelScript>());
        Func<float, float, TapCircleResult> tapAfter = (seconds, speed) =>
        {
            var results = new List<TapCircleResult>();
            // The circle targets the slime and reports its result through the callback. The last
            // argument sets the speed.
            QTETapCircle c = f.Gui.QTEHandler.CreateTapCircle(f.Slime, 0, "ComboAttack", (id, r) => results.Add(r), 1, speed);
            Engine.Run(seconds);
            // For waits of one second or more there is no tap, to test a circle left alone.
            if (seconds < 1f)
                Engine.Tap(c.gameObject);
            Engine.Run(1f);
            // Unity's bool conversion on c is false once the circle object is destroyed, so it
            // must be gone within a second of the tap or timeout.
            Assert.False(c);
            return results.Single();
        };
        // At speed 1 only the tap at 0.6 seconds lands in the window. Taps at 0.3 and 0.8 seconds
        // fail, as does no tap at all.
        Assert.Equal(TapCircleResult.FAILED, tapAfter(0.3f, 1f));
        Assert.Equal(TapCircleResult.INNER, tapAfter(0.6f, 1f));
        Assert.Equal(TapCircleResult.FAILED, tapAfter(0.8f, 1f));
        Assert.Equal(TapCircleResult.FAILED, tapAfter(1.5f, 1f));
        // At speed 2 the window comes earlier, so a tap at 0.3 seconds counts as good.
        Assert.Equal(TapCircleResult.INNER, tapAfter(0.3f, 2f));
        Assert.Empty(Engine.Exceptions);
    }
}
