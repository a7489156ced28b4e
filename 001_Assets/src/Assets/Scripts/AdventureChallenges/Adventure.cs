/*
 * Keeps a camera and an overlay object for one adventure, and fades the overlay's material alpha
 * in or out in a coroutine. A static lookup finds the component on a scene object by its name.
 */
using UnityEngine;
using System.Collections;

public class Adventure : MonoBehaviour {

	public Camera Camera;

	public GameObject Overlay;

	private void Awake()
	{
		if (Camera == null)
		{
			// When no camera is assigned in the inspector, this takes the camera of the first
			// ExplorationCamera found among the children.
			Camera = GetComponentInChildren<ExplorationCamera>().camera;
		}
	}

	public void FadeInOverlay()
	{
		StartCoroutine(fadeInOverlay());
	}

	private IEnumerator fadeInOverlay()
	{
		while (true)
		{
			if (Overlay != null)
			{
				// Alpha rises by deltaTime each frame, so a full fade from 0 lasts about one
				// second; at 60 fps each step adds about 0.0167.
				Overlay.renderer.material.color += new Color(0, 0, 0, 1) * Time.deltaTime;
				if (Overlay.renderer.material.color.a >= 1)
				{
					Overlay.renderer.material.color = new Color(Overlay.renderer.material.color.r, Overlay.renderer.material.color.g, Overlay.renderer.material.color.b, 1);
					break;
				}
			}
			else
			{
				// With no overlay, the coroutine logs an error and ends without fading.
				Debug.LogError("No overlay for " + name);
				break;
			}
			yield return new WaitForEndOfFrame();
		}
	}

	private IEnumerator fadeOutOverlay()
	{
		while (true)
		{
			if (Overlay != null)
			{
				Overlay.renderer.material.color -= new Color(0, 0, 0, 1) * Time.deltaTime;
				// The loop stops just above zero and snaps alpha to exactly 0, because frame steps
				// rarely land on 0.
				if (Overlay.renderer.material.color.a <= 0.01f)
				{
					Overlay.renderer.material.color = new Color(Overlay.renderer.material.color.r, Overlay.renderer.material.color.g, Overlay.renderer.material.color.b, 0);
					break;
				}
			}
			else
			{
				Debug.LogError("No overlay for " + name);
				break;
			}
			yield return new WaitForEndOfFrame();
		}
	}

	public void FadeOutOverlay()
	{
		StartCoroutine(fadeOutOverlay());
	}

	public static Adventure GetAdventureByName(string name)
	{
		Adventure a = null;
		// GameObject.Find returns null when no active object has this name, and the method then
		// returns null too.
		GameObject go = GameObject.Find(name);
		if (go != null)
		{
			a = go.GetComponent<Adventure>();
		}
		return a;
	}
}
