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
				saveArray[j] = true;
			}
		}

        Debug.Log(saveArray[0]);
        var o = 0;
        for (int j = ObjectsToSave.Count; o < Openables.Count; ++j)
        {
            //Go save it
            if (Openables[o])
            {
                saveArray[j] = Openables[o].IsOpen;
            }
            else
            {
                saveArray[j] = false;
            }
            ++o;
        }
        string message = saveArray.Aggregate(string.Empty, (current, b) => current + b + " ");
	    PlayerPrefsX.SetBoolArray(UniqueIdentifier, saveArray);
	}
	
	public void LoadData()
	{
		var saveArray = PlayerPrefsX.GetBoolArray(UniqueIdentifier);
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

        var z = 0;
        for (var j = ObjectsToSave.Count; z < Openables.Count; ++j)
        {
            if (Openables[z] && saveArray[j])
            {
                Openables[z].Open();
                Openables[z].GetComponent<TriggerBase>().Enabled = false;
            }
            ++z;
        }
	}
}
