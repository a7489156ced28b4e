using UnityEngine;

public class QTEHandler : MonoBehaviour
{
    public ChallengeGUI ChallengeGUI;
    public QTETapCircle TapCirclePrefab;

    public QTETapCircle CreateTapCircle(UpdatedCombatChallengeEntity target, int calculateCritChance, string id, TapCircleTapped onTap, int soundNum, float speed)
    {
        var auButton = LAHelpers.Instantiate<QTETapCircle>(this, TapCirclePrefab, gameObject, Vector3.zero);

        auButton.Initialize(target, calculateCritChance, id, onTap, soundNum, speed);
        auButton.Target = target;

        return auButton;
    }
}
