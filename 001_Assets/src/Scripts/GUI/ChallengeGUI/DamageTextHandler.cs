using UnityEngine;

public class DamageTextHandler : InstancedMonoBehaviour<DamageTextHandler>
{
    public DamageText DamageTextPrefab;

    public void DisplayText(UpdatedCombatChallengeEntity target, string text, Color color, float scale = 1)
    {
        DamageText text1 = LAHelpers.Instantiate<DamageText>(this, DamageTextPrefab, gameObject, Vector3.zero);
        text1.Text.text = text;
        text1.Text.color = color;

		text1.transform.localScale *= scale;

		text1.Anchor.relativeOffset = InstancedMonoBehaviour<ChallengeGUI>.Instance.GetCenterAnchorPosition(target.Center.transform);
        iTween.MoveBy(text1.gameObject, iTween.Hash("amount", Vector3.up * 0.1f, "time", 1f, "islocal", true));
        TweenAlpha.Begin(text1.Text.gameObject, 2f, 0);
        Destroy(text1.gameObject, 2.2f);
    }
}
