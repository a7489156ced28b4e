/*
 * Builds small adventure scenes on a comic page and drives them with taps. Each tap travels from
 * the screen through the comic camera, a panel's collider and a room's camera to a trigger, and
 * the test then checks what the trigger's actions did. World creates the page, its waypoints, the
 * input handler, the level script and the UI under one inactive root. Room and the trigger and
 * action helpers hang rooms, triggers and actions below that root, and Play activates it. All
 * building must come before Play, and World before Room, which reads World's waypoints and root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Adventure rooms (J11-J15). A comic page holds panels that show adventure rooms: a tap on a panel
// goes from the comic camera through the panel's collider and the room's camera to a trigger.
public class AdventureTests : GameTest
{
    // The level's own script, as every chapter has one: it hears named triggers and fight outcomes,
    // loads the level's saved state when it starts and saves it when the level is left.
    public class RoomScript : LevelScript
    {
        /// <summary>
        /// Filled by NamedTriggerClicked in call order; tests compare the whole list, so an extra
        /// call would show up as an extra entry.
        /// </summary>
        public List<string> Named = new List<string>();
        /// <summary>
        /// Filled by FightOver in arrival order; the fight tests expect exactly one entry for each
        /// try that ends.
        /// </summary>
        public List<ChallengeOutcome> Outcomes = new List<ChallengeOutcome>();

        /// <summary>
        /// Start runs once the object is active, at Play or when a registered scene is built, so
        /// saved state is read back before the first tap; the reload test needs this for the door
        /// to come back open.
        /// </summary>
        void Start()
        {
            LoadLevelData();
        }

        /// <summary>
        /// The reload test calls this by hand just before loading the scene again; it is the only
        /// place in this class that saves the level.
        /// </summary>
        public void LeaveLevel()
        {
            SaveLevelData();
        }

        /// <summary>
        /// Keeps just the name; in the first adventure test, the tap on Hatch while its collider is
        /// off must leave this list empty, and the tap after the reveal must add "Hatch".
        /// </summary>
        public override void NamedTriggerClicked(TriggerBase triggerBase)
        {
            Named.Add(triggerBase.TriggerName);
        }

        /// <summary>
        /// Never called in this file: Enemy hands the name "FightOver" to the combat action as the
        /// message to send to the level object, so renaming this method breaks both fight tests.
        /// </summary>
        void FightOver(ChallengeOutcome outcome)
        {
            Outcomes.Add(outcome);
        }
    }

    /// <summary>
    /// Root of everything World and Room build; it stays inactive until Play, so nothing starts
    /// early.
    /// </summary>
    GameObject scene;
    /// <summary>
    /// Taps are turned into screen points through this camera.
    /// </summary>
    Camera comic;
    ComicInputHandler input;
    RoomScript level;
    DialogSystem dialog;
    InfoBox info;
    PlayerInventory inventory;
    /// <summary>
    /// The index matches the panel number: waypoints[i] sits at y = -10·i.
    /// </summary>
    readonly List<ComicWaypoint> waypoints = new List<ComicWaypoint>();
    /// <summary>
    /// Count of rooms built so far; Room pre-increments it to place each room 1000 units further
    /// along x.
    /// </summary>
    int rooms;

    /// <summary>
    /// Runs after each test and fails it if the engine recorded any exception.
    /// </summary>
    public override void Dispose()
    {
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// Parents the object before setting its state; under the inactive scene root, an active child
    /// only has activeSelf set and starts along with the root.
    /// </summary>
    static GameObject Child(string name, GameObject parent, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Like Child, plus a component of type T; the new object is reachable through the component's
    /// gameObject.
    /// </summary>
    static T Child<T>(string name, GameObject parent) where T : Component
    {
        return Child(name, parent).AddComponent<T>();
    }

    // The comic page with one waypoint a panel, the comic camera, the level script and the UI the
    // triggers use; all inactive under one root until Play().
    void World(int panels)
    {
        Team();
        // The Cellar scene builder calls World on every load of that scene, so the waypoint list
        // and room counter start over here instead of growing across loads.
        waypoints.Clear();
        rooms = 0;
        scene = Make("Scene");
        comic = Child<Camera>("ComicCamera", scene);
        comic.gameObject.AddComponent<ComicCamera>();
        for (int i = 0; i < panels; i++)
        {
            var wp = Child<ComicWaypoint>("Waypoint_" + i, scene);
            // Panel 0 sits at y 0 and panel 1 at y -10; Room puts each panel's quad 3.5 above its
            // waypoint.
            wp.transform.position = new Vector3(0, -10 * i, 0);
            wp.BackupNextWaypoints = new List<ComicWaypoint>();
            // A straight curve from 0 to 1, so movement between waypoints is linear in time.
            wp.MovementCurve = AnimationCurve.Linear(0, 0, 1, 1);
            waypoints.Add(wp);
        }
        input = Child<ComicInputHandler>("ComicInputHandler", scene);
        input.ComicCamera = comic.gameObject;
        // Reading begins at panel 0, so only rooms active at waypoints[0] take taps until
        // something moves the comic.
        input.CurrentWaypoint = waypoints[0];
        input.EventCollection = new List<ComicPanelEventCollection>();

        level = Child<RoomScript>("LevelScript", scene);
        level.AdventureModeChallengeBlackout = Child<MeshRenderer>("Blackout", scene).gameObject;
        // Border starts inactive; the fight test expects it on during a fight and off again after
        // a win.
        level.AdventureModeChallengeBorder = Child("Border", scene, false);
        level.AdventureCombatWinOverlay = Child<MeshRenderer>("Win", scene).gameObject;
        level.AdventureCombatLoseOverlay = Child<MeshRenderer>("Lose", scene).gameObject;

        GameObject ui = Child("UI", scene);
        // Moved far above the panels so the UI's box collider is not in line with a tap aimed at a
        // panel.
        ui.transform.position = new Vector3(0, 1000, 0);
        ui.AddComponent<BoxCollider>();
        dialog = ui.AddComponent<DialogSystem>();
        dialog.TextLabel = Child<UILabel>("Text", ui);
        dialog.Background = Child<UISprite>("Background", ui);
        dialog.TalkerLeft = Child<UISprite>("TalkerLeft", ui);
        dialog.TalkerRight = Child<UISprite>("TalkerRight", ui);
        dialog.SpeechMarkerLeft = Child<UISprite>("MarkerLeft", ui);
        dialog.SpeechMarkerRight = Child<UISprite>("MarkerRight", ui);
        info = ui.AddComponent<InfoBox>();
        info.Panel = Child<UIPanel>("InfoPanel", ui);
        info.Label = Child<UILabel>("InfoLabel", ui);
        ui.AddComponent<TutorialBox>().Panel = Child<UIPanel>("TutorialPanel", ui);
        inventory = ui.AddComponent<PlayerInventory>();
        inventory.questItems = new List<NamedQuestItem>();
        ui.AddComponent<ChallengeObserver>();
        LevelJournal();
        var sound = ui.AddComponent<SoundManager>();
        sound.managers = new List<SoundClipManager>();
        sound.Clips = new List<AudioClip>();
        // Two sound channels named UI and TEXT, each an AudioSource with a SoundClipManager beside
        // it.
        foreach (string manager in new[] { "UI", "TEXT" })
            Child<AudioSource>(manager, ui).gameObject.AddComponent<SoundClipManager>();
    }

    // An adventure room shown in the panel of waypoint `panel`: the room far off with its camera
    // (cropped by a CameraLock to the panel's top-left corner), and the panel's quad in front of
    // the comic camera, whose collider takes the taps.
    GameObject Room(string name, int panel, bool forceAspect = false)
    {
        GameObject root = Child(name, scene);
        // Pre-increment puts the first room at x 1000 rather than on the comic page at the origin;
        // the second room goes to x 2000.
        root.transform.position = new Vector3(1000 * ++rooms, 0, 0);
        var quad = Child<BoxCollider>(name + " Panel", scene);
        // For panel 1 the quad's centre is (0, -6.5, 0), 3.5 above its waypoint; the camera-move
        // test expects the comic camera to end at exactly that height.
        quad.transform.position = new Vector3(0, -10 * panel + 3.5f, 0);
        // 2 by 1.5 units; Tap maps the room camera's 0..1 viewport onto this area.
        quad.transform.localScale = new Vector3(2, 1.5f, 0.1f);
        var corner = Child<CameraLockObject>(name + " TopLeft", scene);
        // Local (-0.5, 0.5) is the quad's top-left corner: for panel 0, with centre (0, 3.5) and
        // size 2 × 1.5, that is world (-1, 4.25, 0).
        corner.transform.position = quad.transform.TransformPoint(new Vector3(-0.5f, 0.5f, 0));

        GameObject cam = Child(name + " Camera", root);
        // 10 units back on z, looking along +z at the room, so a trigger offset along x appears
        // left or right of centre.
        cam.transform.position = root.transform.position + new Vector3(0, 0, -10);
        cam.AddComponent<Camera>();
        // The force-aspect type is needed where TriggerActionSwitchRoom is used, since its From
        // and To fields take that type and the test casts to it.
        ExplorationCamera room = forceAspect ? cam.AddComponent<ExplorationCameraForceAspect>() : cam.AddComponent<ExplorationCamera>();
        room.ForceDisabled = false;
        room.CameraCollider = quad;
        // Renders and takes input only while the comic sits at this panel's waypoint.
        room.RenderActiveAtWaypoints = new List<ComicWaypoint> { waypoints[panel] };
        room.InputActiveAtWaypoints = new List<ComicWaypoint> { waypoints[panel] };
        // The camera-move test checks that this lock crops the camera's rect to the corner's
        // viewport position.
        cam.AddComponent<CameraLock>().TopLeftLock = corner;
        root.AddComponent<Adventure>().Camera = cam.camera;
        return root;
    }

    static ExplorationCamera Cam(GameObject room)
    {
        // true includes inactive objects, so this works on rooms built before Play; only the first
        // camera found is returned.
        return room.GetComponentsInChildren<ExplorationCamera>(true)[0];
    }

    T Trigger<T>(GameObject room, string name, float x) where T : TriggerBase
    {
        GameObject go = Child(name, room);
        // Places the trigger at the room's origin shifted by x, with a box collider for the tap
        // ray to hit.
        go.transform.position = room.transform.position + new Vector3(x, 0, 0);
        go.AddComponent<BoxCollider>();
        var trigger = go.AddComponent<T>();
        // Empty name and lock strings leave no trigger field null; tests set the ones they need.
        trigger.TriggerName = "";
        trigger.Lock = new TriggerBase.TriggerLock { RequiredInventory = "", BlockedMessage = "", DialogToPlay = "" };
        return trigger;
    }

    TriggerBase Trigger(GameObject room, string name, float x)
    {
        return Trigger<TriggerBase>(room, name, x);
    }

    static T Act<T>(TriggerBase trigger, int stage = -1) where T : GenericTriggerAction
    {
        // Actions are child objects of the trigger, named after their type; Stage -1 is the
        // default, which in the stage test runs on every tap, while 0 and 1 run only in that
        // stage.
        var action = Child<T>(typeof(T).Name, trigger.gameObject);
        action.Stage = stage;
        return action;
    }

    // A set-object-state action hiding a new object; returns that object.
    GameObject Hides(TriggerBase trigger, Action<GenericTriggerAction> set = null)
    {
        // Enabled is left at its default; the tests expect the object to be inactive after the
        // action runs, and set can change stage or flags after Object is assigned.
        var action = Act<TriggerActionSetGameObjectState>(trigger);
        action.Object = Child("Hidden by " + trigger.name, scene);
        if (set != null)
            set(action);
        return action.Object;
    }

    static TriggerActionMessageGiveItem Gives(TriggerBase trigger, string item, int stage = -1)
    {
        // One named quest item with the given name and a count of 1, so Count rises by one each
        // time the action runs.
        var action = Act<TriggerActionMessageGiveItem>(trigger, stage);
        action.Items = new List<TriggerActionMessageGiveItem.GiveItemData>
        {
            new TriggerActionMessageGiveItem.GiveItemData { Type = TriggerActionMessageGiveItem.ItemType.NAMED_QUEST_ITEM, CustomItem = item, Count = 1 }
        };
        return action;
    }

    static TriggerActionSendMessage Sends(TriggerBase trigger, GameObject target, string message)
    {
        var action = Act<TriggerActionSendMessage>(trigger);
        action.Target = target;
        action.Message = message;
        return action;
    }

    static Animation Animated(GameObject go, string clip)
    {
        var anim = go.AddComponent<Animation>();
        // Registers an empty clip under its own name so IsPlaying(clip) can be asserted.
        anim.AddClip(new AnimationClip { name = clip }, clip);
        return anim;
    }

    int Count(string item)
    {
        // Counts entries by name; three gives of the same item are expected to count 3.
        return inventory.questItems.Count(i => i.Name == item);
    }

    void Play()
    {
        // Activates everything built so far at once, then runs 1.2 seconds of frames before the
        // first tap.
        scene.SetActive(true);
        Engine.Run(1.2f);
    }

    // A finger taps the comic panel where the room's camera shows the target.
    void Tap(Component target)
    {
        // The target's parent must be the room root, since that is where Cam looks for the room
        // camera; triggers made by Trigger satisfy this.
        ExplorationCamera room = Cam(target.transform.parent.gameObject);
        Vector3 v = room.camera.WorldToViewportPoint(target.transform.position);
        // Subtracting 0.5 maps the viewport onto the quad's local square: viewport (0.25, 0.75)
        // becomes local (-0.25, 0.25), which with scale 2 × 1.5 is 0.5 left of and 0.375 above the
        // centre; -0.5 is the face on local z.
        Vector3 onPanel = room.CameraCollider.transform.TransformPoint(new Vector3(v.x - 0.5f, v.y - 0.5f, -0.5f));
        // Converts to a screen point through the comic camera, then steps one frame so the tap is
        // handled before the asserts.
        Engine.TapAt(comic.WorldToScreenPoint(onPanel));
        Engine.Step();
    }

    // J11: each tap reaches the trigger under the finger and runs the child actions of its stage.
    [Fact]
    public void TapsOnARoomRunTheActionsOfTheTriggersStage()
    {
        World(1);
        GameObject cellar = Room("Cellar", 0);
        TriggerBase chest = Trigger(cellar, "Chest", -2);
        Animation lid = Animated(Child("Lid", chest.gameObject), "Open");
        var open = Act<TriggerActionPlayAnimation>(chest, 0);
        open.Animation = lid;
        open.Clip = lid["Open"].clip;
        Gives(chest, "Key", 0);
        // Stage 0 like the other actions, so the key model disappears on the same tap that gives
        // Key.
        GameObject keyModel = Hides(chest, a => a.Stage = 0);
        var coins = Act<TriggerActionSetGameObjectListState>(chest, 0);
        coins.Objects = new List<GameObject> { Child("Coin", scene, false), Child("Coin", scene, false) };
        coins.Enabled = true;
        var creak = Act<PlaySoundEffect>(chest, 0);
        creak.Clip = new AudioClip { name = "creak" };
        Act<TriggerActionSetStage>(chest, 0).NewStage = 1;
        TriggerBase hatch = Trigger(cellar, "Hatch", 3);
        hatch.TriggerName = "Hatch";
        // Hatch starts unclickable; the chest's reveal action is what turns this collider on.
        hatch.collider.enabled = false;
        // The reveal fades the fog quad and enables Hatch's collider.
        var reveal = Act<TriggerActionRevealPanel>(chest, 0);
        reveal.Quad = Child<MeshRenderer>("Fog", scene).gameObject;
        reveal.Collider = hatch.collider;
        var talk = Act<TriggerActionDisplayDialog>(chest, 1);
        talk.DialogEntries = new List<TriggerActionDisplayDialog.DialogEntry> { new TriggerActionDisplayDialog.DialogEntry { SpeakerIcon = "", Text = "Empty now." } };
        talk.DialogName = "";
        Play();

        // The collider is off, so this tap must not reach Hatch.
        Tap(hatch);
        Assert.Empty(level.Named);

        // The chest is at stage 0, so every stage-0 action runs on this one tap, including the one
        // that sets stage 1.
        Tap(chest);
        Assert.Equal(1, Count("Key"));
        Assert.True(lid.IsPlaying("Open"));
        Assert.False(keyModel.activeSelf);
        Assert.All(coins.Objects, c => Assert.True(c.activeSelf));
        Assert.Same(creak.Clip, GameObject.Find("One shot audio").GetComponent<AudioSource>().clip);
        Assert.Equal(1, chest.Stage);
        // After 1.5 seconds the reveal has faded the fog quad to fully transparent.
        Engine.Run(1.5f);
        Assert.Equal(0f, reveal.Quad.renderer.material.color.a);

        Tap(hatch);
        Assert.Equal(new[] { "Hatch" }, level.Named);

        // Now in stage 1, only the dialog action runs; the stage-0 give does not repeat, so Key
        // stays at 1.
        Tap(chest);
        Assert.True(dialog.IsShown);
        Assert.Equal(1, Count("Key"));
    }

    [Fact]
    public void ActionsRunByStageOrOnceAndAOneTimeTriggerIsUsedUp()
    {
        World(1);
        GameObject shrine = Room("Shrine", 0);
        TriggerBase altar = Trigger(shrine, "Altar", -2);
        Gives(altar, "Any");
        Gives(altar, "Coin").OneTimeExecute = true;
        Gives(altar, "Zero", 0);
        Act<TriggerActionSetStage>(altar, 0).NewStage = 1;
        Gives(altar, "One", 1);
        TriggerBase candle = Trigger(shrine, "Candle", 2);
        candle.OneTimeUse = true;
        Gives(candle, "Wax");
        Play();

        // Three rounds give these counts: Any (stage -1) runs every time, for 3; Coin is one-time,
        // for 1; Zero runs in stage 0 on the first tap, which also moves the altar to stage 1, for
        // 1; One runs on taps two and three, for 2; the one-time-use candle gives Wax once and is
        // then disabled.
        for (int i = 0; i < 3; i++)
        {
            Tap(altar);
            Tap(candle);
        }

        Assert.Equal(new[] { 3, 1, 1, 2, 1 }, new[] { "Any", "Coin", "Zero", "One", "Wax" }.Select(Count));
        Assert.False(candle.Enabled);
    }

    [Fact]
    public void ALockedTriggerRunsOnlyItsBlockedActionsUntilItsBlockIsGone()
    {
        World(1);
        GameObject bridgeRoom = Room("Bridge", 0);
        TriggerBase lizard = Trigger(bridgeRoom, "Lizard", -3);
        // Tapping the lizard hides the lizard itself, and that removes the bridge's block.
        Act<TriggerActionSetGameObjectState>(lizard).Object = lizard.gameObject;
        TriggerBase bridge = Trigger(bridgeRoom, "Bridge", 0);
        // While the lizard object stands, the bridge is blocked; PermanentUnlock keeps it unlocked
        // once the block is gone.
        bridge.Lock.BlockingUnit = lizard.gameObject;
        bridge.Lock.PermanentUnlock = true;
        // Only this action has ExecuteOnBlocked, so a blocked tap hides growl and leaves plank
        // alone.
        GameObject growl = Hides(bridge, a => a.ExecuteOnBlocked = true);
        GameObject plank = Hides(bridge);
        TriggerBase gate = Trigger(bridgeRoom, "Gate", 3);
        gate.Lock.RequiredInventory = "Key";
        // The gate needs Key but is set to show no message when blocked.
        gate.DisplayMessageIfBlocked = false;
        GameObject gateBar = Hides(gate);
        // Runs with the bridge's normal actions, so once the bridge is passable the gate opens
        // without the key.
        Act<TriggerActionUnlockTrigger>(bridge).Trigger = gate;
        Play();

        // No key: the gate bar stays and, because the gate shows no message, the info box stays
        // closed.
        Tap(gate);
        Assert.True(gateBar.activeSelf);
        Assert.False(info.IsDisplaying);

        // Blocked by the lizard: growl hides, plank stays, the blocked message shows and the gate
        // remains locked.
        Tap(bridge);
        Assert.False(growl.activeSelf);
        Assert.True(plank.activeSelf);
        Assert.True(info.IsDisplaying);
        Assert.False(gate.Lock.Unlocked);

        // The asserts below expect the info box closed again, so time passes first.
        Engine.Run(1.5f);
        Tap(lizard);
        Tap(bridge);
        Assert.False(plank.activeSelf);
        Assert.True(bridge.Lock.Unlocked);
        Assert.False(info.IsDisplaying);

        // Unlocked by the bridge's action, so the gate runs its actions although Key was never
        // given.
        Tap(gate);
        Assert.False(gateBar.activeSelf);
    }

    [Fact]
    public void ATwoWayTriggerAlsoRunsItsLinkedSideByLinkType()
    {
        World(1);
        GameObject gateRoom = Room("Gate", 0);
        var outside = Trigger<TwoWayTriggerBase>(gateRoom, "Outside", -2);
        var inside = Trigger<TwoWayTriggerBase>(gateRoom, "Inside", 2);
        outside.LinkedTo = inside;
        inside.LinkedTo = outside;
        // Index 0 is anytime, 1 only-linked and 2 never-linked, in this order on both sides.
        var types = new[]
        {
            GenericTriggerAction.ExecuteOnLinkedType.EXECUTE_ANYTIME,
            GenericTriggerAction.ExecuteOnLinkedType.EXECUTE_ONLY_LINKED,
            GenericTriggerAction.ExecuteOnLinkedType.EXECUTE_NEVER_LINKED,
        };
        GameObject[] outsideTargets = types.Select(t => Hides(outside, a => a.ExecuteOnLinked = t)).ToArray();
        GameObject[] insideTargets = types.Select(t => Hides(inside, a => a.ExecuteOnLinked = t)).ToArray();
        Play();

        // The tap runs outside's actions directly and inside's as the linked side. The direct run
        // skips only-linked and the linked run skips never-linked. An action that runs hides its
        // object, so false means it ran.
        Tap(outside);

        Assert.Equal(new[] { false, true, false }, outsideTargets.Select(o => o.activeSelf));
        Assert.Equal(new[] { false, false, true }, insideTargets.Select(o => o.activeSelf));
    }

    [Fact]
    public void TapsDoNothingWhileTheAdventureIsLockedOrADialogIsShown()
    {
        World(1);
        GameObject attic = Room("Attic", 0);
        TriggerBase box = Trigger(attic, "Box", -2);
        GameObject lid = Hides(box);
        var note = Act<TriggerActionDisplayTranslatedDialog>(box);
        note.DialogName = "";
        note.DialogEntriesEnglish = new List<TriggerActionDisplayDialog.DialogEntry> { new TriggerActionDisplayDialog.DialogEntry { SpeakerIcon = "", Text = "A note." } };
        TriggerBase crate = Trigger(attic, "Crate", 2);
        GameObject crateLid = Hides(crate);
        Play();

        // The ADVENTURE lock swallows room taps, so the lid stays.
        input.Lock(ComicInputHandler.LockType.ADVENTURE);
        Tap(box);
        Assert.True(lid.activeSelf);

        input.Unlock(ComicInputHandler.LockType.ADVENTURE);
        Tap(box);
        Assert.False(lid.activeSelf);
        Assert.True(dialog.IsShown);

        // While the dialog is shown, a tap on the crate does nothing.
        Tap(crate);
        Assert.True(crateLid.activeSelf);
    }

    // J12: a ladder moves the comic to the next room's panel, whose camera is cropped to it; a door
    // there switches the panel to another room.
    [Fact]
    public void TriggersMoveTheComicToAnotherRoomAndSwitchRoomsInAPanel()
    {
        World(2);
        GameObject hall = Room("Hall", 0);
        // Stairs and Vault share panel 1 and both use the force-aspect camera; Vault starts
        // force-disabled, so Stairs is the room shown.
        GameObject stairs = Room("Stairs", 1, true);
        GameObject vault = Room("Vault", 1, true);
        Cam(vault).ForceDisabled = true;
        TriggerBase ladder = Trigger(hall, "Ladder", 0);
        Act<TriggerActionMoveAdventureCamera>(ladder).Waypoint = waypoints[1];
        TriggerBase door = Trigger(stairs, "VaultDoor", 2);
        var switchRoom = Act<TriggerActionSwitchRoom>(door);
        switchRoom.From = (ExplorationCameraForceAspect)Cam(stairs);
        switchRoom.To = (ExplorationCameraForceAspect)Cam(vault);
        TriggerBase safe = Trigger(vault, "Safe", -2);
        GameObject gold = Hides(safe);
        Play();

        // Ladder moves the comic to panel 1. ADVENTURE_MOVEMENT is locked during the move, and
        // after 2 seconds the camera is at waypoint 1 plus 3.5 up, y -6.5.
        Tap(ladder);
        Assert.True(input.IsLocked(ComicInputHandler.LockType.ADVENTURE_MOVEMENT));
        Engine.Run(2f);
        Assert.Same(waypoints[1], input.CurrentWaypoint);
        Assert.Equal(waypoints[1].transform.position + Vector3.up * 3.5f, comic.transform.position);
        Assert.False(input.IsLocked(ComicInputHandler.LockType.ADVENTURE_MOVEMENT));
        Camera stairsCam = Cam(stairs).camera;
        // The top-left corner's viewport position through the comic camera. The stairs camera's
        // rect must start at its x, run to the right edge (width 1 - x) and be as tall as its y,
        // each to 3 decimals.
        Vector3 corner = comic.WorldToViewportPoint(stairs.GetComponentInChildren<CameraLock>().TopLeftLock.transform.position);
        Assert.Equal(corner.x, stairsCam.rect.x, 3);
        Assert.Equal(1 - corner.x, stairsCam.rect.width, 3);
        Assert.Equal(corner.y, stairsCam.rect.height, 3);

        // The tap is mapped through the vault camera, but with Vault force-disabled the gold
        // stays.
        Tap(safe);
        Assert.True(gold.activeSelf);

        // Switching gives the vault camera aspect 1 at once; the stairs camera is off and the
        // vault camera on only after 0.5 seconds.
        Tap(door);
        Assert.Equal(1f, Cam(vault).camera.aspect);
        Engine.Run(0.5f);
        Assert.False(stairsCam.enabled);
        Assert.True(Cam(vault).camera.enabled);
        Tap(safe);
        Assert.False(gold.activeSelf);
    }

    // J13: the door stays locked until the chest gives the key; once open it stays open when the
    // level is left and loaded again.
    [Fact]
    public void TheKeyFromTheChestOpensTheDoorWhichStaysOpenAfterReloading()
    {
        // Declared outside the builder so each load of Cellar rebinds them to that load's objects;
        // after the reload, the asserts look at the fresh scene.
        TriggerBase chest = null, door = null;
        GameObject keyModel = null, comicKey = null;
        TechDoorOpenable otherSide = null;
        // RegisterScene keeps the builder, and Application.LoadLevel runs it, here twice.
        Engine.RegisterScene("Cellar", () =>
        {
            World(1);
            GameObject cellar = Room("Cellar", 0);
            chest = Trigger(cellar, "Chest", -2);
            Gives(chest, "Key");
            keyModel = Hides(chest);
            comicKey = Child<LinkObjectState>("Key in the comic", scene).gameObject;
            // The comic picture of the key follows the active state of the room's key model.
            comicKey.GetComponent<LinkObjectState>().LinkedTo = keyModel;
            door = Trigger(cellar, "Door", 2);
            door.Lock.RequiredInventory = "Key";
            var openable = door.gameObject.AddComponent<Openable>();
            openable.PlayAnimationOn = Animated(door.gameObject, "Open");
            openable.AnimationToPlay = "Open";
            // The two Sends both deliver Open, one to the door's own Openable and one to the tech
            // door on the other side.
            Sends(door, door.gameObject, "Open");
            otherSide = Child<TechDoorOpenable>("TechDoorway", scene);
            otherSide.PlayAnimationOn = Animated(otherSide.gameObject, "Slide");
            otherSide.AnimationToPlay = "Slide";
            otherSide.GreenLight = Child("Green", otherSide.gameObject, false);
            otherSide.RedLight = Child("Red", otherSide.gameObject);
            Sends(door, otherSide.gameObject, "Open");
            // Saves the key model and the door's Openable under the id Cellar, so the reload can
            // restore both.
            var saved = Child<SavedObjectsState>("SavedObjects", scene);
            saved.ObjectsToSave = new List<GameObject> { keyModel };
            saved.Openables = new List<Openable> { openable };
            saved.UniqueIdentifier = "Cellar";
            scene.SetActive(true);
        });
        Application.LoadLevel("Cellar");
        Engine.Run(1.2f);

        // No key yet: the door stays shut and the blocked message shows.
        Tap(door);
        Assert.False(door.GetComponent<Openable>().IsOpen);
        Assert.True(info.IsDisplaying);

        // The chest hides the key model, and the linked comic key follows at once.
        Tap(chest);
        Assert.True(inventory.HasQuestItem("Key"));
        Assert.False(comicKey.activeSelf);

        Tap(door);
        Assert.True(door.GetComponent<Openable>().IsOpen);
        Assert.True(door.animation.IsPlaying("Open"));
        Assert.True(otherSide.animation.IsPlaying("Slide"));
        Assert.True(otherSide.GreenLight.activeSelf);
        Assert.False(otherSide.RedLight.activeSelf);

        // Saves, then rebuilds the scene through the builder; the door must come back open with
        // its trigger disabled, and the key model must still be hidden.
        level.LeaveLevel();
        Application.LoadLevel("Cellar");
        Engine.Run(1.2f);

        Assert.True(door.GetComponent<Openable>().IsOpen);
        Assert.False(door.Enabled);
        Assert.False(keyModel.activeSelf);
    }

    // J14: the three fuse-box buttons toggle their lights; all three lit solve the puzzle.
    [Fact]
    public void TheFuseBoxButtonsToggleTheLightsAndTheRightOrderSolvesIt()
    {
        World(1);
        GameObject generator = Room("Generator", 0);
        var box = Child<FuseboxPuzzle>("FuseBox", generator);
        box.ComputerScreen = Child<MeshRenderer>("Screen", generator);
        FuseBoxPuzzleLight[] lights = new FuseBoxPuzzleLight[3];
        TriggerBase[] buttons = new TriggerBase[3];
        for (int i = 0; i < 3; i++)
        {
            lights[i] = Child<FuseBoxPuzzleLight>("Light0" + (i + 1), generator);
            lights[i].LightRed = Child("Red", lights[i].gameObject);
            lights[i].LightGreen = Child("Green", lights[i].gameObject);
            // Buttons sit at x -3, 0 and 3, each sending Button01 to Button03 to the puzzle.
            buttons[i] = Trigger(generator, "Button0" + (i + 1), 3 * i - 3);
            Sends(buttons[i], box.gameObject, "Button0" + (i + 1));
        }
        box.Light01 = lights[0];
        box.Light02 = lights[1];
        box.Light03 = lights[2];
        Play();

        // Start state: only the middle light is on, and the two that are off show red.
        Assert.Equal(new[] { false, true, false }, lights.Select(l => l.Enabled));
        Assert.Equal(new[] { true, false, true }, lights.Select(l => l.LightRed.activeSelf));

        // The first press turns on light 1 and leaves the others; the screen is red while the
        // puzzle is unsolved.
        Tap(buttons[0]);
        Assert.Equal(new[] { true, true, false }, lights.Select(l => l.Enabled));
        Assert.False(box.Completed);
        Assert.Equal(Color.red, box.ComputerScreen.material.color);
        Tap(buttons[0]);

        // After the first button has been pressed twice, buttons 2 and then 3 light all three
        // lights, turn the screen green and show green on every light.
        Tap(buttons[1]);
        Tap(buttons[2]);
        Assert.True(box.Completed);
        Assert.Equal(Color.green, box.ComputerScreen.material.color);
        Assert.All(lights, l => Assert.True(l.LightGreen.activeSelf && !l.LightRed.activeSelf));

        // Once solved, another press leaves every light on.
        Tap(buttons[1]);
        Assert.All(lights, l => Assert.True(l.Enabled));

        // Reset clears Completed, and button 1 can light its light again.
        box.Reset();
        Assert.False(box.Completed);
        Tap(buttons[0]);
        Assert.True(lights[0].Enabled);
    }

    // A picture linked to a room object follows it out of view and back into view.
    [Fact]
    public void ALinkedObjectFollowsItsLinkOutOfViewAndBack()
    {
        World(1);
        GameObject lab = Room("Lab", 0);
        TriggerBase lamp = Trigger(lab, "Lamp", 0);
        // Stage 0 hides the bulb and moves to stage 1; stage 1 shows the bulb again, so taps
        // alternate it.
        GameObject bulb = Hides(lamp, a => a.Stage = 0);
        var on = Act<TriggerActionSetGameObjectState>(lamp, 1);
        on.Object = bulb;
        on.Enabled = true;
        Act<TriggerActionSetStage>(lamp, 0).NewStage = 1;
        var glow = Child<LinkObjectState>("Glow in the comic", scene);
        glow.LinkedTo = bulb;
        Play();

        Tap(lamp);
        // An extra frame before checking that the comic glow matches the bulb.
        Engine.Step();
        Assert.False(glow.gameObject.activeSelf);
        Tap(lamp);
        Engine.Step();
        Assert.True(glow.gameObject.activeSelf);
    }

    // The enemy in the room: its trigger starts the fight through the level; the level script
    // receives the outcome.
    TriggerActionStartCombat Enemy(GameObject room)
    {
        // Slime trigger at x 1; the combat action starts a Challenge that has its own camera with
        // a CameraLock.
        TriggerBase slime = Trigger(room, "Slime", 1);
        var start = Act<TriggerActionStartCombat>(slime);
        GameObject arena = Child("Challenge", scene);
        var fight = arena.AddComponent<Challenge>();
        fight.ChallengeScripts = new List<ChallengeScript>();
        fight.Camera = Child<Camera>("Challenge Camera", arena);
        fight.Camera.gameObject.AddComponent<CameraLock>();
        start.ChallengeToStart = fight;
        start.FromAdventure = room.GetComponent<Adventure>();
        // The outcome goes as a message named FightOver to the level object, where RoomScript
        // receives it.
        start.OutcomeReceiver = level.gameObject;
        start.MessageMethodName = "FightOver";
        // A model in the room that the test expects hidden after a win.
        start.DisableOnSuccess = Child("Slime model", room);
        return start;
    }

    static void Fought(Challenge fight, ChallengeOutcome outcome)
    {
        // Lets the fight run 2.5 seconds, ends it with the outcome, then allows 3 more seconds for
        // the return to the room.
        Engine.Run(2.5f);
        fight.EndChallenge(outcome);
        Engine.Run(3f);
    }

    // J15: a tap on the enemy starts the fight; its end comes back to the room once.
    [Fact]
    public void AFightStartedInTheRoomReportsItsOutcomeBackToTheRoom()
    {
        World(1);
        GameObject cave = Room("Cave", 0);
        TriggerActionStartCombat start = Enemy(cave);
        Challenge fight = start.ChallengeToStart;
        TriggerBase slime = start.transform.parent.GetComponent<TriggerBase>();
        // The test expects the slime's collider to be off after the win.
        start.ColliderToDisable = slime.collider;
        Animation slimeInRoom = Animated(Child("Slime in the room", cave), "Idle");
        // Entity link to an object in the room with an idle animation; after the win it is
        // expected inactive.
        start.EntityLinks.Add(new TriggerActionStartCombat.AdventureEntityLink { AdventureEntity = slimeInRoom });
        Play();

        // Starting the fight turns on the challenge and its camera, records the adventure, shows
        // the border and locks adventure movement.
        Tap(slime);
        Assert.True(fight.IsStarted && fight.Camera.enabled);
        Assert.Same(cave.GetComponent<Adventure>(), fight.StartedFromAdventure);
        Assert.True(level.IsAdventureChallengePlaying);
        Assert.True(level.AdventureModeChallengeBorder.activeSelf);
        Assert.True(input.IsLocked(ComicInputHandler.LockType.ADVENTURE_MOVEMENT));

        // A win reports once and undoes each of those, and the win overlay ends transparent.
        Fought(fight, ChallengeOutcome.PLAYER_WIN);

        Assert.Equal(new[] { ChallengeOutcome.PLAYER_WIN }, level.Outcomes);
        Assert.False(level.IsAdventureChallengePlaying);
        Assert.False(level.AdventureModeChallengeBorder.activeSelf);
        Assert.False(fight.Camera.enabled);
        Assert.False(input.IsLocked(ComicInputHandler.LockType.ADVENTURE_MOVEMENT));
        Assert.False(start.DisableOnSuccess.activeSelf);
        Assert.False(slimeInRoom.gameObject.activeSelf);
        Assert.False(slime.collider.enabled);
        Assert.Equal(0f, level.AdventureCombatWinOverlay.renderer.material.color.a);
    }

    // Started again from its trigger after a flee, then lost and restarted as the retry button
    // does: each try's end reaches the room once.
    [Fact]
    public void EachTryOfAFightReportsItsOutcomeOnce()
    {
        World(1);
        GameObject cave = Room("Cave", 0);
        TriggerActionStartCombat start = Enemy(cave);
        Challenge fight = start.ChallengeToStart;
        Play();

        // Taps the slime trigger (the action's parent) twice; the first fight ends in a flee, the
        // second in a loss.
        Tap(start.transform.parent);
        Fought(fight, ChallengeOutcome.PLAYER_FLEE);
        Tap(start.transform.parent);
        Fought(fight, ChallengeOutcome.PLAYER_LOSS);
        // After a loss the border stays on and the lose overlay has faded out.
        Assert.True(level.AdventureModeChallengeBorder.activeSelf);
        Assert.Equal(0f, level.AdventureCombatLoseOverlay.renderer.material.color.a);

        // Restarts without the trigger, as the retry button does; its win is the third outcome.
        fight.StartChallenge(true, null, true);
        Fought(fight, ChallengeOutcome.PLAYER_WIN);

        Assert.Equal(new[] { ChallengeOutcome.PLAYER_FLEE, ChallengeOutcome.PLAYER_LOSS, ChallengeOutcome.PLAYER_WIN }, level.Outcomes);
        Assert.False(level.AdventureModeChallengeBorder.activeSelf);
    }
}
