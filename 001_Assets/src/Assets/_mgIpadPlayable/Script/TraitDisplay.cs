using UnityEngine;

/// <summary>
/// One line of the traits screen: a trait's icon, name and share of the character's trait points
/// (as StatsSubMenuTraits.SetTraitIcon does for the old stats menu: a trait without icon shows nothing).
/// </summary>
public class TraitDisplay : MonoBehaviour
{
    public UISprite Icon;
    public UILabel NameLabel;
    public UILabel PercentLabel;

    public void SetTrait(Trait trait, int percent)
    {
        string spriteName = trait.PortraitString;

        if (spriteName == string.Empty)
        {
            Icon.enabled = false;
            NameLabel.enabled = false;
            PercentLabel.enabled = false;
        }
        else
        {
            Icon.spriteName = spriteName;
            NameLabel.text = trait.LocalizedName();
            PercentLabel.text = percent + "%";
            Icon.enabled = true;
            NameLabel.enabled = true;
            PercentLabel.enabled = true;
        }
    }
}
