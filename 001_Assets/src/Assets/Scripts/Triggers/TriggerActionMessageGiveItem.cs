/*
 * Gives out the configured items when triggered, routing each GiveItemData by its type. Custom
 * items go through Unity SendMessage to a method on this GameObject named by CustomItem, and named
 * quest items go straight into the player inventory. Potions go through GiveItem, which adds them,
 * plays the optional clip and queues a localized "item found" line after MessageDelay seconds.
 */
using System.Collections.Generic;

using UnityEngine;

public class TriggerActionMessageGiveItem : GenericTriggerAction
{
    public enum ItemType
    {
        NONE,
        CUSTOM_ITEM,
        NAMED_QUEST_ITEM,
        HEALING_POTION,
        REVIVE_POTION
    }

    [System.Serializable]
    public class GiveItemData
    {
        public ItemType Type;
        public string CustomItem;
        public int Count;
    }

    public string Message;
    public float MessageDelay = 0.5f;

    public List<GiveItemData> Items;

    public AudioClip PlayClipOnItemGiven;

    public override void DoAction(TriggerBase b)
    {
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i].Type == ItemType.CUSTOM_ITEM)
            {
                // CustomItem is a method name. For example, CustomItem "C1P1DoorKey" with Count 3
                // calls the method below, which adds exactly one Key whatever the count. Because
                // no receiver is required, an unmatched name does nothing.
                SendMessage(Items[i].CustomItem, Items[i].Count, SendMessageOptions.DontRequireReceiver);

                continue;
            }
            
            if (Items[i].Type == ItemType.NAMED_QUEST_ITEM)
            {
                InstancedMonoBehaviour<PlayerInventory>.Instance.AddItem(new NamedQuestItem(Items[i].CustomItem), Items[i].Count);
                continue;
            }
            
            // NONE and the potion types reach GiveItem, where NONE falls to the default branch and
            // only logs.
            GiveItem(Items[i].Type, Items[i].Count);
        }

        b.Use();
    }

    void PlaySound()
    {
        if (PlayClipOnItemGiven == null)
        {
            return;
        }

        // A delay of zero or less plays at once. Otherwise the clip waits the same MessageDelay as
        // the queued item text, so sound and message appear together.
        if (MessageDelay <= 0)
        {
            SoundManager.PlaySound("UI", PlayClipOnItemGiven, SoundManager.EFFECT_SOUND);
        }
        else
        {
            LAHelpers.ExecuteIn(MessageDelay, () =>
            {
                SoundManager.PlaySound("UI", PlayClipOnItemGiven, SoundManager.EFFECT_SOUND);
            });
        }
    }

    void GiveItem(ItemType type, int count)
    {
        // With no PlayerInventory instance, a potion gives nothing, plays no sound and queues no
        // message.
        if (!InstancedMonoBehaviour<PlayerInventory>.Instance)
        {
            return;
        }

        switch (type)
        {
            case ItemType.HEALING_POTION:
                {
                    PlaySound();
                    InstancedMonoBehaviour<PlayerInventory>.Instance.AddItem(new HealingPotion(), count);

                    LAHelpers.ExecuteIn(MessageDelay, () =>
                    {
                        // The queued line is GetItemString applied to index 0 of the
                        // Item_GreenPotion localization entry. The count given is not part of the
                        // text.
                        InstancedMonoBehaviour<InfoBox>.Instance.AddMessageToQueue(GetItemString(LocalizationData.GetIndexData("Item_GreenPotion", 0)
                            ), false, 1f);
                    });
                }
                break;

            case ItemType.REVIVE_POTION:
                {
                    PlaySound();
                    InstancedMonoBehaviour<PlayerInventory>.Instance.AddItem(new RevivePotion(), count);

                    LAHelpers.ExecuteIn(MessageDelay, () =>
                    {
                        InstancedMonoBehaviour<InfoBox>.Instance.AddMessageToQueue(GetItemString(LocalizationData.GetIndexData("Item_PurplePotion", 0)
                            ), false, 1f);
                    });
                 }
                break;

            default:
                Debug.Log("Item not found");
                break;
        }
    }

    string GetItemString(string itemName)
    {
        string result = LocalizationData.GetData("ItemFound");
        // If ItemFound localizes to "Found:" and itemName is "Green Potion", the result is "Found:
        // Green Potion".
        return result + " " + itemName;
    }

    void C1P1DoorKey(int count)
    {
        InstancedMonoBehaviour<PlayerInventory>.Instance.AddItem(new NamedQuestItem("Key"), 1);
    }
}
