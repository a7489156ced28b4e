/*
 * Pairs a trait type with an integer point count, maps each type to an icon sprite name, and looks
 * up its localized name under the key "Trait_" plus the enum name. Serialize writes "type:value",
 * and Deserialize parses that form back. Deserialize keeps the defaults for any part that is
 * missing or unreadable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A character trait and the points gathered in it (PlayerCharacter.Traits).
/// </summary>
[Serializable]
public class Trait
{
    public enum TraitType
    {
        NONE,
        Warrior,
        Pascifist,
        BRAVE,
        LOYAL,
    }

    /// <summary>
    /// Sprite name of each trait's icon (empty: no icon).
    /// </summary>
    public static Dictionary<TraitType, string> PortraitIcons = new Dictionary<TraitType, string>
    {
        { TraitType.NONE, string.Empty },
        { TraitType.Warrior, "icon_warrior" },
        { TraitType.Pascifist, "icon_pascifist" },
        { TraitType.BRAVE, "icon_brave" },
        { TraitType.LOYAL, "icon_loyal" },
    };

    public TraitType traitName;
    public int traitValue;

    public string PortraitString
    {
        get
        {
            string sprite;
            // Types missing from PortraitIcons give an empty string, which TraitDisplay treats as
            // no icon.
            return PortraitIcons.TryGetValue(traitName, out sprite) ? sprite : string.Empty;
        }
    }

    public void AddToValue(int amount)
    {
        // No clamping, so the value can go below zero.
        traitValue += amount;
    }

    public string LocalizedName()
    {
        return LocalizationData.GetData("Trait_" + traitName);
    }

    /// <summary>
    /// "name:value", read back by Deserialize.
    /// </summary>
    public static string Serialize(Trait t)
    {
        // Warrior with 3 points gives "Warrior:3".
        return t.traitName + ":" + t.traitValue;
    }

    public static Trait Deserialize(string s)
    {
        Trait t = new Trait();
        // Null or empty input yields NONE with value 0.
        if (string.IsNullOrEmpty(s))
        {
            return t;
        }

        string[] parts = s.Split(':');
        TraitType type;
        // Parsing ignores case, so "warrior" works, and Enum.TryParse also accepts numeric text
        // such as "2".
        if (Enum.TryParse(parts[0], true, out type))
        {
            t.traitName = type;
        }
        else
        {
            Debug.Log("Unknown trait: " + s);
        }

        int value;
        // A missing or non-numeric value leaves traitValue at 0, and any parts after the second
        // are ignored.
        if (parts.Length > 1 && int.TryParse(parts[1], out value))
        {
            t.traitValue = value;
        }

        return t;
    }
}
