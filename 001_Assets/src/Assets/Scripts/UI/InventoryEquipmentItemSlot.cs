/*
 * Shows an equipment item's icon, looked up by name, and tints the background green if it is
 * equipped and white if not.
 */
using UnityEngine;

public class InventoryEquipmentItemSlot : MonoBehaviour
{
    public string Item;
    public UISprite Icon;
    public UISprite BG;

    public void Initialize(string itemName, bool equipped)
    {
        Item = itemName;
        Icon.spriteName = EquipmentItem.GetItem(itemName).IconName;
        BG.color = (equipped ? Color.green : Color.white);
    }
}
