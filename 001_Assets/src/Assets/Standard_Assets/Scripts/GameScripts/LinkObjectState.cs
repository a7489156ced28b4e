using System.Collections;
using UnityEngine;

public class LinkObjectState : MonoBehaviour
{
	public GameObject LinkedTo;

	private void Update()
	{
		// This mirrors LinkedTo every frame.
		gameObject.SetActive(LinkedTo.activeInHierarchy);
		if (!gameObject.activeSelf)
		{
			// A coroutine cannot run on an inactive object, so the shared runner hosts it.
			LAHelpers.Runner.StartCoroutine(WaitForLink());
		}
	}

	// An inactive object runs no Update: the helpers' runner watches the link until it is back.
	private IEnumerator WaitForLink()
	{
		while (!LinkedTo.activeInHierarchy)
		{
			yield return null;
		}
		gameObject.SetActive(true);
	}
}
