/*
 * Groups the journal entries found among this object's children and looks one up by its ID string.
 */
using UnityEngine;
using System.Collections.Generic;

public class JournalCategory : MonoBehaviour
{
  public List<JournalEntry> entries {get; private set;}
  public string categoryName;
  
    private void Awake()
	{
	  // Filled once in Awake, so entries added later are not included.
	  entries = new List<JournalEntry>(GetComponentsInChildren<JournalEntry>());
	}

  void Update () {
  
  }
  
  public JournalEntry FindEntryByID(string id)
  {
	for(int i = 0; i < entries.Count; i++)
	{
		if(id == entries[i].entryID)
			return entries[i];
	}
	
	return null;
  }
}
