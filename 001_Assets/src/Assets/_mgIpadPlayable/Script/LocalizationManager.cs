using System.Collections.Generic;

/// <summary>
/// The journal's texts by id, from the game's one language file (see LocalizationData), in the
/// language loaded by name.
/// </summary>
public class LocalizationManager
{
    public static LocalizationManager Instance;

    private static readonly Dictionary<string, string> LanguageCodes = new Dictionary<string, string>
    {
        { "English", "ENG" },
        { "German", "GER" },
        { "Spanish", "SPA" },
        { "Italian", "ITA" },
        { "French", "FR" },
    };

    /// <summary>
    /// Language code of the texts.
    /// </summary>
    public string Language = "ENG";

    public LocalizationManager()
    {
        Instance = this;
    }

    public void LoadLanguage(string language)
    {
        string code;
        Language = LanguageCodes.TryGetValue(language, out code) ? code : language;
    }

    public string GetText(string id)
    {
        return LocalizationData.GetText(id, 0, Language);
    }
}
