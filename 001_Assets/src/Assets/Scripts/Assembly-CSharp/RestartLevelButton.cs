/*
 * Reloads the currently loaded scene when this button is clicked.
 */
using UnityEngine;

public class RestartLevelButton : MonoBehaviour
{
	void OnClick()
	{
		Application.LoadLevel(Application.loadedLevel);
	}
}
