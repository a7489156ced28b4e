/*
 * Spawns a floating combat text over an entity, positioned with ChallengeGUI's anchor offset. It
 * rises 0.1 over 1s and fades over 2s. It is destroyed at 2.2s, just after the fade ends.
 */
using UnityEngine;

public class DamageTextHandler : InstancedMonoBehaviour<DamageTextHandler>
{
    public DamageText DamageTextPrefab;

    public void DisplayText(UpdatedCombatChallengeEntity target, string text, Color color, float scale = 1)
    {
        DamageText damageText = LAHelpers.Instantiate<DamageText>(this, DamageTextPrefab, gameObject, Vector3.zero);
        damageText.Text.text = text;
        damageText.Text.color = color;

		damageText.transform.localScale *= scale;

		damageText.Anchor.relativeOffset = InstancedMonoBehaviour<ChallengeGUI>.Instance.GetCenterAnchorPosition(target.Center.transform);
        iTween.MoveBy(damageText.gameObject, iTween.Hash("amount", Vector3.up * 0.1f, "time", 1f, "islocal", true));
        TweenAlpha.Begin(damageText.Text.gameObject, 2f, 0);
        Destroy(damageText.gameObject, 2.2f);
    }
}
