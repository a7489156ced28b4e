using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Localized texts by key, read from the game's data file data/localization.txt: a header line
/// naming the columns (KEY, then the language codes), then one tab-separated line a text. A key
/// on several lines holds several texts, indexed in file order (e.g. a name, then a description).
/// An empty cell falls back to the English text.
/// </summary>
public static class LocalizationData
{
    /// <summary>
    /// The language codes in the order of the saved "UseLanguage" setting.
    /// </summary>
    public static readonly string[] Languages = { "ENG", "GER", "SPA", "ITA", "FR" };

    private static Dictionary<string, List<Dictionary<string, string>>> texts;

    /// <summary>
    /// Language code of the texts: "ENG", "GER", "SPA", "ITA" or "FR".
    /// </summary>
    public static string CurrentLanguage
    {
        get
        {
            int language = P31Prefs.getInt("UseLanguage", 0);
            return language >= 0 && language < Languages.Length ? Languages[language] : Languages[0];
        }
    }

    public static bool HasKey(string key)
    {
        return key != null && Texts.ContainsKey(key);
    }

    public static string GetData(string key)
    {
        return GetIndexData(key, 0);
    }

    /// <summary>
    /// The index-th text of a key holding several (e.g. a name and a description).
    /// </summary>
    public static string GetIndexData(string key, int index)
    {
        return GetText(key, index, CurrentLanguage);
    }

    /// <summary>
    /// One of the texts of a key holding several, picked at random.
    /// </summary>
    public static string GetRandomIndexData(string key)
    {
        return GetIndexData(key, HasKey(key) ? Random.Range(0, Texts[key].Count) : 0);
    }

    /// <summary>
    /// The index-th text of key in a language; the key itself when the file has no such text.
    /// </summary>
    public static string GetText(string key, int index, string language)
    {
        if (!HasKey(key) || index < 0 || index >= Texts[key].Count)
        {
            Debug.Log("Missing localized text: " + key + " " + index);
            return key;
        }

        Dictionary<string, string> row = Texts[key][index];
        string text;
        return row.TryGetValue(language, out text) && text != string.Empty ? text : row[Languages[0]];
    }

    private static Dictionary<string, List<Dictionary<string, string>>> Texts
    {
        get
        {
            if (texts == null)
            {
                texts = Load(Path.Combine(System.AppContext.BaseDirectory, "data", "localization.txt"));
            }
            return texts;
        }
    }

    private static Dictionary<string, List<Dictionary<string, string>>> Load(string path)
    {
        var result = new Dictionary<string, List<Dictionary<string, string>>>();
        string[] lines = File.ReadAllLines(path);
        string[] header = lines[0].Split('\t');

        for (int i = 1; i < lines.Length; i++)
        {
            string[] cells = lines[i].Split('\t');
            if (cells[0] == string.Empty)
            {
                continue;
            }

            var row = new Dictionary<string, string>();
            for (int c = 1; c < cells.Length && c < header.Length; c++)
            {
                row[header[c]] = cells[c];
            }

            if (!result.ContainsKey(cells[0]))
            {
                result[cells[0]] = new List<Dictionary<string, string>>();
            }
            result[cells[0]].Add(row);
        }

        return result;
    }
}
