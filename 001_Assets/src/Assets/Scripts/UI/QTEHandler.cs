/*
 * Creates a tap circle from the prefab through LAHelpers.Instantiate, then initializes it with the
 * target, callback and speed and returns it.
 */
using UnityEngine;

public class QTEHandler : MonoBehaviour
{
    public ChallengeGUI ChallengeGUI;
    public QTETapCircle TapCirclePrefab;

    public QTETapCircle CreateTapCircle(UpdatedCombatChallengeEntity target, int critChance, string id, TapCircleTapped onTap, int soundNum, float speed)
    {
        var tapCircle = LAHelpers.Instantiate<QTETapCircle>(this, TapCirclePrefab, gameObject, Vector3.zero);

        tapCircle.Initialize(target, critChance, id, onTap, soundNum, speed);
        tapCircle.Target = target;

        return tapCircle;
    }
}
