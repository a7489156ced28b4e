using UnityEngine;
using System;

/// <summary>
/// Singleton that acts as a DB for retrieving instances
/// of <see cref="Ability"/> in the scene. It also holds
/// references to cached particle systems.
/// </summary>
public class AbilityData : InstancedMonoBehaviour<AbilityData> {
    #region Inspector
    public GameObject HitParticlesWeak;
    public GameObject HitParticlesNormal;
    public GameObject HitParticlesHard;
    #endregion
    public const string ATTACK = "ATTACK", AATTACK = "ATTACK", ADEFEND = "DEFEND";

    public Ability GetAbility(string id) {
        return Array.Find(base.GetComponents<Ability>(), x => x.ID == id);
    }
}
