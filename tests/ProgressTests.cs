/*
 * Tests for character progress, saving and resuming, completion and chapter state, the survey and
 * metrics requests, the sound managers and several small visual effects. Each test builds in code
 * only the objects the code under test reads, using the helpers at the end (Part, Survey, Sounds,
 * Comic, Anim, Sprites, Child). It then drives frames through Engine and checks component state,
 * the keys stored through P31Prefs and, in many tests, that Engine logged no exception. HTTP
 * requests go through a proxy to one recording server that every test shares, so Sent compares
 * request counts per host before and after an action.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The survey and metrics hosts: the standard proxy setting sends every request of the game to the loopback stand-in.
internal static class SurveyAndMetricsHosts
{
    /// <summary>
    /// One recorder for the whole run, shared by every test, so its request list keeps growing
    /// across tests and is never cleared here.
    /// </summary>
    public static readonly RecordingServer Loopback = new RecordingServer();

    /// <summary>
    /// A module initializer runs once when the assembly loads, before any test, so the proxy is in
    /// place before game code creates its first HttpClient.
    /// </summary>
    [ModuleInitializer]
    internal static void UseLoopbackProxy()
    {
        // DefaultProxy applies to HttpClient instances that don't set a proxy of their own, so
        // those requests reach the recorder instead of the network.
        HttpClient.DefaultProxy = new WebProxy(Loopback.Address);
    }
}

/// <summary>
/// Tests for levels, saving, chapters, survey, metrics, sound and visuals; each builds its own
/// objects through the private helpers below.
/// </summary>
public class ProgressTests : GameTest
{
    [Fact]
    public void EnoughXpLevelsUpWithTheTableStats()
    {
        Team();
        PlayerCharacter tal = PlayerTeam.Instance.Taltaren;
        Assert.Equal(1, tal.Level);
        Assert.Equal(64, tal.MaxHitpoints);

        // Setting 35 xp at level 1 is expected to give level 2 with 5 xp left, shown as 5 of 60 on
        // the bar; full hitpoints rise to 72.
        tal.CurrentXp = 35;

        Assert.Equal(2, tal.Level);
        Assert.Equal(72, tal.MaxHitpoints);
        Assert.Equal(72, tal.Hitpoints);
        Assert.Equal(15, tal.CombatChallengeData.Speed);
        Assert.Equal(5f / 60f, tal.ExperiencePercent, 4);
        // Levelling one character must leave the other party member's hitpoints at their level-1
        // value.
        Assert.Equal(27, PlayerTeam.Instance.Tlob.MaxHitpoints);
    }

    // ---------------------------------------------------------------- J31 save and resume

    [Fact]
    public void ProgressSavedAtThePartsEndIsThereAfterARestart()
    {
        // A fresh file per run keeps this test's prefs apart from other runs; the finally block
        // deletes it even when an assertion fails.
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
        try
        {
            StartProgram(file);
            PlayerCharacter tal = PlayerTeam.Instance.Taltaren;
            // Xp is set in two steps. The later test data (40 xp at level 1 gives level 2 with 10
            // left) suggests 30 is spent at level 1, so 67 at level 2 is expected to end at level
            // 3 with 7 left.
            tal.CurrentXp = 30;
            tal.CurrentXp = 67;
            tal.AddPointToTrait(Trait.TraitType.Warrior, 2);
            tal.AdditionalAbilities.Add("PROTECT");
            PlayerInventory.Instance.AddItem(new HealingPotion(), 3);
            PlayerInventory.Instance.AddItem(new TeamHealPotion(), 2);
            Journal.Instance.UnlockEntries("Lab", "Shop");
            Journal.Instance.FindEntryAnyCategory("Lab").Read = true;
            // Index 0 is the Crate that Part puts in ObjectsToSave; deactivating it must survive
            // the restart.
            UnityEngine.Object.FindObjectOfType<SavedObjectsState>().ObjectsToSave[0].SetActive(false);
            LevelScript.GetScript<SceneScript_C1_P2Updated>().UsedReleaseValve = true;

            // Tapping this exit ends the part. The step lets the scene load finish, and the
            // assertion confirms the exit loaded the in-between scene before the first run quits.
            Engine.Tap(GameObject.Find("LoadPart2_2"));
            Engine.Step();
            Assert.Equal("TestSceneToLoadBetween2-1And2-2", Application.loadedLevelName);
            Engine.Quit();

            // The second start reuses the same prefs file, so every expected value below has to
            // come from what the first run wrote there.
            StartProgram(file);
            tal = PlayerTeam.Instance.Taltaren;
            // Expected order: level, leftover xp, max hitpoints, hitpoints, strength, speed,
            // intellect.
            Assert.Equal(new[] { 3, 7, 80, 80, 11, 16, 6 }, new[] { tal.Level, tal.CurrentXp, tal.MaxHitpoints, tal.Hitpoints,
                tal.CombatChallengeData.Strength, tal.CombatChallengeData.Speed, tal.CombatChallengeData.Intellect });
            Assert.Equal(2, tal.GetTraitPoints(Trait.TraitType.Warrior));
            Assert.Equal(new[] { "PROTECT" }, tal.AdditionalAbilities);
            Assert.Equal(1, PlayerTeam.Instance.Tlob.Level);
            Assert.IsType<HealingPotion>(PlayerInventory.Instance.Items[0]);
            Assert.Equal(3, PlayerInventory.Instance.Items[0].StackCount);
            Assert.Equal(2, Assert.IsType<TeamHealPotion>(PlayerInventory.Instance.Items[1]).StackCount);
            // Cave was never unlocked or read, so it is the control entry: it must stay locked and
            // unread after the load.
            JournalEntry[] entries = { Journal.Instance.FindEntryAnyCategory("Lab"), Journal.Instance.FindEntryAnyCategory("Shop"), Journal.Instance.FindEntryAnyCategory("Cave") };
            Assert.Equal(new[] { false, false, true }, entries.Select(e => e.locked));
            Assert.Equal(new[] { true, false, false }, entries.Select(e => e.Read));
            Assert.False(UnityEngine.Object.FindObjectOfType<SavedObjectsState>().ObjectsToSave[0].activeSelf);
            Assert.True(LevelScript.GetScript<SceneScript_C1_P2Updated>().UsedReleaseValve);
            // GameObject.Find returns only active objects, so these two lines check that the
            // valve-released ending is active and the exploded ending is not.
            Assert.NotNull(GameObject.Find("ValveReleasedEnd"));
            Assert.Null(GameObject.Find("ExplodedEnd"));
            // Stage 3 matches the LoadPart2_2 row of the exit theory below.
            Assert.Equal(3, P31Prefs.getInt("STAGE_ONE"));
            Assert.Empty(Engine.Exceptions);
        }
        finally
        {
            File.Delete(file);
        }
    }

    // A start of the program with its prefs file, at chapter one part two.
    private static void StartProgram(string prefsFile)
    {
        Engine.Reset();
        Engine.EchoLog = false;
        // The prefs file is set before the scene loads, so Part2's objects read their saved state
        // from it while they start.
        PlayerPrefs.UseFile(prefsFile);
        Engine.RegisterScene("Chapter1Part2", Part2);
        // An empty scene gives the LoadPart2_2 exit a target whose load can finish.
        Engine.RegisterScene("TestSceneToLoadBetween2-1And2-2", () => { });
        Application.LoadLevel("Chapter1Part2");
        Engine.Step();
    }

    /// <summary>
    /// One saved field per supported type, plus k_kept. The attribute arguments are key, type and
    /// default value; the test shows that k_kept, with its two extra flags, is written on save but
    /// left alone on load.
    /// </summary>
    private class SavedKinds : LevelScript
    {
        [SavedData("k_int", typeof(int), 5)] public int Count;
        [SavedData("k_float", typeof(float), 0.5f)] public float Ratio;
        [SavedData("k_string", typeof(string), "none")] public string Name;
        [SavedData("k_bool", typeof(bool), false)] public bool Done;
        [SavedData("k_kept", typeof(int), 9, false, true)] public int NotLoaded;
    }

    [Fact]
    public void AutoDataKeysSaveLoadAndDeleteEveryKind()
    {
        GameObject go = Make("Level");
        SavedKinds level = go.AddComponent<SavedKinds>();
        go.SetActive(true);
        level.Count = 3; level.Ratio = 1.25f; level.Name = "Tal"; level.Done = true; level.NotLoaded = 4;

        // After the save every field is cleared, so any value seen later must have come from a
        // load.
        level.SaveAutoData();
        level.Count = 0; level.Ratio = 0; level.Name = null; level.Done = false; level.NotLoaded = 0;
        // A player build: the debug keys neither save, delete nor load.
        Engine.PressKey(KeyCode.Q);
        Engine.PressKey(KeyCode.E);
        Engine.PressKey(KeyCode.W);
        // The fields are still cleared, so none of the three keys loaded, saved over or deleted
        // anything.
        Assert.Equal((0, 0f, null, false), (level.Count, level.Ratio, level.Name, level.Done));
        level.LoadAutoData();

        // NotLoaded stays 0 after the load even though its key holds 4.
        Assert.Equal((3, 1.25f, "Tal", true, 0), (level.Count, level.Ratio, level.Name, level.Done, level.NotLoaded));
        Assert.Equal(4, P31Prefs.getInt("k_kept"));

        // After the keys are deleted, loading falls back to each attribute's default value: 5,
        // 0.5, "none" and false.
        level.DeleteAllAutoKeys();
        Assert.False(P31Prefs.hasKey("k_int") || P31Prefs.hasKey("k_bool") || P31Prefs.hasKey("k_kept"));
        level.LoadAutoData();
        Assert.Equal((5, 0.5f, "none", false), (level.Count, level.Ratio, level.Name, level.Done));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void LoadingACharacterAddsItsSavedTraitsAndAbilitiesOnce()
    {
        Team();
        PlayerCharacter tal = PlayerTeam.Instance.Taltaren;
        // Loading before anything is saved must leave the level-1 values unchanged.
        tal.LoadLevelData();
        Assert.Equal((1, 64), (tal.Level, tal.MaxHitpoints));

        tal.AddPointToTrait(Trait.TraitType.Pascifist, 1);
        tal.AddPointToTrait(Trait.TraitType.BRAVE, 2);
        tal.AdditionalAbilities.Add("TALTAREN_CHEER");
        // 40 xp at level 1 is expected to become level 2 with 10 xp left, which the load below
        // must restore.
        tal.CurrentXp = 40;
        tal.SaveLevelData();

        // The team is destroyed and rebuilt so the load works on a character that holds none of
        // the values set above.
        UnityEngine.Object.DestroyImmediate(PlayerTeam.Instance.gameObject);
        Team();
        PlayerCharacter fresh = PlayerTeam.Instance.Taltaren;
        // The fresh character already has one Pascifist point and the saved ability, so the load
        // must add saved trait points to them and must not add the ability a second time.
        fresh.Traits.Add(new Trait { traitName = Trait.TraitType.Pascifist, traitValue = 1 });
        fresh.AdditionalAbilities.Add("TALTAREN_CHEER");
        fresh.LoadLevelData();

        // Level 2 with 10 xp and 72 hitpoints come back. The two traits give 1 + 1 Pascifist
        // points and 2 BRAVE points, and the ability list still holds a single entry.
        Assert.Equal((2, 10, 72), (fresh.Level, fresh.CurrentXp, fresh.MaxHitpoints));
        Assert.Equal(2, fresh.Traits.Count);
        Assert.Equal((2, 2), (fresh.GetTraitPoints(Trait.TraitType.Pascifist), fresh.GetTraitPoints(Trait.TraitType.BRAVE)));
        Assert.Equal(new[] { "TALTAREN_CHEER" }, fresh.AdditionalAbilities);
    }

    [Fact]
    public void CompletionBitsAreKeptPerLevelAndPerSideQuest()
    {
        Assert.False(LevelScript.HasCompletedLevel(1));
        // Levels 1 and 4 and side quest 2 are stored; the stored value is checked below.
        LevelScript.SetLevelCompleted(1);
        LevelScript.SetLevelCompleted(4);
        LevelScript.SetSideQuestCompleted(2);

        // The stored value is 1 | 4 = 5. The expectations match a check that every bit of the
        // level number is set: 3 (011) fails, while 5 (101) passes although level 5 was never
        // completed.
        Assert.Equal(new[] { true, false, false, true, true }, new[] { 1, 2, 3, 4, 5 }.Select(LevelScript.HasCompletedLevel));
        Assert.Equal(new[] { false, true, false }, new[] { 1, 2, 4 }.Select(LevelScript.HasCompletedSideQuest));
        // Completing side quest 2 does not change LevelsCompleted; it is still 1 | 4.
        Assert.Equal(5, P31Prefs.getInt("LevelsCompleted"));
    }

    // ---------------------------------------------------------------- J32 chapter progression

    [Fact]
    public void FinishingTheChapterShowsItsBookCompleted()
    {
        Engine.RegisterScene("Chapter1Part2", Part2);
        Engine.RegisterScene("mgIpadPlayable_ChapterSelection", ChapterSelection);
        Application.LoadLevel("Chapter1Part2");
        Engine.Step();

        // The chapter's last exit is expected to store stage 4, mark chapter 1 completed and load
        // the chapter selection scene.
        Engine.Tap(GameObject.Find("Part2_2Completed"));

        Assert.Equal("mgIpadPlayable_ChapterSelection", Application.loadedLevelName);
        Assert.Equal((4, 1), (P31Prefs.getInt("STAGE_ONE"), P31Prefs.getInt("CompletedChapter")));
        // The book was built with CompletedAtStage = 4, so stage 4 must switch its Completed label
        // on.
        Assert.True(UnityEngine.Object.FindObjectOfType<ChapterBook>().CompletedLabel.gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Theory]
    [InlineData("Part1", "LoadPart1_1", 1)]
    [InlineData("Part1", "LoadPart2", 2)]
    [InlineData("Part2", "LoadPart2_2", 3)]
    public void EachPartsExitLoadsTheSceneItsBookResumesAt(string part, string exit, int stage)
    {
        // Each row builds its part scene; the step lets the scene start before the exit is tapped.
        if (part == "Part1")
            Part1();
        else
            Part2();
        Engine.Step();

        Engine.Tap(GameObject.Find(exit));
        // One second of frames gives the exit time to store the stage and request its level load.
        Engine.Run(1f);

        Assert.Equal(stage, P31Prefs.getInt("STAGE_ONE"));
        // A separate handler computes the scene that chapter one resumes at from the stored stage;
        // the exit's single load request must name that same scene.
        var menu = new GameObject("ChapterSelection").AddComponent<ChapterSelectionMenuHandler>();
        Assert.Equal(menu.GetScene(ChapterSelectionMenuHandler.Chapters.ONE), Engine.LevelRequests.Single());
        // The exit is expected to hide the game menu's buttons.
        Assert.False(GameMenu.Instance.ButtonsDisplayed);
        Assert.Empty(Engine.Exceptions);
    }

    // ---------------------------------------------------------------- J34 survey, J35 metrics

    [Fact]
    public void SurveyStarsBoxesAndCommentReachTheSurveyServer()
    {
        SendEmailScript submit = Survey();
        Engine.Step();
        // Star 4 sets the rating, PC is ticked once, Mac is ticked and then unticked, and Yes and
        // $5 each pick one choice.
        foreach (string tapped in new[] { "Star4", "PC", "Mac", "Mac", "Yes", "$5" })
            Engine.Tap(GameObject.Find(tapped));
        submit.TabletModels.text = "iPad Air";
        // The & and # would split or cut off a query string if they were not escaped, so the text
        // coming back whole checks the encoding.
        submit.Comment.text = "Fun & hard #1";

        // Sent taps the submit button, then waits until a new request reaches the survey host.
        Uri sent = Sent("survey.example", () => Engine.Tap(submit.gameObject));

        Assert.Equal("/pages/survey.php", sent.AbsolutePath);
        var q = RecordingServer.Query(sent);
        // Phone stays empty because nothing was typed there; desktop lists only PC, with a
        // trailing comma, because Mac was unticked again.
        Assert.Equal(new[] { "4", "iPad Air", "", "PC,", "Yes", "$5", "Fun & hard #1" },
            new[] { "rating", "tablet", "phone", "desktop", "steam", "price", "comment" }.Select(k => q[k]));
        // Stars up to the rating are full and the ones above it are empty.
        Assert.Equal(new[] { "star_full", "star_empty" }, new[] { "Star4", "Star5" }.Select(n => GameObject.Find(n).GetComponent<UISprite>().spriteName));
        Assert.Equal(new[] { "(X )", "(-)", "(X )" }, new[] { "PC", "Mac", "$5" }.Select(n => GameObject.Find(n).GetComponent<UILabel>().text));
        // The Submit clip is 100 seconds long, so it is still playing when this check runs.
        Assert.True(submit.animation.IsPlaying("Submit"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PriceAndYesNoBoxesKeepOneChoice()
    {
        SendEmailScript submit = Survey();
        Engine.Step();
        // Picking $10 after $5, and No after Yes, must each leave only the later choice in its
        // group.
        foreach (string tapped in new[] { "$5", "$10", "Yes", "No" })
            Engine.Tap(GameObject.Find(tapped));

        // Slot 10 holds the price and slot 8 the yes/no answer, the Number each box was given in
        // Survey.
        Assert.Equal(new[] { "$10", "No" }, new[] { submit.SelectedFormats[10], submit.SelectedFormats[8] });
        // $10 was built with price index 2, so only that index of the submit script's Price is
        // set.
        Assert.Equal(new[] { false, false, true, false, false }, submit.Price);
        Assert.Equal(new[] { false, true, false, true }, new[] { "$5", "$10", "Yes", "No" }.Select(n => GameObject.Find(n).GetComponent<CheckBoxScript>().Checked));
    }

    [Fact]
    public void MetricsReachTheMetricsServerWithTheirOwnValues()
    {
        Make("Level").AddComponent<LevelScript>().gameObject.SetActive(true);
        // The metrics are set up with a level script in the scene.
        MetricData.Initialize();

        // The first StartedGame of a session is expected to carry new_game 1.
        var started = RecordingServer.Query(Sent("metrics.example", () => MetricData.StartedGame.Send()));
        // Sending false for the slime choice is expected to read as "Picked Avoid", with new_game
        // 0.
        var choice = RecordingServer.Query(Sent("metrics.example", () => MetricData.InitialSlimeChoice.Send(false)));
        Challenge fight = Make("FirstSlimeFight").AddComponent<Challenge>();
        // A second StartedGame; the count of InitGame requests below shows it sends nothing more.
        MetricData.StartedGame.Send();
        MetricData.ChallengeOutcome.Send(fight, ChallengeOutcome.PLAYER_WIN);
        MetricData.ChallengeOutcome.Send(fight, ChallengeOutcome.PLAYER_FLEE);
        // Two challenge outcomes are sent without waiting between them, so the test waits until
        // both requests arrive and compares them sorted, because their order of arrival is not
        // fixed.
        Func<List<Uri>> outcomes = () => SurveyAndMetricsHosts.Loopback.Requests.FindAll(u => u.Query.Contains("check_name=CO_FirstSlimeFight"));
        Assert.True(Engine.RunUntil(() => outcomes().Count == 2, 600f));

        Assert.Equal(new[] { MetricData.Uid.ToString(), "1", "InitGame", "InitGame" }, new[] { "uid", "new_game", "check_name", "check_desc" }.Select(k => started[k]));
        Assert.Equal(new[] { "0", "InitSlimePick", "Picked Avoid" }, new[] { "new_game", "check_name", "check_desc" }.Select(k => choice[k]));
        Assert.Equal(new[] { "0 PLAYER_FLEE", "0 PLAYER_WIN" }, outcomes().Select(RecordingServer.Query).Select(q => q["new_game"] + " " + q["check_desc"]).OrderBy(x => x));
        // Only one InitGame request reached the recorder, although StartedGame was sent twice.
        Assert.Equal(1, SurveyAndMetricsHosts.Loopback.Requests.Count(u => u.Query.Contains("check_name=InitGame")));
    }

    // Runs the frame loop after act until a new request for host reached the loopback server; that request.
    private static Uri Sent(string host, Action act)
    {
        // Requests to this host from earlier tests or actions are counted first, so only a request
        // caused by act makes the count grow.
        int before = SurveyAndMetricsHosts.Loopback.Requests.Count(u => u.Host == host);
        act();
        // Frames run until a new request arrives, with 600 as the limit RunUntil is given; if
        // nothing arrives the assertion names the host.
        Assert.True(Engine.RunUntil(() => SurveyAndMetricsHosts.Loopback.Requests.Count(u => u.Host == host) > before, 600f), "nothing reached " + host);
        // The request returned is the newest one for the host, which is the one act caused once
        // the count has grown.
        return SurveyAndMetricsHosts.Loopback.LastTo(host);
    }

    // The survey screen: five stars, the format, steam and price check boxes, the text fields and the submit button.
    private static SendEmailScript Survey()
    {
        GameObject root = Make("Survey");
        SendEmailScript submit = Child("SubmitButton", root.transform).AddComponent<SendEmailScript>();
        // A 100-second clip keeps the Submit animation playing for as long as the test checks it.
        submit.gameObject.AddComponent<Animation>().AddClip(new AnimationClip { name = "Submit", length = 100f }, "Submit");
        submit.Comment = Child("Comment", root.transform).AddComponent<UILabel>();
        submit.TabletModels = Child("Tablets", root.transform).AddComponent<UILabel>();
        submit.PhoneModels = Child("Phones", root.transform).AddComponent<UILabel>();
        // Eleven empty slots, indexed by each box's Number, so slots 6, 7, 8 and 10 exist.
        submit.SelectedFormats = Enumerable.Repeat("", 11).ToArray();
        submit.Price = new bool[5];
        // The stars get ratings 1 to 5 in order, and each one has a sprite whose name the test
        // reads.
        for (int i = 1; i <= 5; i++)
        {
            GameObject star = Child("Star" + i, root.transform);
            star.AddComponent<StarScript>().Rating = i;
            star.AddComponent<UISprite>();
        }
        // PC and Mac use slots 6 and 7; Yes and No share slot 8; the two price boxes share slot 10
        // and set price indexes 1 and 2.
        Box(root, "PC", 6).Number = 6;
        Box(root, "Mac", 7);
        Box(root, "Yes", 8, true).Yes = true;
        Box(root, "No", 8, true).No = true;
        Box(root, "$5", 10, false, 1);
        Box(root, "$10", 10, false, 2);
        root.SetActive(true);
        return submit;
    }

    /// <summary>
    /// Builds one labelled check box. Number picks its SelectedFormats slot, yesNo makes it a
    /// yes/no box, and price, when 0 or more, marks that index of its Price array.
    /// </summary>
    private static CheckBoxScript Box(GameObject root, string format, int number, bool yesNo = false, int price = -1)
    {
        GameObject go = Child(format, root.transform);
        go.AddComponent<UILabel>();
        CheckBoxScript box = go.AddComponent<CheckBoxScript>();
        box.Format = format;
        box.None = "";
        box.Number = number;
        box.Price = new bool[5];
        box.PriceChosen = new bool[5];
        box.YesNo = yesNo;
        // Yes/no and price boxes keep one choice in their group; the format boxes (price -1, not
        // yes/no) can be ticked together.
        box.OnlyOne = yesNo || price >= 0;
        if (price >= 0)
            box.Price[price] = true;
        return box;
    }

    // ---------------------------------------------------------------- J36 music and sound

    [Fact]
    public void TappingTheComicPanelFadesTheMusicToItsTrack()
    {
        SoundManager sound = Sounds();
        ComicPanelEventCollection panel = Comic();
        SwitchSoundtrack track = Child("Soundtrack", panel.transform).AddComponent<SwitchSoundtrack>();
        track.Fade = true;
        // Clips[1] is the Battle clip, faded in to volume 0.1.
        track.Clip = sound.Clips[1];
        track.Volume = 0.1f;
        // The panel's parent is the comic root, so activating it starts the reader, the panel and
        // its events together.
        panel.transform.parent.gameObject.SetActive(true);
        // A second of frames lets everything start; the theme must be the playing main source
        // before the tap.
        Engine.Run(1f);
        MultiTrackSoundClipMananger music = sound.GetManager<MultiTrackSoundClipMananger>("MUSIC");
        AudioSource theme = music.CurrentMainSource;
        Assert.Equal("Theme", theme.clip.name);

        // The tap advances the comic and runs the panel's events, which starts the soundtrack
        // switch.
        Engine.TapAt(new Vector2(512, 384));
        Engine.Run(4f);

        AudioSource battle = music.CurrentMainSource;
        // After four seconds Battle is the main source and playing, at almost 0.1; the old theme
        // source has faded to almost 0, and the switch reports it is finished.
        Assert.Equal(("Battle", true), (battle.clip.name, battle.isPlaying));
        Assert.InRange(battle.volume, 0.09f, 0.1f);
        Assert.InRange(theme.volume, 0f, 0.02f);
        Assert.True(track.Finished);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SoundsAreFoundByManagerAndClipNameAndTriggerActionsReachTheManager()
    {
        SoundManager sound = Sounds();
        sound.transform.position = new Vector3(1, 2, 3);
        // ActiveSource is cleared before the step, so the step runs the manager's Start with the
        // field unset.
        sound.GetComponentInChildren<MultiTrackSoundClipMananger>().ActiveSource = null; // unset in the inspector: Start finds it on its object
        Engine.Step();
        AudioSource ui = sound.GetManager("UI").ActiveSource;

        // The clip name is given in capitals, yet the Retry clip is expected to play at volume
        // 0.25.
        SoundManager.PlaySound("UI", "RETRY", SoundManager.EFFECT_SOUND);
        Assert.Equal(("Retry", 0.25f, true), (ui.clip.name, ui.volume, ui.isPlaying));
        // An unknown manager name and an empty clip name must both leave the UI source as it was.
        SoundManager.PlaySound("Voices", "retry", 1f);
        SoundManager.PlaySound("UI", "", 1f);
        Assert.Equal(("Retry", 0.25f), (ui.clip.name, ui.volume));
        // A clip object can be passed instead of a name; this replaces the UI clip.
        SoundManager.PlaySound("UI", sound.Clips[1], 0.5f);
        Assert.Equal("Battle", ui.clip.name);
        MultiTrackSoundClipMananger music = sound.GetManager<MultiTrackSoundClipMananger>("MUSIC");
        // The fade is expected to make Battle the main source at once, playing at 0.3, and to
        // leave Theme on the second source.
        music.FadeToClip("BATTLE", 0.3f);
        Assert.Equal(("Battle", true, 0.3f), (music.CurrentMainSource.clip.name, music.CurrentMainSource.isPlaying, music.MainSourceVolume));
        Assert.Equal("Theme", music.SecondSource.clip.name);

        GameObject grate = Make("Grate");
        TriggerBase trigger = grate.AddComponent<TriggerBase>();
        // A one-time trigger must switch itself off after its actions run.
        trigger.OneTimeUse = true;
        PlaySoundEffect effect = grate.AddComponent<PlaySoundEffect>();
        effect.Clip = sound.Clips[2];
        // The one-shot effect waits 0.5 seconds; with Volume 2 and the effect volume in use, the
        // shot is expected at volume 0.5.
        effect.Delay = 0.5f;
        effect.Volume = 2f;
        effect.UseEffectVolume = true;
        UpdateStateStaticSoundEffect hum = grate.AddComponent<UpdateStateStaticSoundEffect>();
        hum.Source = Child("Hum", sound.transform).AddComponent<AudioSource>();
        // Enable = false is expected to deactivate the hum source's object when the action runs.
        hum.Enable = false;
        grate.SetActive(true);
        // Every trigger action on the grate runs, as a trigger would run them.
        foreach (GenericTriggerAction action in grate.GetComponents<GenericTriggerAction>())
            action.DoAction(trigger);

        // Right after the actions no shot exists yet because of the delay; after 0.6 seconds it
        // plays at the sound manager's position.
        Assert.Null(GameObject.Find("One shot audio"));
        Assert.False(hum.Source.gameObject.activeSelf);
        Assert.False(trigger.Enabled);
        Engine.Run(0.6f);
        AudioSource shot = GameObject.Find("One shot audio").GetComponent<AudioSource>();
        Assert.Equal(("Retry", 0.5f, true), (shot.clip.name, shot.volume, shot.isPlaying));
        Assert.Equal(sound.transform.position, shot.transform.position);
        Assert.Empty(Engine.Exceptions);
    }

    // The sound manager: the MUSIC manager with two sources (the theme playing) and the UI manager; three clips.
    private static SoundManager Sounds()
    {
        GameObject go = Make("SoundManager");
        SoundManager sound = go.AddComponent<SoundManager>();
        sound.managers = new List<SoundClipManager>();
        // Clips 0, 1 and 2 are Theme, Battle and Retry, which the tests pick by index; each is 100
        // seconds long so none ends during a test.
        sound.Clips = new[] { "Theme", "Battle", "Retry" }.Select(n => new AudioClip { name = n, length = 100f }).ToList();
        GameObject music = Child("MUSIC", go.transform);
        MultiTrackSoundClipMananger tracks = music.AddComponent<MultiTrackSoundClipMananger>();
        // Two sources on the MUSIC manager: the active one holds the theme and the second starts
        // at volume 0, ready for a fade.
        tracks.ActiveSource = music.AddComponent<AudioSource>();
        tracks.ActiveSource.clip = sound.Clips[0];
        tracks.SecondSource = music.AddComponent<AudioSource>();
        tracks.SecondSource.volume = 0f;
        GameObject ui = Child("UI", go.transform);
        // The UI manager gets an AudioSource on its own object.
        ui.AddComponent<AudioSource>();
        ui.AddComponent<SoundClipManager>();
        go.SetActive(true);
        return sound;
    }

    // A comic page with the reader standing at its one panel, whose events (added by the caller) run on the next tap.
    private static ComicPanelEventCollection Comic()
    {
        GameObject root = Make("Comic");
        // A single panel with an empty BackupNextWaypoints list, where the reader starts.
        ComicWaypoint panel = Child("Panel1", root.transform).AddComponent<ComicWaypoint>();
        panel.BackupNextWaypoints = new List<ComicWaypoint>();
        ComicInputHandler reader = root.AddComponent<ComicInputHandler>();
        reader.ComicCamera = Child("ReaderCamera", root.transform);
        reader.CurrentWaypoint = panel;
        reader.EventCollection = new List<ComicPanelEventCollection>();
        ComicPanelEventCollection events = Child("Panel1Events", root.transform).AddComponent<ComicPanelEventCollection>();
        events.Events = new List<ComicPanelEvent>();
        // The event collection is tied to the panel the reader stands at, so the next tap runs its
        // events.
        events.Waypoint = panel;
        return events;
    }

    // ---------------------------------------------------------------- J37 small visuals

    [Fact]
    public void ComicBoomShakesTheCameraAndTexturesScrollAndFade()
    {
        GameObject level = Make("Level");
        BoomShake boomShake = Child("Boom", level.transform).AddComponent<BoomShake>();
        level.AddComponent<LevelScript>().Boomshake = boomShake;
        // A 0.2-second delay at speed 2: the checks after the tap wait 0.3 seconds, past the
        // delay, then one more second for the shake to settle.
        boomShake.BoomDelay = 0.2f;
        boomShake.BoomSpeed = 2f;
        // Anim turns off playAutomatically, so the boom clip is not playing until the comic event
        // starts it, as the check before the tap expects.
        Animation boom = Anim(boomShake.gameObject, "BoomShake");
        ComicCamera comicCamera = Child("ComicCamera", level.transform).AddComponent<ComicCamera>();
        comicCamera.ShakeObject = Child("Shake", comicCamera.transform);
        Renderer water = Child("Water", level.transform).AddComponent<MeshRenderer>();
        OffsetUV scroll = water.gameObject.AddComponent<OffsetUV>();
        scroll.Speed = new[] { new Vector2(0.5f, -0.25f) };
        scroll.TextureName = new[] { "_MainTex" };
        Material foam = new Material();
        // Both foam renderers share one material and the water's scroll speed, so the test reads
        // the offset from that one material.
        foreach (string name in new[] { "Foam1", "Foam2" })
        {
            Renderer r = Child(name, level.transform).AddComponent<MeshRenderer>();
            r.sharedMaterial = foam;
            OffsetUV s = r.gameObject.AddComponent<OffsetUV>();
            s.Speed = scroll.Speed;
            s.TextureName = scroll.TextureName;
        }
        RealOffsetUV drift = water.gameObject.AddComponent<RealOffsetUV>();
        drift.RendererToUse = water;
        drift.Speed = new Vector2(0f, 0.75f);
        drift.PropertyName = "_Detail";
        MaterialFader fader = water.gameObject.AddComponent<MaterialFader>();
        fader.Renderer = water;
        // Alpha falls linearly from 1 to 0 over 2 seconds; the runs below add 1 + 0.3 + 1 = 2.3
        // seconds, past the curve's end, so alpha is expected at 0.
        fader.AlphaCurve = AnimationCurve.Linear(0f, 1f, 2f, 0f);
        level.SetActive(true);
        ComicPanelEventCollection panel = Comic();
        // The event calls BoomShake by name when the panel's events run.
        Child("Boom!", panel.transform).AddComponent<CustomCodeEvent>().MethodName = "BoomShake";
        panel.transform.parent.gameObject.SetActive(true);
        Engine.Run(1f);
        Assert.False(boom.isPlaying);

        Engine.TapAt(new Vector2(512, 384));
        Engine.Run(0.3f);
        // Shortly after the delay the shake object has moved and the boom clip plays at speed 2; a
        // second later it must be back at zero.
        Assert.NotEqual(Vector3.zero, comicCamera.ShakeObject.transform.localPosition);
        Assert.True(boom.IsPlaying("BoomShake"));
        Assert.Equal(2f, boom["BoomShake"].speed);
        Engine.Run(1f);
        Assert.Equal(Vector3.zero, comicCamera.ShakeObject.transform.localPosition);

        Material m = water.sharedMaterial;
        // The expected offsets follow speed times Time.time, with one whole unit taken off the x
        // of _MainTex and the y of _Detail.
        Assert.Equal(0.5f * Time.time - 1f, m.GetTextureOffset("_MainTex").x, 2);
        Assert.Equal(-0.25f * Time.time, m.GetTextureOffset("_MainTex").y, 2);
        Assert.Equal(-0.25f * Time.time, foam.GetTextureOffset("_MainTex").y, 2);
        Assert.Equal(0.75f * Time.time - 1f, m.GetTextureOffset("_Detail").y, 2);
        Assert.Equal(0f, m.GetColor("_MainColor").a, 3);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EffectsChargeSpinFadeAndGoAway()
    {
        Make("Level").AddComponent<LevelScript>().gameObject.SetActive(true);
        GameObject heal = Make("Heal");
        Renderer swirl = Child("Swirl", heal.transform).AddComponent<MeshRenderer>();
        heal.AddComponent<HealEffect>().Swirl = swirl.gameObject;
        GameObject stunned = Make("Stunned");
        StunnedEffect stars = stunned.AddComponent<StunnedEffect>();
        GameObject goo = Make("GooShield");
        GooShieldScript shield = goo.AddComponent<GooShieldScript>();
        shield.Renderer = goo.AddComponent<MeshRenderer>();
        shield.Animation = Anim(goo, "Exist");
        GameObject spell = Make("Spell");
        SpellCastEffect cast = spell.AddComponent<SpellCastEffect>();
        var hidden = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
        // Reflection fills SpellCastEffect's non-public Animation and Particles fields, which the
        // test has no other way to set.
        typeof(SpellCastEffect).GetField("Animation", hidden).SetValue(cast, Anim(spell, "SpellCharge"));
        ParticleSystem particles = spell.AddComponent<ParticleSystem>();
        typeof(SpellCastEffect).GetField("Particles", hidden).SetValue(cast, particles);
        foreach (GameObject go in new[] { heal, stunned, goo, spell })
            go.SetActive(true);

        shield.FadeIn();
        Engine.Run(1f);

        // After one second the stunned stars are expected to have turned 125 degrees, checked to
        // whole degrees.
        Assert.Equal(125f, Vector3.Angle(Vector3.forward, stunned.transform.rotation * Vector3.forward), 0);
        Assert.InRange(swirl.material.color.a, 0.1f, 0.3f);
        Assert.Equal(1f, shield.Renderer.material.GetColor("_TintColor").a);
        Assert.True(shield.Animation.IsPlaying("Exist"));
        Assert.True(spell.animation.IsPlaying("SpellCharge"));
        // While it charges the spell plays its charge clip but no particles; Play starts the
        // particles.
        Assert.False(particles.isPlaying);
        cast.Play();
        shield.FadeOut();
        stars.End();
        Engine.Run(5f);
        Assert.True(particles.isPlaying);
        Assert.Equal(0f, shield.Renderer.material.GetColor("_TintColor").a);
        Assert.False(stunned.activeSelf);
        // Unity's == reports a destroyed object as equal to null while the C# reference is not
        // null, so this checks that the heal effect removed itself.
        Assert.True(heal == null);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void StarLabelsFillFivePointsAStarAndReadersShowTheCharactersStats()
    {
        Team();
        // 30 xp takes Taltaren to level 2, which gives the stats the labels below show.
        PlayerTeam.Instance.Taltaren.CurrentXp = 30;
        GameObject panel = Make("Stats");
        UIStarLabel speed = Child("Speed", panel.transform).AddComponent<UIStarLabel>();
        speed.Stars = Sprites(panel, 4);
        StarLabelReadStats speedReader = speed.gameObject.AddComponent<StarLabelReadStats>();
        speedReader.CharacterToUse = "Taltaren";
        speedReader.Stat = StarLabelReadStats.StatToRead.SPEED;
        var readers = new[] { LabelReadCharacterData.StatToRead.FULL_HITPOINTS, LabelReadCharacterData.StatToRead.LEVEL, LabelReadCharacterData.StatToRead.INTELLIGENCE }.Select(stat =>
        {
            GameObject go = Child(stat.ToString(), panel.transform);
            go.AddComponent<UILabel>();
            LabelReadCharacterData reader = go.AddComponent<LabelReadCharacterData>();
            reader.CharacterToUse = "Taltaren";
            reader.Stat = stat;
            return reader.GetComponent<UILabel>();
        }).ToList();
        panel.SetActive(true);

        // Each star holds five points and there are four stars: speed 15 fills three and leaves
        // one empty.
        Assert.Equal(new[] { "star_5", "star_5", "star_5", "empty" }, speed.Stars.Select(x => x.spriteName));
        Assert.Equal(new[] { "72 / 72", "2", "5" }, readers.Select(x => x.text));
        // 7 gives one full star and one with 2 points; 99 is capped at all four stars full.
        speed.SetValue(7);
        Assert.Equal(new[] { "star_5", "star_2", "empty", "empty" }, speed.Stars.Select(x => x.spriteName));
        speed.SetValue(99);
        Assert.All(speed.Stars, x => Assert.Equal("star_5", x.spriteName));

        UIStarLabelGained gained = Child("Gained", panel.transform).AddComponent<UIStarLabelGained>();
        gained.Stars = Sprites(panel, 2);
        gained.StarsGained = Sprites(panel, 2);
        gained.StarBackgrounds = Sprites(panel, 2);
        // Base 3 shows as star_3 on the first row. The gained row shows the total 3 + 4 = 7 as
        // star_5 and star_2, and the backgrounds read star_empty.
        gained.SetValue(3, 4);
        Assert.Equal(new[] { "star_3", "empty", "star_5", "star_2", "star_empty", "star_empty" },
            gained.Stars.Concat(gained.StarsGained).Concat(gained.StarBackgrounds).Select(x => x.spriteName));
        // 9 + 2 = 11 is more than the two gained stars can hold, so both show star_5.
        gained.SetValue(9, 2);
        Assert.Equal(new[] { "star_5", "star_5" }, gained.StarsGained.Select(x => x.spriteName));

        UIMenuStarLabel menu = Child("Menu", panel.transform).AddComponent<UIMenuStarLabel>();
        menu.Stars = Sprites(panel, 2);
        menu.StarBackgrounds = Sprites(panel, 2);
        menu.Spikes = Sprites(panel, 10);
        menu.BaseValue = 3;
        menu.NewValue = 5;
        // With base 3 and new value 5, spikes 3 and 4 show the gain in green; the stars still show
        // only the base value.
        Assert.Equal(new[] { 3, 4 }, Enumerable.Range(0, 10).Where(i => menu.Spikes[i].gameObject.activeSelf));
        Assert.Equal(Color.green, menu.Spikes[4].color);
        Assert.Equal(new[] { "star_3", "" }, menu.Stars.Select(x => x.spriteName));
        // A new value of 1, below the base, shows spikes 1 and 2 in red for the loss.
        menu.NewValue = 1;
        Assert.Equal(new[] { 1, 2 }, Enumerable.Range(0, 10).Where(i => menu.Spikes[i].gameObject.activeSelf));
        Assert.Equal(Color.red, menu.Spikes[1].color);
    }

    private static List<UISprite> Sprites(GameObject panel, int count)
    {
        // Each call makes new child sprites, all named Sprite, so sprites from different calls
        // never share objects.
        return Enumerable.Range(0, count).Select(i => Child("Sprite", panel.transform).AddComponent<UISprite>()).ToList();
    }

    private static Animation Anim(GameObject go, params string[] clips)
    {
        Animation anim = go.AddComponent<Animation>();
        // Clips don't start by themselves, so a playing clip means the code under test started it;
        // each is 100 seconds long so it doesn't end during a test.
        anim.playAutomatically = false;
        foreach (string clip in clips)
            anim.AddClip(new AnimationClip { name = clip, length = 100f }, clip);
        return anim;
    }

    // The objects a chapter-one part scene holds beside its level script: the party, inventory, journal with
    // three entries, game menu, comic reader, one saved object; and the part's exits as buttons named by their method.
    private static T Part<T>(params string[] exits) where T : LevelScript
    {
        // The party is built first, then the scene objects, which are activated before the level
        // object is made.
        Team();
        GameObject scene = Make("Scene");
        scene.AddComponent<PlayerInventory>();
        scene.AddComponent<ChallengeObserver>();
        GameMenu menu = scene.AddComponent<GameMenu>();
        menu.MenuParent = Child("Menu", scene.transform);
        menu.ButtonsParent = Child("Buttons", scene.transform);
        menu.InventoryMenu = Child("Inventory", scene.transform);
        menu.StatsMenu = Child("Stats", scene.transform);
        menu.ExitMenu = Child("Exit", scene.transform);
        ComicInputHandler comic = scene.AddComponent<ComicInputHandler>();
        comic.ComicCamera = Child("ComicCamera", scene.transform);
        comic.EventCollection = new List<ComicPanelEventCollection>();
        SavedObjectsState saved = scene.AddComponent<SavedObjectsState>();
        saved.UniqueIdentifier = "C1_Objects";
        saved.ObjectsToSave = new List<GameObject> { Child("Crate", scene.transform) };
        saved.Openables = new List<Openable>();
        Journal journal = Child("Journal", scene.transform).AddComponent<Journal>();
        // Journal entries are the three children under Places: Lab, Shop and Cave.
        journal.maxEntries = 0;
        journal.entryText = Child("EntryText", journal.transform).AddComponent<UILabel>();
        Transform places = Child("Places", journal.transform).AddComponent<JournalCategory>().transform;
        foreach (string id in new[] { "Lab", "Shop", "Cave" })
            Child(id, places).AddComponent<JournalEntry>().entryID = id;
        scene.SetActive(true);

        GameObject go = Make("Level");
        // Each exit is a button whose name is also the method UIButtonMessage calls on the level
        // object, so tapping "LoadPart2" calls LoadPart2 on the level script.
        foreach (string exit in exits)
        {
            var button = Child(exit, go.transform).AddComponent<UIButtonMessage>();
            button.target = go;
            button.functionName = exit;
        }
        // The level object is returned inactive, so callers can set fields before its script
        // starts.
        return go.AddComponent<T>();
    }

    private static void Part1()
    {
        Part<SceneScript_C1_P1Updated>("LoadPart1_1", "LoadPart2").gameObject.SetActive(true);
    }

    private static void Part2()
    {
        // Part two's two endings are separate children; which of them is active shows whether the
        // valve was used.
        var level = Part<SceneScript_C1_P2Updated>("LoadPart2_2", "Part2_2Completed");
        level.NotExplodeObjects = new List<GameObject> { Child("ValveReleasedEnd", level.transform) };
        level.ExplodeObjects = new List<GameObject> { Child("ExplodedEnd", level.transform) };
        level.gameObject.SetActive(true);
    }

    private static void ChapterSelection()
    {
        GameObject go = Make("ChapterSelection");
        go.AddComponent<ChapterSelectionMenuHandler>();
        ChapterBook book = Child("ChapterOne", go.transform).AddComponent<ChapterBook>();
        book.Chapter = ChapterSelectionMenuHandler.Chapters.ONE;
        // Stage 4 is the value the chapter's last exit stores, so the book shows its Completed
        // label after that exit.
        book.CompletedAtStage = 4;
        book.Renderer = book.gameObject.AddComponent<MeshRenderer>();
        book.CompletedLabel = Child("Completed", book.transform).AddComponent<UILabel>();
        go.SetActive(true);
    }

    // An object under parent, active in itself: it wakes with its root.
    private static GameObject Child(string name, Transform parent)
    {
        GameObject go = Make(name, parent);
        go.SetActive(true);
        return go;
    }
}
