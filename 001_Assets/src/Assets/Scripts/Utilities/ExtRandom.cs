using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Random picks drawn from UnityEngine.Random, so a seeded engine repeats them.
/// </summary>
public static class ExtRandom<T>
{
    /// <summary>
    /// One item of list, each equally likely (default(T) for an empty list).
    /// </summary>
    public static T Choice(IList<T> list)
    {
        if (list == null || list.Count == 0)
        {
            return default(T);
        }

        // The int Random.Range excludes its maximum, so the index stays below Count.
        return list[Random.Range(0, list.Count)];
    }

    public static T ChoiceParams(params T[] items)
    {
        return Choice(items);
    }

    /// <summary>
    /// True with the given chance (0: never, 1: always).
    /// </summary>
    public static bool Chance(float chance)
    {
        // A chance of 0 or less never passes. Random.value can reach 1, so a chance of 1 always
        // passes.
        return chance > 0f && Random.value <= chance;
    }

    /// <summary>
    /// One item of list, item i picked with a chance of weights[i] / (sum of weights).
    /// </summary>
    public static T WeightedChoice(IList<T> list, int[] weights)
    {
        int total = 0;
        // Negative weights count as 0. Any list items or weights beyond the shorter of the two are
        // ignored.
        for (int i = 0; i < list.Count && i < weights.Length; i++)
        {
            total += Mathf.Max(weights[i], 0);
        }

        // If every weight is zero or negative, this falls back to a uniform pick.
        if (total <= 0)
        {
            return Choice(list);
        }

        // With weights {2, 3}, a roll of 0 or 1 picks item 0 and a roll of 2 to 4 picks item 1.
        int roll = Random.Range(0, total);
        for (int i = 0; i < list.Count && i < weights.Length; i++)
        {
            roll -= Mathf.Max(weights[i], 0);
            if (roll < 0)
            {
                return list[i];
            }
        }

        return list[list.Count - 1];
    }
}
