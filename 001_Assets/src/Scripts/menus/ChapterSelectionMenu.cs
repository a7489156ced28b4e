/*
 * Runs the chapter and side-quest menu: it loads chapter scenes, moves panels with iTween between
 * the chapter list, the side-quest view and the clear-save confirmation, and records side-quest
 * results. On Start, a pending SideQuestCompleted result is read and deleted. A coroutine then
 * replays it by lighting stars, granting rewards and appending the result to the saved list.
 * LoadingChapter and InputEnabled gate most handlers, and UpdateGUI refreshes chapter icons and
 * the reward panel from SelectedSideQuest.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using IAP;

public class ChapterSelectionMenu : InstancedMonoBehaviour<ChapterSelectionMenu>
{
	public UILabel Label;
	public bool LoadingChapter = false;
	public List<UITexture> IconTextures;
	public Texture CompletedIcon;
	
	public GameObject ChapterSelectionPanel;
	public GameObject SideQuestPanel;
	public GameObject SideQuestDescriptionPanel;
	public GameObject ClearSaveButton;
	public GameObject PlaySideQuestButton;
	public UILabel SideQuestDescriptionLabel;
	public List<GameObject> RewardButtons;
	public GameObject RewardPanel;
	public GameObject ClearSavePanel;
	
	public SideQuestSelectionButton SelectedSideQuest;
	
	public bool InputEnabled = true;
	
	void Start()
	{
		CompletedSideQuestData.LoadData();
		
		if (P31Prefs.hasKey("SideQuestCompleted"))
		{
			var result = PlayerPrefsX.GetIntArray("SideQuestCompleted");
			
			// Deleted before the coroutine starts, so the same result is not replayed on the next
			// Start.
			P31Prefs.removeObjectForKey("SideQuestCompleted");
			
			StartCoroutine(SideQuestCompleted(result));
		}
		else  UpdateGUI();
	}
	
	
	IEnumerator SideQuestCompleted(int[] result)
	{
		// result: the side quest's id and whether each of its three objectives was completed
		SideQuests();
		
		// The button is matched by Id among the scene's SideQuestSelectionButtons. If none
		// matches, stars and rewards are skipped but the result is still saved.
		var quest = System.Array.Find((SideQuestSelectionButton[])FindObjectsOfType(typeof(SideQuestSelectionButton)), x => x.Id == result[0]);
		
		if (quest != null)
		{
			SelectSideQuest(quest.gameObject, false);
			
			PlayerInventory.Instance.LoadLevelData();
			
			// Each nonzero flag waits one second before its star turns white and its reward is
			// given. For {7, 1, 0, 1}, stars 0 and 2 light after about two seconds in all.
			for (int objective = 0; objective < 3; objective++)
			{
				if (result[objective + 1] == 0) continue;
				
				yield return new WaitForSeconds(1f);
				
				quest.Star[objective].color = Color.white;
				quest.GiveRewards(objective);
			}
		}
		
		// The saved array is flat and gains four ints per completed run, so 4 stored ints become
		// 8. The data is reloaded afterward so the cached copy matches.
		var saved = new List<int>(PlayerPrefsX.GetIntArray("CompletedSideQuestData"));
		saved.AddRange(result);
		PlayerPrefsX.SetIntArray("CompletedSideQuestData", saved.ToArray());
		CompletedSideQuestData.LoadData();
		
		P31Prefs.synchronize();
		
		UpdateGUI();
	}
	
	void LoadChapter(GameObject button)
	{
		if (LoadingChapter) return;
		
		if (!InputEnabled) return;
		
		var chapterBtn = button.GetComponent<ChapterSelectionButton>();
		
		if (!chapterBtn.CanPlay()) return;
		
		Debug.Log("Loading " + chapterBtn.LevelName);
		
		// Set before LoadLevel so further presses stop at the first check while the scene loads.
		LoadingChapter = true;
		
		Label.text = "Loading Chapter...";
		
		Application.LoadLevel(chapterBtn.LevelName);
	}
	
	void PlaySideQuest()
	{
		if (LoadingChapter) return;
		
		if (!InputEnabled) return;
		
		if (!SelectedSideQuest.CanPlay()) return;
		
		Debug.Log("Loading " + SelectedSideQuest.LevelName);
		
		LoadingChapter = true;
		
		Label.text = "Loading Chapter...";
		
		Application.LoadLevel(SelectedSideQuest.LevelName);
	}
	
	void SelectReward(GameObject rewardButton)
	{
		var data = CompletedSideQuestData.GetDataById(SelectedSideQuest.Id);
		
		// The button's position in RewardButtons picks RewardDescription1 to 3. An index of -1 or
		// above 2 leaves the label unchanged.
		var i = RewardButtons.IndexOf(rewardButton);
		
		SideQuestSelectionButton.SideQuestRewardDescription reward = null;
		
		if (i >= 0)
		{
			var s = string.Empty;
			
			
			switch (i)
			{
				case 0:
					reward = SelectedSideQuest.RewardDescription1;
					break;
				
				case 1:
					reward = SelectedSideQuest.RewardDescription2;
					break;
				case 2:
					reward = SelectedSideQuest.RewardDescription3;
					break;
			}
			
			if (reward != null)
			{
				var desc = reward.Description;
				
				// Completion text and the reward, in NGUI's white colour tag, are added only when
				// saved data exists and flags objective i as done.
				if (data != null && data.CompletedObjectives[i])
				{
					desc += "\n\nObjective Completed!";
					desc += "\n[FFFFFF]Reward: " + reward.RewardDescription;
				}
					
				SideQuestDescriptionLabel.text = desc;
			}
		}
	}
	
	void SelectSideQuest(GameObject button)
	{
		SelectSideQuest(button, true);
	}
	
	/// <summary>
	/// The one-argument overload refreshes the GUI. The coroutine passes false and calls UpdateGUI
	/// itself after the rewards.
	/// </summary>
	void SelectSideQuest(GameObject button, bool colorCompletedObjectives)
	{
		SelectedSideQuest = button.GetComponent<SideQuestSelectionButton>();
		
		SideQuestDescriptionLabel.text = SelectedSideQuest.Description;
		
		if (colorCompletedObjectives)
		{
			UpdateGUI();
		}
	}
	
	void UpdateGUI()
	{
		ChapterSelectionButton[] chapters = FindObjectsOfType(typeof(ChapterSelectionButton)) as ChapterSelectionButton[];
		
		foreach (var c in chapters)
		{
			c.UpdateIcon();
		}
		
		// A selected quest moves the reward panel to local y 0 and shows the play button. With
		// none, it moves to -150 and hides the button.
		if (SelectedSideQuest != null)
		{
			iTween.MoveTo(RewardPanel, iTween.Hash("y", 0, "time", 0.5f, "islocal", true));
			
			PlaySideQuestButton.SetActive(true);
		}
		else
		{
			iTween.MoveTo(RewardPanel, iTween.Hash("y", -150, "time", 0.5f, "islocal", true));
			
			PlaySideQuestButton.SetActive(false);
		}
	}
	
	void SideQuests()
	{
		if (LoadingChapter) return;
		
		if (!InputEnabled) return;
		
		SideQuestDescriptionLabel.text = "By completing optional side quests, you can gain additional rewards that will help you through the story!\nSome side quests even gives rewards that is not optainable in the story.\nBut watch out! They can be very difficult";
		
		// Moves the chapter panel to x 1000 and the side-quest and description panels to 300 and
		// -300, and pushes the clear-save button to y -600. SideQuestsBack, ClearSaveYes and
		// ClearSaveNo move them to 300, 1000, -1000 and -320.
		iTween.MoveTo(ChapterSelectionPanel, iTween.Hash("x", 1000, "time", 1f, "islocal", true));
		
		iTween.MoveTo(SideQuestPanel, iTween.Hash("x", 300, "time", 1f, "islocal", true));
		iTween.MoveTo(SideQuestDescriptionPanel, iTween.Hash("x", -300, "time", 1f, "islocal", true));
		
		iTween.MoveTo(ClearSaveButton, iTween.Hash("y", -600, "time", 1f, "islocal", true));
		
		UpdateGUI();
	}
	
	void SideQuestsBack()
	{
		if (LoadingChapter) return;
		
		if (!InputEnabled) return;

		iTween.MoveTo(ChapterSelectionPanel, iTween.Hash("x", 300, "time", 1f, "islocal", true));
		
		iTween.MoveTo(SideQuestPanel, iTween.Hash("x", 1000, "time", 1f, "islocal", true));
		iTween.MoveTo(SideQuestDescriptionPanel, iTween.Hash("x", -1000, "time", 1f, "islocal", true));
		
		iTween.MoveTo(ClearSaveButton, iTween.Hash("y", -320, "time", 1f, "islocal", true));
		
		SelectedSideQuest = null;
		
		UpdateGUI();
	}
	
	void ClearSaveInitial()
	{
		if (LoadingChapter) return;
		
		if (!InputEnabled) return;

		// The description panel is reused to show the confirmation text beside ClearSavePanel.
		SideQuestDescriptionLabel.text = "Are you sure you want to clear your save?\nThis will clear any progress made in the game";
		
		iTween.MoveTo(ChapterSelectionPanel, iTween.Hash("x", 1000, "time", 1f, "islocal", true));
		
		iTween.MoveTo(SideQuestDescriptionPanel, iTween.Hash("x", -300, "time", 1f, "islocal", true));
		
		iTween.MoveTo(ClearSavePanel, iTween.Hash("x", 300, "time", 1f, "islocal", true));

		iTween.MoveTo(ClearSaveButton, iTween.Hash("y", -600, "time", 1f, "islocal", true));
	}
	
	public void ClearSaveYes()
	{
		iTween.MoveTo(ClearSavePanel, iTween.Hash("x", 1000, "time", 1f, "islocal", true));
		
		iTween.MoveTo(ChapterSelectionPanel, iTween.Hash("x", 300, "time", 1f, "islocal", true));
		
		iTween.MoveTo(SideQuestPanel, iTween.Hash("x", 1000, "time", 1f, "islocal", true));
		iTween.MoveTo(SideQuestDescriptionPanel, iTween.Hash("x", -1000, "time", 1f, "islocal", true));
		
		iTween.MoveTo(ClearSaveButton, iTween.Hash("y", -320, "time", 1f, "islocal", true));
		
		// ClearSave has its own LoadingChapter and InputEnabled checks, so the panels move back
		// even when the clear itself is skipped.
		ClearSave();
	}
	
	void ClearSaveNo()
	{
		iTween.MoveTo(ClearSavePanel, iTween.Hash("x", 1000, "time", 1f, "islocal", true));
		
		iTween.MoveTo(ChapterSelectionPanel, iTween.Hash("x", 300, "time", 1f, "islocal", true));
		
		iTween.MoveTo(SideQuestPanel, iTween.Hash("x", 1000, "time", 1f, "islocal", true));
		iTween.MoveTo(SideQuestDescriptionPanel, iTween.Hash("x", -1000, "time", 1f, "islocal", true));
		
		iTween.MoveTo(ClearSaveButton, iTween.Hash("y", -320, "time", 1f, "islocal", true));
		
		SelectedSideQuest = null;
		
		UpdateGUI();
	}
	
	void ClearSave()
	{
		if (LoadingChapter) return;
		
		if (!InputEnabled) return;
		
		Debug.Log("Clearing save");
		
		// Every stored preference is removed. The side-quest cache is then reloaded so it drops
		// the erased entries before the store is synchronized and the icons are refreshed.
		P31Prefs.removeAll();
		
		CompletedSideQuestData.LoadData();
		
		P31Prefs.synchronize();
		
		UpdateGUI();
	}
}
