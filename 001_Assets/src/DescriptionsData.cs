/*
 * Turns item, equipment and skill names into fixed display text through two static switch lookups,
 * so objects can show a description without each carrying a component that stores it. The
 * equipment lookup covers weapons, rings, accessories, suits and potions, and for an unknown name
 * it logs a message and builds a generic sentence. The skill lookup logs a warning and returns an
 * empty string for an unknown name. Neither method keeps any state, so they can be called in any
 * order and from anywhere.
 */
using UnityEngine;

/// <summary>
/// DescriptionsData is a collection of methods that allow the developers
/// to include unique information about the given objet in the game without having 
/// to revert to monobehavior component sometimes can be data intensive 
/// when you have a large amount of objects.
/// </summary>
public static class DescriptionsData
{
    #region Equipment
    /// <summary>
    /// Returns the text for an equipment or item name. Embedded newline characters split the text
    /// into display lines, and where a bonus exists it sits on the last line. For example,
    /// "ClayDagger" gives three lines, the last being "+2 damage".
    /// </summary>
    public static string GetDescriptionOfEquipment(string equipmentName)
    {
        // A switch on a string compares exactly and case-sensitively, so "clayDagger" or a name
        // with extra spaces falls to the default branch. Item names such as "Healing Potion"
        // contain spaces and must be passed with them.
        switch (equipmentName)
        {
            case "SharpsandDagger":
                return "A sharp dagger.\n+1 damage";

            case "ClayDagger":
                return
                    "A dagger made from clay\nto make it even sharper.\n+2 damage";

            case "CeramicDagger":
                return "A light and very sharp dagger.\n+3 damage";

            case "GlassFiberDagger":
                return
                    "The lightest dagger around.\nIt's also really sharp.\n+4 damage";

            // Upgraded versions are separate keys, so a new tier such as a V4 needs its own case
            // or it gets the generic fallback text.
            case "LightSwordV2":
                return
                    "An upgrade for Nates\npowerfull Light Sword.\n+2 damage and +100% strength";

            case "LightSwordV3":
                return
                    "The ultimate upgrade for\nNates Light Sword.\n+4 damage and +100% strength";

            case "DryWoodStaff":
                return "An old wooden staff.\nNo Bonus";

            case "WoodStaff":
                return "A wooden staff\n+2 damage and +0.2 intelligens";

            case "AshStaff":
                return
                    "A staff cut from an ash tree\nthis is good for channeling magic.\n+3 damage and +0.5 intelligens";

            case "OakStaff":
                return
                    "A powerfull staff made out of oak\nthis channels magic very well\n+4 damage and +1 intelligens";

            case "BasicGloves":
                return "A normal pair of gloves.\n+1 damage";

            case "BrassKnuckles":
                return
                    "A pair of knuckles for\nexstra punching power.\n+2 damage";

            case "IronKnuckles":
                return "A pair of knuckles made of iron.\n+3 damage";

            case "SpikedKnuckles":
                return
                    "A pair of spiked knuckles\nfor making your punches painfull.\n+4 damage";

            case "FireAxeV2":
                return
                    "An upgrade for Myas Fire Axe.\n+2 damage and +100% strength";

            case "FireAxeV3":
                return
                    "The final upgrade of Myas Fire Axe.\n+4 damage and +100% strength";

            //RINGS
            case "PowerRing":
                return
                    "An enchanted ring.\nIt's quite heavy.\n+15% strength";

            case "SmartPendant":
                return
                    "An enchanted ring.\nIt's very pretty.\n+15% intelligens";

            case "ProtectionArmlet":
                return
                    "An armlet made of metal.\nGood for deflecting attacks.\n+2 armor";

            //JITTES
            case "NightGoggles":
                return "See all there is to see.\nDetects traps and hidden rooms";

            case "TrapFinder":
                return "A scout is always prepared.\nDetects traps";

            case "TreasureSensor":
                return "No treasure slips by me!\nDetects hidden rooms";

            case "QuickBoots":
                return "Run like the wind!\n+1 movementspeed";

            case "JumperBoots":
                return "Next best thing to flying!\n+1 jumping power";

            case "WingedBoots":
                return
                    "Noone can catch the wearer of these.\n+1 movement speed and +1 jumping power";

            case "HeroSuit":
                return
                    "Become a real hero of the light.\nNo Bonus";

            case "GaludaSuit":
                return
                    "Become the fanciest apprentice\nin all the dungeons!\nNo Bonus";

            case "GladiatorSuit":
                return
                    "Become a fearsome gladiator.\n+1 attacks pr. round";

            case "GladiatorSuitV2":
                return
                    "This is the armor used \nby the most powerfull gladiators.\n+2 attacks pr. round";

            case "WitchSuit":
                return
                    "Let Tlob embrace the dark powers\nand turn into a witch.\nNo Bonus";

            case "NurseSuit":
                return
                    "Being gentle and caring\nTlob is a perfect nurse.\nNo Bonus";

            case "RageMonster":
                return
                    "Turns K-ken into a raging beast.\nNo Bonus";

            case "AcidMonster":
                return
                    "Turns K-ken into an acidic fiend.\nNo Bonus";

            //ITEMS

            case "Healing Potion":
                return "Restores health points to one character.";

            case "Multi Healing Potion":
                return "Restores health points\nto all player characters.";

            case "Revive Potion":
                return "Revives a nearby fallen\nally with 50% HP and MP.";

            case "Revive All Potion":
                return "Revives all fallen allies\nwith 50% HP and MP.";

            // Logging keeps the unmatched name visible in the console, while the caller still
            // receives usable text. A null name also lands here, because no case matches null.
            default:
                Debug.Log("Couldn't find a description of " + equipmentName);
                // This builds a fallback sentence from the raw name, so "IronSword" gives "This is
                // a IronSword". The returned text therefore always has content, even when no case
                // matched.
                return ("This is a " + equipmentName);
        }
    }
    #endregion Equipment
    #region Skills
    /// <summary>
    /// Returns a single-line description for a skill name, using the same exact, case-sensitive
    /// matching as the equipment lookup. Upgraded variants are separate keys; for example, "Cheer",
    /// "CheerV2" and "CheerV3" describe 2, 3 and 4 extra strength.
    /// </summary>
    public static string GetSkillDescription(string skillName)
    {
        switch (skillName)
        {
            // Keys here must match skill identifiers exactly, since an unmatched name gives no
            // text at all, unlike the equipment fallback.
            case "BlobLaunch":
                return
                    "Jump and do damage upon landing.";

            case "BlobRoll":
                return
                    "Roll the blob damaging all characters it hits.";

            case "BuffArmor":
                return
                    "Gain 3 extra armor for 3 rounds.";

            case "BuffArmorV2":
                return
                    "Gain 3 extra armor for 3 rounds.";

            case "Burst":
                return "Bursts targets with magical damage.";

            case "Charm":
                return "The target can't act the next 3 rounds.";

            case "Cheer":
                return
                    "Target gains 2 extra strength for 3 rounds.";

            case "CheerV2":
                return
                    "Target gains 3 extra strength for 3 rounds.";

            case "CheerV3":
                return
                    "Target gains 4 extra strength for 3 rounds.";

            case "Cleave":
                return
                    "Hit the targets in front of the caster.";

            case "CleaveV2":
                return
                    "Hit the targets in front of the caster.";

            case "CrystalWave":
                return "Make crystals erupt from the ground\nin front of the caster.";

            case "Cure":
                return "Heals all characters in target area.";

            case "DebuffArmor":
                return "Reduces target armor for a short duration";

            case "DrainLife":
                return "Steals life from the target";

            case "DrainLifeV2":
                return "Steals life from the target";

            case "Protect":
                return "Intercept attacks made on an ally for 1 turn.";

            case "Rush":
                return
                    "Gain an extra move this turn.";

            case "Shield":
                return
                    "Target gains 5 armor and magic resist for 3 rounds.";

            case "Stomp":
                return
                    "Damages all target around the caster.";

            case "Whirlwind":
                return
                    "Hit targets around the caster for massive damage.";

            // Unlike the equipment lookup, an unknown skill produces no fallback sentence. A
            // caller that shows the result will show blank text, and the warning names the skill
            // that is missing.
            default:
                Debug.LogWarning("No description for skill " + skillName + " found. Please Add description");
                // An empty string instead of null lets callers concatenate or assign the result
                // without a null check.
                return string.Empty;
        }
    }
    #endregion Skills
}
