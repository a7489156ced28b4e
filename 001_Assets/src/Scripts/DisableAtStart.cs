/*
 * Calls SetInst on this object's components at Start, then hides the object.
 */
using UnityEngine;

public class DisableAtStart : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
		gameObject.SendMessage("SetInst", SendMessageOptions.DontRequireReceiver);
		
		gameObject.SetActive(false);
	}
}
