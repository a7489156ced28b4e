/*
 * Holds a fixed per-level stat table for two named player characters, built once by the static
 * constructor. Lookups go from a character's name to its list of rows, then to the row whose Level
 * matches. Each row gives max health, three stats and the XP needed for the next level.
 */
using System.Collections.Generic;
using UnityEngine;

public static class PlayerCharacterData
{
    public static Dictionary<string,List<PCData>> Data;

    public static PCData GetDataForCurrentLevel(PlayerCharacter pc)
    {
        // Uses the character's current name and level.
        return GetDataForLevel(pc.Name, pc.Level);
    }

    public static PCData GetDataForLevel(string name, int level)
    {
        // An unknown name throws KeyNotFoundException. A level with no row, such as 8, makes
        // List.Find return null, so callers must handle null.
        return Data[name].Find(x=> x.Level == level);
    }

    static PlayerCharacterData()
    {
        Data = new Dictionary<string, List<PCData>>();
        Data.Add("Taltaren", new List<PCData>());
        Data.Add("Tlob", new List<PCData>());

        // Arguments are level, max health, strength, speed, intelligence and XP to next. For
        // example, level 3 here gives 80 health and needs 120 XP.
        Data["Taltaren"].Add(new PCData(1,64,10,15,5,30));
        Data["Taltaren"].Add(new PCData(2,72,10,15,5,60));
        Data["Taltaren"].Add(new PCData(3,80,11,16,6,120));
        Data["Taltaren"].Add(new PCData(4,85,11,16,6,240));
        Data["Taltaren"].Add(new PCData(5,97,12,17,7,280));
        Data["Taltaren"].Add(new PCData(6,104,12,17,7,350));
        // Level 7 is the last row, so higher levels find no data.
        Data["Taltaren"].Add(new PCData(7,112,13,18,8,500));

        // This character has the same XP curve but lower health and strength and higher
        // intelligence. For example, level 1 gives 27 health and 15 intelligence.
        Data["Tlob"].Add(new PCData(1,27,5,10,15,30));
        Data["Tlob"].Add(new PCData(2,34,5,10,15,60));
        Data["Tlob"].Add(new PCData(3,37,6,11,16,120));
        Data["Tlob"].Add(new PCData(4,42,6,11,16,240));
        Data["Tlob"].Add(new PCData(5,45,7,12,17,280));
        Data["Tlob"].Add(new PCData(6,48,7,12,17,350));
        Data["Tlob"].Add(new PCData(7,51,8,13,18,500));
    }

    public class PCData
    {
        public int Level;
        public int MaxHealth;

        public int StrengthAtLevel;
        public int SpeedAtLevel;
        public int IntelligenceAtLevel;

        public int XPRequiredForNext;

        public PCData(int level, int maxHealth, int strengthAtLevel, int speedAtLevel, int intelligenceAtLevel, int xpRequiredForNext)
        {
            Level = level;
            MaxHealth = maxHealth;
            StrengthAtLevel = strengthAtLevel;
            SpeedAtLevel = speedAtLevel;
            IntelligenceAtLevel = intelligenceAtLevel;
            XPRequiredForNext = xpRequiredForNext;
        }
    }
}
