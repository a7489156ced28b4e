using UnityEngine;
using System.Collections.Generic;
using System;


/// <summary>
/// Journal panel: pools entry buttons, slides the panel in and out, and saves read and unlocked
/// flags to prefs.
/// </summary>
public class Journal : MonoBehaviour {
	
	public int maxEntries = 20;
	public Vector3 baseEntryButtonPosition;
	public float buttonDistance;
	
	public GameObject EntryButtonPrefab;
	public GameObject entryList;	
	
	
	public UILabel 	blurbText,
		entryText,
		entryTitle;
	
	public UISprite picture;
	
	public Transform journalGUI, categoryGUI;
	private JournalEntryButton[] _buttons;
	private Vector3 _textFieldStartPos;
	private string _entryImageNameHolder = string.Empty;
	
	private float _journalMoveProgress;
	private float _oldJournalY;
	private float _targetJournalY;
	
	private JournalCategory[] _categories;
	public static Journal Instance;
	public bool JournalActive {get; private set;}
	
	private JournalEntry[] _allEntries;
	
	private void Awake()
	{
		
		
		if(LocalizationManager.Instance == null)
			new LocalizationManager();
		
		LocalizationManager.Instance.LoadLanguage("English");
		_journalMoveProgress = 1.0f;
		_targetJournalY = -810;
		_oldJournalY = -810f;
		
		_categories = GetComponentsInChildren<JournalCategory>();
		// Ordinal sort by GameObject name gives a fixed category order, and the drop-down below is
		// initialized with this same order.
		Array.Sort(_categories, delegate(JournalCategory category, JournalCategory journalCategory) {
      return String.Compare(category.name, journalCategory.name, StringComparison.Ordinal);
	 });
		
		Instance = this;
		_textFieldStartPos = entryText.transform.localPosition;
		
		
		_allEntries = GetComponentsInChildren<JournalEntry>();
		
		List<JournalEntryButton> buttons = new List<JournalEntryButton>();
		
		// Buttons are pooled once and stacked downward, e.g. button 3 sits 3 * buttonDistance
		// below baseEntryButtonPosition. ShowCategory indexes this pool, so no category may have
		// more than maxEntries unlocked entries.
		for(int i = 0; i < maxEntries; i++)
		{
			GameObject entryButton = (GameObject)Instantiate(EntryButtonPrefab);
			
			entryButton.GetComponentInChildren<UILabel>().text = "Test" + i;
			
			Transform t = entryButton.transform;
			t.parent = entryList.transform;
			t.localPosition = baseEntryButtonPosition + Vector3.up * -i * buttonDistance;
			t.localScale = Vector3.one;	
			t.GetComponentInChildren<UISprite>().enabled = false;
			
			buttons.Add(t.GetComponentInChildren<JournalEntryButton>());
			t.gameObject.SetActive(false);
		}
		
		_buttons = buttons.ToArray();
		
		if(JournalDropDownMenu.Instance)
			JournalDropDownMenu.Instance.Initialize(_categories);
	}
	
	private void Update () 
	{
		if(_journalMoveProgress < 1.0f)
		{
			// The step shrinks near the end for an ease-out. At progress 0 the rate is 4 * 1.05 =
			// 4.2 per second, and at 0.9 it is 4 * 0.15 = 0.6. The +0.05 keeps it from stalling
			// short of 1. Any overshoot past 1 is clamped by Mathf.Lerp, so the panel stops on the
			// target.
			_journalMoveProgress += Time.deltaTime * 4f * (1f-_journalMoveProgress+0.05f);
			journalGUI.localPosition = new Vector3(journalGUI.localPosition.x, Mathf.Lerp(_oldJournalY, _targetJournalY, _journalMoveProgress), journalGUI.localPosition.z);
		}
	}
	
	void LateUpdate()
	{
		// The sprite name is applied here, after ShowEntry has set the atlas, then cleared so it
		// is set only once.
		if(_entryImageNameHolder != String.Empty)
		{
			picture.spriteName = _entryImageNameHolder;
			_entryImageNameHolder = string.Empty;
		}
	}
	
	public void ShowCategory(JournalCategory category)
	{
		JournalActive = true;
		
		// The slide starts from the current position, so interrupting a move does not make the
		// panel jump.
		_journalMoveProgress = 0f;
		_oldJournalY = journalGUI.localPosition.y;
		_targetJournalY = 0.0f;
		
		
		// Every button is hidden first so none are left over from a longer category.
		for(int i = 0; i < _buttons.Length; i++)
		{
			_buttons[i].transform.parent.gameObject.SetActive(false);
			_buttons[i].ReadSPrite.enabled = false;
		}
		
		int buttonIndex = 0;
		
		for(int i = 0; i < category.entries.Count; i++)
		{
			if(!category.entries[i].locked)
			{
				category.entries[i].SetText();
				_buttons[buttonIndex].entry = category.entries[i];
				_buttons[buttonIndex].transform.parent.gameObject.SetActive(true);
				_buttons[buttonIndex].buttonLabel.text = category.entries[i].topicText;
				
				if(!category.entries[i].Read)
					_buttons[buttonIndex].ReadSPrite.enabled = true;
				else
					_buttons[buttonIndex].ReadSPrite.enabled = false;
				
				buttonIndex++;
			}
		}
	}
	
	public void HideJournal()
	{		
		InstancedMonoBehaviour<JournalMenuScreen>.Instance.LeaveJournal();
		
		JournalActive = false;
		
		_journalMoveProgress = 0f;
		_oldJournalY = journalGUI.localPosition.y;
		_targetJournalY = -810f;
		
		blurbText.text = string.Empty;
		entryText.text = string.Empty;
		entryTitle.text = string.Empty;
	
		picture.gameObject.SetActive(false);
	}

	public void ShowEntry(JournalEntry entry)
	{
		if(entry == null)
		{
			Debug.LogError("ShowEntry called with a Null entry.");
			return;
		}
		
		entry.Read = true;
		
		blurbText.text = entry.leftText;
		entryText.text = entry.bottomText;
		entryTitle.text = entry.topicText;

		if(entry.atlas != null)
		{
			_entryImageNameHolder = entry.picture;
			picture.gameObject.SetActive(true);
			picture.atlas = entry.atlas;
			
		}
		else
		{
			picture.gameObject.SetActive(false);
		}
		
		var textBounds = NGUIMath.CalculateRelativeWidgetBounds(entryText.transform);
		entryText.GetComponent<BoxCollider>().size = textBounds.size;
		entryText.GetComponent<BoxCollider>().center = textBounds.center;
		
		// Each entry's text starts back at its original scroll position.
		entryText.transform.localPosition = _textFieldStartPos;
	}
	
	public void UnlockEntries(params string[] journalIDs)
	{
		List<string> ids = new List<string>(journalIDs);
		
		foreach(JournalEntry entry in _allEntries)
		{
			if(ids.Contains(entry.entryID))
			{
				entry.locked = false;
			}
		}
	}
	
	public JournalEntry FindEntryAnyCategory(string e)
	{		
		foreach(JournalCategory cat in _categories)
		{
			JournalEntry entry = cat.FindEntryByID(e);			
			
			if(entry != null)
				return entry;
		}
		return null;
	}
	
	public void ShowJournalAtEntry(string journalId)
	{
		foreach(JournalCategory cat in _categories)
		{
			JournalEntry entry = cat.FindEntryByID(journalId);			
			
			if(entry != null)
			{
				ShowCategory(cat);
				ShowEntry(entry);
				break;
			}
		}
	}
	
	/// <summary>
	/// Saved format: IDs of unlocked entries, with "!" appended when read. Locked entries are not
	/// stored.
	/// </summary>
	public void SaveLevelData()
	{			
		List<string> data = new List<string>();
		
		foreach(JournalEntry entry in _allEntries)
		{
			string name = entry.entryID;
			
			if(entry.Read)
				name += "!";
			
			if(!entry.locked)
				data.Add(name);
			
		}
		
		PlayerPrefsX.SetStringArray("JournalEntries", data.ToArray());
	}
	
	public void ClearLevelData()
	{
		P31Prefs.removeObjectForKey("JournalEntries");
	}
	
	public void LoadLevelData()
	{
		
		List<string> data = new List<string>();
	
		foreach(JournalEntry entry in _allEntries)
		{
			string name = entry.entryID;
			
			if(entry.Read)
				name += "!";
			
			if(!entry.locked)
				data.Add(name);			
		}
		
		string[] entriesAndMarks = PlayerPrefsX.GetStringArray("JournalEntries");
		
		foreach(string entryAndMark in entriesAndMarks)
		{
			// A trailing "!" means read, e.g. "intro!" unlocks "intro" and marks it read. Entries
			// absent from the saved list keep their current state.
			bool isMarked = entryAndMark[entryAndMark.Length-1] == '!';
			
			string e = entryAndMark.Substring(0, entryAndMark.Length-1);
			
			if(!isMarked)
				e = entryAndMark;
			
			JournalEntry entry = FindEntryAnyCategory(e);
			
			if(entry != null)
			{
				entry.locked = false;
				entry.Read = isMarked;
			}
		}
	}
}
