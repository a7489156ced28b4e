using UnityEngine;

/// <summary>
/// A floating damage number, spawned by DamageTextHandler over an entity.
/// </summary>
public class DamageText : MonoBehaviour
{
    public UILabel Text;
    public UIAnchor Anchor;
}
