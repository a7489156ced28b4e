/*
 * Shows one chapter book on the chapter selection screen. It tints while pressed or dragged and
 * reveals a completed label from the saved stage. On click it opens the completed panels or loads
 * the chapter's scene. A per-frame flag drives the tint: mouse handlers set it, Update applies the
 * colour and LateUpdate clears it.
 */
using UnityEngine;

public class ChapterBook : MonoBehaviour {
	
	public Animation Animation;
	
	public bool Unlocked;
	
	public ChapterSelectionMenuHandler.Chapters Chapter;
	
	public AudioClip SoundToPlay;
	
	public Color OverColor = Color.yellow;
	public Color BaseColor = Color.white;
	
	public Renderer Renderer;
	
	public GameObject CoverRenderer;
	
	public UILabel CompletedLabel;
	
	public int CompletedAtStage;
	
	/// <summary>
	/// Cleared in LateUpdate, so the over colour holds only while a mouse handler keeps setting it
	/// each frame.
	/// </summary>
	bool over = false;
	
	void Awake()
	{
		if (CompletedLabel != null)
		{
			var stage = P31Prefs.getInt("STAGE_" + Chapter);
			
			// The label shows only when the stored STAGE_ value equals CompletedAtStage: with
			// CompletedAtStage 5, a stored 5 shows it and a stored 4 hides it.
			CompletedLabel.gameObject.SetActive(stage == CompletedAtStage);
		}
	}
	
	public virtual void OnMouseUpAsButton()
	{
		// Clicks are ignored while NGUI reports a hovered or selected widget.
		if (UICamera.hoveredObject != null || UICamera.selectedObject != null) return;
		
		var scene = InstancedMonoBehaviour<ChapterSelectionMenuHandler>.Instance.GetScene(Chapter);
		
		over = true;
		
		if (CompletedLabel != null)
		{
			var stage = P31Prefs.getInt("STAGE_" + Chapter);
			
			var completed = stage == CompletedAtStage;
			
			// A completed chapter turns on the completed panels in their pre state and returns
			// before any scene load or content request.
			if (completed)
			{
				InstancedMonoBehaviour<ChapterSelectionMenuHandler>.Instance.CompletedClear.SetActive(true);
				
				InstancedMonoBehaviour<ChapterSelectionMenuHandler>.Instance.CompletedClearPre.SetActive(true);
				InstancedMonoBehaviour<ChapterSelectionMenuHandler>.Instance.CompletedClearPost.SetActive(false);
				
				
				return;
			}
		}
		
		if (scene != string.Empty)
		{
			NGUITools.PlaySound(SoundToPlay, SoundManager.EFFECT_SOUND);
			
			InstancedMonoBehaviour<ChapterSelectionMenuHandler>.Instance.LoadingLabel.text = LocalizationData.GetData("LoadingChapter");
			
			Application.LoadLevel(scene);
		}
		
		if (this.Chapter == ChapterSelectionMenuHandler.Chapters.TWO ||
			this.Chapter == ChapterSelectionMenuHandler.Chapters.THREE || 
			this.Chapter == ChapterSelectionMenuHandler.Chapters.FOUR)
		{
			Upsight.sendContentRequest("email_form", true, true, null);
		}
	}
	
	void Update()
	{
		if (over)
		{
			Renderer.material.color = OverColor;
		}
		else
		{
			Renderer.material.color = BaseColor;
		}
	}
	
	void LateUpdate()
	{
		over = false;
	}
	
	void OnMouseDrag()
	{
		over = true;
	}
	
	public void Unlock(bool instant = false)
	{
		Debug.Log("Unlocking " + Chapter + " " + instant + " state: " + Unlocked);
		
		// The animated path plays from the start, fades the cover after two seconds over 1.25
		// seconds and plays each child particle system. The instant path jumps to the last frame
		// and makes the cover transparent at once.
		if (!instant)
		{
			Debug.Log("Playing unlock anim");
			
			Animation.Play("Lock and  Cover Comes off.");
			Animation["Lock and  Cover Comes off."].normalizedTime = 0;
			
			Unlocked = true;
			
			LAHelpers.ExecuteIn(2,()=>
			{
				CoverRenderer.FadeOut(null, 1.25f, this);
			}, this);
			
			var particles = GetComponentsInChildren<ParticleSystem>();
			
			foreach (var p in particles)
			{
				p.Play();
			}
		}
		else
		{
			Animation.Play("Lock and  Cover Comes off.");
			Animation["Lock and  Cover Comes off."].normalizedTime = 1;
			
			Unlocked = true;
			
			CoverRenderer.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 0);
		}
	}
	
	public void UpdateInitialState()
	{
		if (LAHelpers.Contains<ChapterSelectionMenuHandler.Chapters>(InstancedMonoBehaviour<ChapterSelectionMenuHandler>.Instance.UnlockedChapters, Chapter) ||
			P31Prefs.getBool("HasPurchasedSeasonPass"))
		{
			Unlock(true);
		}
	}
}
