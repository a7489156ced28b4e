/*
 * On click, logs and sends a content request for the more_games placement.
 */
using UnityEngine;

public class MoreGamesButton : MonoBehaviour {
	
	public void OnClick()
	{
		Debug.Log("Showing more games");
		
		Upsight.sendContentRequest("more_games", true, true, null);
	}
}
