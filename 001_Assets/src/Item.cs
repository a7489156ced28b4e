using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public abstract class Item
{
    /// <summary>
    /// The unique ID of this item.
    /// </summary>
    public int UUID;

    /// <summary>
    /// The name of this item.
    /// </summary>
    protected string LocalizationNameId;

    /// <summary>
    /// The icon of this item.
    /// </summary>
    public string IconName;

    public string SecondaryIconName;

    /// <summary>
    /// An index of which particle the item uses when used in combat.
    /// </summary>
    public int ItemParticleIndex;

    /// <summary>
    /// How many targets the item should be able to select.
    /// </summary>
    public int TargetCount;

    /// <summary>
    /// Whether the target is the one selected by the player, or what choice 
    /// of target is the most logical
    /// </summary>
    public bool UsedOnSelected;

    /// <summary>
    /// The target type. Used for validation - what numerical type is being targeted
    /// is up to the targetvalidator
    /// </summary>
    public TargetingType TargetingType;

    /// <summary>
    /// The name that will replace the normal name.
    /// </summary>
    public string OverrideName = string.Empty;

    /// <summary>
    /// The description that will replace the normal description.
    /// </summary>
    public string OverrideDescription = string.Empty;

    public bool CanBeEquipped = true;

    public bool CanBeUsedInInventory = true;

    public Item()
    {
        // The int overload of Random.Range excludes its upper bound, so int.MaxValue is never
        // drawn. Each construction draws a fresh value independently.
        UUID = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
    }


    /// <summary>
    /// Returns the current selected name of the item.
    /// </summary>
    public string Name
    {
        get
        {
            // Only an exactly empty override falls back to localization. A null override is not
            // equal to string.Empty and is returned as is.
            if (OverrideName != string.Empty)
            {
                return OverrideName;
            }
            return LocalizationData.GetIndexData(LocalizationNameId, 0);
        }
    }

    /// <summary>
    /// Returns the current description of the item.
    /// </summary>
    public string Description
    {
        get
        {
            if (OverrideDescription != string.Empty)
            {
                return OverrideDescription;
            }
            // The name and the description share one localization id. Index 0 holds the name and
            // index 1 holds the description.
            return LocalizationData.GetIndexData(LocalizationNameId, 1);
        }
    }

    public string UseButtonText = "Use";


    public int StackCount = 1;

    #region In combat

    public virtual bool ExtraValidation(ItemAbilityContext context, UpdatedCombatChallengeEntity updatedCombatChallengeEntity)
    {
        // By default every target passes; subclasses narrow this.
        return true;
    }

    public virtual IEnumerator CastChain(ItemAbility itemab, ItemAbilityContext itemAbilityContext)
    {

        // The default does nothing but wait one frame before finishing.
        yield return null;
    }
    #endregion In combat

    #region Inventory management

    /// <summary>
    /// Casts this item. Designed for the old inventory implementation.
    /// </summary>
    public virtual bool InventoryCast(PlayerCharacter target)
    {
        // Every call throws, so subclasses must override this or callers must avoid it.
        throw new Exception("DO NOT USE THIS");
    }

    /// <summary>
    /// Casts this item. Designed for the new inventory implementation. Takes in an InventoryIcon.
    /// </summary>
    public virtual IEnumerator NewInventoryCast(InventoryIcon icon, Action castFinished)
    {
        // The default calls the callback at once so a caller waiting on it is not stalled. This
        // overload does not check for null, so castFinished must be non-null here.
        castFinished();
        yield break;
    }

    public virtual void NewInventoryUseSelected(InventoryIcon[] icons)
    {

    }

    public virtual IEnumerator NewInventoryCast(InventoryPartyIcon partySlot, Action castFinished)
    {
        // Unlike the icon overload, this one accepts a null callback.
        if (castFinished != null)
        {
            castFinished();
        }
        yield break;
    }
    #endregion Inventory management
}
