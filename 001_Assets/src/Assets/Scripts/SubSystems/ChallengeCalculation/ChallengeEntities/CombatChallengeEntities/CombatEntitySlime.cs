/*
 * Swaps the texture offset on one eye material of a slime so the eye shows an idle, attacking or
 * stunned look as combat events arrive. When an attack ends, the owner's stun state decides
 * between the stunned and idle look, so a stun that lands mid-attack is not hidden.
 */
using UnityEngine;

public class CombatEntitySlime : CombatChallengeEntityType
{
	public Vector2 IdleOffset;
	public Vector2 AttackOffset;
	public Vector2 StunnedOffset;
    public Renderer Eye;
    public int MaterialIndex;

	public override void BegunAttackAnimation()
	{
		base.BegunAttackAnimation();
        // MaterialIndex must be a valid index into the renderer's materials array.
        Eye.materials[MaterialIndex].mainTextureOffset = AttackOffset;
	}

	public override void EndedAttackAnimation()
	{
		base.EndedAttackAnimation();
        // Checked after the base call so a stun applied during the attack keeps the stunned look.
        if(Owner.IsStunned)
        {
            Stunned();
        }
        else
        {
    		Eye.materials[MaterialIndex].mainTextureOffset = IdleOffset;
        }
	}

    public override void Stunned()
    {
		Eye.materials[MaterialIndex].mainTextureOffset = StunnedOffset;
    }

    public override void StunEnded()
    {
		base.StunEnded();
		Eye.materials[MaterialIndex].mainTextureOffset = IdleOffset;
    }
}
