/*
 * Stores the activeSelf of each listed object and the IsOpen of each Openable as one bool array
 * under UniqueIdentifier, objects first and openables after. LoadData applies the array only when
 * its length matches both lists. In the editor, pressing A while LevelScript.TriggerCheating is
 * set removes that key through P31Prefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SavedObjectsState : MonoBehaviour
{
	public List<GameObject> ObjectsToSave;
    public List<Openable> Openables;
    public string UniqueIdentifier;

	private void Update()
	{
		if(Application.isEditor && Input.GetKeyDown(KeyCode.A) && LevelScript.TriggerCheating)
		{
			P31Prefs.removeObjectForKey(UniqueIdentifier);
		}
	}

	public void SaveData()
	{
	    // With 2 objects and 3 openables the array has 5 entries, and openable 0 sits at index 2.
	    var saveArray = new bool[ObjectsToSave.Count+Openables.Count];
		for(int j = 0; j < ObjectsToSave.Count; ++j)
		{
			//Go save it
			if (ObjectsToSave[j] != null)
			{
                saveArray[j] = ObjectsToSave[j].activeSelf;
			}
			else
			{
				// A null object is stored as true; LoadData skips null entries.
				saveArray[j] = true;
			}
		}

        Debug.Log(saveArray[0]);
        var openableIndex = 0;
        for (int j = ObjectsToSave.Count; openableIndex < Openables.Count; ++j)
        {
            //Go save it
            if (Openables[openableIndex])
            {
                saveArray[j] = Openables[openableIndex].IsOpen;
            }
            else
            {
                saveArray[j] = false;
            }
            ++openableIndex;
        }
        string message = saveArray.Aggregate(string.Empty, (current, b) => current + b + " ");
	    PlayerPrefsX.SetBoolArray(UniqueIdentifier, saveArray);
	}
	
	public void LoadData()
	{
		var saveArray = PlayerPrefsX.GetBoolArray(UniqueIdentifier);
		// Any mismatch, for example after a list has changed length, leaves the scene as it is.
		if(saveArray.Length != ObjectsToSave.Count+Openables.Count)
		{
			Debug.Log ("Saved values does not match objects ot save count");
			return;
		}

        string message = saveArray.Aggregate(string.Empty, (current, b) => current + b + " ");

        Debug.Log(saveArray[0]);
		for(int j = 0; j < ObjectsToSave.Count;++j)
		{
			if(ObjectsToSave[j] != null)
			{
                ObjectsToSave[j].SetActive(saveArray[j]);
			}
		}

        var openableIndex = 0;
        for (var j = ObjectsToSave.Count; openableIndex < Openables.Count; ++j)
        {
            // Only true entries act, so a saved-closed openable is not closed here. Opened ones
            // need a TriggerBase on the same GameObject, which is then disabled.
            if (Openables[openableIndex] && saveArray[j])
            {
                Openables[openableIndex].Open();
                Openables[openableIndex].GetComponent<TriggerBase>().Enabled = false;
            }
            ++openableIndex;
        }
	}
}
