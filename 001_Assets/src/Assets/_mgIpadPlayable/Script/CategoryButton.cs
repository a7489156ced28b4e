/*
 * Opens the journal at this button's category when a press on it is released.
 */
using UnityEngine;

public class CategoryButton : MonoBehaviour {
	public JournalCategory category {get; set;}
	public UILabel label;
	
	void OnPress(bool isDown){
		if(!isDown){
			InstancedMonoBehaviour<JournalMenuScreen>.Instance.ShowJournal(category);
	   	}
   }
}
