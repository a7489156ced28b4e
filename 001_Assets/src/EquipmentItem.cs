using System;
using UnityEngine;

/// <summary>
/// A representation of the permanent upgrades to a character
/// This includes rings, jittes and staffs.
/// </summary>
public class EquipmentItem : MonoBehaviour
{
    public EquipmentSlot Slot;
    public string ItemName;
    public string IconName;
    public string Description;
    public int StrengthBonus;
    public int SpeedBonus;
    public int IntelligenceBonus;

    public enum EquipmentSlot
    {
        RING,
        JITTE,
        STAFF
    }

    public string GetFullDescription
    {
        get
        {
            return ItemName + "\n" + Description;
        }
    }

    public static EquipmentItem GetItem(string name)
    {
        return Array.Find<EquipmentItem>(FindObjectsOfType<EquipmentItem>(), x => x.ItemName == name);
    }
}
