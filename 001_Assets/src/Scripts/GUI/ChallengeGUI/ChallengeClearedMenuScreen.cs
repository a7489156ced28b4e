/*
 * Runs the screen shown after a challenge is cleared. Display resets the screen, grants the item
 * reward to the inventory at once, sets the XP bars to each character's current fill, and starts
 * the Chain coroutine. Chain plays the reveal in steps: count up the XP number, animate both
 * characters' XP bars with level ups, then show the item, pausing between steps for a second or a
 * click. OnMousePressed is the shared click hook, and each step swaps in its own handler. During
 * the count a click sets finishXPInstant, which skips the rest of the animations. At the end a
 * click runs Finish, which hides the panel and calls the caller's callback once.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChallengeClearedMenuScreen : InstancedMonoBehaviour<ChallengeClearedMenuScreen>
{
	public UISprite ItemIconSprite;
	public UILabel ItemNameLabel;
	public UILabel ExperiencePointsLabel;
    public UISprite TraitsIcon;
	public UIPanel Panel;
	/// <summary>
	/// XP to award; Display stores it for Chain, which passes it to the count-up and bar
	/// coroutines.
	/// </summary>
	public int XpGained;
	/// <summary>
	/// Current click behaviour; null means clicks are ignored, apart from the woodblock sound,
	/// which only plays when a handler is set.
	/// </summary>
	public Action OnMousePressed;
	/// <summary>
	/// Set by UpdateItem, read by DisplayItem to decide whether the reward sound plays.
	/// </summary>
	private bool gotItem;
    public UISprite TaltarenXPBar;
    public UISprite TlobXPBar;
    public UILabel TaltarenLevelUpLabel;
    public UILabel TlobLevelUpLabel;
    
    /// <summary>
    /// Caller's callback, run at most once because Finish clears it after the call.
    /// </summary>
    private Action onFinished;

	/// <summary>
	/// Once true, the XP counter jumps to its total and the bar loops stop yielding, so the rest
	/// plays out in a single frame.
	/// </summary>
	private bool finishXPInstant;

	void Start()
	{
		// Kept hidden until Chain's first delay has passed.
		Panel.alpha = 0;
	}
	
	private void OnClick()
	{
        if (OnMousePressed != null)
        {
            SoundManager.PlaySound("UI", "woodblock", SoundManager.EFFECT_SOUND);
            OnMousePressed();
        }
	}
	
	/// <summary>
	/// Clears the click hook and the instant flag first, so a new reveal does not inherit state
	/// from an earlier one.
	/// </summary>
	public void Display(int xpGained, TriggerActionMessageGiveItem.ItemType itemReward, Trait.TraitType gainedTrait, Action onFinished)
	{
		OnMousePressed = null;
		finishXPInstant = false;
        this.onFinished = onFinished;
        
		XpGained = xpGained;

		ItemIconSprite.alpha = 0;
		ItemNameLabel.alpha = 0;

		// The reward reaches the inventory here, before the player has seen it.
		UpdateItem(itemReward);

		ExperiencePointsLabel.text = "0";

        TaltarenLevelUpLabel.enabled = false;
        TlobLevelUpLabel.enabled = false;

        TraitsIcon.alpha = 0;
        string traitspriteName = Trait.PortraitIcons[gainedTrait];
        TraitsIcon.spriteName = traitspriteName;

        // Without a PlayerTeam the bars start empty, and DisplayExperienceBars later skips the bar
        // animation.
        TaltarenXPBar.fillAmount = InstancedMonoBehaviour<PlayerTeam>.Instance == null ? 0 : InstancedMonoBehaviour<PlayerTeam>.Instance.Taltaren.ExperiencePercent;
        TlobXPBar.fillAmount = InstancedMonoBehaviour<PlayerTeam>.Instance == null ? 0 : InstancedMonoBehaviour<PlayerTeam>.Instance.Tlob.ExperiencePercent;

		StartCoroutine(Chain());
	}

	/// <summary>
	/// Only the two potion types give an item; any other reward type logs and shows the localized
	/// "no item" text instead.
	/// </summary>
	private void UpdateItem(TriggerActionMessageGiveItem.ItemType itemReward)
	{

		Item item = null;
		switch (itemReward)
		{
			case TriggerActionMessageGiveItem.ItemType.HEALING_POTION:
				item = new HealingPotion();
				break;
			case TriggerActionMessageGiveItem.ItemType.REVIVE_POTION:
				item = new RevivePotion();
				break;
			default:
				LAHelpers.Print(this, "Gave no item: " + itemReward);
				break;
		}

		gotItem = false;
		if (item != null)
		{
			gotItem = true;
			ItemIconSprite.spriteName = item.SecondaryIconName;
			ItemNameLabel.text = item.Name;
            InstancedMonoBehaviour<PlayerInventory>.Instance.AddItem(item, 1);
		}
		else
		{
			ItemIconSprite.spriteName = string.Empty;
			ItemNameLabel.text = LocalizationData.GetData("XPScreen_NoItem");
		}
	}

	/// <summary>
	/// The order matters: XP points, a pause, the bars, then the item. The Finish handler is set
	/// only at the end, so an early click cannot close the screen halfway.
	/// </summary>
	private IEnumerator Chain()
	{
		yield return new WaitForSeconds(1.5f);

		Panel.alpha = 1;

		// During the count a click does not close anything; it only speeds up the animations.
		OnMousePressed = ()=> {finishXPInstant = true;};

        yield return StartCoroutine(DisplayExperiencePoints(XpGained));		
        yield return WaitOrUntilMouse();
        yield return StartCoroutine(DisplayExperienceBars(XpGained));
        
		// Clicks are ignored during the short gap between the bars and the item reveal.
		OnMousePressed = null;
		
		yield return new WaitForSeconds(.1f);

        yield return WaitOrUntilMouse();
		
		StartCoroutine(DisplayItem());
		
		yield return new WaitForSeconds(.1f);

		// From here the next click closes the screen.
		OnMousePressed = Finish;
	}

	/// <summary>
	/// Clears the hook before calling onFinished, so the callback can call Display again without
	/// its handler being cleared afterwards.
	/// </summary>
	private void Finish()
	{
		OnMousePressed = null;
		Panel.alpha = 0;
        if (onFinished != null)
        {
            onFinished();
        }
        onFinished = null;
	}

	/// <summary>
	/// Checks every 0.05s, so the default 1s delay ends after 20 checks unless a press ends it
	/// sooner. It replaces OnMousePressed, so during the wait a click only ends the wait.
	/// </summary>
	private IEnumerator WaitOrUntilMouse(float delay = 1f)
	{
		bool pressed = false;
		OnMousePressed = () => pressed = true;
		
		float waitTime = 0.0f;
		while (true)
		{
			yield return new WaitForSeconds(0.05f);
			waitTime += 0.05f;

			if (waitTime >= delay) 
				break;

			if (pressed) 
				break;
		}
	}

	/// <summary>
	/// Example: xp 3 shows 0, 1, 2, 3 with a punch on each, 0.05s apart. When the instant flag is
	/// set the loop breaks and the last line shows the full total.
	/// </summary>
	private IEnumerator DisplayExperiencePoints(int xp)
	{
		for (int i = 0; i <= xp; i++)
		{
			ExperiencePointsLabel.text = i.ToString();
			iTween.PunchPosition(ExperiencePointsLabel.gameObject, Vector3.one * 0.1f, 0.1f);
			if (finishXPInstant) break;
			yield return new WaitForSeconds(0.05f);
		}
        ExperiencePointsLabel.text = xp.ToString();
	}

    /// <summary>
    /// The XP is applied to the characters here, not in Display; levels gained is the level after
    /// adding minus the level before. Taltaren animates fully before Tlob, and the trait icon fades
    /// in last.
    /// </summary>
    private IEnumerator DisplayExperienceBars(int xp)
    {
        if (InstancedMonoBehaviour<PlayerTeam>.Instance == null)
        {
            TweenAlpha.Begin(TraitsIcon.gameObject, .5f, 1f);
            yield break;
        }
        PlayerCharacter taltaren = InstancedMonoBehaviour<PlayerTeam>.Instance.Taltaren;
        int levelBefore = taltaren.Level;
        float xpPercentBefore = taltaren.ExperiencePercent;
        taltaren.CurrentXp += xp;
        int levelAfter = taltaren.Level;
        int levelsGained = levelAfter - levelBefore;
        float endPercent = taltaren.ExperiencePercent;
        Debug.Log(levelsGained);
        yield return StartCoroutine(DisplayExperienceSingleBar(TaltarenXPBar, TaltarenLevelUpLabel, xpPercentBefore, endPercent, levelsGained));
        
        PlayerCharacter tlob = InstancedMonoBehaviour<PlayerTeam>.Instance.Tlob;
        levelBefore = tlob.Level;
        xpPercentBefore = tlob.ExperiencePercent;
        tlob.CurrentXp += xp;
        levelAfter = tlob.Level;
        levelsGained = levelAfter - levelBefore;
        endPercent = tlob.ExperiencePercent;
        Debug.Log(levelsGained);
        yield return StartCoroutine(DisplayExperienceSingleBar(TlobXPBar, TlobLevelUpLabel, xpPercentBefore, endPercent, levelsGained));
        
        TweenAlpha.Begin(TraitsIcon.gameObject, .5f, 1f);
    }

    /// <summary>
    /// Fills 0.025 per frame. Each level gained fills the bar to 1, then resets it to 0, shows the
    /// level-up label and plays a sound, and the last pass stops at endPercent. Example: start 0.6,
    /// end 0.2, one level: 16 steps to 1, reset, then 8 steps to 0.2.
    /// </summary>
    private IEnumerator DisplayExperienceSingleBar(UISprite sprite, UILabel levelUpLabel, float startPercent, float endPercent, int levelUpCount)
    {
        sprite.fillAmount = startPercent;
        // With a level up pending, the first target is a full bar even when endPercent is lower
        // than the start.
        float endP = levelUpCount > 0 ? 1 : endPercent;
        float cValue = startPercent;

        while (cValue < endP)
        {
            cValue += 0.025f;
            // The clamp makes the fill land exactly on the target, so the >= check below catches
            // it despite float steps.
            cValue = Mathf.Clamp(cValue, 0, endP);
            sprite.fillAmount = cValue;
            // With no level ups left, reaching the target ends the loop.
            if (cValue >= endP)
            {
                if (levelUpCount > 0)
                {
                    levelUpCount--;
                    if (levelUpCount == 0)
                    {
                        endP = endPercent;
                    }
                    else
                    {
                        endP = 1;
                    }
                    sprite.fillAmount = 0;
                    levelUpLabel.enabled = true;
                    SoundManager.PlaySound("UI", "get_item", SoundManager.EFFECT_SOUND);
                    cValue = 0;
                }
                else
                    break;
            }
            // When the instant flag is set, all remaining steps run without yielding.
            if (!finishXPInstant)
            yield return new WaitForEndOfFrame();
        }

        // Clears the click hook after each bar.
        OnMousePressed = null;
    }

	/// <summary>
	/// The icon is punched and shown even without an item; then its sprite name is empty, and only
	/// the sound depends on gotItem.
	/// </summary>
	private IEnumerator DisplayItem()
	{
		if (gotItem)
		{
            Debug.Log("Playing sound: get_item");
			InstancedMonoBehaviour<SoundManager>.Instance.GetManager("UI").PlayClip("get_item", SoundManager.EFFECT_SOUND);
		}
		iTween.PunchScale(ItemIconSprite.gameObject, Vector3.one, 0.75f);
		ItemIconSprite.alpha = 1;

		TweenAlpha.Begin(ItemNameLabel.gameObject, 1, 1f);

		yield break;
	}
}
