/*
 * Shows one inventory entry and passes hover and click on to the inventory screen's description.
 * SetItem fills the slot or empties it. An empty equipped slot keeps its place with a blank icon,
 * while an empty bag slot hides its parent object.
 */
using UnityEngine;

public class InventoryItemSlot : MonoBehaviour
{

    public UISprite IconSprite;
    public UILabel CountLabel;

    //the index on the player inventory;
    public int Index = 0;

    public bool IsEquippedSlot;


    // Use this for initialization
    void Start()
    {
    }

    void OnHover(bool over)
    {
        if (over)
        {
            InventoryMenuScreen.Instance.SetDescription(this);
        }
        else
        {
            InventoryMenuScreen.Instance.SetDefaultDescription();
        }

    }

    void OnClick()
    {
        InventoryMenuScreen.Instance.SetDescription(this);
    }

    public void SetItem(Item item)
    {
        if (item == null)
        {
            //hide the slot, or empty it
            if (IsEquippedSlot)
            {
                IconSprite.spriteName = string.Empty;
            }
            else
            {
                transform.parent.gameObject.SetActive(false);
            }
        }
        else
        {
            //show the slot, and display its place in the inventory
            transform.parent.gameObject.SetActive(true);
            IconSprite.spriteName = item.SecondaryIconName;
            IconSprite.width = 75;

            if (CountLabel)
            {
                // The count is how many of this item remain in the inventory at the moment of the
                // call, so it only refreshes when SetItem runs again.
                var count = PlayerInventory.Instance.ItemCountLeftInInventory(item);
                CountLabel.text = count.ToString();
                CountLabel.enabled = true; 
            }
        }
    }
}
