/*
 * Copies combat-challenge health to and from the player's team between fights. SaveCharacters
 * picks flags from the challenge type and outcome, may heal every entity to full, and then writes
 * each entity's health into the team character with the same name. LoadCharacters first copies
 * each team member's stats into its entity and then reads max and current hitpoints back.
 * Characters are matched only by entity Name through the PlayerTeam instance.
 */
using System;
using UnityEngine;

public static class CombatChallengeCharacterLoadSaveHelper
{
    #region Save

    #region saveTypes
    /// <summary>
    /// Bit flags, so one value can ask for several steps at once; SaveCharacters and LoadCharacters
    /// test each flag separately.
    /// </summary>
    [Flags]
    public enum LoadSaveType
    {
        CURRENT_HITPOINTS = 1 << 0,
        HEAL_TO_FULL = 1 << 1,
    }
    #endregion

    #region Implementation

    /// <summary>
    /// Every known challenge type keeps CURRENT_HITPOINTS. An ADVENTURE challenge the player lost
    /// also gets HEAL_TO_FULL, which gives a combined value of 3.
    /// </summary>
    private static LoadSaveType GetDefaultSaveType(UpdatedCombatChallenge challenge, ChallengeOutcome outcome)
    {
        var type = LoadSaveType.CURRENT_HITPOINTS;

        switch (challenge.CombatChallengeType)
        {
            case UpdatedCombatChallenge.ECombatChallengeType.COMIC:
                break;
            case UpdatedCombatChallenge.ECombatChallengeType.ADVENTURE:
                if (outcome == ChallengeOutcome.PLAYER_LOSS)
                {
                    LAHelpers.AddFlagToEnum(ref type, LoadSaveType.HEAL_TO_FULL);
                }
                break;
            default:
                // Challenge types not listed here throw instead of falling back to a default.
                throw new ArgumentOutOfRangeException();
        }
        return type;
    }

    public static void SaveCharacters(UpdatedCombatChallenge challenge, ChallengeOutcome outcome)
    {
        var saveType = GetDefaultSaveType(challenge, outcome);

        // Healing runs before SaveHitpoints, so after an adventure loss the full health is what
        // gets written to the team.
        if(saveType.Contains(LoadSaveType.HEAL_TO_FULL))
        {
            challenge.CombatChallengeEntities.ForEach((x => x.HealthPercent = 1f));
        }

        if (saveType.Contains(LoadSaveType.CURRENT_HITPOINTS))
        {
            SaveHitpoints(challenge);
        }

    }

    #endregion
    #endregion

    #region Load

    #region Implementation
    private static LoadSaveType GetDefaultLoadType(UpdatedCombatChallenge challenge, bool isRestart)
    {
        var type = LoadSaveType.CURRENT_HITPOINTS;

        switch (challenge.CombatChallengeType)
        {
            case UpdatedCombatChallenge.ECombatChallengeType.COMIC:
                break;
            case UpdatedCombatChallenge.ECombatChallengeType.ADVENTURE:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return type;
    }

    public static void LoadCharacters(UpdatedCombatChallenge challenge, bool isRestart)
    {
        var loadType = GetDefaultLoadType(challenge, isRestart);

        // Stats are copied from the team first, and the hitpoint steps below then overwrite the
        // entity's health values.
        challenge.CombatChallengeEntities.ForEach((x => x.EntityStats.LoadFromTeamMember(InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter(x.Name))));

        if (loadType.Contains(LoadSaveType.HEAL_TO_FULL))
        {
            challenge.CombatChallengeEntities.ForEach((x => x.HealthPercent = 1f));
        }

        if (loadType.Contains(LoadSaveType.CURRENT_HITPOINTS))
        {
            LoadHitpoints(challenge);
        }
    }
    #endregion
    #endregion

    private static void SaveHitpoints(UpdatedCombatChallenge challenge)
    {
        foreach (var entity in challenge.CombatChallengeEntities)
        {
            var playerCharacter = InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter(entity.Name);

            // Entities whose name finds no team character are skipped.
            if (playerCharacter)
            {
                playerCharacter.Hitpoints = entity.Health;
            }
        }
    }

    private static void LoadHitpoints(UpdatedCombatChallenge challenge)
    {
        foreach (var entity in challenge.CombatChallengeEntities)
        {
            Debug.Log(entity);
            var playerCharacter = InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter(entity.Name);

            if (playerCharacter)
            {
                entity.MaxHealth = playerCharacter.MaxHitpoints;
                entity.Health = playerCharacter.Hitpoints;
            }
        }
    }
}
