/*
 * Applies one comic choice when it is clicked. It switches listed objects on and off, starts
 * fade-ins and fade-outs, may grant a trait, and then always tells ChoiceHandler that a choice was
 * made.
 */
using System.Collections.Generic;
using UnityEngine;

public class ComicChoiceButton : MonoBehaviour
{
    public List<GameObject> ObjectsToFadeIn;
	public List<GameObject> ObjectsToFadeOut;
	public List<GameObject> ObjectsToActivate;
	public List<GameObject> ObjectsToDectivate;
	
	public Trait.TraitType GiveTraits;
	
	public GameObject TraitIconPlacement;
	
	public ComicEventChoices ChoiceHandler;


    void OnClick()
    {
		foreach(var activateObj in ObjectsToActivate)
		{
			activateObj.SetActive(true);
		}

		foreach (var deactiveObj in ObjectsToDectivate)
		{
			deactiveObj.SetActive(false);
		}

		foreach (var visibleObj in ObjectsToFadeIn)
		{
            visibleObj.FadeIn();
		}

		foreach (var fadeOutObj in ObjectsToFadeOut)
		{
            fadeOutObj.FadeOut();
		}
		
		// With an icon placement, one point is granted through LevelScript with an icon at that
		// transform; without one, PlayerTeam picks the character that receives it.
		if(GiveTraits != Trait.TraitType.NONE)
		{	
			
			if(TraitIconPlacement != null)
			{
				LevelScript.GiveTraitsWithIcon(GiveTraits, 1, TraitIconPlacement.transform);
			}
			else
			{
				PlayerTeam.Instance.GiveTraitToRelevantCharacter(GiveTraits);
			}
		}
		ChoiceHandler.ClickedChoice();
    }
}
