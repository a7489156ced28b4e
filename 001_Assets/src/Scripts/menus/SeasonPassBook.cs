/*
 * Displays and sells the season pass that unlocks all chapters. Start shows the lock already gone
 * if the purchase flag is saved and chapter four is unlocked. Update greys the book and shows a
 * loading label while purchase is unavailable, with Right Shift simulating that in the editor. A
 * click goes through only when purchase is possible, no UI element is hovered or selected and
 * chapter four is still locked; it then starts a store purchase, or calls Unlock directly in the
 * editor. Unlock saves the flag, plays the animations and particles, unlocks all chapters and, two
 * seconds later, opens each locked ChapterBook in the scene.
 */
using UnityEngine;


using IAP;

public class SeasonPassBook : MonoBehaviour
{
	public Animation Animation;

	public Renderer SeasonPassRenderer;

	public UILabel LoadingLabel;
	
	void Start()
	{
		if (P31Prefs.getBool("HasPurchasedSeasonPass") && LAHelpers.Contains<ChapterSelectionMenuHandler.Chapters>(InstancedMonoBehaviour<ChapterSelectionMenuHandler>.Instance.UnlockedChapters, ChapterSelectionMenuHandler.Chapters.FOUR))
		{
			Animation.Play("Lock Falls Off");
			// Jumping to the clip's end shows the final pose without replaying the fall.
			Animation["Lock Falls Off"].normalizedTime = 1;
		}
	}
	
	void Update()
	{
		if (!Application.isEditor)
		{
			if (!ChapterSelectionMenuHandler.CanBuySeasonPass())
			{
				SeasonPassRenderer.sharedMaterial.color = Color.grey;
				
				LoadingLabel.enabled = true;
			}
			else
			{
				SeasonPassRenderer.sharedMaterial.color = Color.white;
				
				LoadingLabel.enabled = false;
			}
		}
		else
		{
			if (Input.GetKey(KeyCode.RightShift))
			{
				SeasonPassRenderer.sharedMaterial.color = Color.grey;
				
				LoadingLabel.enabled = true;
			}
			else
			{
				SeasonPassRenderer.sharedMaterial.color = Color.white;
				
				LoadingLabel.enabled = false;
			}
		}
	}

    void OnEnable()
    {
    }
	
	void OnMouseUpAsButton()
	{
		Debug.Log("Clicked season pass");
		
		var canBuy = ChapterSelectionMenuHandler.CanBuySeasonPass();
		
		Debug.Log("Can buy: " + canBuy);
		
		if (!canBuy) return;
		
		Debug.Log("1");
		
		Debug.Log(UICamera.hoveredObject + " " + UICamera.selectedObject);
		
		// Ignore clicks that land on an NGUI element over the book.
		if (UICamera.hoveredObject != null || UICamera.selectedObject != null) return;
		
		Debug.Log("2");
		
		if (LAHelpers.Contains<ChapterSelectionMenuHandler.Chapters>(InstancedMonoBehaviour<ChapterSelectionMenuHandler>.Instance.UnlockedChapters, ChapterSelectionMenuHandler.Chapters.FOUR))
		{
			return;
		}
		
		Debug.Log("3");
		if (!Application.isEditor)
		{
			Debug.Log("Purchasing product");
			
			
			GoogleIAB.purchaseProduct("com.melvifen.lightapprentice.inapp.001");
		}
		else
		{
			Unlock();
		}
	}
	
	public void Unlock()
	{
		// Chapter four already unlocked means the pass was applied, so it is not applied again.
		if (LAHelpers.Contains<ChapterSelectionMenuHandler.Chapters>(InstancedMonoBehaviour<ChapterSelectionMenuHandler>.Instance.UnlockedChapters, ChapterSelectionMenuHandler.Chapters.FOUR))
		{
			return;
		}
		
		P31Prefs.setBool("HasPurchasedSeasonPass", true);
		
		Animation.Play("Unlock");
		Animation.PlayQueued("Lock Falls Off");
		
		InstancedMonoBehaviour<ChapterSelectionMenuHandler>.Instance.UnlockChapter(ChapterSelectionMenuHandler.Chapters.ALL);
		
		var particles = GetComponentsInChildren<ParticleSystem>();
		
		foreach (var p in particles)
		{
			p.Play();
		}
		
		LAHelpers.ExecuteIn(2, ()=>
		{
			var chapters = (ChapterBook[])GameObject.FindObjectsOfType(typeof(ChapterBook));
			
			foreach (var ch in chapters)
			{
				Debug.Log("unlocking " + ch);
				
				UnlockChapterBook(ch);
			}
		}, this);
		
		P31Prefs.synchronize();
	}
	
	void UnlockChapterBook(ChapterBook b)
	{
		if (!b.Unlocked)
		{
			// A random delay of up to 0.2 seconds staggers the books opening.
			LAHelpers.ExecuteIn(Random.value*0.2f, ()=>
			{
				b.Unlock(false);
			}, this);
		}
	}
}
