using UnityEngine;

/// <summary>
/// An icon of a party member in the inventory screen: whose it is and the label showing its state
/// (InventoryPartyIcon shows the health there).
/// </summary>
public abstract class InventoryIcon : MonoBehaviour
{
    public string CharacterName;

    public abstract UILabel TextLabel { get; }
}
