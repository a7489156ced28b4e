using UnityEngine;

/// <summary>
/// One line of the traits screen: a trait's icon, name and share of the character's trait points.
/// </summary>
public class TraitDisplay : MonoBehaviour
{
    public UISprite Icon;
    public UILabel NameLabel;
    public UILabel PercentLabel;

    public void SetTrait(Trait trait, int percent)
    {
        if (Icon)
        {
            Icon.spriteName = trait.PortraitString;
        }

        if (NameLabel)
        {
            NameLabel.text = trait.LocalizedName();
        }

        if (PercentLabel)
        {
            PercentLabel.text = percent + "%";
        }
    }
}
