/*
 * One star in a rating row. Each frame it shows full or empty by comparing the rating stored on
 * the submit button's SendEmailScript with its own Rating. Clicking it asks that script to store
 * this star's Rating.
 */
using UnityEngine;

public class StarScript : MonoBehaviour 
{
	public float Rating;
	public float OverallRating;
	bool Updated;
	GameObject EmailSender;

	
	public void Update()
	{
		
		if (!Updated) {
			
			EmailSender = GameObject.Find("SubmitButton");
			Updated = true;
			
		}
		OverallRating = EmailSender.GetComponent<SendEmailScript> ().StarRating;
		
		// With an overall rating of 3, stars rated 1 to 3 show full and a star rated 4 shows
		// empty.
		if (OverallRating >= Rating) 
		{
			UISprite sprite = gameObject.GetComponent<UISprite>();
			sprite.spriteName = "star_full";
		}
		
		else 
		{
			UISprite sprite = gameObject.GetComponent<UISprite>();
			sprite.spriteName = "star_empty";
			
		}
	}
	
	
	public void OnClick()
	{
		// Needs EmailSender, which is only found once Update has run.
		StartCoroutine(EmailSender.GetComponent<SendEmailScript>().SetStarRating(Rating));					    
	}
	
	
}
