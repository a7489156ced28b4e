/*
 * Holds an entity's combat attributes. Load copies strength, defense, speed and intellect from the
 * character's combat data, while the base crit and evade chances keep their serialized values.
 */
using UnityEngine;
using System;

[Serializable]
public class CombatChallengeEntityStats {
    public int Strength;
    public int Defense;
    public int Speed;
    public int Intellect;
    public float BaseCritChance;
    public float BaseEvadeChance;

    public void Load( PlayerCharacter pc ) {
        Strength = pc.CombatChallengeData.Strength;
        Defense = pc.CombatChallengeData.Defense;
        Speed = pc.CombatChallengeData.Speed;
        Intellect = pc.CombatChallengeData.Intellect;
    }

    public void Save( PlayerCharacter pc ) {

    }
}
