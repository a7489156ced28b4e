/*
 * Drives the chapter-selection scene through a simulated engine, driven by taps on named objects.
 * Each test seeds saved preferences, registers and loads the scene, and runs it for half a second.
 * It then taps objects by name and checks book states, recorded level requests, captured logs and
 * stored preferences. The helpers read the Engine's shared static state, so tests that start the
 * scene twice call Engine.Reset and seed the preferences again before the second start. A
 * successful purchase is simulated by calling the billing manager's success callback directly.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// J1-J6: the chapter-selection screen as the example starts it, driven by taps.
public class StartTests : GameTest
{
    /// <summary>
    /// One identifier serves both to match the logged purchase request and to fire the success
    /// callback, so the two must agree.
    /// </summary>
    const string SeasonPass = "com.melvifen.lightapprentice.inapp.001";

    /// <summary>
    /// Registering before loading lets LoadLevel find the scene builder; the half-second run lets
    /// start-up code read the seeded preferences before any assertion.
    /// </summary>
    static void StartGame()
    {
        Engine.RegisterScene(ChapterSelectionScene.Name, ChapterSelectionScene.Build);
        Application.LoadLevel(ChapterSelectionScene.Name);
        Engine.Run(0.5f);
    }

    static void Click(string name)
    {
        Engine.Tap(GameObject.Find(name));
    }

    static ChapterBook Book(int chapter)
    {
        return GameObject.Find("Chapter " + chapter + " Book").GetComponent<ChapterBook>();
    }

    /// <summary>
    /// Substring match over every captured line, so "purchaseProduct" alone matches any purchase
    /// call, as the billing-not-ready test relies on.
    /// </summary>
    static bool Logged(string text)
    {
        return Engine.Logs.Any(l => l.Contains(text));
    }

    [Fact]
    public void TheScreenShowsTheSavedChapters()
    {
        // Chapters are combined as flags, so ONE|TWO unlocks books 1 and 2 while book 3 stays
        // locked; stage 4 with one level completed is expected to mark chapter 1 as completed.
        P31Prefs.setInt("UnlockedChapters", (int)(ChapterSelectionMenuHandler.Chapters.ONE | ChapterSelectionMenuHandler.Chapters.TWO));
        P31Prefs.setInt("STAGE_ONE", 4);
        P31Prefs.setInt("LevelsCompleted", 1);

        StartGame();

        Assert.True(Book(1).Unlocked);
        Assert.True(Book(2).Unlocked);
        Assert.False(Book(3).Unlocked);
        Assert.NotNull(GameObject.Find("Chapter 1 Completed"));
        var button = GameObject.Find("Chapter 1 Button").GetComponent<ChapterSelectionButton>();
        Assert.Same(button.CompletedIcon, button.Texture.mainTexture);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AFirstStartUnlocksOnlyChapterOneAndSavesIt()
    {
        StartGame();

        Assert.True(Book(1).Unlocked);
        Assert.False(Book(2).Unlocked);
        // A fresh start with no saved mask writes 1 back, covering chapter one alone.
        Assert.Equal(1, P31Prefs.getInt("UnlockedChapters"));
        Assert.Null(GameObject.Find("Chapter 1 Completed"));
    }

    [Fact]
    public void ABookLoadsItsChapterAtTheSavedStage()
    {
        P31Prefs.setInt("STAGE_ONE", 2);
        StartGame();

        Click("Chapter 1 Book");

        // The recorded requests include the initial scene load, so the tap's load is second, named
        // from chapter and saved stage: STAGE_ONE 2 gives "Chapter1Part2".
        Assert.Equal(new[] { ChapterSelectionScene.Name, "Chapter1Part2" }, Engine.LevelRequests);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ALockedOrCompletedBookLoadsNothing()
    {
        P31Prefs.setInt("STAGE_ONE", 4);
        StartGame();

        Click("Chapter 3 Book");
        // Single means only the initial scene load; the locked book sends a content request
        // instead of loading.
        Assert.Single(Engine.LevelRequests);
        Assert.True(Logged("Upsight: sendContentRequest email_form"));

        Click("Chapter 1 Book");
        Assert.Single(Engine.LevelRequests);
        // A completed book shows the pre-clear panel but not the post-clear one.
        Assert.NotNull(GameObject.Find("Completed Clear Pre"));
        Assert.Null(GameObject.Find("Completed Clear Post"));
    }

    [Fact]
    public void TheOlderMenuLoadsOnlyALevelThatCanBePlayed()
    {
        StartGame();
        Click("Chapter 1 Button");
        Assert.Equal("Chapter1Part1", Engine.LevelRequests.Last());

        // Reset clears the recorded requests, so the later Single counts only the second start.
        Engine.Reset();
        Engine.EchoLog = false;
        LevelScript.SetLevelCompleted(1);
        StartGame();
        Click("Chapter 1 Button");
        Assert.Single(Engine.LevelRequests);
    }

    [Fact]
    public void AnUnpaidSeasonPassLeavesChapterFourLocked()
    {
        StartGame();

        Click("Season Pass Book");
        // Three seconds let the purchase flow run; with no success callback nothing may unlock or
        // be saved.
        Engine.Run(3f);

        Assert.True(Logged("purchaseProduct " + SeasonPass));
        Assert.False(Book(4).Unlocked);
        Assert.False(P31Prefs.getBool("HasPurchasedSeasonPass"));
        Assert.Equal(1, P31Prefs.getInt("UnlockedChapters"));
    }

    [Fact]
    public void APaidSeasonPassUnlocksEveryChapterAndIsSaved()
    {
        StartGame();
        Click("Season Pass Book");

        GoogleIABManager.purchaseSucceeded(SeasonPass);
        Engine.Run(3f);

        Assert.All(Enumerable.Range(1, 4), c => Assert.True(Book(c).Unlocked));
        Assert.True(P31Prefs.getBool("HasPurchasedSeasonPass"));
        Assert.Equal((int)ChapterSelectionMenuHandler.Chapters.ALL, P31Prefs.getInt("UnlockedChapters"));

        // The saved state is seeded by hand after Reset so the second start proves the unlock
        // survives a restart.
        Engine.Reset();
        Engine.EchoLog = false;
        P31Prefs.setInt("UnlockedChapters", (int)ChapterSelectionMenuHandler.Chapters.ALL);
        P31Prefs.setBool("HasPurchasedSeasonPass", true);
        StartGame();
        Assert.True(Book(4).Unlocked);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheSeasonPassCannotBeBoughtBeforeBillingIsReady()
    {
        StartGame();
        // Billing is turned off after start-up, and one Step lets the book grey itself before the
        // tap, which then sends no purchase.
        IAP.PurchaseListener.BillingSupported = false;
        Engine.Step();

        Click("Season Pass Book");

        Assert.False(Logged("purchaseProduct"));
        Assert.Equal(Color.grey, GameObject.Find("Season Pass Book").GetComponent<SeasonPassBook>().SeasonPassRenderer.sharedMaterial.color);
    }

    [Fact]
    public void ClearingTheSaveKeepsChaptersPurchaseAndLanguage()
    {
        P31Prefs.setInt("UnlockedChapters", 15);
        P31Prefs.setBool("HasPurchasedSeasonPass", true);
        P31Prefs.setInt("UseLanguage", 2);
        P31Prefs.setInt("STAGE_ONE", 3);
        StartGame();

        // The clear keeps the unlock mask, purchase flag and language, drops progress keys such as
        // STAGE_ONE, and reloads the selection scene.
        Click("Clear Save Button");

        Assert.Equal(15, P31Prefs.getInt("UnlockedChapters"));
        Assert.True(P31Prefs.getBool("HasPurchasedSeasonPass"));
        Assert.Equal(2, P31Prefs.getInt("UseLanguage"));
        Assert.False(P31Prefs.hasKey("STAGE_ONE"));
        Assert.Equal(ChapterSelectionScene.Name, Engine.LevelRequests.Last());
    }

    [Fact]
    public void TheMenuAsksBeforeClearingEverything()
    {
        P31Prefs.setInt("STAGE_ONE", 3);
        StartGame();

        Click("Clear Save Question Button");
        Engine.Run(1.5f);
        // After the 1.5-second slide the panel should sit at x = 300, compared to one decimal
        // place.
        Assert.Equal(300, GameObject.Find("Clear Save Panel").transform.localPosition.x, 1);

        Click("Clear Save No");
        Assert.True(P31Prefs.hasKey("STAGE_ONE"));

        Click("Clear Save Question Button");
        Click("Clear Save Yes");
        Assert.False(P31Prefs.hasKey("STAGE_ONE"));
    }

    [Fact]
    public void ASideQuestIsChosenAndPlayed()
    {
        StartGame();

        Click("Side Quests Button");
        Engine.Run(1.5f);
        Click("Side Quest 1 Button");
        Engine.Run(1f);

        var quest = GameObject.Find("Side Quest 1 Button").GetComponent<SideQuestSelectionButton>();
        Assert.Equal(quest.Description, GameObject.Find("Side Quest Description").GetComponent<UILabel>().text);
        Click("Play Side Quest Button");
        Assert.Equal("SideQuest10Challenges", Engine.LevelRequests.Last());
    }

    [Fact]
    public void ASideQuestResultShowsItsStarsAndGivesItsRewards()
    {
        // The expected stars (white, grey, white) and objectives (true, false, true) follow the
        // last three entries of this array.
        PlayerPrefsX.SetIntArray("SideQuestCompleted", new[] { 1, 1, 0, 1 });
        LevelScript.SetSideQuestCompleted(1);
        StartGame();
        Engine.Run(4f);

        var quest = GameObject.Find("Side Quest 1 Button").GetComponent<SideQuestSelectionButton>();
        Assert.Equal(new[] { Color.white, Color.grey, Color.white }, quest.Star.Select(s => s.color));
        Assert.Equal(new[] { "HealingPotion_1", "SpiritPotion_1" }, PlayerPrefsX.GetStringArray("PlayerInventory"));
        // The stored result is consumed on start: its key is removed once the rewards go to the
        // inventory.
        Assert.False(P31Prefs.hasKey("SideQuestCompleted"));
        Assert.Equal(new[] { true, false, true }, CompletedSideQuestData.GetDataById(1).CompletedObjectives);

        Click("Reward Button 1");
        Assert.Contains("Objective Completed!", GameObject.Find("Side Quest Description").GetComponent<UILabel>().text);
        Click("Reward Button 2");
        Assert.DoesNotContain("Objective Completed!", GameObject.Find("Side Quest Description").GetComponent<UILabel>().text);

        Click("Play Side Quest Button");
        // With a finished quest shown, Play adds no request beyond the initial scene load.
        Assert.Single(Engine.LevelRequests);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PushToggleMoreGamesAndSynchronize()
    {
        StartGame();

        // Push starts registered, so the first tap deregisters and the second registers again.
        Click("Push Notifications Button");
        Assert.True(Logged("Upsight: deregisterForPushNotifications"));
        Click("Push Notifications Button");
        Assert.True(Logged("Upsight: registerForPushNotifications"));

        Click("More Games Button");
        Assert.True(Logged("Upsight: sendContentRequest more_games"));
        Assert.Null(GameObject.Find("Synchronize Button"));
    }
}
