/*
 * Serializable holder for a single integer weapon damage value.
 */
using UnityEngine;
using System;

[Serializable]
public class CombatChallengeEntityWeapon {
    public int WeaponDamage;
}
