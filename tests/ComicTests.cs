/*
 * Builds comic-reading scenes from scratch and checks localized texts, page moves by tap and
 * swipe, panel events run by tap index, comic choices that give traits and skills, the waypoint
 * reader with speech bubbles, and dialogs. Go makes each parentless object a root kept in a list,
 * and Wake activates all of them at once. Every builder, such as Pages, Reader, Panel and Event,
 * therefore has to run before Wake. Pages fills wp and cam, which Reader, Panel and the asserts
 * read afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Language (J33), comic reading (J7), comic choices (J8), the Episode-1 reader (J9) and dialogs (J10).
public class ComicTests : GameTest
{
    /// <summary>
    /// Roots made since the last Wake; Wake clears the list, so each root is activated only once.
    /// </summary>
    private readonly List<GameObject> roots = new List<GameObject>();
    /// <summary>
    /// Waypoints by page number, set by Pages.
    /// </summary>
    private ComicWaypoint[] wp;
    private GameObject cam;

    // An object of the scene being built: roots wait inactive until Wake(), children hang below them.
    private GameObject Go(string name, GameObject parent = null)
    {
        // Without a parent, the object is a root from Make and is kept for Wake; children take
        // their parent's inactive state until then.
        if (parent == null)
        {
            GameObject root = Make(name);
            roots.Add(root);
            return root;
        }
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    private void Wake()
    {
        foreach (GameObject root in roots)
            root.SetActive(true);
        roots.Clear();
    }

    /// <summary>
    /// Every comic tap uses this same screen point.
    /// </summary>
    private static void Tap()
    {
        Engine.TapAt(new Vector2(512, 384));
    }

    // A tap on the panel, then the comic has moved on to page.
    private void TapOn(ComicInputHandler comic, int page)
    {
        // 1.5 seconds covers a move between neighbouring pages, which Pages gives a one-second
        // linear curve.
        Tap();
        Engine.Run(1.5f);
        Assert.Same(wp[page], comic.CurrentWaypoint);
    }

    // A finger pressed at fromY and lifted at toY (screen pixels).
    private static void Swipe(float fromY, float toY)
    {
        // Presses, moves to toY one frame later and releases a frame after that; Swipe(300, 200)
        // is a 100-pixel drag that moved the reader back one page.
        Engine.Press(null, new Vector3(512, fromY, 0));
        Engine.Step();
        Engine.Press(null, new Vector3(512, toY, 0));
        Engine.Step();
        Engine.Release(null);
        Engine.Step();
    }

    private void Sound()
    {
        GameObject go = Go("SoundManager");
        var sound = go.AddComponent<SoundManager>();
        sound.managers = new List<SoundClipManager>();
        sound.Clips = new List<AudioClip>();
        // TEXT and UI channels, plus a MUSIC channel with two sources; the music test reads the
        // active source's clip through the MUSIC manager.
        foreach (string name in new[] { "TEXT", "UI" })
        {
            GameObject m = Go(name, go);
            m.AddComponent<AudioSource>();
            m.AddComponent<SoundClipManager>();
        }
        GameObject music = Go("MUSIC", go);
        var tracks = music.AddComponent<MultiTrackSoundClipMananger>();
        tracks.ActiveSource = music.AddComponent<AudioSource>();
        tracks.SecondSource = music.AddComponent<AudioSource>();
    }

    // The comic's camera and its pages: waypoints 10 units apart downwards, each moving on in one second.
    private GameObject Pages(int count)
    {
        Sound();
        cam = Go("Comic Camera");
        cam.AddComponent<Camera>();
        cam.AddComponent<ComicCamera>().ShakeObject = Go("Shake", cam);
        GameObject root = Go("Comic");
        wp = new ComicWaypoint[count];
        // Built from the last page back so wp[i + 1] already exists when wp[i].Next is set; the
        // last page's Next is null, and the reading test expects the NEXT WAYPOINT NULL log when
        // tapping past it.
        for (int i = count - 1; i >= 0; i--)
        {
            wp[i] = Go("Waypoint_" + i, root).AddComponent<ComicWaypoint>();
            // Page i sits at y -10·i and the camera stops 3.5 above it, so y -6.5 on page 1 and
            // -16.5 on page 2.
            wp[i].transform.position = new Vector3(0, -10 * i, 0);
            wp[i].Next = i + 1 < count ? wp[i + 1] : null;
            wp[i].BackupNextWaypoints = new List<ComicWaypoint>();
            wp[i].MovementCurve = AnimationCurve.Linear(0, 0, 1, 1);
        }
        return root;
    }

    private ComicInputHandler Reader(int pages)
    {
        // The handler hangs under the comic root and starts on page 0 with no panel events yet.
        var input = Go("Comic Input Handler", Pages(pages)).AddComponent<ComicInputHandler>();
        input.ComicCamera = cam;
        input.CurrentWaypoint = wp[0];
        input.EventCollection = new List<ComicPanelEventCollection>();
        return input;
    }

    private ComicPanelEventCollection Panel(int page)
    {
        // A root of its own, bound to the page's waypoint; Event adds its events as children.
        var panel = Go("Comic Event - " + page).AddComponent<ComicPanelEventCollection>();
        panel.Waypoint = wp[page];
        panel.Events = new List<ComicPanelEvent>();
        return panel;
    }

    private T Event<T>(ComicPanelEventCollection panel, int index) where T : ComicPanelEvent
    {
        T e = Go(typeof(T).Name, panel.gameObject).AddComponent<T>();
        // Events sharing an ExecuteIndex run on the same tap, and the next index waits for a later
        // tap.
        e.ExecuteIndex = index;
        e.DebugMessage = string.Empty;
        return e;
    }

    private SetUIButtonState ButtonEvent(ComicPanelEventCollection panel, int index)
    {
        var e = Event<SetUIButtonState>(panel, index);
        // Button as a child; the tests read isEnabled to see whether the event ran.
        e.Button = Go("Button", e.gameObject).AddComponent<UIButton>();
        return e;
    }

    // A speech bubble with one sub-bubble a text: English, then German.
    private LanguageSpeechBubbleEvent Bubble(ComicPanelEventCollection panel, int index, params string[] texts)
    {
        // Sub-bubble i is named after LocalizationData.Languages[i], so texts may hold at most as
        // many entries as that list; the array has two slots, and with one text BubbleGerman stays
        // null.
        var e = Event<LanguageSpeechBubbleEvent>(panel, index);
        var subs = new LanguageSpeechSubBubbleEvent[2];
        for (int i = 0; i < texts.Length; i++)
        {
            GameObject go = Go(LocalizationData.Languages[i], e.gameObject);
            go.AddComponent<UIPanel>();
            subs[i] = go.AddComponent<LanguageSpeechSubBubbleEvent>();
            subs[i].TextLabel = Go("Text", go).AddComponent<UILabel>();
            subs[i].TextLabel.text = texts[i];
        }
        e.BubbleEnglish = subs[0];
        e.BubbleGerman = subs[1];
        return e;
    }

    private T Level<T>() where T : LevelScript
    {
        LevelJournal();
        return Go("Level").AddComponent<T>();
    }

    private static TraitsGainedIcon TraitIcon()
    {
        // Copy of a prefab, with label and panel on the same object.
        GameObject go = Engine.Prefab("TraitsIcon");
        var icon = go.AddComponent<TraitsGainedIcon>();
        icon.AmountLabel = go.AddComponent<UILabel>();
        icon.Panel = go.AddComponent<UIPanel>();
        return icon;
    }

    private static UIMenuStarLabel Stars(GameObject parent)
    {
        var stars = parent.AddComponent<UIMenuStarLabel>();
        stars.Stars = new List<UISprite>();
        stars.StarBackgrounds = new List<UISprite>();
        return stars;
    }

    // Taltaren carries both choice traits, Tlob none; the inventory and info box of a level.
    private PlayerCharacter Party()
    {
        // Only Taltaren gets Warrior and Pascifist, so the choice tests can check that Tlob gains
        // nothing.
        Team();
        PlayerCharacter tal = PlayerTeam.Instance.Taltaren;
        tal.Traits.Add(new Trait { traitName = Trait.TraitType.Warrior });
        tal.Traits.Add(new Trait { traitName = Trait.TraitType.Pascifist });
        Go("Inventory").AddComponent<PlayerInventory>();
        var info = Go("InfoBox").AddComponent<InfoBox>();
        info.Panel = info.gameObject.AddComponent<UIPanel>();
        info.Label = info.gameObject.AddComponent<UILabel>();
        return tal;
    }

    private SceneScript_C1_P2Updated P2Level()
    {
        var level = Level<SceneScript_C1_P2Updated>();
        GameObject g = level.gameObject;
        level.ExplodeObjects = new List<GameObject>();
        level.NotExplodeObjects = new List<GameObject>();
        level.PanelLeftPressure = Go("LeftPressure", g);
        level.PanelReleasedPressure = Go("ReleasedPressure", g);
        level.AttackPanel = Go("AttackPanel", g);
        level.LearnedSwordPanel = Go("SwordPanel", g);
        level.LearnedShieldPanel = Go("ShieldPanel", g);
        // These three panels start hidden; the choice and dialog tests expect one of them switched
        // on.
        foreach (GameObject panel in new[] { level.PanelLeftPressure, level.LearnedSwordPanel, level.LearnedShieldPanel })
            panel.SetActive(false);
        level.SwordShieldNameLabel = Go("SkillName", g).AddComponent<UILabel>();
        level.SwordShieldTopStarsLabel = Go("StarsName", g).AddComponent<UILabel>();
        level.SwordShieldTopStars = Stars(Go("TopStars", g));
        level.SwordShieldBottomStars = Stars(Go("BottomStars", g));
        level.TraitsPrefab = TraitIcon();
        return level;
    }

    private ComicChoiceButton ChoiceButton(GameObject parent, Trait.TraitType trait, GameObject target, string method)
    {
        // Named after the method, or after the trait when no method is given.
        GameObject go = Go(method ?? trait.ToString(), parent);
        var button = go.AddComponent<ComicChoiceButton>();
        button.ObjectsToActivate = new List<GameObject>();
        button.ObjectsToDectivate = new List<GameObject>();
        button.ObjectsToFadeIn = new List<GameObject>();
        button.ObjectsToFadeOut = new List<GameObject>();
        button.GiveTraits = trait;
        // With a method, a tap on the button also sends that method name to target through
        // UIButtonMessage.
        if (method != null)
        {
            var message = go.AddComponent<UIButtonMessage>();
            message.target = target;
            message.functionName = method;
        }
        return button;
    }

    private DialogSystem Dialog()
    {
        GameObject go = Go("Dialog");
        // The collider plus the label and sprites that DialogSystem writes to.
        go.AddComponent<BoxCollider>();
        var dialog = go.AddComponent<DialogSystem>();
        dialog.TextLabel = Go("Text", go).AddComponent<UILabel>();
        dialog.Background = Go("Background", go).AddComponent<UISprite>();
        dialog.TalkerLeft = Go("TalkerLeft", go).AddComponent<UISprite>();
        dialog.TalkerRight = Go("TalkerRight", go).AddComponent<UISprite>();
        dialog.SpeechMarkerLeft = Go("MarkerLeft", go).AddComponent<UISprite>();
        dialog.SpeechMarkerRight = Go("MarkerRight", go).AddComponent<UISprite>();
        return dialog;
    }

    // The journal with Tlob's entry, still locked, in its one category.
    private JournalEntry TlobInJournal()
    {
        GameObject go = Go("Journal");
        var journal = go.AddComponent<Journal>();
        journal.maxEntries = 0;
        journal.entryText = Go("EntryText", go).AddComponent<UILabel>();
        var entry = Go("Tlob", Go("Characters", go)).AddComponent<JournalEntry>();
        // The entry's parent carries the category, giving a journal, category, entry layout.
        entry.transform.parent.gameObject.AddComponent<JournalCategory>();
        entry.entryID = "Tlob";
        entry.localizationID = "Journal_Tlob";
        return entry;
    }

    // ---------------------------------------------------------------- J33 language

    [Fact]
    public void TextsComeFromTheDataFileInTheSavedLanguage()
    {
        var shipped = new[]
        {
            "LoadingChapter", "XPScreen_NoItem", "ItemFound", "Item_GreenPotion", "Item_PurplePotion", "Stunned", "NoEffect",
            "Poison", "Strength", "Armor", "NotEnoughSpirit", "BlockedMessage", "DefaultItemBoxDescription",
            "InventoryMenu_CannotBeUsedFromInventory", "HitText_Defend", "HitText_Skill", "HitText_Attack", "HitText_Item",
            "HitText_Flee", "QTE_Circle_Success", "QTE_Circle_Failed", "Skill_LightSword", "Skill_LightShield",
            "SkillLearn_Cheer", "SkillLearn_Protect", "SkillLearn_HitWeakspot", "SkillLearn_SummonSword",
            "SkillLearn_SummonShield", "Trait_NONE", "Trait_Warrior", "Trait_Pascifist", "Trait_BRAVE", "Trait_LOYAL",
        };
        // Each of these keys has to exist in the shipped language data; the key name is the assert
        // message.
        Assert.All(shipped, key => Assert.True(LocalizationData.HasKey(key), key));

        // With no language saved, English is selected.
        Assert.Equal("ENG", LocalizationData.CurrentLanguage);
        var potion = new HealingPotion();
        string english = potion.Name;
        // The potion's name is a looked-up text, not the raw key, and it differs from the
        // description.
        Assert.NotEqual("Item_GreenPotion", english);
        Assert.NotEqual(english, potion.Description);

        // Saving language 1 switches to German at once, and the same potion now has a different
        // name.
        P31Prefs.setInt("UseLanguage", 1);
        Assert.Equal("GER", LocalizationData.CurrentLanguage);
        Assert.NotEqual(english, potion.Name);
        // LocalizedName follows the saved language, while GetText with ENG still gives English.
        Assert.NotEqual(new Trait { traitName = Trait.TraitType.Warrior }.LocalizedName(), LocalizationData.GetText("Trait_Warrior", 0, "ENG"));

        // a random pick is one of the key's texts, and each of them comes up
        var picks = new HashSet<string>(Enumerable.Range(0, 40).Select(i => LocalizationData.GetRandomIndexData("QTE_Circle_Failed")));
        // The key holds texts at indexes 0, 1 and 2; the 40 picks must cover that set and nothing
        // else.
        Assert.Equal(new HashSet<string>(Enumerable.Range(0, 3).Select(i => LocalizationData.GetIndexData("QTE_Circle_Failed", i))), picks);

        // A missing key comes back as the key itself, and so does index 1 of Stunned.
        Assert.Equal("NoSuchKey", LocalizationData.GetData("NoSuchKey"));
        Assert.Equal("Stunned", LocalizationData.GetIndexData("Stunned", 1));
        // Saved language 9 gives English.
        P31Prefs.setInt("UseLanguage", 9);
        Assert.Equal("ENG", LocalizationData.CurrentLanguage);
    }

    [Fact]
    public void JournalEntryTakesItsTextsFromTheLanguageFile()
    {
        JournalEntry entry = TlobInJournal();
        // German is selected, yet the entry is expected to show the English texts of its T and E
        // keys, with its B text resolved rather than left as the key.
        P31Prefs.setInt("UseLanguage", 1);
        Wake();

        entry.SetText();

        Assert.Equal(LocalizationData.GetText("Journal_TlobT", 0, "ENG"), entry.topicText);
        Assert.Equal(LocalizationData.GetText("Journal_TlobE", 0, "ENG"), entry.bottomText);
        Assert.NotEqual("Journal_TlobB", entry.leftText);
    }

    // ---------------------------------------------------------------- J7 reading a comic

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void ComicIsReadToItsEndByTapsInTheSavedLanguage(int language)
    {
        // 0 reads English and 1 German; the page-1 panel has the bubble at index 0, the fade,
        // collider and button at 1, and custom code at 2.
        P31Prefs.setInt("UseLanguage", language);
        Level<LevelScript>();
        ComicInputHandler comic = Reader(3);
        ComicPanelEventCollection panel = Panel(1);
        LanguageSpeechBubbleEvent bubble = Bubble(panel, 0, "Look, Tlob, a door!", "Schau, Tlob, eine Tür!");
        var fade = Event<FadeEvent>(panel, 1);
        fade.Type = FadeEvent.FadeType.FADE_OUT;
        fade.Renderer = Go("Black", fade.gameObject).AddComponent<Renderer>();
        var door = Event<SetColliderState>(panel, 1);
        door.Collider = Go("Door", door.gameObject).AddComponent<BoxCollider>();
        UIButton button = ButtonEvent(panel, 1).Button;
        Event<CustomCodeEvent>(panel, 2).MethodName = "BoomShake";
        Wake();
        // 0.6 seconds so the scene has started before the first tap.
        Engine.Run(0.6f);

        // Page 0 has no panel events, so the first tap moves toward page 1: midway after 0.7 s and
        // arrived after 1.3 s, at y -6.5.
        Tap();
        Engine.Run(0.7f);
        Assert.InRange(cam.transform.position.y, -5f, 2f);  // on its way along the curve
        Engine.Run(0.6f);
        Assert.Same(wp[1], comic.CurrentWaypoint);
        Assert.Equal(-6.5f, cam.transform.position.y, 3);

        // Starts the bubble; after 0.3 s only the saved language's sub-bubble is shown, and its
        // label holds just part of the text.
        Tap();
        Engine.Run(0.3f);
        LanguageSpeechSubBubbleEvent shown = language == 0 ? bubble.BubbleEnglish : bubble.BubbleGerman;
        LanguageSpeechSubBubbleEvent other = language == 0 ? bubble.BubbleGerman : bubble.BubbleEnglish;
        string text = language == 0 ? "Look, Tlob, a door!" : "Schau, Tlob, eine Tür!";
        Assert.True(shown.gameObject.activeSelf);
        Assert.False(other.gameObject.activeSelf);
        Assert.NotEqual(text, shown.TextLabel.text);
        // The full text starts with what has been typed so far.
        Assert.StartsWith(shown.TextLabel.text, text);

        // This tap only finishes the typing; the button is still enabled, so index 1 has not run.
        Tap();
        Engine.Run(0.1f);
        Assert.Equal(text, shown.TextLabel.text);
        Assert.True(button.isEnabled);

        // The next tap runs every index-1 event at once: button and door collider off, and the
        // fade half done one second later.
        Tap();
        Assert.False(button.isEnabled);
        Assert.False(door.Collider.enabled);
        Engine.Run(1f);
        Assert.InRange(fade.Renderer.material.color.a, 0.3f, 0.7f);

        // Index 2 runs the custom code and empties the event list; the comic then moves to page 2.
        Tap();
        Assert.Empty(comic.EventCollection);
        TapOn(comic, 2);
        // A tap on the last page leaves the camera at y -16.5 and logs that there is no next
        // waypoint.
        Tap();
        Engine.Run(1.5f);
        Assert.Equal(-16.5f, cam.transform.position.y, 3);
        Assert.Contains("NEXT WAYPOINT NULL", Engine.Logs);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PanelEventsHandOnToMusicTriggerTutorialAndJournal()
    {
        Level<LevelScript>();
        ComicInputHandler comic = Reader(2);
        Dialog();
        var tutorial = Go("Tutorial").AddComponent<TutorialBox>();
        tutorial.Panel = tutorial.gameObject.AddComponent<UIPanel>();
        tutorial.Label = Go("Text", tutorial.gameObject).AddComponent<UILabel>();
        tutorial.PageLabel = Go("Page", tutorial.gameObject).AddComponent<UILabel>();
        tutorial.Image = Go("Image", tutorial.gameObject).AddComponent<UITexture>();
        tutorial.PrevButton = Go("Prev", tutorial.gameObject);
        var page = new TutorialBox.TutorialEntryPage { TutorialText = "Tap to read on", TutorialTextGerman = "Tippe zum Weiterlesen" };
        tutorial.Entries = new List<TutorialBox.TutorialEntry>
        {
            new TutorialBox.TutorialEntry { Id = "Welcome", Entries = new List<TutorialBox.TutorialEntryPage> { page } },
        };
        JournalEntry entry = TlobInJournal();
        var trigger = Go("Trigger").AddComponent<TriggerBase>();
        trigger.TriggerName = string.Empty;
        var action = Go("Action", trigger.gameObject).AddComponent<GenericTriggerAction>();

        ComicPanelEventCollection panel = Panel(1);
        var music = Event<SwitchSoundtrack>(panel, 0);
        // Runs when page 1 is reached, not on a tap.
        music.ExecuteOnArrival = true;
        music.Clip = new AudioClip { name = "theme" };
        Event<ExecuteBaseTrigger>(panel, 0).Trigger = trigger;
        Event<TutorialEvent>(panel, 0).TutorialId = "Welcome";
        Event<UnlockJournalEntryEvent>(panel, 0).JournalEntryId = "Tlob";
        P31Prefs.setInt("UseLanguage", 1);
        Wake();
        Engine.Run(0.6f);

        // Arrival switches the music, but the index-0 trigger has not run yet.
        TapOn(comic, 1);
        Assert.Same(music.Clip, SoundManager.Instance.GetManager("MUSIC").ActiveSource.clip);
        Assert.False(action.HasBeenExecuted);

        // The first tap on page 1 runs the remaining index-0 events: the trigger's action, the
        // tutorial in German and the unlocking of the journal entry.
        Tap();
        Assert.True(action.HasBeenExecuted);
        Assert.True(tutorial.Displaying);
        Assert.Equal(page.TutorialTextGerman, tutorial.Label.text);
        Assert.False(entry.locked);
        Assert.Empty(comic.EventCollection);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void MissingSubBubbleOfTheLanguageIsSkipped()
    {
        // Saved language 4, logged as FR, has no sub-bubble here.
        P31Prefs.setInt("UseLanguage", 4);
        Level<LevelScript>();
        ComicInputHandler comic = Reader(2);
        ComicPanelEventCollection panel = Panel(0);
        LanguageSpeechBubbleEvent bubble = Bubble(panel, 0, "Hello", "Hallo");
        Wake();
        Engine.Run(0.6f);

        // The bubble finishes at once with both sub-bubbles hidden, and the panel has nothing
        // left.
        Tap();
        Assert.True(bubble.Finished);
        Assert.False(bubble.BubbleEnglish.gameObject.activeSelf);
        Assert.False(bubble.BubbleGerman.gameObject.activeSelf);
        Assert.Empty(comic.EventCollection);
        Assert.Contains("Missing speechbubble for language: FR", Engine.Logs);
    }

    [Fact]
    public void PanelEventsRunByTapIndexAndAnUnfinishedBlockingOneHoldsTheIndex()
    {
        Level<LevelScript>();
        ComicInputHandler comic = Reader(2);
        ComicPanelEventCollection panel = Panel(0);
        SetUIButtonState onArrival = ButtonEvent(panel, 0);
        // Runs on arrival at page 0, so the button is off before any tap.
        onArrival.ExecuteOnArrival = true;
        LanguageSpeechBubbleEvent bubble = Bubble(panel, 0, "A line long enough to be typed for a while");
        UIButton second = ButtonEvent(panel, 1).Button;
        var loose = Event<CustomCodeEvent>(panel, 1);
        // Non-blocking, so the panel moves on although the test expects this event started and not
        // finished.
        loose.Blocks = false;
        loose.MethodName = "NobodyAnswersThis";
        Wake();
        Engine.Run(0.6f);
        Assert.False(onArrival.Button.isEnabled);

        // Starts the long bubble, and a tap 0.3 s later finishes its typing; that tap does not
        // reach index 1, so the second button is still on.
        Tap();
        Engine.Run(0.3f);
        Tap();
        Engine.Run(0.1f);
        Assert.True(bubble.Finished);
        Assert.True(second.isEnabled);

        // Index 1 turns the button off and starts the custom code; the list is then empty and the
        // comic moves to page 1.
        Tap();
        Assert.False(second.isEnabled);
        Assert.True(loose.Started);
        Assert.False(loose.Finished);
        Assert.Empty(comic.EventCollection);
        TapOn(comic, 1);
    }

    [Fact]
    public void MovementLocksCountAndNeverGoBelowZero()
    {
        Level<LevelScript>();
        ComicInputHandler comic = Reader(2);
        ComicPanelEventCollection panel = Panel(0);
        // Two lock events on the same tap, so COMIC_MOVEMENT is counted twice.
        for (int i = 0; i < 2; i++)
        {
            var lockEvent = Event<LockEvent>(panel, 0);
            lockEvent.Lock = true;
            lockEvent.LockType = ComicInputHandler.LockType.COMIC_MOVEMENT;
        }
        Wake();
        Engine.Run(0.6f);

        // The first tap runs both locks; one unlock leaves one lock, so TapOn stays on page 0.
        Tap();
        Tap();
        comic.Unlock(ComicInputHandler.LockType.COMIC_MOVEMENT);
        TapOn(comic, 0);

        // Locking ALL also counts as ADVENTURE being locked.
        comic.Lock(ComicInputHandler.LockType.ALL);
        Assert.True(comic.IsLocked(ComicInputHandler.LockType.ADVENTURE));
        comic.Unlock(ComicInputHandler.LockType.ALL);
        // After ALL is released, two more COMIC_MOVEMENT unlocks leave the count at zero rather
        // than below, so the comic moves and a single new lock locks it again.
        comic.Unlock(ComicInputHandler.LockType.COMIC_MOVEMENT);
        comic.Unlock(ComicInputHandler.LockType.COMIC_MOVEMENT);
        TapOn(comic, 1);
        comic.Lock(ComicInputHandler.LockType.COMIC_MOVEMENT);
        Assert.True(comic.IsLocked(ComicInputHandler.LockType.COMIC_MOVEMENT));
    }

    [Fact]
    public void ChallengeFinishScreenIsPlacedUnderTheCameraAndThenCallsBack()
    {
        Pages(1);
        var screen = Go("Finish", cam).AddComponent<ChallengeFinishedScreen>();
        Wake();
        bool done = false;

        // With 2 as the first argument, the screen is expected at local y 4 under the camera, and
        // the callback has run by the time the call returns.
        cam.GetComponent<ComicCamera>().EnterChallengeFinish(2f, () => done = true);
        Assert.Equal(4f, screen.transform.localPosition.y);
        Assert.True(done);
    }

    // ---------------------------------------------------------------- J8 comic choices

    [Fact]
    public void ComicChoiceGivesTraitAndSkillThenTheLearnedSkillPanelLetsTheComicGoOn()
    {
        PlayerCharacter tal = Party();
        SceneScript_C1_P2Updated level = P2Level();
        ComicInputHandler comic = Reader(3);
        ComicPanelEventCollection panel = Panel(1);
        var choices = Event<ComicEventChoices>(panel, 0);
        UIPanel question = Go("Question", choices.gameObject).AddComponent<UIPanel>();
        // Starts invisible; the choices event fades it in over about a second, halfway at 0.5 s.
        question.alpha = 0;
        level.Choices = Go("Choices", question.gameObject);
        GameObject traitsLock = Go("TraitsLock", choices.gameObject);
        choices.PanelsToFade = new List<UIPanel> { question };
        choices.Buttons = new List<ComicChoiceButton>
        {
            ChoiceButton(level.Choices, Trait.TraitType.Pascifist, level.gameObject, "Protect"),
            ChoiceButton(level.Choices, Trait.TraitType.Warrior, level.gameObject, "Attack"),
        };
        // The trait icon for the Warrior choice goes under traitsLock.
        choices.Buttons[1].TraitIconPlacement = traitsLock;
        Event<CustomCodeEvent>(panel, 1).MethodName = "DisplayLearnedSkillPanel";
        Wake();
        Engine.Run(0.6f);
        TapOn(comic, 1);

        // The first tap on page 1 starts the choices event and its fade.
        Tap();
        Engine.Run(0.5f);
        Assert.InRange(question.alpha, 0.3f, 0.7f);
        Engine.Run(0.6f);
        Assert.Equal(1f, question.alpha);
        // A tap while the question is up locks comic movement but still lets events through.
        Tap();
        Assert.True(comic.IsLocked(ComicInputHandler.LockType.COMIC_MOVEMENT_ALLOW_EVENTS));

        // Choosing Attack gives a Warrior point, one icon under traitsLock and HIT_WEAKSPOT. It
        // also hides the choices, fades the question out, releases the lock and shows the
        // skill-learn text.
        Engine.Tap(choices.Buttons[1].gameObject);
        Engine.Run(1.2f);
        Assert.Equal(1, tal.GetTraitPoints(Trait.TraitType.Warrior));
        Assert.Equal(1, traitsLock.transform.childCount);
        Assert.Contains("HIT_WEAKSPOT", tal.AdditionalAbilities);
        Assert.False(level.Choices.activeSelf);
        Assert.Equal(0f, question.alpha);
        Assert.False(comic.IsLocked(ComicInputHandler.LockType.COMIC_MOVEMENT_ALLOW_EVENTS));
        Assert.Equal(LocalizationData.GetData("SkillLearn_HitWeakspot"), InfoBox.Instance.Label.text);

        // Index 1 calls DisplayLearnedSkillPanel on the level script, which shows the sword panel
        // with its name from Skill_LightSword.
        Tap();
        Assert.True(level.LearnedSwordPanel.activeSelf);
        Assert.Equal(LocalizationData.GetIndexData("Skill_LightSword", 0), level.SwordShieldNameLabel.text);
        TapOn(comic, 2);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ChoiceButtonSwitchesItsObjectsAndGivesItsTraitOnlyToWhoCarriesIt()
    {
        PlayerCharacter tal = Party();
        Level<LevelScript>();
        ComicInputHandler comic = Reader(2);
        ComicPanelEventCollection panel = Panel(0);
        var choices = Event<ComicEventChoices>(panel, 0);
        choices.PanelsToFade = new List<UIPanel>();
        GameObject shown = Go("Shown", choices.gameObject);
        GameObject hidden = Go("Hidden", choices.gameObject);
        shown.SetActive(false);
        // No method, so only the button's own object lists and trait apply.
        ComicChoiceButton avoid = ChoiceButton(choices.gameObject, Trait.TraitType.Pascifist, null, null);
        avoid.ObjectsToActivate.Add(shown);
        avoid.ObjectsToDectivate.Add(hidden);
        avoid.gameObject.AddComponent<UIButton>();
        choices.Buttons = new List<ComicChoiceButton> { avoid };
        Wake();
        Engine.Run(0.6f);
        Tap();

        // The avoid button switches its objects and gives Pascifist to Taltaren, who carries it,
        // but nothing to Tlob, who carries none; it also finishes the choices event.
        Engine.Tap(avoid.gameObject);
        Assert.True(shown.activeSelf);
        Assert.False(hidden.activeSelf);
        Assert.Equal(1, tal.GetTraitPoints(Trait.TraitType.Pascifist));
        Assert.Empty(PlayerTeam.Instance.Tlob.Traits);
        Assert.True(choices.Finished);
        TapOn(comic, 1);
    }

    [Fact]
    public void AvoidingTheFirstFightLetsTlobAnswerOnTheNextTapBeforeTheComicGoesOn()
    {
        PlayerCharacter tal = Party();
        Go("Observer").AddComponent<ChallengeObserver>();
        var level = Level<SceneScript_C1_P1Updated>();
        GameObject g = level.gameObject;
        level.FightCollider = Go("Fight", g).AddComponent<BoxCollider>();
        level.AvoidCollider = Go("Avoid", g).AddComponent<BoxCollider>();
        level.AvoidImage = Go("AvoidImage", g);
        level.QuestionPanel = Go("Question", g).AddComponent<UIPanel>();
        level.QuestionPanel.alpha = 0;
        level.QuestionTraitsLock = Go("TraitsLock", g).transform;
        level.TraitsPrefab = TraitIcon();
        var bubbles = new SpeechBubbleEvent[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject b = Go("Bubble" + i, g);
            b.AddComponent<UIPanel>();
            bubbles[i] = b.AddComponent<SpeechBubbleEvent>();
            // Not part of a panel collection; the level script starts these bubbles.
            bubbles[i].PartOfCollection = false;
            bubbles[i].TextLabel = Go("Text", b).AddComponent<UILabel>();
        }
        level.TaltarenAvoidBubble = bubbles[0];
        level.TlobAvoidBubble = bubbles[1];
        var answer = Go("AvoidButton", level.QuestionPanel.gameObject).AddComponent<UIButtonMessage>();
        answer.target = g;
        // The answer button calls QuestionAvoid0 on the level script.
        answer.functionName = "QuestionAvoid0";
        ComicInputHandler comic = Reader(2);
        ComicPanelEventCollection panel = Panel(0);
        Event<CustomCodeEvent>(panel, 0).MethodName = "FadeInQuestion0";
        // The same tap that fades the question in also locks comic movement while still letting
        // events run.
        var wait = Event<LockEvent>(panel, 0);
        wait.Lock = true;
        wait.LockType = ComicInputHandler.LockType.COMIC_MOVEMENT_ALLOW_EVENTS;
        Wake();
        Engine.Run(0.6f);

        Tap();
        Engine.Run(1f);
        Assert.Equal(1f, level.QuestionPanel.alpha);
        // One more tap, then the answer: the avoid collider turns off, Taltaren's bubble starts
        // and one Pascifist point is given.
        Tap();
        Engine.Tap(answer.gameObject);
        Assert.False(level.AvoidCollider.enabled);
        Assert.True(bubbles[0].Started);
        Assert.Equal(1, tal.GetTraitPoints(Trait.TraitType.Pascifist));

        // Tlob's answer waits for a tap rather than for time; that tap also releases the lock, but
        // the comic stays on page 0 until the next tap.
        Engine.Run(1f);
        Assert.False(bubbles[1].Started);
        Tap();
        Assert.True(bubbles[1].Started);
        Assert.False(comic.IsLocked(ComicInputHandler.LockType.COMIC_MOVEMENT_ALLOW_EVENTS));
        Assert.Same(wp[0], comic.CurrentWaypoint);
        TapOn(comic, 1);
        Assert.Empty(Engine.Exceptions);
    }

    [Theory]
    [InlineData("QuestionFight")]
    [InlineData("QuestionAvoid")]
    public void AnsweringTheSecondQuestionClosesItAndShowsItsAnswerWhileTheFirstStaysAsItWas(string method)
    {
        Party();
        Go("Observer").AddComponent<ChallengeObserver>();
        var level = Level<SceneScript_C1_P1Updated>();
        GameObject g = level.gameObject;
        level.FightCollider = Go("Fight", g).AddComponent<BoxCollider>();
        level.FightCollider0 = Go("Fight0", g).AddComponent<BoxCollider>();
        level.AvoidCollider0 = Go("Avoid0", g).AddComponent<BoxCollider>();
        level.FightImage0 = Go("FightImage0", g);
        level.AvoidImage0 = Go("AvoidImage0", g);
        // Only the chosen answer's image gets a renderer, and it starts transparent.
        Renderer answerImage = (method == "QuestionFight" ? level.FightImage0 : level.AvoidImage0).AddComponent<Renderer>();
        answerImage.material.color = new Color(1, 1, 1, 0);
        level.QuestionPanel0 = Go("Question0", g).AddComponent<UIPanel>();
        level.QuestionPanel0.alpha = 0;
        level.QuestionTraitsLock = Go("TraitsLock", g).transform;
        level.TraitsPrefab = TraitIcon();
        GameObject b = Go("Bubble", g);
        b.AddComponent<UIPanel>();
        // One bubble serves as both of Taltaren's replies, so either answer has a bubble to start.
        level.TaltarenFightBubble = level.TaltarenAvoidBubble = b.AddComponent<SpeechBubbleEvent>();
        level.TaltarenFightBubble.PartOfCollection = false;
        level.TaltarenFightBubble.TextLabel = Go("Text", b).AddComponent<UILabel>();
        var answer = Go("AnswerButton", level.QuestionPanel0.gameObject).AddComponent<UIButtonMessage>();
        answer.target = g;
        answer.functionName = method;
        Reader(2);
        Event<CustomCodeEvent>(Panel(0), 0).MethodName = "FadeInQuestion";
        Wake();
        Engine.Run(0.6f);

        Tap();
        Engine.Run(1f);
        Assert.Equal(1f, level.QuestionPanel0.alpha);
        // Either answer disables both answer colliders of this question and leaves the other
        // question's fight collider on; over 1.2 s the question fades out and the answer image
        // fades in.
        Engine.Tap(answer.gameObject);
        Assert.False(level.FightCollider0.enabled);
        Assert.False(level.AvoidCollider0.enabled);
        Assert.True(level.FightCollider.enabled);
        Engine.Run(1.2f);
        Assert.Equal(0f, level.QuestionPanel0.alpha);
        Assert.Equal(1f, answerImage.material.color.a);
        Assert.Empty(Engine.Exceptions);
    }

    // ---------------------------------------------------------------- J9 the Episode-1 reader

    private SpeechBubbleScript SpeechBubble(SpeechBubbleCollection collection, int tapIndex, string text)
    {
        // Bubble as a child of the collection, with its tap index and full text; the reader types
        // the text out when the bubble is shown.
        GameObject go = Go("Bubble_" + tapIndex, collection.gameObject);
        go.AddComponent<UIPanel>();
        var bubble = go.AddComponent<SpeechBubbleScript>();
        bubble.TapIndex = tapIndex;
        bubble.TextLabel = Go("Text", go).AddComponent<UILabel>();
        bubble.TextLabel.text = text;
        return bubble;
    }

    [Fact]
    public void EpisodeOneReaderTurnsPagesByTapAndSwipeAndShowsBubblesOnArrival()
    {
        Level<LevelScript>();
        Dialog();
        GameObject comic = Pages(3);
        // This reader takes a Camera rather than a GameObject.
        var reader = Go("Comic Input Handler", comic).AddComponent<NewComicInputHandler>();
        reader.ComicCamera = cam.GetComponent<Camera>();
        reader.CurrentWaypoint = wp[0];
        GameObject holder = Go("CamHolder");
        holder.AddComponent<Rigidbody>();
        Go("PageSwipe").AddComponent<NewPageSwipe>().CamHolder = holder;
        var collection = Go("Bubbles").AddComponent<SpeechBubbleCollection>();
        collection.SpeechBubbles = new List<SpeechBubbleScript>();
        // Bubbles show on arrival at page 1.
        collection.SpeechBubbleWaypoint = wp[1];
        SpeechBubbleScript first = SpeechBubble(collection, 0, "Where are we, Tlob?");
        SpeechBubbleScript second = SpeechBubble(collection, 1, "No idea!");
        first.IsFirst = true;
        Wake();
        Engine.Run(0.2f);
        // There is nothing before page 0, so moving back fails.
        Assert.False(reader.MoveToPrevious());

        // The move to page 1 ends at y -6.5; 0.3 s later the bubble lock is on and the first
        // bubble is still typing.
        Tap();
        Assert.True(Engine.RunUntil(() => !reader.IsMoving, 3f));
        Assert.Same(wp[1], reader.CurrentWaypoint);
        Assert.Equal(-6.5f, cam.transform.position.y, 3);
        Engine.Run(0.3f);
        Assert.True(reader.SpeechBubbleLock);
        Assert.NotEqual("Where are we, Tlob?", first.TextLabel.text);

        // Finishes the first bubble's typing without starting the second; the next tap starts it.
        Tap();
        Engine.Run(0.1f);
        Assert.True(first.IsFinished);
        Assert.Equal("Where are we, Tlob?", first.TextLabel.text);
        Assert.False(second.Started);
        Tap();
        Assert.True(second.Started);
        Engine.Run(1f);
        Assert.True(second.IsFinished);
        Assert.Same(wp[1], reader.CurrentWaypoint);

        // With both bubbles done, a tap clears the lock and moves to page 2.
        Tap();
        Assert.False(reader.SpeechBubbleLock);
        Assert.True(Engine.RunUntil(() => !reader.IsMoving, 3f));
        Assert.Same(wp[2], reader.CurrentWaypoint);
        Assert.Equal(2, reader.Page);
        // On the last page, neither a tap nor MoveToNext goes any further.
        Tap();
        Engine.Run(0.5f);
        Assert.Same(wp[2], reader.CurrentWaypoint);
        Assert.False(reader.MoveToNext());
        Assert.Same(wp[2], reader.CurrentWaypoint);

        // Dragging 100 pixels down moves back to page 1.
        Swipe(300, 200);
        Assert.True(Engine.RunUntil(() => !reader.IsMoving, 3f));
        Assert.Same(wp[1], reader.CurrentWaypoint);
        Assert.Equal(1, reader.Page);
        Assert.Equal(-6.5f, cam.transform.position.y, 3);
        Assert.Empty(Engine.Exceptions);
    }

    // ---------------------------------------------------------------- J10 dialogs

    private static TriggerActionDisplayDialog.DialogEntry Line(string speaker, bool left, string text)
    {
        return new TriggerActionDisplayDialog.DialogEntry { SpeakerIcon = speaker, Left = left, Text = text };
    }

    [Fact]
    public void DialogChoiceCallsTheChosenMethodOnTheLevelScript()
    {
        Party();
        SceneScript_C1_P2Updated level = P2Level();
        Sound();
        DialogSystem dialog = Dialog();
        GameObject m = Go("ChoiceMenu");
        var menu = m.AddComponent<DialogChoiceMenu>();
        menu.Panel = m.AddComponent<UIPanel>();
        menu.TextLabel = Go("Text", m).AddComponent<UILabel>();
        menu.ChoiceOneLabel = Go("One", m).AddComponent<UILabel>();
        menu.ChoiceTwoLabel = Go("Two", m).AddComponent<UILabel>();
        var leave = Go("LeaveButton", m).AddComponent<UIButtonMessage>();
        leave.target = m;
        leave.functionName = "PickedTwo";
        Wake();
        Engine.Run(0.2f);

        // The second line starts with # and splits at underscores into a question, two labels and
        // a name for each choice; the test expects "Leave it" as the second label and that pick to
        // switch on PanelLeftPressure.
        dialog.StartDialogTree(new List<TriggerActionDisplayDialog.DialogEntry>
        {
            Line(DialogIcons.TLOB_SAD, true, "The pressure in these pipes is far too high!"),
            Line(null, false, "#Release the pressure?_Turn the valve_Leave it_ReleaseValveTurned_ReleaseValveLeft"),
            Line(DialogIcons.TALTAREN_SMUG, false, "Fine, let's move on."),
        });
        Assert.True(dialog.IsShown);
        // A left line shows the left speaker's icon and marker.
        Assert.Equal(DialogIcons.TLOB_SAD, dialog.TalkerLeft.spriteName);
        Assert.True(dialog.SpeechMarkerLeft.enabled);
        Engine.Run(0.2f);
        // After 0.2 s, Space completes the typed line, which then equals FixString of the raw
        // text.
        Engine.PressKey(KeyCode.Space);
        Assert.Equal(DialogSystem.FixString("The pressure in these pipes is far too high!"), dialog.TextLabel.text);

        // The next Space opens the choice menu and hides the dialog text.
        Engine.PressKey(KeyCode.Space);
        Assert.Equal(1f, menu.Panel.alpha);
        Assert.Equal("Leave it", menu.ChoiceTwoLabel.text);
        Assert.False(dialog.TextLabel.enabled);

        // Picking the second choice hides the menu and resumes with the right-side line.
        Engine.Tap(leave.gameObject);
        Assert.True(level.PanelLeftPressure.activeSelf);
        Assert.Equal(0f, menu.Panel.alpha);
        Assert.True(dialog.TextLabel.enabled);
        Assert.Equal(DialogIcons.TALTAREN_SMUG, dialog.TalkerRight.spriteName);
        Engine.Run(1f);
        // After the last line, a tap closes the dialog.
        Tap();
        Assert.False(dialog.IsShown);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void DialogLinesWrapAndAKeyLockedTreePlaysOnceThenItsBackup()
    {
        // FixString wraps to lines of at most 41 characters, more than two lines here, and keeps
        // every word: joined back with spaces, the lines give the text with its newline turned
        // into a space.
        string text = "I think we need to find a key for\nthat keypad, Taltaren, before the slimes come back";
        string[] lines = DialogSystem.FixString(text).Split('\n');
        Assert.True(lines.Length > 2);
        Assert.All(lines, l => Assert.InRange(l.Length, 0, 41));
        Assert.Equal(text.Replace('\n', ' '), string.Join(" ", lines.Select(l => l.Trim())));
        // A 44-character word is longer than a line and gets a line of its own. The wrap runs on a
        // task with a 2-second limit, so a wrap that never finishes fails the test instead of
        // hanging; the expected result ends with a space.
        string shout = "A" + new string('r', 40) + "hh!";
        var wrapped = System.Threading.Tasks.Task.Run(() => DialogSystem.FixString("Taltaren shouts " + shout + " and charges"));
        Assert.True(wrapped.Wait(2000));
        Assert.Equal("Taltaren shouts \n" + shout + "\nand charges ", wrapped.Result);

        Level<LevelScript>();
        Pages(1);
        DialogSystem dialog = Dialog();
        Wake();
        Engine.Run(0.2f);
        int finished = 0;
        // Plays the locked-door tree through with up to 40 Space presses; the callback runs once,
        // and the tree is then marked locked.
        dialog.StartDialogTree("Door01Locked", () => finished++);
        for (int i = 0; i < 40 && dialog.IsShown; i++)
            Engine.PressKey(KeyCode.Space);
        Assert.Equal(1, finished);
        Assert.True(dialog.IsDialogLocked("Door01Locked"));

        // Started again, the locked tree plays its backup, with Tlob sad on the left and the key
        // line.
        dialog.StartDialogTree("Door01Locked");
        Assert.True(dialog.IsShown);
        Engine.Run(0.2f);
        Engine.PressKey(KeyCode.Space);
        Assert.Equal(DialogSystem.FixString("Taltaren, we need to find the key"), dialog.TextLabel.text);
        Assert.Equal(DialogIcons.TLOB_SAD, dialog.TalkerLeft.spriteName);
        Assert.Empty(Engine.Exceptions);
    }
}
