/*
 * Handles drops of an inventory icon. An equipped-slot item dropped on a party icon is used from
 * the equip slot, a bag item dropped on an equipped slot is equipped, and a bag item dropped on a
 * party icon is used from the bag. Other drops change nothing, but the base release still runs.
 */
using System;
using UnityEngine;

public class InventoryItemDragDrop : UIDragDropItem
{

    protected override void OnDragDropStart()
    {


        // Raises the dragged sprite's depth so it draws above the other slots while it moves.
        GetComponent<UISprite>().depth = 10;

        base.OnDragDropStart();
    }

    protected override void OnDragDropRelease(GameObject surface)
    {
        if (surface != null)
        {
            InventoryMenuScreen.Instance.SetDefaultDescription();

            if (GetComponent<InventoryItemSlot>() && GetComponent<InventoryItemSlot>().IsEquippedSlot)
            {
                var partyIcon = surface.GetComponent<InventoryPartyIcon>();
                if (partyIcon)
                {
                    var index = GetComponent<InventoryItemSlot>().Index;
                    InventoryMenuScreen.Instance.UseItemFromEquipSlot(index, partyIcon);
                }
            }
            else
            {
                // A bag item dropped on another bag slot is ignored, since only equipped slots
                // accept it.
                var slot = surface.GetComponent<InventoryItemSlot>();
                if (slot != null)
                {
                    if (slot.IsEquippedSlot)
                    {
                        var itemIndex = GetComponent<InventoryItemSlot>().Index;
                        var slotIndex = slot.Index;
                        InventoryMenuScreen.Instance.EquipItemFromSlot(itemIndex, slotIndex);

                    }
                }
                else
                {
                    var partyIcon = surface.GetComponent<InventoryPartyIcon>();
                    if (partyIcon)
                    {
                        var myIndex = transform.GetComponent<InventoryItemSlot>().Index;
                        InventoryMenuScreen.Instance.UseItemFromSlot(myIndex, partyIcon);
                    }
                }
            }
        }
        base.OnDragDropRelease(surface);
    }
}
