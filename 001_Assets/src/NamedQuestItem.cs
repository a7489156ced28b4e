/*
 * Builds a quest item known only by the given name, with no icon and no equipping.
 */
using System;
using UnityEngine;

[Serializable]
public class NamedQuestItem : Item
{
    public NamedQuestItem(string name)
    {
        OverrideName = name;
        IconName = string.Empty;
        ItemParticleIndex = 0;
        TargetCount = 0;
        CanBeEquipped = false;
    }
}
