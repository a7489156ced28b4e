using UnityEngine;

public class SynchronizeButton : MonoBehaviour {
	
	// Update is called once per frame
	void Update () {
		gameObject.SetActive(false);
	}
}
