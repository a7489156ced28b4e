/*
 * Combat entity for the Taltaren challenge that tracks which weapon is out and applies its
 * effects. WeaponState is the shared state: HasSwordSummoned and HasShieldSummoned read it, and
 * SwitchWeapon sets it along with the attack damage type and the animation name parts. EnableSword
 * only toggles the sword and shield scene objects and leaves WeaponState alone, so the visible
 * model and the combat state are set by separate calls.
 */
using System;
using UnityEngine;

public class UpdatedCombatChallengeEntity_Taltaren : UpdatedCombatChallengeEntity
{
    public TaltarenEntity.TaltarenWeaponState WeaponState;

    public GameObject CrystalShieldObject;
    public GameObject CrystalSword;
    public GameObject Sword1;
    public GameObject Sword2;
    public GameObject Sword3;

    /// <summary>
    /// BASIC counts as neither a sword nor a shield, so both this method and HasShieldSummoned
    /// return false for it.
    /// </summary>
    public bool HasSwordSummoned()
    {
        return WeaponState == TaltarenEntity.TaltarenWeaponState.CRYSTAL_SWORD ||
                WeaponState == TaltarenEntity.TaltarenWeaponState.NORMAL_SWORD_1 ||
                WeaponState == TaltarenEntity.TaltarenWeaponState.NORMAL_SWORD_2 ||
                WeaponState == TaltarenEntity.TaltarenWeaponState.NORMAL_SWORD_3;
    }

    public bool HasShieldSummoned()
    {
        return WeaponState == TaltarenEntity.TaltarenWeaponState.CRYSTAL_SHIELD ||
                WeaponState == TaltarenEntity.TaltarenWeaponState.NORMAL_SHIELD;
    }

    public void SwitchWeapon(TaltarenEntity.TaltarenWeaponState s)
    {
        // The state is assigned before the switch, so an unlisted value still changes WeaponState
        // even though the method then throws.
        WeaponState = s;

        // Only the crystal weapons change combat. CRYSTAL_SWORD deals LIGHT damage and sets the
        // prefix to "_1", while CRYSTAL_SHIELD keeps NORMAL damage but sets the affix to
        // "(Shield)". Every other listed state clears both strings, which undoes any earlier
        // crystal setting.
        switch (s)
        {
            case TaltarenEntity.TaltarenWeaponState.BASIC:
            case TaltarenEntity.TaltarenWeaponState.NORMAL_SWORD_1:
            case TaltarenEntity.TaltarenWeaponState.NORMAL_SWORD_2:
            case TaltarenEntity.TaltarenWeaponState.NORMAL_SWORD_3:
            case TaltarenEntity.TaltarenWeaponState.NORMAL_SHIELD:
                BaseAttackDamageType = DamageType.NORMAL;
                AnimationPrefix = string.Empty;
                AnimationAffix = string.Empty;
                break;
            case TaltarenEntity.TaltarenWeaponState.CRYSTAL_SWORD:
                BaseAttackDamageType = DamageType.LIGHT;
                AnimationPrefix = "_1";
                AnimationAffix = string.Empty;
                break;
            case TaltarenEntity.TaltarenWeaponState.CRYSTAL_SHIELD:
                BaseAttackDamageType = DamageType.NORMAL;
                AnimationPrefix = string.Empty;
                AnimationAffix = "(Shield)";
                break;
            default:
                throw new ArgumentOutOfRangeException("s");
        }
    }

    public void EnableSword(TaltarenEntity.TaltarenWeaponState stateSword)
    {
        // The shield is hidden up front so every sword case leaves it off; only the shield cases
        // turn it back on.
        CrystalShieldObject.SetActive(false);

        switch (stateSword)
        {
            case TaltarenEntity.TaltarenWeaponState.BASIC:
                Sword1.SetActive(false);
                Sword2.SetActive(false);
                Sword3.SetActive(false);
                CrystalSword.SetActive(false);
                break;
            case TaltarenEntity.TaltarenWeaponState.NORMAL_SWORD_1:
                Sword1.SetActive(true);
                Sword2.SetActive(false);
                Sword3.SetActive(false);
                CrystalSword.SetActive(false);
                break;
            case TaltarenEntity.TaltarenWeaponState.NORMAL_SWORD_2:
                Sword1.SetActive(false);
                Sword2.SetActive(true);
                Sword3.SetActive(false);
                CrystalSword.SetActive(false);
                break;
            case TaltarenEntity.TaltarenWeaponState.NORMAL_SWORD_3:
                Sword1.SetActive(false);
                Sword2.SetActive(false);
                Sword3.SetActive(true);
                CrystalSword.SetActive(false);
                break;
            case TaltarenEntity.TaltarenWeaponState.CRYSTAL_SWORD:
                Sword1.SetActive(false);
                Sword2.SetActive(false);
                Sword3.SetActive(false);
                CrystalSword.SetActive(true);
                break;
            // Both shield states show the same CrystalShieldObject with all four swords hidden,
            // while BASIC hides everything.
            case TaltarenEntity.TaltarenWeaponState.NORMAL_SHIELD:
            case TaltarenEntity.TaltarenWeaponState.CRYSTAL_SHIELD:
                Sword1.SetActive(false);
                Sword2.SetActive(false);
                Sword3.SetActive(false);
                CrystalSword.SetActive(false);
                CrystalShieldObject.SetActive(true);
                break;
            default:
                throw new ArgumentOutOfRangeException("stateSword");
        }
    }
}
