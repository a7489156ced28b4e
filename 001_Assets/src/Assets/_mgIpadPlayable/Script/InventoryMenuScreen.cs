/*
 * Drives the inventory menu by copying the PlayerInventory singleton's item and equipped arrays
 * into on-screen slot widgets, and turns slot actions into equip or use calls on that inventory.
 * Every change (equip, use) is followed by a refresh, so the slots always show the inventory's
 * current contents. MenuScreenHandler sends "Display" after activating this screen, which resets
 * the description labels and refreshes both slot lists. The State field holds the interaction
 * mode, and CastFinished returns it to SELECTING_ITEM.
 */
using UnityEngine;
using System.Collections.Generic;


public class InventoryMenuScreen : InstancedMonoBehaviour<InventoryMenuScreen>
{

	
	public enum InventoryState
	{
		SELECTING_ITEM,
		ITEM_SELECTED,
		USING,
		EQUIPPING,
		SELETING_EQUIP_SLOT,
		USING_WAIT,
	}
	
	public List<InventoryItemSlot> InventorySlots;
	public List<InventoryItemSlot> EquippedSlots;
	public List<InventoryPartyIcon> PartySlots;
	
	public UILabel DescLabel, NameLabel, EquipLabel;
	
	public InventoryState State = InventoryState.SELECTING_ITEM;
	
	void Display()
	{
		SetDefaultDescription();
		
		DoUpdate();
	}
	
	void UpdateInventoryItems()
	{
		// Slot i mirrors Items[i]: with 10 slots and 8 items, slots 8 and 9 are cleared. An item
		// whose remaining count is 0 also shows as empty.
		for(int i = 0; i < InventorySlots.Count; i++)
		{
			Item item = i >= InstancedMonoBehaviour<PlayerInventory>.Instance.Items.Length ? null : InstancedMonoBehaviour<PlayerInventory>.Instance.Items[i];
			
			if(item == null)
			{
				InventorySlots[i].SetItem(null);
			}
			else
			{
				Debug.Log("IE: " + InstancedMonoBehaviour<PlayerInventory>.Instance.ItemCountLeftInInventory(item) + " " + item);
				if(InstancedMonoBehaviour<PlayerInventory>.Instance.ItemCountLeftInInventory(item) > 0)
				{
					Debug.Log("#DSAads " + i);
					InventorySlots[i].SetItem(item);
				}
				else
				{
					InventorySlots[i].SetItem(null);					
				}
			}
		}
	}
	
	void UpdateEquippedItems()
	{
		// Exactly three equipped slots are assumed, so EquippedSlots and EquippedItems each need
		// at least three entries.
		for(int i = 0; i < 3; i++)
		{
			Item item = InstancedMonoBehaviour<PlayerInventory>.Instance.EquippedItems[i];
			
			
			EquippedSlots[i].SetItem(item);
		}
	}
	
	public void EquipItemFromSlot(int fromSlot, int toSlot)
	{
		InstancedMonoBehaviour<SoundManager>.Instance.GetManager("UI").PlayClip("inventory_item_equip", SoundManager.EFFECT_SOUND);
		
		// Both lists are refreshed after the move because equipping changes the backpack and
		// equipped arrays together.
		InstancedMonoBehaviour<PlayerInventory>.Instance.EquipItemBySlotIndex(fromSlot, toSlot);
		UpdateInventoryItems();
		UpdateEquippedItems();
	}
	
	public void UseItemFromSlot(int fromSlot, InventoryPartyIcon partyIcon)
	{		
		Item item = InstancedMonoBehaviour<PlayerInventory>.Instance.Items[fromSlot];
		if(item != null)
		{
			// An unusable item shows a message and returns early, skipping the refresh, since
			// nothing changed.
			if(!item.CanBeUsedInInventory)
			{
				InstancedMonoBehaviour<InfoBox>.Instance.AddLocalizedMessageToQueue("InventoryMenu_CannotBeUsedFromInventory", true, 1f);
				return;
			}
			
			// The cast coroutine runs on this screen's MonoBehaviour, and the item is consumed
			// right after it starts, not when the cast ends.
			StartCoroutine(item.NewInventoryCast(partyIcon, null));
			InstancedMonoBehaviour<PlayerInventory>.Instance.UseItem(item);
		}
		
		
		DoUpdate();
	}
	
	
	
	/// <summary>
	/// Same flow as UseItemFromSlot, but it reads from the equipped array instead of the backpack.
	/// </summary>
	public void UseItemFromEquipSlot(int fromSlot, InventoryPartyIcon partyIcon)
	{
		Item item = InstancedMonoBehaviour<PlayerInventory>.Instance.EquippedItems[fromSlot];
		if(item != null)
		{
			if(!item.CanBeUsedInInventory)
			{
				InstancedMonoBehaviour<InfoBox>.Instance.AddLocalizedMessageToQueue("InventoryMenu_CannotBeUsedFromInventory", true, 1f);
				return;
			}
			StartCoroutine(item.NewInventoryCast(partyIcon, null));
			InstancedMonoBehaviour<PlayerInventory>.Instance.UseItem(item);
		}
		
		
		DoUpdate();
	}
	
	public void SetDescription(InventoryItemSlot inventoryItemSlot)
	{
		// The slot's IsEquippedSlot flag picks which array Index points into. An empty slot leaves
		// the labels showing their previous text.
		Item itemToShow = inventoryItemSlot.IsEquippedSlot ? InstancedMonoBehaviour<PlayerInventory>.Instance.EquippedItems[inventoryItemSlot.Index]  : InstancedMonoBehaviour<PlayerInventory>.Instance.Items[inventoryItemSlot.Index];
		
		if(itemToShow != null)
		{
			NameLabel.text = itemToShow.Name;
			DescLabel.text = itemToShow.Description;	
		}
	}
	
	public void DoUpdate()
	{
		UpdateInventoryItems();
		UpdateEquippedItems();
	}
	
	public void UpdateEquippedItems(Item[] equippedItems)
	{
		
		for(int i = 0; i < 3; i++)
		{
			if(equippedItems[i] != null)
			{
			}
		}
		
		int lastUsed = 0;
		foreach(PlayerCharacter pc in InstancedMonoBehaviour<PlayerTeam>.Instance.GetAllCharacters())
			lastUsed++;
	}
	
	public void SetDescription(Item item)
	{
	}
	
	public void SelectItem(GameObject obj)
	{
		if(State != InventoryState.SELECTING_ITEM)
			return;
	}
	
	public void ItemOptionSelected(string option)
	{
	}
	
	void EquipSlotSelected(string index)
	{
	}
	
	void SwitchToSelectEquipSlotState()
	{
	}
	
	bool AllEquipSlotsFull()
	{
		
		// Returns true only when none of the three equipped entries is null.
		for(int i = 0; i < 3; i++)
			if(PlayerInventory.Instance.EquippedItems[i] == null)
					return false;
		
		return true;
	}
	
	public void NewInventoryUse(Item item, NewInventoryPartySlot slot)
	{
	}
	
	public void NewInventoryUseSlot(int itemSlot, Item item, NewInventoryPartySlot slot)
	{
	}
	
	public void UsePortraitClicked(GameObject portraitClicked)
	{
	}
	
	public void CastFinished()
	{
		Debug.Log("Castin finished");
		// State is reset before the "Cancel" option is sent, so the menu goes back to item
		// selection.
		State = InventoryState.SELECTING_ITEM;
		ItemOptionSelected("Cancel");
	}
	
	void SwitchToUseState()
	{
	}
	
	public void SetDefaultDescription()
	{
		NameLabel.text = string.Empty;
		// The name is blanked, and the description falls back to the localized default text.
		DescLabel.text = LocalizationData.GetData("DefaultItemBoxDescription");
	}
}
