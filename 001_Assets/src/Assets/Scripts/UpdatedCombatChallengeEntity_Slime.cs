/*
 * Shows the slime's expression by setting the texture offset on one material of the Face renderer
 * before the attack and idle animations run, then hands off to the base entity. Whenever the idle
 * face would be shown, being stunned selects the stunned offset instead.
 */
using UnityEngine;

public class UpdatedCombatChallengeEntity_Slime : UpdatedCombatChallengeEntity
{
    public Vector2 IdleOffset;
    public Vector2 AttackOffset;
    public Vector2 StunnedOffset;
    public Renderer Face;
    public int MaterialIndex;

    public override string PlayAttackAnimation1(bool queue = false, float crossFade = 0.1f)
    {
        // The attack face stays until AttackFinished puts back the idle or stunned face.
        Face.materials[MaterialIndex].mainTextureOffset = AttackOffset;
        return base.PlayAttackAnimation1(queue, crossFade);
    }

    public override void AttackFinished()
    {
        DisplayIdleFace();
        base.AttackFinished();

    }

    private void DisplayIdleFace()
    {
        if (Stunned)
        {
            DisplayStunnedFace();
        }
        else
        {
            Face.materials[MaterialIndex].mainTextureOffset = IdleOffset;
        }
    }

    public override void PlayIdleAnimation(bool contextSensitive = true, bool queue = false, float crossFade = 0.1f,
        bool randomStart = false, PlayMode mode = PlayMode.StopSameLayer, QueueMode queueMode = QueueMode.CompleteOthers)
    {
        // With contextSensitive false, the face keeps whatever offset it last had.
        if (contextSensitive)
        {
            if (Stunned)
            {
                DisplayStunnedFace();
            }
            else
            {
                DisplayIdleFace();
            }
        }
        base.PlayIdleAnimation(contextSensitive, queue, crossFade, randomStart, mode, queueMode);
    }

    private void DisplayStunnedFace()
    {
        Face.materials[MaterialIndex].mainTextureOffset = StunnedOffset;
    }
}
