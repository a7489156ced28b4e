/*
 * Fills a party slot from a character. The sprite name is the character name plus "InvPic", and
 * the label shows hitpoints such as 12/20.
 */
using UnityEngine;

public class NewInventoryPartySlot : MonoBehaviour
{
	public string CharacterName;
	
	public UILabel Label;
	public UISprite Sprite;
	
	public void Initialize(PlayerCharacter playerCharacter)
	{
		CharacterName = playerCharacter.Name;
		
		Sprite.spriteName = playerCharacter.Name + "InvPic";
		Label.text = playerCharacter.Hitpoints + "/" + playerCharacter.MaxHitpoints;
	}
}
