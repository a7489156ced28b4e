using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sounds a combat entity plays: one picked at random for each attack and each hit taken.
/// </summary>
[Serializable]
public class SoundData
{
    public List<AudioClip> BaseAttackSounds = new List<AudioClip>();
    public List<AudioClip> BaseHitSounds = new List<AudioClip>();
}
