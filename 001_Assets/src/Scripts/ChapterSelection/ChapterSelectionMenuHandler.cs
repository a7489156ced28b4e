using UnityEngine;

/// <summary>
/// The chapter selection screen: which chapters are unlocked (saved as an int in "UnlockedChapters")
/// and which scene a chapter starts at.
/// </summary>
public class ChapterSelectionMenuHandler : InstancedMonoBehaviour<ChapterSelectionMenuHandler>
{
    [System.Flags]
    public enum Chapters
    {
        ONE = 1,
        TWO = 2,
        THREE = 4,
        FOUR = 8,
        ALL = 15,
    }

    public UILabel LoadingLabel;

    public GameObject CompletedClear;
    public GameObject CompletedClearPre;
    public GameObject CompletedClearPost;

    /// <summary>
    /// Scene of chapter one for each saved stage ("STAGE_ONE": 0 new, 1 after part 1, 2 after part 1_2, 3 after part 2).
    /// </summary>
    public string[] ChapterOneScenes = { "Chapter1Part1", "Chapter1Part1_2", "Chapter1Part2", "TestSceneToLoadBetween2-1And2-2" };

    public Chapters UnlockedChapters
    {
        get { return (Chapters)P31Prefs.getInt("UnlockedChapters", (int)Chapters.ONE); }
    }

    public void UnlockChapter(Chapters chapter)
    {
        P31Prefs.setInt("UnlockedChapters", (int)(UnlockedChapters | chapter));
    }

    /// <summary>
    /// The scene to load for chapter at its saved stage (empty: nothing to load).
    /// </summary>
    public string GetScene(Chapters chapter)
    {
        if (chapter != Chapters.ONE)
        {
            return string.Empty;
        }

        int stage = P31Prefs.getInt("STAGE_" + chapter, 0);
        return ChapterOneScenes[Mathf.Clamp(stage, 0, ChapterOneScenes.Length - 1)];
    }

    public static bool CanBuySeasonPass()
    {
        return true;
    }
}
