/*
 * Builds the level UI the way the scenes wire it, then drives it with taps, drags and stepped time
 * and checks what shows. Objects are put under an inactive root, and buttons send messages or
 * string-parameter delegates to their handlers. Level() lays down the services that every test
 * here needs: the party, inventory, sound and toast box. Menus() adds the top menu, the menu
 * screens, the journal and its categories on top of Level(), and must run before any test that
 * reads those fields. The builders store the pieces they make in fields so that tests can reach
 * them afterwards. Most tests end by asserting that Engine.Exceptions is empty, so a handler that
 * throws fails the test even when the visible state looks right.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// J26-J30: the in-game menus (top menu, inventory, team and traits, journal), the older game menu and
// stats menu, tutorial boxes and toasts, built as the level scenes hold them and driven by taps; and
// the side-quest gauntlet's exit prompt (J25).
public class MenuTests : GameTest
{
    /// <summary>
    /// Set by Menus(); tapping these sends the messages wired to them there, so they are null in
    /// tests that build only Level().
    /// </summary>
    private GameObject menuButton, inventoryButton, teamButton, journalButton, exitButton;
    private TopMenuHandler top;
    private MenuScreenHandler screens;
    private NewJournalEntryButton badge;
    private Journal journal;
    private JournalDropDownMenu categories;
    private TeamMenuScreen team;
    private InventoryMenuScreen inventory;
    /// <summary>
    /// items and infoBox are set by Level(), so they exist in every test that builds a level, menus
    /// or not.
    /// </summary>
    private PlayerInventory items;
    private InfoBox infoBox;

    // ---------------------------------------------------------------- builders

    private static GameObject Node(string name, Transform parent)
    {
        // Unlike Make, the object itself is left active, so it wakes only when its inactive
        // ancestor is switched on.
        var go = new GameObject(name);
        go.transform.parent = parent;
        return go;
    }

    private static T Add<T>(string name, Transform parent) where T : Component
    {
        // Each call makes its own child object. The tests' GameObject.Find paths, such as UI
        // Root/ExitMenu/No, follow the hierarchy these calls build.
        return Node(name, parent).AddComponent<T>();
    }

    // A button wired in the inspector: a click sends fn to target.
    private static GameObject Button(string name, Transform parent, Component target, string fn)
    {
        var m = Add<UIButtonMessage>(name, parent);
        // The message is sent to the target's GameObject, so a method named fn on a component
        // there receives the click, as with the scene's inspector wiring.
        m.target = target.gameObject;
        m.functionName = fn;
        return m.gameObject;
    }

    // A button whose inspector call passes a string (NGUI's On Click with a parameter).
    private static GameObject Button(string name, Transform parent, MonoBehaviour target, string fn, string arg)
    {
        var b = Add<UIButton>(name, parent);
        var del = new EventDelegate(target, fn);
        // The first delegate parameter carries the string, so a tap calls, for example, ChangeTab
        // with "Traits".
        del.parameters[0].value = arg;
        b.onClick.Add(del);
        return b.gameObject;
    }

    private static JournalEntry Entry(string id, Transform category)
    {
        // The object name and entryID are both the id, which is how tests find entries and compare
        // listed buttons. The localisation key is Journal_ plus the id, e.g. Journal_shadow.
        var e = Add<JournalEntry>(id, category);
        e.entryID = id;
        e.localizationID = "Journal_" + id;
        return e;
    }

    // What every level holds: the party, the inventory, the sound managers and the toast box.
    private void Level()
    {
        Team();
        // All services sit on one inactive object and wake together at the end, once every
        // reference they hold is set.
        GameObject go = Make("Services");
        items = go.AddComponent<PlayerInventory>();
        // The quest items, sound managers and clips start as empty lists, so the level has no
        // quest items and no clips.
        items.questItems = new List<NamedQuestItem>();
        var sound = go.AddComponent<SoundManager>();
        sound.managers = new List<SoundClipManager>();
        sound.Clips = new List<AudioClip>();
        // The UI AudioSource child carries a SoundClipManager, while the SoundManager's managers
        // list stays empty here.
        Add<AudioSource>("UI", go.transform).gameObject.AddComponent<SoundClipManager>();
        // The toast box. The toast test reads the panel's alpha and the label's text back from
        // these two.
        var panel = Add<UIPanel>("InfoBox", go.transform);
        infoBox = panel.gameObject.AddComponent<InfoBox>();
        infoBox.Panel = panel;
        infoBox.Label = Add<UILabel>("Text", panel.transform);
        go.SetActive(true);
    }

    // The top menu with its four buttons and the new-entry badge, the menu screens and the journal.
    private void Menus()
    {
        // Builds on Level(), so items, infoBox and the party exist as well.
        Level();
        // The root stays inactive until every screen, button and journal entry is wired, then
        // wakes all at once.
        GameObject root = Make("UI Root");
        root.AddComponent<UIPanel>();
        Transform r = root.transform;

        top = Add<TopMenuHandler>("TopMenu", r);
        // The top menu's tween ends at y -80. One test checks that it reaches -80 when shown and
        // returns to 0 when hidden.
        Slide(top.gameObject, -80);
        screens = Add<MenuScreenHandler>("Screens", r);
        screens.Background = Add<UISprite>("Background", r);
        // The menu button toggles the top buttons. The other four call MenuScreenHandler, which
        // holds the screens and their shared background.
        menuButton = Button("MenuButton", top.transform, top, "ToggleTopMenuButtons");
        inventoryButton = Button("InventoryButton", top.transform, screens, "ToggleInventoryMenu");
        teamButton = Button("TeamButton", top.transform, screens, "ToggleTeamMenu");
        journalButton = Button("JournalButton", top.transform, screens, "ToggleJournalMenu");
        exitButton = Button("ExitButton", top.transform, screens, "ToggleExitMenu");
        // Only these four are slid with the top buttons; the menu button is not in the list and
        // has no tween.
        top.TopMenuButtons = new List<GameObject> { inventoryButton, teamButton, journalButton, exitButton };
        foreach (GameObject b in top.TopMenuButtons)
            Slide(b, -60);
        // The badge is itself a button whose tap sends NewEntryButton to the top menu. It starts
        // hidden and is shown by DisplayNewJournalEntryButton.
        badge = Button("NewEntryBadge", r, top, "NewEntryButton").AddComponent<NewJournalEntryButton>();
        badge.gameObject.SetActive(false);
        top.NewJournalEntryButton = badge;

        screens.ExitMenu = Node("ExitMenu", r);
        Button("Yes", screens.ExitMenu.transform, screens, "ExitYes");
        Button("No", screens.ExitMenu.transform, screens, "ExitNo");
        screens.InventoryMenu = InventoryScreen(r);
        screens.TeamMenu = TeamScreen(r);
        screens.JournalMenu = Add<JournalMenuScreen>("JournalMenu", r).gameObject;
        // Every screen gets DisableAtStart, so after the first step none is open and a tap is
        // needed to show one.
        foreach (GameObject m in new[] { screens.ExitMenu, screens.InventoryMenu, screens.TeamMenu, screens.JournalMenu })
            m.AddComponent<DisableAtStart>();

        categories = Add<JournalDropDownMenu>("Categories", r);
        // The category button prefab carries its own label. The tests later find one
        // CategoryButton per category under buttonsParent and read that label text.
        categories.categoryButtonPrefab = Engine.Prefab("CategoryButton");
        categories.categoryButtonPrefab.AddComponent<CategoryButton>().label = categories.categoryButtonPrefab.AddComponent<UILabel>();
        categories.buttonsParent = Node("CategoryList", categories.transform).transform;
        categories.ButtonYOffset = 41;

        journal = Add<Journal>("Journal", r);
        journal.maxEntries = 5;
        journal.EntryButtonPrefab = Engine.Prefab("EntryButton");
        // Listed entries are found as JournalEntryButtons under entryList. ReadSPrite is the
        // unread marker, which tests expect to stay enabled until the entry is read.
        var entryButton = Add<JournalEntryButton>("Button", journal.EntryButtonPrefab.transform);
        entryButton.buttonLabel = entryButton.gameObject.AddComponent<UILabel>();
        entryButton.ReadSPrite = Add<UISprite>("Unread", entryButton.transform);
        journal.entryList = Node("EntryList", journal.transform);
        journal.journalGUI = Node("Page", journal.transform).transform;
        journal.blurbText = Add<UILabel>("Blurb", journal.journalGUI);
        journal.entryText = Add<UILabel>("Text", journal.journalGUI);
        journal.entryText.gameObject.AddComponent<BoxCollider>();
        journal.entryTitle = Add<UILabel>("Title", journal.journalGUI);
        journal.picture = Add<UISprite>("Picture", journal.journalGUI);
        Add<CloseJournalButton>("Close", journal.journalGUI);
        // Categories are child objects holding JournalEntry children. The drop-down is expected to
        // list them in this child order: Creatures, then Places.
        Transform creatures = Add<JournalCategory>("1 Creatures", journal.transform).transform;
        creatures.GetComponent<JournalCategory>().categoryName = "Journal_Creatures";
        // Three creatures and one place, none unlocked here, so each test picks with UnlockEntries
        // which ones appear.
        Entry("slime", creatures);
        Entry("shadow", creatures);
        Entry("tlob", creatures);
        Transform places = Add<JournalCategory>("2 Places", journal.transform).transform;
        places.GetComponent<JournalCategory>().categoryName = "Journal_Places";
        Entry("lab", places);

        root.SetActive(true);
        // One step wakes the root's components. The top menu is then shown the way the level
        // script does when the panel appears.
        Engine.Step();
        top.ShowHideTopMenu(true); // as the level script does when the panel is shown
    }

    /// <summary>
    /// Builds the inventory screen under r, keeps it in the inventory field and returns its object
    /// for MenuScreenHandler.
    /// </summary>
    private GameObject InventoryScreen(Transform r)
    {
        inventory = Add<InventoryMenuScreen>("InventoryMenu", r);
        Transform t = inventory.transform;
        inventory.NameLabel = Add<UILabel>("Name", t);
        inventory.DescLabel = Add<UILabel>("Desc", t);
        inventory.InventorySlots = new List<InventoryItemSlot>();
        inventory.EquippedSlots = new List<InventoryItemSlot>();
        // Eight slots. Indices 0-4 are bag slots named Slot0-Slot4. Indices 5-7 are equip slots
        // named Equip5-Equip7 with indices 0-2, so Equip5 is equipped slot 0.
        for (int i = 0; i < 8; i++)
        {
            bool equip = i >= 5;
            // The slot, its sprite and its drag handle all live on the Icon child of the named
            // node. Tests read the node's own active state to see whether a bag slot shows.
            var icon = Add<UISprite>("Icon", Node((equip ? "Equip" : "Slot") + i, t).transform);
            var slot = icon.gameObject.AddComponent<InventoryItemSlot>();
            icon.gameObject.AddComponent<InventoryItemDragDrop>();
            slot.IconSprite = icon;
            slot.IsEquippedSlot = equip;
            slot.Index = equip ? i - 5 : i;
            // Only bag slots get a count label, where the number of unequipped items in the stack
            // is shown.
            if (!equip)
                slot.CountLabel = Add<UILabel>("Count", icon.transform);
            (equip ? inventory.EquippedSlots : inventory.InventorySlots).Add(slot);
        }
        inventory.PartySlots = new List<InventoryPartyIcon>();
        // The icons carry the same names as the party from Team(), so PartySlots[0] is Taltaren
        // and PartySlots[1] is Tlob, which the drag tests rely on.
        foreach (string name in new[] { "Taltaren", "Tlob" })
        {
            var icon = Add<InventoryPartyIcon>(name, t);
            icon.CharacterName = name;
            icon.HealthLabel = Add<UILabel>("Health", icon.transform);
            inventory.PartySlots.Add(icon);
        }
        return inventory.gameObject;
    }

    /// <summary>
    /// Builds the team screen with its stats and traits tabs under r, keeps it in the team field
    /// and returns its object.
    /// </summary>
    private GameObject TeamScreen(Transform r)
    {
        team = Add<TeamMenuScreen>("TeamMenu", r);
        Transform t = team.transform;
        team.CharacterSprite = Add<UISprite>("Portrait", t);
        var stats = Add<NewStatusScreen>("Stats", t);
        // Every public field declared on NewStatusScreen itself gets a child named after it: a
        // UILabel where the field is a UILabel, a UIStarLabel otherwise. Inherited fields are
        // skipped by the DeclaringType filter.
        foreach (var f in typeof(NewStatusScreen).GetFields().Where(f => f.DeclaringType == typeof(NewStatusScreen)))
        {
            Component c = f.FieldType == typeof(UILabel) ? Add<UILabel>(f.Name, stats.transform) : Add<UIStarLabel>(f.Name, stats.transform);
            if (c is UIStarLabel)
                ((UIStarLabel)c).Stars = new List<UISprite>();
            f.SetValue(stats, c);
        }
        var traits = Add<NewTraitsScreen>("Traits", t);
        traits.TraitDisplays = new List<TraitDisplay>();
        for (int i = 0; i < 5; i++)
        {
            var d = Add<TraitDisplay>("Trait" + i, traits.transform);
            d.Icon = Add<UISprite>("Icon", d.transform);
            d.NameLabel = Add<UILabel>("Name", d.transform);
            d.PercentLabel = Add<UILabel>("Percent", d.transform);
            traits.TraitDisplays.Add(d);
        }
        team.StatsScreen = stats;
        team.TraitsScreen = traits;
        // Both tabs start inactive. The team test expects ChangeTab to show one and hide the
        // other.
        stats.gameObject.SetActive(false);
        traits.gameObject.SetActive(false);
        // The tab names and Next/Previous reach ChangeTab and SelectCharacter as string arguments.
        Button("StatsTab", t, team, "ChangeTab", "Stats");
        Button("TraitsTab", t, team, "ChangeTab", "Traits");
        Button("Next", t, team, "SelectCharacter", "Next");
        Button("Previous", t, team, "SelectCharacter", "Previous");
        return team.gameObject;
    }

    // A tween set in the inspector, played by the menu's code.
    private static void Slide(GameObject go, float y)
    {
        // The tween is left disabled so nothing moves on wake. Tests only check end positions
        // after more than its 0.5 s duration has run.
        var tween = go.AddComponent<TweenPosition>();
        tween.to = new Vector3(0, y, 0);
        tween.duration = 0.5f;
        tween.enabled = false;
    }

    private InventoryItemDragDrop Slot(string name)
    {
        // Uses the node names from InventoryScreen, e.g. Slot0/Icon or Equip5/Icon, to reach the
        // drag handle on that slot's icon.
        return inventory.transform.Find(name + "/Icon").GetComponent<InventoryItemDragDrop>();
    }

    private static void Drag(InventoryItemDragDrop item, Component onto)
    {
        // A frame is stepped after the pick-up and after the drop, so whatever the drag components
        // do over frames has run before the asserts.
        item.StartDragging();
        Engine.Step();
        item.Drop(onto.gameObject);
        Engine.Step();
    }

    // ---------------------------------------------------------------- J26 top menu and game menu

    [Fact]
    public void TopMenuOpensEachScreenInTurnAndExitYesGoesToChapterSelection()
    {
        Menus();
        // The menu button is tapped first to bring out the four screen buttons, as a player would.
        Engine.Tap(menuButton);
        Engine.Tap(inventoryButton);
        // After 0.6 s the shared background is expected at full alpha while a screen is open, and
        // back at zero once none is.
        Engine.Run(0.6f);
        Assert.True(screens.InventoryMenu.activeSelf);
        Assert.Equal(1f, screens.Background.alpha, 3);

        // Opening another screen replaces the open one; tapping the open screen's button again
        // closes it.
        Engine.Tap(teamButton);
        Assert.True(screens.TeamMenu.activeSelf);
        Assert.False(screens.InventoryMenu.activeSelf);
        Engine.Tap(teamButton);
        Engine.Run(0.6f);
        Assert.False(screens.AnyScreenActive);
        Assert.Equal(0f, screens.Background.alpha, 3);

        // No closes the exit prompt without any level request. Yes requests the chapter-selection
        // level by its scene name.
        Engine.Tap(exitButton);
        Engine.Tap(GameObject.Find("UI Root/ExitMenu/No"));
        Assert.False(screens.ExitMenu.activeSelf);
        Assert.Empty(Engine.LevelRequests);
        Engine.Tap(exitButton);
        Engine.Tap(GameObject.Find("UI Root/ExitMenu/Yes"));
        Assert.Equal(new[] { "mgIpadPlayable_ChapterSelection" }, Engine.LevelRequests);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ScreensOpenOnlyWhileTheTopMenuIsShownAndItsButtonsSlideWithIt()
    {
        Menus();
        Engine.Tap(menuButton);
        // 1.1 s covers both 0.5 s tweens with room to spare; the buttons end at y -60 and the top
        // menu at -80.
        Engine.Run(1.1f);
        Assert.Equal(-60f, inventoryButton.transform.localPosition.y, 3);
        Assert.Equal(-80f, top.transform.localPosition.y, 3);

        // With the top menu hidden, the journal button opens nothing, and both the menu and its
        // buttons slide back to y 0.
        top.ShowHideTopMenu(false); // a fight starts
        Engine.Tap(journalButton);
        Engine.Run(1.1f);
        Assert.False(screens.JournalMenu.activeSelf);
        Assert.Equal(0f, top.transform.localPosition.y, 3);
        Assert.Equal(0f, inventoryButton.transform.localPosition.y, 3);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void GameMenuSlidesItsButtonsAndTogglesOneMenuAtATime()
    {
        // The older GameMenu is built on its own, alongside the tutorial box that the last step
        // uses to block it.
        Level();
        Tutorials();
        GameObject go = Make("GameMenu");
        var menu = go.AddComponent<GameMenu>();
        menu.MenuParent = Node("Parent", go.transform);
        menu.ButtonsParent = Node("Buttons", menu.MenuParent.transform);
        menu.InventoryMenu = Node("Inventory", go.transform);
        menu.StatsMenu = Node("Stats", go.transform);
        menu.ExitMenu = Node("Exit", go.transform);
        foreach (GameObject m in new[] { menu.InventoryMenu, menu.StatsMenu, menu.ExitMenu })
            m.SetActive(false);
        GameObject toggle = Button("Menu", menu.MenuParent.transform, menu, "ToggleMenuButtons");
        GameObject inv = Button("InventoryButton", menu.ButtonsParent.transform, menu, "ToggleInventory");
        GameObject stats = Button("StatsButton", menu.ButtonsParent.transform, menu, "ToggleStats");
        // The button strip starts at y 120. The toggle slides it to zero, and a second toggle
        // slides it back to 120.
        menu.ButtonsParent.transform.localPosition = new Vector3(0, 120, 0);
        go.SetActive(true);

        Engine.Tap(toggle);
        Engine.Run(0.6f);
        Assert.Equal(Vector3.zero, menu.ButtonsParent.transform.localPosition);
        // As with the top menu, one menu shows at a time, and tapping the open one's button closes
        // it.
        Engine.Tap(inv);
        Assert.True(menu.AnyMenuDisplayed);
        Engine.Tap(stats);
        Assert.True(menu.StatsMenu.activeSelf);
        Assert.False(menu.InventoryMenu.activeSelf);
        Engine.Tap(stats);
        Assert.False(menu.AnyMenuDisplayed);

        // Closing the button strip also closes a menu that is still open.
        Engine.Tap(inv);
        Engine.Tap(toggle);
        Engine.Run(0.6f);
        Assert.False(menu.AnyMenuDisplayed);
        Assert.Equal(120f, menu.ButtonsParent.transform.localPosition.y, 3);

        // While a tutorial is displayed, neither the toggle nor a menu button opens anything.
        tutorial.StartTutorialEntry("ThirdChallengeIntro");
        Engine.Tap(toggle);
        Engine.Tap(inv);
        Assert.False(menu.AnyMenuDisplayed); // not while a tutorial is shown
        Assert.Empty(Engine.Exceptions);
    }

    // ---------------------------------------------------------------- J27 inventory

    [Fact]
    public void DraggingEquipsAPotionAndDroppingOneOnTaltarenHealsHim()
    {
        Menus();
        // Three healing potions fill bag slot 0 and a revive potion fills slot 1. Slot 2 stays
        // empty, so its node is hidden.
        items.AddItem(new HealingPotion(), 3);
        items.AddItem(new RevivePotion(), 1);
        PlayerCharacter tal = PlayerTeam.Instance.Taltaren;
        tal.Hitpoints = 20;
        Engine.Tap(menuButton);
        Engine.Tap(inventoryButton);

        Assert.Equal("potion_green", inventory.InventorySlots[0].IconSprite.spriteName);
        Assert.Equal("3", inventory.InventorySlots[0].CountLabel.text);
        Assert.Equal("potion_purple", inventory.InventorySlots[1].IconSprite.spriteName);
        Assert.False(inventory.InventorySlots[2].transform.parent.gameObject.activeSelf);
        // Tapping a bag slot shows that item's name and description.
        Engine.Tap(inventory.InventorySlots[1].gameObject);
        Assert.Equal(items.Items[1].Name, inventory.NameLabel.text);
        Assert.Equal(items.Items[1].Description, inventory.DescLabel.text);

        // Equipping one of three: the equip slot shows the potion and the bag count drops to 2,
        // the stack less the one equipped. The stack itself stays at 3.
        Drag(Slot("Slot0"), inventory.EquippedSlots[1]);
        Assert.Same(items.Items[0], items.EquippedItems[1]);
        Assert.Equal("potion_green", inventory.EquippedSlots[1].IconSprite.spriteName);
        Assert.Equal("2", inventory.InventorySlots[0].CountLabel.text);

        // Dropping onto Taltaren's icon drinks one potion. His hitpoints go from 20 to 60 and the
        // stack from 3 to 2, and the bag count goes from 2 to 1 because one is still equipped.
        Drag(Slot("Slot0"), inventory.PartySlots[0]);
        Engine.Run(2f);
        Assert.Equal(60, tal.Hitpoints);
        Assert.Equal("60/" + tal.MaxHitpoints, inventory.PartySlots[0].HealthLabel.text);
        Assert.Equal(2, items.Items[0].StackCount);
        Assert.Equal("1", inventory.InventorySlots[0].CountLabel.text);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EquippingStopsAtTheStackCountAndUsingTheLastPotionEmptiesItsSlots()
    {
        Menus();
        // Two single potions added separately merge into one stack of 2 in slot 0, leaving slot 1
        // empty.
        items.AddItem(new HealingPotion(), 1);
        items.AddItem(new HealingPotion(), 1); // stacks onto the first
        Assert.Equal(2, items.Items[0].StackCount);
        Assert.Null(items.Items[1]);
        Engine.Tap(menuButton);
        Engine.Tap(inventoryButton);

        // Both equip slots hold the same stack, so with 2 equipped and 2 owned there is none left
        // to show and the bag slot is hidden.
        Drag(Slot("Slot0"), inventory.EquippedSlots[0]);
        Drag(Slot("Slot0"), inventory.EquippedSlots[1]);
        Assert.Equal(2, items.EquippedCount(items.Items[0]));
        Assert.False(inventory.InventorySlots[0].transform.parent.gameObject.activeSelf);
        // Cutting the stack to 1 leaves more equipped than owned, and
        // RemoveItemsIfNotEnoughInInventory is expected to clear one equip slot to match. A
        // further EquipItem into slot 2 is then refused, because the one potion owned is already
        // equipped.
        items.Items[0].StackCount = 1; // one drunk in a fight
        items.RemoveItemsIfNotEnoughInInventory();
        Assert.Equal(1, items.FullEquipSlots);
        items.EquipItem(items.Items[0], 2);
        Assert.Null(items.EquippedItems[2]);

        PlayerTeam.Instance.Tlob.Hitpoints = 1;
        // Equip5 is equipped slot 0. Drinking the last potion from it heals Tlob from 1 to full,
        // removes the item, leaves no full equip slot and blanks the slot's sprite.
        Drag(Slot("Equip5"), inventory.PartySlots[1]);
        Engine.Run(2f);
        Assert.Equal(PlayerTeam.Instance.Tlob.MaxHitpoints, PlayerTeam.Instance.Tlob.Hitpoints);
        Assert.Null(items.Items[0]);
        Assert.Equal(0, items.FullEquipSlots);
        Assert.Equal(string.Empty, inventory.EquippedSlots[0].IconSprite.spriteName);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ARevivePotionIsNotUsedFromTheInventoryAndAToastSaysSo()
    {
        Menus();
        items.AddItem(new RevivePotion(), 1);
        PlayerTeam.Instance.Taltaren.Hitpoints = 5;
        Engine.Tap(menuButton);
        Engine.Tap(inventoryButton);

        // A revive potion dropped on a living party member is not used. Dropping it on another bag
        // slot does nothing either, so the stack stays at 1 and Taltaren stays at 5.
        Drag(Slot("Slot0"), inventory.PartySlots[0]);
        Drag(Slot("Slot0"), inventory.InventorySlots[1]); // onto another bag slot: nothing
        // Half a second lets the queued toast reach the label.
        Engine.Run(0.5f);
        Assert.Equal(1, items.Items[0].StackCount);
        Assert.Equal(5, PlayerTeam.Instance.Taltaren.Hitpoints);
        Assert.Equal(LocalizationData.GetData("InventoryMenu_CannotBeUsedFromInventory"), infoBox.Label.text);
        Assert.Empty(Engine.Exceptions);
    }

    // ---------------------------------------------------------------- J28 team, status, traits, stats menu

    [Fact]
    public void TeamScreenSwitchesCharactersAndShowsTheirStatsAndTraits()
    {
        Menus();
        PlayerCharacter tlob = PlayerTeam.Instance.Tlob;
        tlob.MenuPortrait = "tlob_portrait";
        // Values 3 and 1 are expected to show as 75% and 25%, each value's share of their sum of
        // 4. The third display has no trait and is hidden.
        tlob.Traits.Add(new Trait { traitName = Trait.TraitType.LOYAL, traitValue = 3 });
        tlob.Traits.Add(new Trait { traitName = Trait.TraitType.BRAVE, traitValue = 1 });
        Engine.Tap(menuButton);
        Engine.Tap(teamButton);
        var stats = (NewStatusScreen)team.StatsScreen;
        Assert.Equal("Taltaren", stats.PlayerName.text);

        // Next moves from Taltaren to Tlob and refreshes the portrait and stats: hitpoints as
        // current/max, and XP as what is still needed for the next level.
        Engine.Tap(GameObject.Find("UI Root/TeamMenu/Next"));
        Assert.Equal("Tlob", stats.PlayerName.text);
        Assert.Equal("tlob_portrait", team.CharacterSprite.spriteName);
        Assert.Equal(tlob.Hitpoints + "/" + tlob.MaxHitpoints, stats.Hitpoints.text);
        Assert.Equal((tlob.XPRequiredForLevelUp - tlob.CurrentXp).ToString(), stats.XpToNext.text);

        // The traits tab replaces the stats tab.
        Engine.Tap(GameObject.Find("UI Root/TeamMenu/TraitsTab"));
        var traits = (NewTraitsScreen)team.TraitsScreen;
        Assert.True(traits.gameObject.activeSelf);
        Assert.False(stats.gameObject.activeSelf);
        Assert.Equal("icon_loyal", traits.TraitDisplays[0].Icon.spriteName);
        Assert.Equal("75%", traits.TraitDisplays[0].PercentLabel.text);
        Assert.Equal("25%", traits.TraitDisplays[1].PercentLabel.text);
        Assert.False(traits.TraitDisplays[2].gameObject.activeSelf);

        // Previous goes back to Taltaren and keeps the traits tab. He has no traits, so even the
        // first display is hidden.
        Engine.Tap(GameObject.Find("UI Root/TeamMenu/Previous"));
        Assert.True(traits.gameObject.activeSelf);
        Assert.False(traits.TraitDisplays[0].gameObject.activeSelf);
        // Switching tabs keeps the selected character.
        Engine.Tap(GameObject.Find("UI Root/TeamMenu/StatsTab"));
        Assert.Equal("Taltaren", stats.PlayerName.text);
        Assert.False(traits.gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ATraitWithoutIconShowsNothing()
    {
        Menus();
        PlayerCharacter tal = PlayerTeam.Instance.Taltaren;
        // NONE is expected to hide its icon, name and percent. Warrior keeps its icon and shows
        // 0%, with both values here summing to zero.
        tal.Traits.Add(new Trait { traitName = Trait.TraitType.NONE, traitValue = 0 });
        tal.Traits.Add(new Trait { traitName = Trait.TraitType.Warrior, traitValue = 0 });
        Engine.Tap(menuButton);
        Engine.Tap(teamButton);
        Engine.Tap(GameObject.Find("UI Root/TeamMenu/TraitsTab"));
        TraitDisplay none = ((NewTraitsScreen)team.TraitsScreen).TraitDisplays[0];
        TraitDisplay warrior = ((NewTraitsScreen)team.TraitsScreen).TraitDisplays[1];
        Assert.False(none.Icon.enabled || none.PercentLabel.enabled || none.NameLabel.enabled);
        Assert.True(warrior.Icon.enabled);
        Assert.Equal("0%", warrior.PercentLabel.text);
        Assert.Equal(tal.Traits[1].LocalizedName(), warrior.NameLabel.text);
    }

    [Fact]
    public void StatsMenuSwitchesCharacterAndTabAndShowsTraitTooltips()
    {
        Team();
        PlayerCharacter tlob = PlayerTeam.Instance.Tlob;
        // Each character gets Warrior 1 and Pascifist 3. Tlob's first trait then becomes LOYAL, so
        // his left trait shows the loyal icon and the right value is 3 of 4, i.e. 75%.
        foreach (PlayerCharacter pc in PlayerTeam.Instance.GetAllCharacters())
        {
            pc.Traits.Add(new Trait { traitName = Trait.TraitType.Warrior, traitValue = 1 });
            pc.Traits.Add(new Trait { traitName = Trait.TraitType.Pascifist, traitValue = 3 });
        }
        tlob.Traits[0].traitName = Trait.TraitType.LOYAL;
        GameObject go = Make("StatsMenu");
        go.AddComponent<UIPanel>();
        var menu = go.AddComponent<StatsMenuBase>();
        menu.TooltipBG = Add<UISprite>("TooltipBG", go.transform);
        menu.TooltipText = Add<UILabel>("TooltipText", menu.TooltipBG.transform);
        var name = Add<StatsSubMenuName>("Name", go.transform);
        name.Label = name.gameObject.AddComponent<UILabel>();
        var traits = Add<StatsSubMenuTraits>("Traits", go.transform);
        traits.LeftTrait = Add<UISprite>("Left", traits.transform);
        traits.RightTrait = Add<UISprite>("Right", traits.transform);
        traits.LeftTraitValue = Add<UILabel>("LeftValue", traits.transform);
        traits.RightTraitValue = Add<UILabel>("RightValue", traits.transform);
        // Pressing the left trait sprite is wired to call Trait1Tooltip on the traits sub-menu.
        var tooltip = traits.LeftTrait.gameObject.AddComponent<StatsMenuTooltip>();
        tooltip.Target = traits.gameObject;
        tooltip.CustomMethod = "Trait1Tooltip";
        var tabs = Add<StatsSubMenuTabs>("Tabs", go.transform);
        tabs.EquipmentTab = Node("Equipment", tabs.transform);
        tabs.SkillsTab = Node("Skills", tabs.transform);
        var spells = Add<StatsMenuSkillsTab>("Spells", go.transform);
        spells.Icons = new List<StatsMenuSkillsIcon>();
        for (int i = 0; i < 2; i++)
        {
            var icon = Add<StatsMenuSkillsIcon>("Spell" + i, spells.transform);
            icon.Icon = icon.gameObject.AddComponent<UISprite>();
            spells.Icons.Add(icon);
        }
        // SLASH is a DefendAbility with no group set. HEAL is in the SPELLS group and has an icon.
        // Tlob gets both as additional abilities.
        GameObject abilities = Make("AbilityData");
        abilities.AddComponent<AbilityData>();
        abilities.AddComponent<DefendAbility>().ID = "SLASH";
        var heal = abilities.AddComponent<HealAbility>();
        heal.ID = "HEAL";
        heal.Group = AbilityGroup.SPELLS;
        heal.IconName = "icon_heal";
        abilities.SetActive(true);
        tlob.AdditionalAbilities.AddRange(new[] { "SLASH", "HEAL" });
        // Each sub-menu listed here is expected to follow the selected character and tab.
        menu.SubMenus = new List<StatsMenuBase.StatsSubMenu> { name, traits, tabs, spells };
        GameObject next = Button("Next", go.transform, menu, "NextCharacter");
        GameObject skills = Button("SkillsButton", go.transform, tabs, "SwitchToSkills");
        go.SetActive(true);
        // One step wakes the menu, which starts on Taltaren.
        Engine.Step();
        Assert.Equal("Taltaren", name.Label.text);

        Engine.Tap(next);
        Engine.Tap(skills);
        Assert.Equal("Tlob", name.Label.text);
        Assert.Equal("icon_loyal", traits.LeftTrait.spriteName);
        Assert.Equal("75%", traits.RightTraitValue.text);
        Assert.True(tabs.SkillsTab.activeSelf);
        Assert.False(tabs.EquipmentTab.activeSelf);
        // Only HEAL, the SPELLS-group ability, fills an icon, so the second icon stays hidden.
        Assert.Equal(new[] { true, false }, spells.Icons.Select(i => i.gameObject.activeSelf));
        Assert.Equal("icon_heal", spells.Icons[0].Icon.spriteName);

        // Pressing the left trait shows Tlob's first trait name in the tooltip and moves its
        // background in from x -10000; releasing it sends the background back there.
        Engine.Press(traits.LeftTrait.gameObject, Vector3.zero);
        Engine.Step();
        Assert.Equal(tlob.Traits[0].LocalizedName(), menu.TooltipText.text);
        Assert.True(menu.TooltipBG.transform.position.x > -10000f);
        Engine.Release(traits.LeftTrait.gameObject);
        Engine.Step();
        Assert.Equal(-10000f, menu.TooltipBG.transform.position.x);
        Assert.Empty(Engine.Exceptions);
    }

    // ---------------------------------------------------------------- J29 journal

    [Fact]
    public void ANewEntryShowsTheBadgeWhichOpensTheJournalAtIt()
    {
        Menus();
        // an UnlockJournalEntryEvent with ShowNewEntryButton in a comic panel
        Journal.Instance.UnlockEntries("shadow");
        // Tapping the badge is expected to open the journal straight at the named entry, mark it
        // read, and hide both the badge and the top menu.
        TopMenuHandler.Instance.DisplayNewJournalEntryButton("shadow");
        Assert.True(badge.gameObject.activeSelf);
        JournalEntry shadow = journal.FindEntryAnyCategory("shadow");
        // Giving the entry an atlas and a picture name lets the page show its picture, which
        // appears after one step.
        shadow.atlas = Make("Atlas").AddComponent<UIAtlas>();
        shadow.picture = "pic_shadow";

        Engine.Tap(badge.gameObject);
        Assert.True(journal.JournalActive);
        Assert.True(shadow.Read);
        Assert.Equal(shadow.topicText, journal.entryTitle.text);
        // The page text is read from the Journal_shadowE key, the entry's localisation key with E
        // appended.
        Assert.Equal(LocalizationManager.Instance.GetText("Journal_shadowE"), journal.entryText.text);
        Engine.Step();
        Assert.True(journal.picture.gameObject.activeSelf);
        Assert.Equal("pic_shadow", journal.picture.spriteName);
        Assert.False(badge.gameObject.activeSelf);
        Assert.False(top.TopMenuShown);
        // After a second the page has slid to y 0, and the one unlocked entry is the only one
        // listed.
        Engine.Run(1f);
        Assert.Equal(0f, journal.journalGUI.localPosition.y, 1);
        JournalEntryButton[] listed = journal.entryList.GetComponentsInChildren<JournalEntryButton>();
        Assert.Same(shadow, Assert.Single(listed).entry);

        // Closing hides the journal, brings back the top menu and its buttons, and after a second
        // the page has slid down to y -810.
        Engine.Tap(GameObject.Find("UI Root/Journal/Page/Close"));
        Assert.False(journal.JournalActive);
        Assert.True(top.TopMenuShown && top.TopMenuButtonsShown);
        Engine.Run(1f);
        Assert.Equal(-810f, journal.journalGUI.localPosition.y, 1);
        // The badge stays gone once its entry has been read.
        Engine.Tap(menuButton);
        Assert.False(badge.gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void CategoriesListOnlyUnlockedEntriesMarkedUntilRead()
    {
        Menus();
        // shadow stays locked, so Creatures should list only slime and tlob, in child order.
        journal.UnlockEntries("slime", "tlob", "lab");
        Engine.Tap(menuButton);
        Engine.Tap(journalButton);
        // Opening the journal from the top menu opens the category list, which shows each
        // category's name key.
        Assert.True(categories.categoriesOpen);
        CategoryButton[] buttons = categories.buttonsParent.GetComponentsInChildren<CategoryButton>();
        Assert.Equal(new[] { "Journal_Creatures", "Journal_Places" }, buttons.Select(b => b.label.text));

        Engine.Tap(buttons[0].gameObject);
        JournalEntryButton[] listed = journal.entryList.GetComponentsInChildren<JournalEntryButton>();
        Assert.Equal(new[] { "slime", "tlob" }, listed.Select(b => b.entry.entryID));
        // Every listed entry starts with its unread marker on.
        Assert.All(listed, b => Assert.True(b.ReadSPrite.enabled));
        Assert.Equal(listed[0].entry.topicText, listed[0].buttonLabel.text);

        // Reading tlob turns off only its own marker; slime's is still on when the list is shown
        // again.
        Engine.Tap(listed[1].gameObject);
        Assert.Equal(listed[1].entry.topicText, journal.entryTitle.text);
        Engine.Tap(GameObject.Find("UI Root/Journal/Page/Close"));
        Engine.Tap(journalButton);
        Engine.Tap(buttons[0].gameObject);
        listed = journal.entryList.GetComponentsInChildren<JournalEntryButton>();
        Assert.True(listed[0].ReadSPrite.enabled);
        Assert.False(listed[1].ReadSPrite.enabled);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheBadgeStaysUntilAnEntryIsReadAndHidesUnderTheMenuButtons()
    {
        Menus();
        // While the badge is up, bringing out the top buttons hides it and putting them away shows
        // it again.
        journal.UnlockEntries("lab");
        top.DisplayNewJournalEntryButton("lab");
        Engine.Tap(menuButton);
        Assert.False(badge.gameObject.activeSelf);
        Engine.Tap(menuButton);
        Assert.True(badge.gameObject.activeSelf);

        Engine.Tap(menuButton);
        Engine.Tap(journalButton);
        // Category button 1 is Places, which holds lab. After that list has been opened and the
        // journal closed, putting the top buttons away no longer brings the badge back.
        Engine.Tap(categories.buttonsParent.GetComponentsInChildren<CategoryButton>()[1].gameObject);
        Engine.Tap(GameObject.Find("UI Root/Journal/Page/Close"));
        Engine.Tap(menuButton);
        Assert.False(badge.gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    // ---------------------------------------------------------------- J30 tutorial boxes and toasts

    private TutorialBox tutorial;

    /// <summary>
    /// Builds a box with one tutorial, ThirdChallengeIntro, which is shown once only. Its two pages
    /// hold their own name plus a language suffix, so GetTutorialText can be checked for each
    /// language.
    /// </summary>
    private void Tutorials()
    {
        GameObject go = Make("TutorialBox");
        tutorial = go.AddComponent<TutorialBox>();
        tutorial.Panel = go.AddComponent<UIPanel>();
        tutorial.Label = Add<UILabel>("Text", go.transform);
        tutorial.PageLabel = Add<UILabel>("Page", go.transform);
        tutorial.Image = Add<UITexture>("Image", go.transform);
        // Previous and Next send PreviousPage and NextPage to the box.
        tutorial.PrevButton = Button("Previous", go.transform, tutorial, "PreviousPage");
        tutorial.NextButton = Button("Next", go.transform, tutorial, "NextPage");
        var entry = new TutorialBox.TutorialEntry { Id = "ThirdChallengeIntro", OneTimeShow = true, Entries = new List<TutorialBox.TutorialEntryPage>() };
        foreach (string page in new[] { "tap", "hold" })
            entry.Entries.Add(new TutorialBox.TutorialEntryPage { TutorialText = page, TutorialTextFrench = page + "-fr", TutorialTextGerman = page + "-de", TutorialTextItalian = page + "-it", TutorialTextSpanish = page + "-es" });
        tutorial.Entries = new List<TutorialBox.TutorialEntry> { entry };
        go.SetActive(true);
    }

    [Fact]
    public void ATutorialPagesThroughItsEntryAndTellsTheLevelWhenClosedOnce()
    {
        Level();
        Tutorials();
        // The observer and journal are woken before the level script, as the scenes hold them.
        Make("Observer").AddComponent<ChallengeObserver>().gameObject.SetActive(true);
        LevelJournal();
        GameObject go = Make("Level");
        var level = go.AddComponent<SceneScript_C1_P1Updated>();
        level.ThirdChallenge = Make("Challenge3").AddComponent<Challenge>();
        // The third challenge starts with input off, and the level script is expected to turn it
        // back on when this tutorial closes.
        level.ThirdChallenge.InputEnabled = false;
        go.SetActive(true);
        Engine.Step();
        TutorialBox.TutorialEntry entry = tutorial.GetTutorialById("ThirdChallengeIntro");

        tutorial.StartTutorialEntry("ThirdChallengeIntro"); // as the level script does when the fight starts
        Engine.Run(0.6f);
        // While the tutorial shows, the challenge still takes no input. On page 1 of 2 there is no
        // Previous button.
        Assert.Equal(1f, tutorial.Panel.alpha, 3);
        Assert.Equal(entry.Entries[0].GetTutorialText(LocalizationData.CurrentLanguage), tutorial.Label.text);
        Assert.Equal("1/2", tutorial.PageLabel.text);
        Assert.False(tutorial.PrevButton.activeSelf);
        Assert.False(level.ThirdChallenge.CanDoInput);

        Engine.Tap(tutorial.NextButton);
        Assert.Equal(entry.Entries[1].GetTutorialText(LocalizationData.CurrentLanguage), tutorial.Label.text);
        Assert.True(tutorial.PrevButton.activeSelf);
        Engine.Tap(tutorial.PrevButton);
        Assert.Equal("1/2", tutorial.PageLabel.text);
        Engine.Tap(tutorial.NextButton);
        // Next on the last page closes the box. 0.3 s later it is hidden at alpha 0 and the
        // challenge takes input again.
        Engine.Tap(tutorial.NextButton);
        Engine.Run(0.3f);
        Assert.False(tutorial.Displaying);
        Assert.Equal(0f, tutorial.Panel.alpha, 3);
        Assert.True(level.ThirdChallenge.CanDoInput);

        // A one-time tutorial started again shows nothing, and a tap on Next does not re-enable
        // input, so its close handling is not repeated.
        level.ThirdChallenge.InputEnabled = false;
        tutorial.StartTutorialEntry("ThirdChallengeIntro");
        Assert.False(tutorial.Displaying);
        Engine.Tap(tutorial.NextButton);
        Assert.False(level.ThirdChallenge.InputEnabled);
        // Each page holds its own text per language, and the FR code picks the French one.
        Assert.Equal("tap-fr", entry.Entries[0].GetTutorialText("FR"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ATutorialStartedAsTheLastOneClosesStaysShownAndKeepsItsCallback()
    {
        Level();
        Tutorials();
        // A plain LevelScript serves as the level here, with no challenge involved.
        Make("Level").AddComponent<LevelScript>().gameObject.SetActive(true);
        // A second entry, Next, reuses the same two pages.
        tutorial.Entries.Add(new TutorialBox.TutorialEntry { Id = "Next", Entries = tutorial.Entries[0].Entries });
        bool done = false;
        Engine.Step();

        // The first entry's callback starts Next while the first box is closing. The box should
        // then stay shown at full alpha instead of fading out, and Next's own callback should
        // still fire when it closes.
        tutorial.StartTutorialEntry("ThirdChallengeIntro", () => tutorial.StartTutorialEntry("Next", () => done = true));
        Engine.Tap(tutorial.NextButton);
        Engine.Tap(tutorial.NextButton);
        Engine.Run(0.6f);
        Assert.True(tutorial.Displaying);
        Assert.Equal(1f, tutorial.Panel.alpha, 3);
        Engine.Tap(tutorial.NextButton);
        Engine.Tap(tutorial.NextButton);
        Assert.True(done);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ToastsShowOneAfterAnotherWithoutRepeats()
    {
        Level();
        Engine.Step();
        // Four messages go in: first, second, a repeat of second, and urgent flagged with a 2 s
        // time.
        infoBox.AddMessageToQueue("first");
        infoBox.AddMessageToQueue("second");
        infoBox.AddMessageToQueue("second");
        infoBox.AddMessageToQueue("urgent", true, 2f);
        // The flagged message shows ahead of the queue by 0.5 s, then first by 1.7 s and second by
        // 4.2 s. The repeat is never shown, and by 6.8 s the box has faded out with the queue
        // empty.
        Engine.Run(0.5f);
        Assert.Equal("urgent", infoBox.Label.text);
        Assert.Equal(1f, infoBox.Panel.alpha, 3);
        Engine.Run(1.2f);
        Assert.Equal("first", infoBox.Label.text);
        Engine.Run(2.5f);
        Assert.Equal("second", infoBox.Label.text);
        Engine.Run(2.6f);
        Assert.Equal(0f, infoBox.Panel.alpha, 3);
        Assert.Empty(infoBox.MessageQueue);
        Assert.False(infoBox.IsDisplaying);
        Assert.Empty(Engine.Exceptions);
    }

    // ---------------------------------------------------------------- J25 the gauntlet's exit button

    [Fact]
    public void TheGauntletsExitKeepsTheSpiritWhenTheAnswerIsNo()
    {
        Level();
        Make("Observer").AddComponent<ChallengeObserver>().gameObject.SetActive(true);
        GameObject go = Make("Level");
        var gauntlet = go.AddComponent<SceneScript_C1_10Challenges>();
        // The side-quest spirit is set to 4. Answering No must hide the prompt and leave the
        // inventory's current spirit at 4.
        gauntlet.SideQuestSpirit = 4;
        gauntlet.ExitButtonYes = Button("Yes", go.transform, gauntlet, "ExitButtonYesPressed");
        gauntlet.ExitButtonNo = Button("No", go.transform, gauntlet, "ExitButtonNoPressed");
        GameObject exit = Button("Exit", go.transform, gauntlet, "ExitButtonClicked");
        go.SetActive(true);
        Engine.Step();

        // Exit brings up the Yes/No prompt.
        Engine.Tap(exit);
        Assert.True(gauntlet.ExitButtonNo.activeSelf);
        Engine.Tap(gauntlet.ExitButtonNo);
        Assert.False(gauntlet.ExitButtonYes.activeSelf);
        Assert.Equal(4, items.CurrentSpirit);

        // Yes requests the chapter-selection level, which is checked as the last request made.
        Engine.Tap(exit);
        Engine.Tap(gauntlet.ExitButtonYes);
        Assert.Equal("mgIpadPlayable_ChapterSelection", Engine.LevelRequests.Last());
        Assert.Empty(Engine.Exceptions);
    }
}
