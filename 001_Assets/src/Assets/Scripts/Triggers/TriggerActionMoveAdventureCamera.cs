/*
 * Moves the comic camera to Waypoint when adventure movement is unlocked. It then plays a random
 * clip from the chosen sound pack and marks the trigger used.
 */
using System.Collections.Generic;

using UnityEngine;

public class TriggerActionMoveAdventureCamera : GenericTriggerAction
{
    public enum MoveTriggerSoundPack
    {
        PAPER_PAGE,
        METAL
    }

    /// <summary>
    /// Each pack lists two clip names. Both are passed to PlayRandomClip, so adding a pack needs a
    /// matching entry here, or the lookup below throws.
    /// </summary>
    static readonly Dictionary<MoveTriggerSoundPack, string[]> soundPacks = new Dictionary<MoveTriggerSoundPack, string[]>()
    {
        { MoveTriggerSoundPack.PAPER_PAGE, new string[] { "adv_mode_panel_slide_forward", "adv_mode_panel_slide_back" } },
        { MoveTriggerSoundPack.METAL, new string[] { "Ladder_Metal_Down_00", "Ladder_Metal_Up_00" } }
    };

    public MoveTriggerSoundPack SoundPack;

    public ComicWaypoint Waypoint;

    public override void DoAction(TriggerBase b)
    {
        // While movement is locked, this returns before Use, so the trigger is not consumed.
        if (InstancedMonoBehaviour<ComicInputHandler>.Instance.IsLocked(ComicInputHandler.LockType.ADVENTURE_MOVEMENT))
        {
            return;
        }

        InstancedMonoBehaviour<ComicInputHandler>.Instance.AdventureMoveToPoint(Waypoint);

        // The clip plays at half the global effect volume.
        InstancedMonoBehaviour<SoundManager>.Instance.GetManager("UI").PlayRandomClip(0.5f * SoundManager.EFFECT_SOUND, soundPacks[SoundPack]);

        b.Use();
    }
}
