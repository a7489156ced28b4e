/*
 * An equipped-item icon that can be dragged with the pointer. Initialize shows the item's
 * secondary icon, and Hide clears both the item and the sprite. BasePosition records where the
 * icon started.
 */
using UnityEngine;
using System;

public class NewInventoryEquippedItemSlot : MonoBehaviour
{
	public UISprite Sprite;
	public int Index;
	public Vector3 BasePosition;
	public Item Item;
	
	bool mIsDragging = false;
	
	public void Initialize(Item item)
	{
		Item = item;
		
		Sprite.spriteName = item.SecondaryIconName;
		Sprite.MakePixelPerfect();
		
		Sprite.gameObject.SetActive(true);
	}
	
	void Start()
	{
		BasePosition = transform.localPosition;
	}
	
	public void Hide()
	{
		Item = null;
		
		Sprite.gameObject.SetActive(false);
	}
	
	void Drop()
	{
	}
	void OnDrag(Vector2 delta)
	{
		// The first drag event with an item only sets the dragging flag. Later events move the
		// icon to the pointer's world position, with local z fixed at -0.20.
		if (UICamera.currentTouchID > -2)
		{
			if (!mIsDragging)
			{
				if(Item != null)
				{
					mIsDragging = true;
				}
			}
			else
			{
				Vector3 targetPos = InstancedMonoBehaviour<ComicCamera>.Instance.camera.ScreenToWorldPoint(Input.mousePosition);
				
				transform.position = targetPos;
				transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -0.20f);
			}
		}
	}
	
	void OnPress (bool isPressed)
	{
		if(Item == null)
			return;
		
		// Each press or release resets dragging. The collider is off while held and comes back on
		// release.
		mIsDragging = false;
		Collider col = collider;
		
		if (col != null)
		{
			col.enabled = !isPressed;
		}
		
		if(!isPressed)
			Drop();
	}
	
}
