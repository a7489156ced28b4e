/*
 * Wipes all saved preferences but carries unlocked chapters, the season pass flag and language
 * across, then reloads the scene.
 */
using UnityEngine;

public class ClearSaveButton : MonoBehaviour {
	
	public GameObject ClearedSaveObject;

	public void Clear()
	{
		var chapters = (ChapterSelectionMenuHandler.Chapters)P31Prefs.getInt("UnlockedChapters");
		var hasPremium = P31Prefs.getBool("HasPurchasedSeasonPass");
		var useLanguage = P31Prefs.getInt("UseLanguage", 0);
		
		Debug.Log("Clearing save");
		P31Prefs.removeAll();
		
		// Debug builds drop back to chapter one; release builds restore the saved chapters and
		// purchase.
		if (Debug.isDebugBuild)
		{
			P31Prefs.setInt("UnlockedChapters", 1);
			P31Prefs.synchronize();
		}
		else
		{
			P31Prefs.setInt("UnlockedChapters", (int)chapters);
			P31Prefs.setBool("HasPurchasedSeasonPass", hasPremium);
			P31Prefs.synchronize();
		}
		
		P31Prefs.setInt("UseLanguage", useLanguage);
		
		// Reloading the current scene makes the menus start from the cleared prefs.
		Application.LoadLevel(Application.loadedLevel);
	}
}
