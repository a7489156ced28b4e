using UnityEngine;
using System.Collections.Generic;

public class TaltarenDebug : MonoBehaviour 
{
	public Camera ViewportCamera;
	public Camera GameCamera;
	public float Offset;
	public GameObject ItemButton;
	public GameObject CloseButton;
	public List<GameObject> ActionButtons = new List <GameObject>();
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}
