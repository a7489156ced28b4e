/// <summary>
/// The journal's texts by id. For now every text is its id.
/// </summary>
public class LocalizationManager
{
    public static LocalizationManager Instance;

    public string Language = "English";

    public LocalizationManager()
    {
        Instance = this;
    }

    public void LoadLanguage(string language)
    {
        Language = language;
    }

    public string GetText(string id)
    {
        return id;
    }
}
