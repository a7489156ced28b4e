/*
 * Side-quest entry in chapter selection. It colours three stars by completed objectives and allows
 * play only when the quest is not yet done and all its required levels and side quests are
 * complete. GiveRewards picks one of three reward descriptions by index. It passes each name and
 * count pair to GiveReward, which runs the matching inventory action count times and then saves
 * the inventory and preferences.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SideQuestSelectionButton : ChapterSelectionButton
{
    [TextAreaT]
    public string Description;

    public SideQuestRewardDescription RewardDescription1,RewardDescription2, RewardDescription3;
    public UISprite[] Star;

    /// <summary>
    /// Maps reward names to actions that each add one item. A name not listed here grants nothing.
    /// </summary>
    public static Dictionary<string, Action> RewardDelegates = new Dictionary<string, Action>()
    {
        {"Healing Potion", () => { InstancedMonoBehaviour<PlayerInventory>.Instance.AddItem(new HealingPotion(), 1); }},
        {"Revive Potion", () => { InstancedMonoBehaviour<PlayerInventory>.Instance.AddItem(new RevivePotion(), 1); }},
        {"Spirit Potion", () => { InstancedMonoBehaviour<PlayerInventory>.Instance.AddItem(new SpiritPotion(), 1); }}
    };

    public static void GiveReward(string reward, int count)
    {
        Debug.Log("Giving reward: " + reward);
        for (int i = 0; i < count; i++)
        {
            // An unknown name ends the loop at once, but the save below still runs.
            if (!RewardDelegates.ContainsKey(reward))
                break;

            Debug.Log("Gave " + reward);
            RewardDelegates[reward]();
        }

        InstancedMonoBehaviour<PlayerInventory>.Instance.SaveLevelData();
        P31Prefs.synchronize();
    }

    public override void UpdateIcon()
    {
        var result = CompletedSideQuestData.GetDataById(Id);
        if (result == null)
        {
            // No saved record means no objective was completed, so all three stars are grey.
            Star[0].color = Color.grey;
            Star[1].color = Color.grey;
            Star[2].color = Color.grey;
        }
        else
        {
            Star[0].color = result.CompletedObjectives[0] ? Color.white : Color.grey;
            Star[1].color = result.CompletedObjectives[1] ? Color.white : Color.grey;
            Star[2].color = result.CompletedObjectives[2] ? Color.white : Color.grey;
        }
    }

    public override bool CanPlay()
    {
        // A side quest that is already completed cannot be replayed.
        if (LevelScript.HasCompletedSideQuest(Id))
            return false;

        if (!RequiresLevelsCompleted.TrueForAll(x => LevelScript.HasCompletedLevel(x.Id)))
            return false;

        if (!RequiresSidequestsCompleted.TrueForAll(x => LevelScript.HasCompletedSideQuest(x.Id)))
            return false;

        return true;
    }

    public void GiveRewards(int index)
    {
        SideQuestRewardDescription desc = null;

        switch (index)
        {
            case 0:
                desc = RewardDescription1;
                break;

            case 1:
                desc = RewardDescription2;
                break;

            case 2:
                desc = RewardDescription3;
                break;
        }

        // Any index other than 0, 1 or 2 leaves desc null, so nothing is granted.
        if (desc == null)
            return;
                
        for (int i = 0; i < desc.RewardNames.Count; i++)
        {
            // Names and counts are paired by position, so RewardCounts needs at least as many
            // entries as RewardNames.
            GiveReward(desc.RewardNames[i], desc.RewardCounts[i]);
        }
    }

    [Serializable]
    public class SideQuestRewardDescription
    {
        public string Description;
        public string RewardDescription;
        public List<string> RewardNames;
        public List<int> RewardCounts;
    }
}
