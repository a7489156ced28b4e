/*
 * Shows a party member's current and maximum hitpoints as text, refreshed from the player team on
 * every physics step.
 */
using UnityEngine;

public class InventoryPartyIcon : InventoryIcon
{
    public UILabel HealthLabel;

    public override UILabel TextLabel { get { return HealthLabel; } }

    void FixedUpdate()
    {
        HealthLabel.text = PlayerTeam.Instance.GetCharacter(CharacterName).Hitpoints + "/" + PlayerTeam.Instance.GetCharacter(CharacterName).MaxHitpoints;
    }

}
