/*
 * Picks a chapter button's texture from its completion state and decides whether the chapter can
 * be played: it must be uncompleted, with all required levels and side quests completed. Awake
 * sets the icon once.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChapterSelectionButton : MonoBehaviour 
{
	public UITexture Texture;
	public int Id;
	public string LevelName;
	public Texture CompletedIcon;
	public Texture NormalTexture;
	public List<ChapterSelectionButton> RequiresLevelsCompleted;

	public List<SideQuestSelectionButton> RequiresSidequestsCompleted;

	private void Awake()
	{
		UpdateIcon();
	}

	public virtual void UpdateIcon()
	{
		if(LevelScript.HasCompletedLevel(Id))
		{
			Texture.mainTexture = CompletedIcon;
		}
		else
		{
			Texture.mainTexture = NormalTexture;
		}
	}

	public virtual bool CanPlay()
	{
		if(LevelScript.HasCompletedLevel(Id))
		{
			return false;
		}

		// TrueForAll returns true on an empty list, so a button with no requirements is playable.
		if(!RequiresLevelsCompleted.TrueForAll(x => LevelScript.HasCompletedLevel(x.Id)))
		{
			return false;
		}

		if(!RequiresSidequestsCompleted.TrueForAll(x => LevelScript.HasCompletedSideQuest(x.Id)))
		{
			return false;
		}

		return true;
	}
}
