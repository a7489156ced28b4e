/*
 * Holds one party member's level, hitpoints, combat stats, traits and extra abilities. Every level
 * change goes through LevelUp, which reads the per-level table in PlayerCharacterData and refills
 * hitpoints. XP assigned through CurrentXp turns into as many level-ups as it covers.
 * SaveLevelData and LoadLevelData write and read the same Name-prefixed P31Prefs keys.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerCharacter : MonoBehaviour
{
	private int currentXp;

	public CombatChallengeEntityStats CombatChallengeData;
	public int Hitpoints;
	public int Level;
	public int MaxHitpoints;
	public string Name;

	public string Description;
	public List<Trait> Traits;
	public int traitPoints;
	
	public int StartingLevel = 1;
	public EquipmentItem.EquipmentSlot WeaponSlotType = EquipmentItem.EquipmentSlot.JITTE;

	public String EquippedWeapon;
	
	public List<string> AdditionalAbilities = new List<string>();
	
	public string MenuPortrait = string.Empty;

    /// <summary>
    /// Assigning replaces the stored XP, so callers add any gain themselves. Overflow is spent on
    /// level-ups recursively: if level 1 needs 100 and level 2 needs 120, assigning 250 leaves 150
    /// after the first level-up, then 30 at level 3.
    /// </summary>
    public int CurrentXp
    {
        get { return currentXp; }
        set
        {
			Debug.Log(Name + " Gained  " + value + " - need " + XPRequiredForLevelUp);
            if (value >= XPRequiredForLevelUp)
            {
                //We have level up
                value -= XPRequiredForLevelUp;
                LevelUp(Level + 1);
                CurrentXp = value;
                Debug.Log(Name + " Level up to " + Level + " new percent: " + ExperiencePercent);
            }
            else
            {
                currentXp = value;
            }
        }
    }

    public int XPRequiredForLevelUp
    {
        get { return PlayerCharacterData.GetDataForCurrentLevel(this).XPRequiredForNext; }
    }

    /// <summary>
    /// Casting to float before dividing gives a fraction, so 30 of 120 yields 0.25.
    /// </summary>
    public float ExperiencePercent
    {
        get { return (float) currentXp/ XPRequiredForLevelUp; }
    }

    public static PlayerCharacter Taltaren
    {
        get { return PlayerTeam.Instance.Taltaren; }
    }

    public static PlayerCharacter Tlob
    {
        get { return PlayerTeam.Instance.Tlob; }
    }

	void Awake()
	{
		// Sets StartingLevel's stats and full hitpoints; LoadLevelData may replace them later.
		LevelUp(StartingLevel);
	}

	public void AddPointToTrait(Trait.TraitType type, int amount)
	{
		// Adds to the first trait of this type, or appends a new trait holding the amount when
		// none exists.
		Trait ret = this.Traits.Find(x => x.traitName == type);
		if (ret != null) {
			ret.AddToValue (amount);
		} 
		else 
		{
			Debug.LogError("Did not find the wanted trait, creating it");
			Trait newTrait = new Trait();
			newTrait.traitName = type;
			newTrait.AddToValue(amount);
			this.Traits.Add(newTrait);
		}
	}
	
	public int GetTraitPoints(Trait.TraitType type)
	{
		Trait ret = this.Traits.Find(x => x.traitName == type);
		if (ret != null) {
			return ret.traitValue;
		} 
		
		return 0;
	}

	/// <summary>
	/// Leaves currentXp untouched and resets hitpoints to the new maximum.
	/// </summary>
	public void LevelUp(int newLevel)
    {
        Level = newLevel;

		PlayerCharacterData.PCData data = PlayerCharacterData.GetDataForCurrentLevel(this);
		
		MaxHitpoints = data.MaxHealth;
		Hitpoints = MaxHitpoints;

		CombatChallengeData.Strength = data.StrengthAtLevel;
		CombatChallengeData.Speed = data.SpeedAtLevel;
		CombatChallengeData.Intellect = data.IntelligenceAtLevel;
		
    }

	public void SaveLevelData()
	{
        LAHelpers.Print(this, "Saving " + Name);
		// Every key starts with Name, so characters sharing a Name share saved data. The stored
		// trait count tells loading how many indexed Trait_ keys to read.
		string keyName = Name + "_";
		P31Prefs.setInt(keyName+"Level", Level);
		P31Prefs.setInt(keyName+"CurrentXP", currentXp);
		
        if(Debug.isDebugBuild)
			Debug.Log(Name + " traits Saving count: " + Traits.Count);
		P31Prefs.setInt(keyName+"TraitCount", Traits.Count);
		for(int i = 0; i < Traits.Count;++i)
		{
			string serialized = Trait.Serialize(Traits[i]);

            if(Debug.isDebugBuild)
                Debug.Log(Name + ":" + serialized);
			
			P31Prefs.setString(keyName+"Trait_"+i, serialized);
		}
		
		string[] abilities = AdditionalAbilities.ToArray();
		P31Prefs.setStringArray(keyName+"Abilities", abilities);
	}
	public void LoadLevelData()
	{
		LAHelpers.Print(this, "Loading " + Name);
		string keyName = Name + "_";
		if(!P31Prefs.hasKey(keyName+"Level"))
		{
			Debug.Log("No character data available for: " +Name);
			return;
		}
		int tempLevel = P31Prefs.getInt(keyName+"Level", Level);
		int tempXP = P31Prefs.getInt(keyName+"CurrentXP", currentXp);
		
		int traitCount = P31Prefs.getInt(keyName+"TraitCount");
		LAHelpers.Print(this, "Trait Count: " + traitCount);
		// Loaded values go through AddPointToTrait, so they add to traits already on the character
		// instead of replacing them.
		for(int i = 0; i < traitCount; ++i)
		{
			var trait = P31Prefs.getString(keyName+"Trait_"+i);
			LAHelpers.Print(this, "Trait Load: " + trait);
			AddTraitByTraitString(trait);
		}
		
		var abilities = P31Prefs.GetStringArray(keyName+"Abilities");
		foreach(var abil in abilities)
		{
			if (AdditionalAbilities.Contains(abil))
				continue;
			
			AdditionalAbilities.Add(abil);
		}
		
		// currentXp is written directly, bypassing the CurrentXp setter, so no level-up cascade
		// runs on load.
		LevelUp(tempLevel);
		currentXp = tempXP;
	}
	
	private void AddTraitByTraitString(string trait)
	{
		Trait tr = Trait.Deserialize(trait);
		
		AddPointToTrait(tr.traitName, tr.traitValue);
	}

    /// <summary>
    /// Returns trait i's share of all trait values: values 3 and 1 give 0.75 for index 0. Returns 0
    /// when there are no traits or the sum is not positive.
    /// </summary>
    public float GetTraitPercent(int i)
    {
        if (Traits.Count <= 0)
        {
            return 0;
        }

        float max = 0;
        foreach (var trait in Traits) {
            max += trait.traitValue;
        }

        if (max <= 0)
        {
            return 0;
        }

        var tr = Traits[i];

        return tr.traitValue / max;
    }

    /// <summary>
    /// Same share as GetTraitPercent, except that an index past the end returns 0.
    /// </summary>
    public float GetTraitPercentFromIndex(int i)
    {
        if (i >= Traits.Count)
        {
            return 0;
        }

        int traitValue = Traits[i].traitValue;

        if (Traits.Count <= 0)
        {
            return 0;
        }

        float max = 0;
        foreach (var trait in Traits) {
            max += trait.traitValue;
        }

        if (max <= 0)
        {
            return 0;
        }

        return traitValue / max;
    }
}
