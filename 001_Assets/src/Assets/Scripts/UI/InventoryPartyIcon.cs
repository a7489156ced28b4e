using UnityEngine;

public class InventoryPartyIcon : MonoBehaviour
{
    public UILabel HealthLabel;

    public string CharacterName;

    void FixedUpdate()
    {
        HealthLabel.text = PlayerTeam.Instance.GetCharacter(CharacterName).Hitpoints + "/" + PlayerTeam.Instance.GetCharacter(CharacterName).MaxHitpoints;
    }

}
