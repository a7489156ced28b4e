/// <summary>
/// Localized texts by key. For now every text is its key and the language is English;
/// the texts themselves come later with the game's data.
/// </summary>
public static class LocalizationData
{
    /// <summary>
    /// Language code of the texts: "ENG", "GER", "SPA", "ITA" or "FR".
    /// </summary>
    public static string CurrentLanguage
    {
        get { return "ENG"; }
    }

    public static bool HasKey(string key)
    {
        return false;
    }

    public static string GetData(string key)
    {
        return key;
    }

    /// <summary>
    /// The index-th text of a key holding several (e.g. a name and a description).
    /// </summary>
    public static string GetIndexData(string key, int index)
    {
        return key;
    }

    /// <summary>
    /// One of the texts of a key holding several, picked at random.
    /// </summary>
    public static string GetRandomIndexData(string key)
    {
        return key;
    }
}
