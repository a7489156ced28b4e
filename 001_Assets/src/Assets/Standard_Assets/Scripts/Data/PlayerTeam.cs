/*
 * Finds the PlayerCharacter components on this one object by name, by index or all together, and
 * adds trait points to every character that already has a given trait.
 */
using System;
using UnityEngine;

public class PlayerTeam : InstancedMonoBehaviour<PlayerTeam>
{
    public PlayerCharacter GetCharacter(string name)
    {
        // Returns null when no component has that name; with duplicate names the first match wins.
        return Array.Find(GetComponents<PlayerCharacter>(), x => x.Name == name);
    }

    public PlayerCharacter[] GetAllCharacters()
    {
        return GetComponents<PlayerCharacter>();
    }

    public PlayerCharacter this[int x]
    {
        get
        {
            var chars = GetAllCharacters();
            // The components are fetched again on each read, and an index outside 0 to count-1
            // throws.
            return chars[x];
        }
    }

    public PlayerCharacter Taltaren
    {
        get { return GetCharacter("Taltaren"); }
    }

    public PlayerCharacter Tlob
    {
        get { return GetCharacter("Tlob"); }
    }
	
	[ContextMenu("Test")]
	void Test()
	{
		Taltaren.AddPointToTrait(UnityEngine.Random.value <= 0.5f ? Trait.TraitType.BRAVE : Trait.TraitType.LOYAL, 1);
		
	}
	
	public void GiveTraitToRelevantCharacter(Trait.TraitType traitType)
	{
		foreach(PlayerCharacter pc in GetAllCharacters())
		{
			// A point goes only to characters whose trait list already holds this type; the others
			// are skipped.
			Trait ret = pc.Traits.Find( x => x.traitName == traitType );
			if(ret != null)
			{
				pc.AddPointToTrait(traitType,1);
			}
		}
	}
}
