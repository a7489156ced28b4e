/*
 * Builds the chapter selection scene in code. It creates the cameras, an NGUI UI root, the menu
 * handler and its completed-chapter labels, four chapter books, the season pass book, the store
 * objects and the older button menu. Every root object is created inactive and recorded in built.
 * Activate turns them all on at the end, so the scripts' Awake and Start run only after their
 * fields are filled in. Label, Panel and Button put their objects under the UI root unless another
 * parent is given.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene "mgIpadPlayable_ChapterSelection" as the editor would hold it: the objects and the fields
/// the chapter selection's scripts look up. Art is blank.
/// </summary>
public static class ChapterSelectionScene
{
    /// <summary>
    /// Name of the scene whose objects this builder recreates.
    /// </summary>
    public const string Name = "mgIpadPlayable_ChapterSelection";

    /// <summary>
    /// Default parent for UI elements; set in Build before any Label, Panel or Button call relies
    /// on it.
    /// </summary>
    static Transform ui;
    /// <summary>
    /// Menu built by BuildMenu; its GameObject is the click target of most menu buttons.
    /// </summary>
    static ChapterSelectionMenu menu;

    public static void Build()
    {
        // A null parent makes an inactive root, so components added here do not wake until
        // Activate.
        GameObject mainCamera = Make("Main Camera", null);
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();
        mainCamera.transform.position = new Vector3(0, 0, -10);

        GameObject uiRoot = Make("UI Root", null);
        // Places the UI far along x, away from the world-space books near the origin that the main
        // camera sees.
        uiRoot.transform.position = new Vector3(1000, 0, 0);
        uiRoot.AddComponent<UIPanel>();
        ui = uiRoot.transform;
        Camera uiCamera = Make("UI Camera", ui).AddComponent<Camera>();
        uiCamera.orthographic = true;
        // An orthographic size of 400 shows 800 units of height, which covers the UI positions
        // from -350 to 350.
        uiCamera.orthographicSize = 400;
        // Depth 1 draws this camera after lower-depth cameras, so the UI appears over the books.
        uiCamera.depth = 1;
        uiCamera.transform.localPosition = new Vector3(0, 0, -10);

        GameObject handlerObject = Make("ChapterSelectionMenuHandler", null);
        var handler = handlerObject.AddComponent<ChapterSelectionMenuHandler>();
        // Handler fields are filled in while it is inactive, so they are present when its Awake
        // and Start run.
        handler.LoadingLabel = Label("Loading Label", 0, -350, "");
        handler.CompletedClear = Make("Completed Clear", ui);
        // Starts hidden; the two labels below are its children and show or hide with it.
        handler.CompletedClear.SetActive(false);
        handler.CompletedClearPre = Label("Completed Clear Pre", 0, 50, "You have completed this chapter!", handler.CompletedClear.transform).gameObject;
        handler.CompletedClearPost = Label("Completed Clear Post", 0, -50, "More chapters are coming soon.", handler.CompletedClear.transform).gameObject;

        // The four chapter flags in order; index i belongs to book i + 1.
        var chapters = new[] { ChapterSelectionMenuHandler.Chapters.ONE, ChapterSelectionMenuHandler.Chapters.TWO, ChapterSelectionMenuHandler.Chapters.THREE, ChapterSelectionMenuHandler.Chapters.FOUR };
        for (int i = 0; i < chapters.Length; i++)
        {
            GameObject bookObject = Make("Chapter " + (i + 1) + " Book", null);
            // Books sit 3 units apart: x = -4.5, -1.5, 1.5 and 4.5 for i = 0 to 3.
            bookObject.transform.position = new Vector3(-4.5f + 3 * i, 1, 10);
            bookObject.AddComponent<BoxCollider>();
            // Only the first book gets the ChapterBookPartOne subtype, which also receives the
            // completed label and stage below.
            ChapterBook book = i == 0 ? bookObject.AddComponent<ChapterBookPartOne>() : bookObject.AddComponent<ChapterBook>();
            book.Chapter = chapters[i];
            // Registers one clip under exactly this name, double space included.
            book.Animation = Animation(bookObject, "Lock and  Cover Comes off.");
            book.Renderer = bookObject.AddComponent<Renderer>();
            book.CoverRenderer = Make("Cover", bookObject.transform);
            book.CoverRenderer.AddComponent<Renderer>();
            book.SoundToPlay = new AudioClip { name = "Book" };
            Make("Unlock Particles", bookObject.transform).AddComponent<ParticleSystem>();
            if (i == 0)
            {
                book.CompletedLabel = Label("Chapter 1 Completed", -300, 100, "Completed");
                // Stage 4 is the saved "STAGE_ONE" value that the handler calls completed. It is
                // one past the last index of ChapterOneScenes, so GetScene returns empty for it.
                book.CompletedAtStage = 4;
            }
        }

        GameObject passObject = Make("Season Pass Book", null);
        passObject.transform.position = new Vector3(0, -2.5f, 10);
        passObject.AddComponent<BoxCollider>();
        var pass = passObject.AddComponent<SeasonPassBook>();
        pass.Animation = Animation(passObject, "Unlock", "Lock Falls Off");
        pass.SeasonPassRenderer = passObject.AddComponent<Renderer>();
        // Store label at y -250, above the bottom button row at -350.
        pass.LoadingLabel = Label("Season Pass Loading", 0, -250, "Connecting to the store...");
        Make("Season Pass Particles", passObject.transform).AddComponent<ParticleSystem>();

        // Both store components share one root, so they become active in the same Activate call.
        GameObject store = Make("AndroidAIOPSetup", null);
        store.AddComponent<IAP.PurchaseListener>();
        store.AddComponent<AndroidAIOPSetup>();

        Make("PlayerInventory", null).AddComponent<PlayerInventory>();

        // Must come after ui is set, because the menu's panels and labels default to the UI root.
        BuildMenu();

        // The clear button gets a null function name, and ClearSaveButton is added after Button
        // returns.
        GameObject clear = Button("Clear Save Button", 350, -350, "Clear", null);
        clear.AddComponent<ClearSaveButton>().ClearedSaveObject = Label("Save Cleared", 350, -300, "Save cleared").gameObject;
        // The confirmation label starts inactive under the UI root.
        clear.GetComponent<ClearSaveButton>().ClearedSaveObject.SetActive(false);

        GameObject push = Button("Push Notifications Button", -350, -350, null, null);
        // The toggle's value is set before activation, so it starts checked when
        // PushNotificationsButton wakes.
        push.AddComponent<UIToggle>().value = true;
        push.AddComponent<PushNotificationsButton>();
        Button("More Games Button", -200, -350, null, null).AddComponent<MoreGamesButton>();
        Button("Synchronize Button", 200, -350, null, null).AddComponent<SynchronizeButton>();

        // Must come last, so every root and field is complete before any script wakes.
        Activate();
    }

    // the older button menu: chapter and side-quest buttons, the side-quest panels and the clear-save question
    static void BuildMenu()
    {
        // The menu is a root too, so it stays inactive while its fields are assigned below.
        menu = Make("ChapterSelectionMenu", null).AddComponent<ChapterSelectionMenu>();
        menu.Label = Label("Menu Label", 0, 350, "Select a chapter");
        menu.IconTextures = new List<UITexture>();
        // Panels are placed by their offset from the UI root; ±1000 puts the side-quest,
        // description and clear-save panels well to the sides.
        menu.ChapterSelectionPanel = Panel("Chapter Selection Panel", 300, 0);
        menu.SideQuestPanel = Panel("Side Quest Panel", 1000, 0);
        menu.SideQuestDescriptionPanel = Panel("Side Quest Description Panel", -1000, 0);
        menu.SideQuestDescriptionLabel = Label("Side Quest Description", 0, 0, "", menu.SideQuestDescriptionPanel.transform);
        menu.ClearSavePanel = Panel("Clear Save Panel", 1000, 0);
        menu.RewardPanel = Panel("Reward Panel", 0, -150);
        // Sends ClearSaveInitial to the menu; the Yes and No buttons below live inside the
        // clear-save panel.
        menu.ClearSaveButton = Button("Clear Save Question Button", 0, -320, "ClearSaveInitial", menu.gameObject);
        menu.PlaySideQuestButton = Button("Play Side Quest Button", 0, -250, "PlaySideQuest", menu.gameObject, menu.SideQuestPanel.transform);
        Button("Side Quests Button", 0, -200, "SideQuests", menu.gameObject, menu.ChapterSelectionPanel.transform);
        Button("Side Quests Back Button", 0, -300, "SideQuestsBack", menu.gameObject, menu.SideQuestPanel.transform);
        Button("Clear Save Yes", -100, 0, "ClearSaveYes", menu.gameObject, menu.ClearSavePanel.transform);
        Button("Clear Save No", 100, 0, "ClearSaveNo", menu.gameObject, menu.ClearSavePanel.transform);
        menu.RewardButtons = new List<GameObject>();
        // Three reward buttons at x = -100, 0 and 100 inside the reward panel.
        for (int i = 0; i < 3; i++)
        {
            menu.RewardButtons.Add(Button("Reward Button " + (i + 1), -100 + 100 * i, 0, "SelectReward", menu.gameObject, menu.RewardPanel.transform));
        }

        // This button both sends LoadChapter to the menu and carries its ChapterSelectionButton
        // data.
        GameObject chapterButton = Button("Chapter 1 Button", 0, 100, "LoadChapter", menu.gameObject, menu.ChapterSelectionPanel.transform);
        var chapter = chapterButton.AddComponent<ChapterSelectionButton>();
        chapter.Id = 1;
        // Same scene as ChapterOneScenes[0] in the handler.
        chapter.LevelName = "Chapter1Part1";
        chapter.Texture = chapterButton.AddComponent<UITexture>();
        chapter.NormalTexture = new Texture { name = "Chapter 1" };
        chapter.CompletedIcon = new Texture { name = "Chapter 1 Completed" };
        // Empty requirement lists: no completed chapter or side quest is needed first.
        chapter.RequiresLevelsCompleted = new List<ChapterSelectionButton>();
        chapter.RequiresSidequestsCompleted = new List<SideQuestSelectionButton>();
        // Its texture becomes the only entry in the menu's IconTextures.
        menu.IconTextures.Add(chapter.Texture);

        // Same local position as the chapter button, but placed in the side-quest panel.
        GameObject questButton = Button("Side Quest 1 Button", 0, 100, "SelectSideQuest", menu.gameObject, menu.SideQuestPanel.transform);
        var quest = questButton.AddComponent<SideQuestSelectionButton>();
        quest.Id = 1;
        quest.LevelName = "SideQuest10Challenges";
        quest.Description = "Ten fights in a row. How long can you last?";
        quest.Texture = questButton.AddComponent<UITexture>();
        quest.RequiresLevelsCompleted = new List<ChapterSelectionButton>();
        quest.RequiresSidequestsCompleted = new List<SideQuestSelectionButton>();
        // One reward per objective, matching the three CompletedObjectives that
        // CompletedSideQuestData saves.
        quest.RewardDescription1 = Reward("Win all ten fights.", "A healing potion", "Healing Potion");
        quest.RewardDescription2 = Reward("Use fewer than two items.", "A revive potion", "Revive Potion");
        quest.RewardDescription3 = Reward("Use no items.", "A spirit potion", "Spirit Potion");
        // Three star sprites at x = -40, 0 and 40, y 140, in the side-quest panel.
        quest.Star = new UISprite[3];
        for (int i = 0; i < 3; i++)
        {
            quest.Star[i] = Sprite("Side Quest 1 Star " + (i + 1), -40 + 40 * i, 140, "star", menu.SideQuestPanel.transform);
        }
    }

    /// <summary>
    /// Each reward grants a count of 1 of the single named item.
    /// </summary>
    static SideQuestSelectionButton.SideQuestRewardDescription Reward(string description, string reward, string item)
    {
        return new SideQuestSelectionButton.SideQuestRewardDescription
        {
            Description = description,
            RewardDescription = reward,
            RewardNames = new List<string> { item },
            RewardCounts = new List<int> { 1 }
        };
    }

    // the scene is built inactive; it wakes as a loaded scene does
    static void Activate()
    {
        // Only roots are in built; their children follow the root's active state.
        foreach (GameObject root in built)
        {
            root.SetActive(true);
        }
        // Cleared so that a later Build activates only the objects it created.
        built.Clear();
    }

    static readonly List<GameObject> built = new List<GameObject>();

    static GameObject Make(string name, Transform parent)
    {
        var go = new GameObject(name);
        if (parent == null)
        {
            // Roots start inactive and are recorded for Activate. Children are not recorded,
            // because they wake with their root.
            go.SetActive(false);
            built.Add(go);
        }
        else
        {
            go.transform.parent = parent;
        }
        return go;
    }

    static Animation Animation(GameObject go, params string[] clips)
    {
        var animation = go.AddComponent<Animation>();
        // Not played on enable, so clips run only when a script plays them by name.
        animation.playAutomatically = false;
        foreach (string clip in clips)
        {
            // Each clip lasts one second and is registered under its own name.
            animation.AddClip(new AnimationClip { name = clip, length = 1f }, clip);
        }
        return animation;
    }

    static GameObject Panel(string name, float x, float y)
    {
        GameObject panel = Make(name, ui);
        panel.transform.localPosition = new Vector3(x, y, 0);
        return panel;
    }

    static UILabel Label(string name, float x, float y, string text, Transform parent = null)
    {
        // Here a null parent means the UI root, unlike Make, where null makes an inactive root.
        GameObject go = Make(name, parent ?? ui);
        go.transform.localPosition = new Vector3(x, y, 0);
        var label = go.AddComponent<UILabel>();
        label.text = text;
        return label;
    }

    static UISprite Sprite(string name, float x, float y, string sprite, Transform parent)
    {
        GameObject go = Make(name, parent);
        go.transform.localPosition = new Vector3(x, y, 0);
        var s = go.AddComponent<UISprite>();
        s.spriteName = sprite;
        return s;
    }

    // an NGUI button: a sprite with a collider; functionName is sent to target on a click (none: handled by its own scripts)
    static GameObject Button(string name, float x, float y, string functionName, GameObject target, Transform parent = null)
    {
        // The sprite name equals the object name, so each button's art is found by its own name.
        GameObject go = Sprite(name, x, y, name, parent ?? ui).gameObject;
        // An 80 by 40 collider gives NGUI the button's click area.
        go.AddComponent<BoxCollider>().size = new Vector3(80, 40, 1);
        if (functionName != null)
        {
            var message = go.AddComponent<UIButtonMessage>();
            message.target = target;
            message.functionName = functionName;
        }
        return go;
    }
}
