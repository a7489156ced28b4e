using UnityEngine;

public class CloseJournalButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
   void OnPress(bool isDown)
   {
	   if(!isDown)
	   {
			Journal.Instance.HideJournal();
	   }
   }
}
