/*
 * Holds the player's item stacks, three equip slots, quest items and spirit gauge, and writes them
 * to and reads them from PlayerPrefsX under fixed keys. An Item object carries its own StackCount,
 * and the same object can sit in several equip slots, one unit per slot, so equipping is limited
 * by how many units are not yet slotted. Consuming lowers StackCount, then clears emptied stacks
 * and any slots the remaining count no longer covers. The registered InventoryMenuScreen hears of
 * changes only from methods that call SendInventoryDataToGUI, UnequipItem or ForceGUIUpdate.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PlayerInventory : InstancedMonoBehaviour<PlayerInventory> 
{
	public int MaxSpirit = 10;
	public int SpiritGainedPerAttackTaken = 1;
	public int SpiritGainedPerAttackDone = 1;
	public int SavedSpirit = 0;
	public int CurrentSpirit = 0;
	
	/// <summary>
	/// Five entries, one per item type; a repeated type merges into its existing entry.
	/// </summary>
	public Item[] Items = new Item[5];
	/// <summary>
	/// Slots reference objects from the stacks; one object may fill several slots.
	/// </summary>
	public Item[] EquippedItems = new Item[3];
	public bool[] EquippedItemsUsed = new bool[3];

	public List<string> Equipment;

	public void GainSpirit(int amount)
	{
		// Kept within 0..MaxSpirit: 8 of 10 plus 5 gives 10.
		CurrentSpirit = Mathf.Clamp(CurrentSpirit + amount, 0, MaxSpirit);
	}
	
	public bool HasEnoughSpirit(int cost)
	{
		return CurrentSpirit >= cost;
	}
	
	public void RemoveSpirit(int amount)
	{
		// The caller must check HasEnoughSpirit first; going below zero leaves the negative value
		// stored and throws.
		CurrentSpirit -= amount;
		if(CurrentSpirit < 0)
			throw new Exception("Spirit less than 0 - too much spirit removed (???)");
	}
	
	public int FullEquipSlots 
	{
		get
		{
			int count = 0;
			// Counts the filled slots among the three.
			for(int i = 0; i < 3; i++)
			{
				if(EquippedItems[i] != null)
					count++;
			}
			return count;
		}
	}
	
	public List<NamedQuestItem> questItems;
	
	// Use this for initialization
	void Start() 
	{
	}

	//internal function to add items to the inventory
	private void InternalAddItem(Item item)
	{
		//check if item is already in the inventory
		for(int i = 0; i < Items.Length; i++)
		{
			//check if item already exists, and if so, add to item's stack instead
			if(Items[i] != null && Items[i].GetType() == item.GetType())
			{
				//inventory already has item, add quantity
				Items[i].StackCount += item.StackCount;
				// The passed object is discarded and only its count is merged, so existing slot
				// references stay valid.
				SendInventoryDataToGUI();
				return;
			}
		}
		
		//If not - add to inventory
		for(int i = 0; i < Items.Length; i++)
		{
			if(Items[i] == null)
			{
				// With no free entry, the item is not stored.
				Items[i] = item;
				SendInventoryDataToGUI();
				break;
			}
		}
	}
	
	public void SendInventoryDataToGUI()
	{
		if(InstancedMonoBehaviour<InventoryMenuScreen>.Instance == null)
			return;
		// Silently skipped when no menu screen exists; sends the equip slots only.
		InstancedMonoBehaviour<InventoryMenuScreen>.Instance.UpdateEquippedItems(EquippedItems);
	}
	

	public bool HasEnoughToEquip(Item item)
	{
		int inventoryAmount = item.StackCount;
		int equippedAmount = EquippedCount(item);
		// Strict test: a stack of 3 can fill at most 3 slots.
		var allow = equippedAmount < inventoryAmount;
		return allow;
	}
	
	bool HasEnoughToKeepEquipped(Item item)
	{
		int inventoryAmount = item.StackCount;
		int equippedAmount = EquippedCount(item);
		// Allows equality for checks right after a use: a stack of 1 in 2 slots fails and a slot
		// is freed.
		var allow = equippedAmount <= inventoryAmount;
		return allow;
	}
	
	public int EquippedCount(Item item)
	{
		int count = 0;
		for(int i = 0; i < 3; i++)
		{
			// Counts slots holding this exact object, by ==.
			if(EquippedItems[i] == item)
			{
				count++;
			}
		}
		return count;
	}
	
	public int ItemCountLeftInInventory(Item item)
	{
		int equippedCount = EquippedCount(item);
		// E.g. StackCount 2 with one slot filled leaves 1 unequipped.
		int left = item.StackCount - equippedCount;
		return left;
	}
	
	//equip to first available slot
	public void TryEquipItem(Item item)
	{
		//find first free equip slot
		for(int i = 0; i < 3; i++)
		{
			// Only the first empty slot is offered to EquipItem; if it refuses, nothing else is
			// tried.
			if(EquippedItems[i] == null)
			{
				EquipItem(item, i);
				break;
			}
		}
	}
	
	public void EquipItem(Item item, int index)
	{
		// Overwrites the target slot when allowed.
		if(HasEnoughToEquip(item))
		{
			EquippedItems[index] = item;
			SendInventoryDataToGUI();
		}
	}
	
	public void EquipItemBySlotIndex(int fromIndex, int toIndex)
	{
		// Takes the item from an inventory entry; an empty entry does nothing, the target slot is
		// overwritten, and no refresh is sent.
		var item = Items[fromIndex];
		if(item == null)
			return;
		
		if(HasEnoughToEquip(item))
		{
			EquippedItems[toIndex] = item;
		}
	}
	
	public void UnequipItem(int index)
	{
		EquippedItems[index] = null;
		Debug.Log ("UNEQUIPPING " + index);
		SendInventoryDataToGUI();
	}

	public void UseItem(Item item)
	{
		// No refresh call here; the screen only hears of it when RemoveItemsIfNotEnoughInInventory
		// frees a slot through UnequipItem.
		item.StackCount--;
		RemoveItems();
		RemoveItemsIfNotEnoughInInventory();
	}
	
	void ForceGUIUpdate()
	{
		// Asks the screen for a full update instead of passing the equip slots.
		InstancedMonoBehaviour<InventoryMenuScreen>.Instance.DoUpdate();
	}
	
	//slot id = index in equippedItems array
	public void UseItem(int slot)
	{
		var item = EquippedItems[slot];
		item.StackCount--;
		// Only this slot is freed when the lowered stack can't cover every slot.
		if(!HasEnoughToKeepEquipped(item))
		{
			EquippedItems[slot] = null;
		}
		RemoveItems();
		SendInventoryDataToGUI();
	}
	
	public void RemoveItemsIfNotEnoughInInventory()
	{
		// Backwards walk frees the later slots first: a stack of 1 in slots 1 and 2 frees slot 2,
		// then slot 1 counts 1 and stays.
		for(int i = EquippedItems.Length-1; i >= 0; i--)
		{
			if(EquippedItems[i] != null)
			{
				Debug.Log (EquippedItems[i]);
				Debug.Log (EquippedItems[i].StackCount + " " + EquippedCount(EquippedItems[i]));
				int count = EquippedCount(EquippedItems[i]);
				if(EquippedItems[i].StackCount < count)
				{
					UnequipItem(i);
				}
			}
		}
	}
	
	private void RemoveItems()
	{
		for(int i = 0; i < Items.Length; i++)
		{
			// Emptied stacks leave the item list and all equip slots.
			if(Items[i] != null && Items[i].StackCount <= 0)
			{
				Items[i] = null;
			}
		}
		
		for(int i = 0; i < EquippedItems.Length; i++)
		{
			if(EquippedItems[i] != null && EquippedItems[i].StackCount <= 0)
			{
				EquippedItems[i] = null;
			}
		}
	}
	
	public void RemovedUsedEquippedItems()
	{
		for(int i = EquippedItemsUsed.Length-1; i >= 0; i--)
		{
			// Each flagged slot uses one unit; all flags end cleared, and no refresh is sent.
			if(EquippedItemsUsed[i])
			{
				Item item = EquippedItems[i];
				item.StackCount--;
				if(!HasEnoughToKeepEquipped(item))
				{
					EquippedItems[i] = null;
				}
			}
			EquippedItemsUsed[i] = false;
		}
		RemoveItems();
	}
	
	public void AddItem(Item i, int count = 1)
	{
		Debug.Log (i, this);
		// Overwrites any StackCount the object held.
		i.StackCount = count;
		if(i is NamedQuestItem)
		{
			questItems.Add((NamedQuestItem) i);
		}
		else
		{
			InternalAddItem(i);
		}
		
	}
	
	public bool HasQuestItem(string name)
	{
		// "ANY" succeeds even when no quest item is held.
		if(name == "ANY")
		{
			return true;
		}
		if(questItems.Find(x => x.Name == name) == null)
		{
			return false;
		}
		return true;
	}
	
	public void ResetEquippedItems()
	{
		for(int i = 0; i < EquippedItemsUsed.Length; i++)
		{
			EquippedItemsUsed[i] = false;
		}
	}
	
	//deserialize items from format "itemname_count"
	private void AddItemBySerializedString(string s)
	{
		// Parses "TypeName_count", e.g. "SpiritPotion_2"; names outside the four cases are logged.
		var split = s.Split('_');
		int amount = Convert.ToInt32(split[1]);
		switch(split[0])
		{
		case "HealingPotion":
			AddItem(new HealingPotion(), amount);
			break;
		case "RevivePotion":
			AddItem(new RevivePotion(), amount);
			break;
		case "SpiritPotion":
			AddItem(new SpiritPotion(), amount);
			break;
		case "TeamHealPotion":
			AddItem(new TeamHealPotion(), amount);
			break;
		default:
			Debug.LogError("Type " + split[0] + " not supported by serialized string");
			break;
		}
	}
	
	private void EquipItemBySerializedString(string s)
	{
		Item item = GetItemInInventoryBySerializedName(s);
		if(item != null)
		{
			TryEquipItem(item);
		}
	}
	
	private Item GetItemInInventoryBySerializedName(string s)
	{
		foreach(var item in Items)
		{
			// Compared against the runtime type name that SaveLevelData writes.
			if(item != null && item.GetType().Name == s)
				return item;
		}
		return null;
	}
	
	public void SaveLevelData()
	{
		List<string> items = new List<string>();
		
		//save general inventory items
		foreach(var item in Items)
		{
			if(item == null)
				continue;
			if(item is NamedQuestItem)
				continue;
			// Inventory entries keep their count, e.g. "HealingPotion_4".
			string itemName = item.GetType().Name + "_" + item.StackCount;
			Debug.Log (itemName);
			items.Add(itemName);
		}
		PlayerPrefsX.SetStringArray("PlayerInventory", items.ToArray());
		
		//equipped items
		items.Clear();
		foreach(var item in EquippedItems)
		{
			if(item == null)
				continue;
			if(item is NamedQuestItem)
				continue;
			// Only the type name is saved, once per filled slot, so duplicates repeat and are
			// equipped again one by one.
			string itemName = item.GetType().Name;
			Debug.Log (itemName);
			items.Add(itemName);
		}
		PlayerPrefsX.SetStringArray("PlayerInventoryEquipped", items.ToArray());
	}
	
	public void LoadLevelData()
	{
		//load general inventory items
		string[] items = PlayerPrefsX.GetStringArray("PlayerInventory");
		// Stacks are rebuilt first because equip entries are matched against Items; loaded items
		// add to any already held.
		foreach(var item in items)
		{
			AddItemBySerializedString(item);
		}
		
		//load equipped items
		items = PlayerPrefsX.GetStringArray("PlayerInventoryEquipped");
		foreach(var item in items)
		{
			EquipItemBySerializedString(item);
		}
	}
}
