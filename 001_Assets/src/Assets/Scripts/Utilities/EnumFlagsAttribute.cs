using UnityEngine;

/// <summary>
/// Marks a [Flags] enum field so the inspector lets several flags be picked.
/// </summary>
public class EnumFlagsAttribute : PropertyAttribute
{
}
