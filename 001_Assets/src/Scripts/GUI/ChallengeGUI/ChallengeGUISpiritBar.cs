/*
 * Each frame, eases a fill bar toward the player inventory's current spirit, scaled so that 10
 * spirit fills it, and moves the label along the bar's edge.
 */
using UnityEngine;

public class ChallengeGUISpiritBar : MonoBehaviour
{
	public UISprite Bar;

    public UILabel TextLabel;

    public float DisplayAmount;

    /// <summary>
    /// Only the instant case acts: it skips the easing by setting the shown amount directly.
    /// </summary>
    public void SetSpirit(int amount, bool instant = false)
	{
        if (instant)
        {
            DisplayAmount = amount;
        }
	}

    void Update()
    {
        if (InstancedMonoBehaviour<PlayerInventory>.Instance == null)
            return;

        DisplayAmount = Mathf.Lerp(DisplayAmount, InstancedMonoBehaviour<PlayerInventory>.Instance.CurrentSpirit, Time.deltaTime * 2);
        float perc = DisplayAmount / 10;
        Bar.fillAmount = perc;
        // The label's x runs from -60 when empty to 60 when full, so 5 spirit puts it at 0.
        TextLabel.transform.localPosition = new Vector3(-60 + perc * 120, -15, 0);
        TextLabel.text = InstancedMonoBehaviour<PlayerInventory>.Instance.CurrentSpirit.ToString();
    }
}
