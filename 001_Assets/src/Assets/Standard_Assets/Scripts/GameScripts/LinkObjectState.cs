using UnityEngine;

public class LinkObjectState : MonoBehaviour
{
	public GameObject LinkedTo;

	private void Update()
	{
		gameObject.SetActive(LinkedTo.activeInHierarchy);
	}
}
