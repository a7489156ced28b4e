using UnityEngine;

/// <summary>
/// The chapter selection screen: which chapters are unlocked (saved as an int in "UnlockedChapters"),
/// the state the chapter books start in, and which scene a chapter starts at.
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
    /// Scene of chapter one for each saved stage ("STAGE_ONE": 0 new, 1 after part 1, 2 after part 1_2, 3 after part 2, 4 completed).
    /// </summary>
    public string[] ChapterOneScenes = { "Chapter1Part1", "Chapter1Part1_2", "Chapter1Part2", "TestSceneToLoadBetween2-1And2-2" };

    public Chapters UnlockedChapters;

    void Awake()
    {
        // the first chapter is free
        UnlockedChapters = (Chapters)P31Prefs.getInt("UnlockedChapters", (int)Chapters.ONE);
        P31Prefs.setInt("UnlockedChapters", (int)UnlockedChapters);
    }

    void Start()
    {
        foreach (ChapterBook book in FindObjectsOfType(typeof(ChapterBook)))
        {
            book.UpdateInitialState();
        }
    }

    public void UnlockChapter(Chapters chapter)
    {
        UnlockedChapters |= chapter;
        P31Prefs.setInt("UnlockedChapters", (int)UnlockedChapters);
        P31Prefs.synchronize();
    }

    /// <summary>
    /// The scene to load for chapter at its saved stage (empty: locked, completed, or not in this build).
    /// </summary>
    public string GetScene(Chapters chapter)
    {
        if (!LAHelpers.Contains(UnlockedChapters, chapter) || chapter != Chapters.ONE)
        {
            return string.Empty;
        }

        int stage = P31Prefs.getInt("STAGE_" + chapter);
        return stage < ChapterOneScenes.Length ? ChapterOneScenes[stage] : string.Empty;
    }

    public static bool CanBuySeasonPass()
    {
        return IAP.PurchaseListener.BillingSupported;
    }
}
