/*
 * Starts Google in-app billing with the public key set in the inspector.
 */
using UnityEngine;

public class AndroidAIOPSetup : MonoBehaviour 
{

	public string PublicKey;
	
	void Start () 
	{
		Debug.Log("Init GoogleIAB");
		GoogleIAB.init(PublicKey);
	}
}
