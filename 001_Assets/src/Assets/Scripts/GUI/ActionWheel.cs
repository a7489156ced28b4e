/*
 * Drives a radial action menu that pops up around a selected combat unit. Each display call first
 * collapses every button to a small ring with HideInstant, then after a 0.1 s delay fades the menu
 * in and tweens buttons outward along an arc sized by camera distance. MenuState ("MAIN", "ITEMS",
 * "SPELLS", "CLOSED") decides which buttons UpdateMenuStateButtons activates, how DisplayTooltip
 * labels them and how CloseButtonPresed responds. Buttons carry a Data string (a slot index or
 * ability ID) that the selection and tooltip handlers read back to call into the current Challenge
 * for the current Target.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Singleton radial menu; Challenge and Target must both be set before any layout math runs, since
/// the radius depends on their camera-to-unit distance.
/// </summary>
public class ActionWheel : InstancedMonoBehaviour<ActionWheel>
{
    /// <summary>
    /// Three main buttons in MAIN; reused as equipped-item slots in ITEMS, so the list needs at
    /// least as many entries as PlayerInventory.EquippedItems.
    /// </summary>
    public List<ActionWheelButton> ActionButtons = new List<ActionWheelButton>();
    /// <summary>
    /// Must hold at least as many buttons as the spells a character can have available at once,
    /// since spell i goes to SpellButtons[i].
    /// </summary>
    public List<ActionWheelButton> SpellButtons = new List<ActionWheelButton>();
    public ActionWheelButton ItemButton;
    public GameObject CloseButton;

    /// <summary>
    /// Localization keys indexed 0 defend, 1 skill, 2 attack, 3 item, 4 flee; DisplayTooltip relies
    /// on this order. NonSerialized keeps the inspector from replacing the list.
    /// </summary>
    [NonSerialized]
    [HideInInspector]
    public List<string> MainActionDescriptions = new List<string>()
        {
            "HitText_Defend",
            "HitText_Skill",
            "HitText_Attack",
            "HitText_Item",
            "HitText_Flee"
        };

    public UpdatedCombatChallengeEntity Target;
    public UpdatedCombatChallenge Challenge;
    public UIAnchor Anchor;
    public bool Shown = false;

    public UILabel InfoBoxLabel;
    public UISprite InfoBoxBG;
    public GameObject InfoBox;

    /// <summary>
    /// One of "MAIN", "ITEMS", "SPELLS" or "CLOSED"; compared as literal strings throughout.
    /// </summary>
    public string MenuState = "MAIN";
 
    void Start()
    {
        // Hidden up front; none of the shown display paths reactivate it.
        CloseButton.SetActive(false);
        // At startup Challenge and Target are null, so this only zeroes the alpha without touching
        // MenuState or positions.
        HideInstant();
    }
   
    public void InitializeOnUnitAndDisplayIfNew(UpdatedCombatChallengeEntity target, UpdatedCombatChallenge challenge)
    {
        Challenge = challenge;
        // A unit with no actions left is rejected with an error sound; Target is not updated in
        // that case.
        if(target.ActionsLeft <= 0)
        {
            InstancedMonoBehaviour<SoundManager>.Instance.GetManager("UI").PlayClip("choice_wrong", SoundManager.EFFECT_SOUND);
            HideInstant();
            return;
        }

        // Reference comparison, so clicking the same unit again counts as not new.
        bool isNew = target != Target;

        Target = target;

        // Acts as a toggle: clicking the same unit while its main menu is open closes it, while a
        // new unit or a submenu (or closed state) reopens the main actions.
        if (isNew || MenuState != "MAIN")
        {
            SoundManager.PlaySound("UI", "choosemenu1", SoundManager.EFFECT_SOUND);
            DisplayMainActions();
        }
        else
        {
            HideInstant();
        }
    }

    /// <summary>
    /// Collapses the wheel instantly: alpha to 0 and buttons snapped onto a small ring, which is
    /// the starting point for the outward tweens of the Play* methods.
    /// </summary>
    public void HideInstant()
    {
        if (Challenge == null || Target == null)
        {
            TweenAlpha.Begin(gameObject, 0, 0.0f);
            return;
        }

        MenuState = "CLOSED";

        TweenAlpha.Begin(gameObject, 0, 0.0f);
        float dist = Vector3.Distance(Challenge.Camera.transform.position, Target.Center.transform.position);
        var distMod = (8.0f / dist);

        // Closer units get a wider ring: at dist 8, distMod is 1 and radius is 45 + 7.5 = 52.5; at
        // dist 4, distMod is 2 and radius is 60.
        float radius = 45f + 15f * distMod * 0.5f;

        for (int i = 0; i < ActionButtons.Count; i++)
        {
            // The step is integer division: with three buttons 90 / 2 = 45, giving angles 0, 45
            // and 90 degrees.
            float x = radius * Mathf.Cos((0 + i * (90 / (ActionButtons.Count - 1))) * Mathf.Deg2Rad);
            float y = radius * Mathf.Sin((0 + i * (90 / (ActionButtons.Count - 1))) * Mathf.Deg2Rad);
            // Stops any running MoveTo so a half-finished tween cannot drag the button away from
            // its snapped position.
            iTween.Stop(ActionButtons[i].gameObject);
            ActionButtons[i].transform.localPosition = new Vector3(x, y, 0);
        }

        // 270 degrees is straight down, where the item button rests.
        float xi = radius * Mathf.Cos(270 * Mathf.Deg2Rad);
        float yi = radius * Mathf.Sin(270 * Mathf.Deg2Rad);
        iTween.Stop(ItemButton.gameObject);
        ItemButton.transform.localPosition = new Vector3(xi, yi, 0);

        // 225 degrees puts the close button lower left.
        xi = radius * Mathf.Cos(225 * Mathf.Deg2Rad);
        yi = radius * Mathf.Sin(225 * Mathf.Deg2Rad);
        CloseButton.transform.localPosition = new Vector3(xi, yi, 0);
    }

    /// <summary>
    /// Sets the state and shows or hides buttons to match it; sprite names and Data are written
    /// here, positions are left to the caller.
    /// </summary>
    public void UpdateMenuStateButtons(string newState)
    {
        LAHelpers.Print(this, newState);
        LAHelpers.Print(this, LAHelpers.Contains(InstancedMonoBehaviour<ChallengeGUI>.Instance.EnabledFeatures, ChallengeGUI.CombatChallengeGUIEnabledFeatures.DEFEND));

        LAHelpers.Print(this, Challenge);

        MenuState = newState;
        switch (MenuState)
        {
            case "MAIN":
                SpellButtons.ForEach(x => x.gameObject.SetActive(false));
                // Each main button is only active if ChallengeGUI lists its feature as enabled.
                ItemButton.gameObject.SetActive(LAHelpers.Contains(InstancedMonoBehaviour<ChallengeGUI>.Instance.EnabledFeatures, ChallengeGUI.CombatChallengeGUIEnabledFeatures.ITEMS));
                if (Target.ActionsLeft > 0)
                {
                    // The first button doubles as flee when the challenge allows fleeing;
                    // DisplayTooltip mirrors this choice with description index 4.
                    if(Challenge != null && Challenge.IsFleeAvailable())
                    {
                        ActionButtons[0].IconSprite.spriteName = "flee_button";
                    }
                    else
                    {
                        ActionButtons[0].IconSprite.spriteName = "icon_defend";
                    }
                    
                    ActionButtons[1].IconSprite.spriteName = "icon_skill";
                    ActionButtons[2].IconSprite.spriteName = "icon_attack";
                    ActionButtons[0].gameObject.SetActive(LAHelpers.Contains(InstancedMonoBehaviour<ChallengeGUI>.Instance.EnabledFeatures, ChallengeGUI.CombatChallengeGUIEnabledFeatures.DEFEND));
                    ActionButtons[1].gameObject.SetActive(LAHelpers.Contains(InstancedMonoBehaviour<ChallengeGUI>.Instance.EnabledFeatures, ChallengeGUI.CombatChallengeGUIEnabledFeatures.SKILLS));
                    ActionButtons[2].gameObject.SetActive(LAHelpers.Contains(InstancedMonoBehaviour<ChallengeGUI>.Instance.EnabledFeatures, ChallengeGUI.CombatChallengeGUIEnabledFeatures.ATTACK));
                }
                else
                {
                    ActionButtons.ForEach(x => x.gameObject.SetActive(false));
                }
                break;
            case "ITEMS":
                SpellButtons.ForEach(x => x.gameObject.SetActive(false));
                ItemButton.gameObject.SetActive(false);
                // Slot i maps to ActionButtons[i]; Data stores the slot index as text so
                // DisplayTooltip and ItemSelected can look the slot back up.
                for (int i = 0; i < PlayerInventory.Instance.EquippedItems.Length; i++)
                {
                    if (PlayerInventory.Instance.EquippedItems == null)
                        continue;

                    // Used or empty slots still show a button, with a plain round placeholder
                    // icon.
                    if (PlayerInventory.Instance.EquippedItemsUsed[i] || PlayerInventory.Instance.EquippedItems[i] == null)
                    {
                        ActionButtons[i].IconSprite.spriteName = "button_round";
                        ActionButtons[i].Data = i.ToString();
                        ActionButtons[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        ActionButtons[i].IconSprite.spriteName = PlayerInventory.Instance.EquippedItems[i].IconName;
                        ActionButtons[i].Data = i.ToString();
                        ActionButtons[i].gameObject.SetActive(true);
                    }
                }
                foreach (Item item in PlayerInventory.Instance.EquippedItems)
                {
                    Debug.Log(item);
                }
                break;
            case "SPELLS":
                // All spell buttons are activated; PlayDisplaySpellActionsAnimation parks any
                // unused ones off-screen.
                SpellButtons.ForEach(x => x.gameObject.SetActive(true));
                ItemButton.gameObject.SetActive(false);
                ActionButtons[0].gameObject.SetActive(false);
                ActionButtons[1].gameObject.SetActive(false);
                ActionButtons[2].gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Collapse now, then expand after 0.1 s; DisplayItemActions and DisplaySpellActions follow the
    /// same two-step pattern.
    /// </summary>
    public void DisplayMainActions()
    {
        HideInstant();

        LAHelpers.ExecuteIn(0.1f, PlayDisplayMainActionsAnimation);
    }

    public void DisplayItemActions()
    {
        Challenge = Challenge;
        Target = Target;

        HideInstant();

        LAHelpers.ExecuteIn(0.1f, PlayDisplayItemActionsAnimation);
    }

    public void DisplaySpellActions()
    {
        Challenge = Challenge;
        Target = Target;

        HideInstant();

        LAHelpers.ExecuteIn(0.1f, PlayDisplaySpellActionsAnimation);
    }

    /// <summary>
    /// Radius for the expanded wheel: at dist 8 it is 120 + 60 * 1 * 0.25 = 135, growing as the
    /// camera nears the unit.
    /// </summary>
    float GetRadius()
    {
        float dist = Vector3.Distance(Challenge.Camera.transform.position, Target.Center.transform.position);
        var distMod = (8.0f / dist);

        float radius = 120.0f + 60.0f * distMod * .25f;
        return radius;
    }

    void PlayDisplayItemActionsAnimation()
    {
        UpdateMenuStateButtons("ITEMS");

        TweenAlpha.Begin(gameObject, 0.3f, 1);

        float radius = GetRadius();
        for (int i = 0; i < ActionButtons.Count; ++i)
        {
            // Items fan across the lower arc at three quarters of the radius: with three buttons,
            // 225, 270 and 315 degrees.
            float x = radius * 0.75f * Mathf.Cos((225 + i * (90 / (ActionButtons.Count - 1))) * Mathf.Deg2Rad);
            float y = radius * 0.75f * Mathf.Sin((225 + i * (90 / (ActionButtons.Count - 1))) * Mathf.Deg2Rad);

            iTween.MoveTo(ActionButtons[i].gameObject, iTween.Hash("position", new Vector3(x, y, 0), "islocal", true, "time", 0.25f));
        }

        float xi = radius * Mathf.Cos(270 * Mathf.Deg2Rad);
        float yi = radius * Mathf.Sin(270 * Mathf.Deg2Rad);

        iTween.MoveTo(ItemButton.gameObject, iTween.Hash("position", new Vector3(xi, yi, 0), "islocal", true, "time", 0.25f));

        Shown = true;
    }

    void PlayDisplaySpellActionsAnimation()
    {
        UpdateMenuStateButtons("SPELLS");

        TweenAlpha.Begin(gameObject, 0.3f, 1);

        float radius = GetRadius();

        // Looks up the player character by the unit's Name to read its extra abilities.
        var playerchar = InstancedMonoBehaviour<PlayerTeam>.Instance.GetCharacter(Target.Name);

        List<string> additionalAbilities = playerchar.AdditionalAbilities;

        List<string> actualAbilities = new List<string>();

        for (int i = 0; i < additionalAbilities.Count; i++)
        {
            var currentability = InstancedMonoBehaviour<AbilityData>.Instance.GetAbility(additionalAbilities[i]);
            // Only abilities in the SPELLS group that report themselves available for this Target
            // make it onto the wheel.
            if(currentability.Group != AbilityGroup.SPELLS)
            {
                continue;
            }

            if(currentability.NewIsAvailable(Target))
            {
                actualAbilities.Add(additionalAbilities[i]);
            }
        }

        for (int i = 0; i < SpellButtons.Count; ++i)
        {
            // Parks every spell button far left so buttons beyond the available count stay out of
            // view.
            SpellButtons[i].transform.localPosition = new Vector3(-1000, 0, 0);
        }

        float startangle = 90;

        // The arc widens with the spell count and is centred on 90 degrees (straight up). For 3
        // spells: total 135, step 45, start 90 - 45 = 45, giving 45, 90, 135. For 1 spell: step 85
        // and start 90. With no spells the loop below does not run.
        float totalangle = 60 +(actualAbilities.Count * 25);

        float anglestep = (totalangle / (float)actualAbilities.Count);

        float angle = startangle - (((anglestep * (actualAbilities.Count-1)))/2f);

        for (int i = 0; i < actualAbilities.Count; i++)
        {
            var ability = InstancedMonoBehaviour<AbilityData>.Instance.GetAbility(actualAbilities[i]);

            Debug.Log(ability);
            // Reset to the centre so the tween starts from the middle of the wheel.
            SpellButtons[i].transform.localPosition = Vector3.zero;
            SpellButtons[i].IconSprite.spriteName = ability.IconName; 
            SpellButtons[i].Data = ability.ID;

            // The cost label turns red when the inventory lacks spirit; the button stays clickable
            // and AbilitySelected enforces the cost.
            var haveenough = InstancedMonoBehaviour<PlayerInventory>.Instance.HasEnoughSpirit(ability.spiritCost);
            Debug.Log(SpellButtons[i] + " " + SpellButtons[i].transform.FindChild("CostLabel"));
            SpellButtons[i].transform.FindChild("CostLabel").GetComponent<UILabel>().text = ability.spiritCost.ToString();
            SpellButtons[i].transform.FindChild("CostLabel").GetComponent<UILabel>().color = haveenough ? Color.white : Color.red;

            float x = radius * 0.8f * Mathf.Cos((angle + anglestep * i) * Mathf.Deg2Rad);
            float y = radius * 0.8f * Mathf.Sin((angle + anglestep * i) * Mathf.Deg2Rad);
            iTween.MoveTo(SpellButtons[i].gameObject, iTween.Hash("position", new Vector3(x, y, 0), "islocal", true, "time", 0.25f));
        }

        Shown = true;
    }


    void PlayDisplayMainActionsAnimation()
    {
        UpdateMenuStateButtons("MAIN");
        TweenAlpha.Begin(gameObject, 0.3f, 1);
        // Anchors the wheel near the unit on screen; two coordinate paths depending on the
        // challenge mode.
        if (InstancedMonoBehaviour<ChallengeGUI>.Instance.IsAdventureModeChallenge)
        {
            Vector3 pos = Challenge.Camera.WorldToViewportPoint(Target.Center.transform.position);
            pos.z = 0;

            // Shifts viewport coordinates from 0..1 to an offset around the centre, then clamps so
            // the wheel stays on screen. Unit at viewport (0.9, 0.1) gives (0.4, -0.4), clamped to
            // (0.32, -0.282).
            pos -= new Vector3(0.5f, 0.5f);
            pos.x = Mathf.Clamp(pos.x, -0.32f, 0.32f);
            pos.y = Mathf.Clamp(pos.y, -0.282f, 0.23f);
            Anchor.relativeOffset = pos;
        }
        else
        {
            var cameraLock = Challenge.ViewportCamera.transform.parent.GetComponent<CameraLock>();

            // Corrects for screens wider than 4:3. At 16:9, nowsize is about 1.78 and mod is 0.75,
            // so the lock point shifts left by 0.125.
            float horbasesize = 4.0f / 3.0f;

            float nowsize = (float)Screen.width / (float)Screen.height;
            float mod = horbasesize / nowsize;

            Vector3 topleftlockpos = InstancedMonoBehaviour<ComicCamera>.Instance.camera.WorldToViewportPoint(cameraLock.TopLeftLock.transform.position)
                + new Vector3(-(1.0f - mod) / 2.0f, 0.0f, 0.0f);


            var pos = Challenge.Camera.WorldToViewportPoint(Target.Center.transform.position);

            Vector3 viewportviewpos = Challenge.ViewportCamera.WorldToViewportPoint(Target.Center.transform.position);
            // Combines the unit's position in the viewport camera with the camera lock's top-left
            // corner, then centres and clamps it like the adventure branch.
            pos = new Vector2(viewportviewpos.x + topleftlockpos.x, viewportviewpos.y - (1.0f - topleftlockpos.y)) - new Vector2(0.5f, 0.5f);
            pos.x = Mathf.Clamp(pos.x, -0.36f, 0.36f);
            pos.y = Mathf.Clamp(pos.y, -0.25f, 0.1f);
            Anchor.relativeOffset = pos;
        }

        float radius = GetRadius();

        for (int i = 0; i < ActionButtons.Count; i++)
        {
            // Main buttons fan across the upper arc: with three buttons, 45, 90 and 135 degrees at
            // full radius.
            float x = radius * Mathf.Cos((45 + i * (90 / (ActionButtons.Count - 1))) * Mathf.Deg2Rad);
            float y = radius * Mathf.Sin((45 + i * (90 / (ActionButtons.Count - 1))) * Mathf.Deg2Rad);

            iTween.MoveTo(ActionButtons[i].gameObject, iTween.Hash("position", new Vector3(x, y, 0), "islocal", true, "time", 0.25f));
        }

        // The item button sits straight below at three quarters of the radius.
        float xi = radius * 0.75f * Mathf.Cos(270 * Mathf.Deg2Rad);
        float yi = radius * 0.75f * Mathf.Sin(270 * Mathf.Deg2Rad);

        iTween.MoveTo(ItemButton.gameObject, iTween.Hash("position", new Vector3(xi, yi, 0), "islocal", true, "time", 0.25f));

        Shown = true;
    }

    public void CloseButtonPresed()
    {
        // MAIN closes the wheel and ITEMS returns to the main actions; other states ignore the
        // button.
        switch (MenuState)
        {
            case "MAIN":
                HideInstant();
                MenuState = "CLOSED";
                break;
            case "ITEMS":
                Debug.Log("TEST 9");
                DisplayMainActions();
                break;
        }
    }

    public void DisplayTooltip(ActionWheelButton actionWheelButton, bool over)
    {
        // Parks the box off-screen and clears the text first, so an empty label below means
        // nothing to show and the box is hidden.
        InfoBox.transform.position = new Vector3(1000, 1000, 0);
        InfoBoxLabel.text = string.Empty;

        if (over)
        {
            if (MenuState == "MAIN")
            {
                if (actionWheelButton == ActionButtons[0])
                {
                    if (Challenge.IsFleeAvailable())
                    {
                        InfoBoxLabel.text = LocalizationData.GetData(MainActionDescriptions[4]);
                    }
                    else
                    {
                        InfoBoxLabel.text = LocalizationData.GetData(MainActionDescriptions[0]);
                    }
                }
                if (actionWheelButton == ActionButtons[1])
                {
                    InfoBoxLabel.text = LocalizationData.GetData(MainActionDescriptions[1]);
                }
                if (actionWheelButton == ActionButtons[2])
                {
                    InfoBoxLabel.text = LocalizationData.GetData(MainActionDescriptions[2]);
                }
                if (actionWheelButton == ItemButton)
                {
                    InfoBoxLabel.text = LocalizationData.GetData(MainActionDescriptions[3]);
                }
            }
            else if (MenuState == "SPELLS")
            {
                var ability = InstancedMonoBehaviour<AbilityData>.Instance.GetAbility(actionWheelButton.Data);
                InfoBoxLabel.text = ability.LocalizedActionWheelName;
            }
            else if (MenuState == "ITEMS")
            {
                // Data holds the slot index written by UpdateMenuStateButtons. A used slot sets no
                // text, so its tooltip stays hidden.
                if(PlayerInventory.Instance.EquippedItems[Convert.ToInt32(actionWheelButton.Data)] == null)
                {
                    InfoBoxLabel.text = "No Item";
                }
                else if (!PlayerInventory.Instance.EquippedItemsUsed[Convert.ToInt32(actionWheelButton.Data)])
                {
                    InfoBoxLabel.text = PlayerInventory.Instance.EquippedItems[Convert.ToInt32(actionWheelButton.Data)].Description;
                }
            }

            if (InfoBoxLabel.text == string.Empty)
            {
                InfoBox.SetActive(false);
                return;
            }

            InfoBoxLabel.UpdateNGUIText();
            var size = NGUIText.CalculatePrintedSize(InfoBoxLabel.text);
            // Background is scaled from the printed text size plus fixed padding, e.g. a 50 x 10
            // print gives 400 x 140.
            InfoBoxBG.width = (int)(size.x * 4.0f + 200.0f);
            InfoBoxBG.height = (int)(size.y * 4.0f + 100.0f);


            InfoBox.SetActive(over);
            // Places the box above and slightly left of the hovered button in world space, then
            // switches to local space to keep it within the screen width.
            var infoBoxPos = actionWheelButton.transform.position + Vector3.up * 0.15f;
            infoBoxPos.x = infoBoxPos.x - 0.15f;

            UISprite sprite = InfoBox.GetComponentInChildren<UISprite>();
            InfoBox.transform.position = infoBoxPos;
            float finx = InfoBox.transform.localPosition.x + sprite.width / 4.0f;
            float finy = InfoBox.transform.localPosition.y + sprite.height / 4.0f;
            infoBoxPos = InfoBox.transform.localPosition;
            // Pushes the box left by its overshoot past Screen.width, then stops it at the left
            // edge.
            if(finx >= Screen.width)
            {
                infoBoxPos.x -= finx - Screen.width;
            }
            if(infoBoxPos.x < 0)
            {
                infoBoxPos.x = 0;
            }
            InfoBox.transform.localPosition = infoBoxPos;
        }
        else
        {
            InfoBox.SetActive(false);
        }
    }

    /// <summary>
    /// An unknown ability and too little spirit both end in the same "NotEnoughSpirit" message; on
    /// success the challenge gets the ability ID and the wheel collapses.
    /// </summary>
    public void AbilitySelected(string data)
    {
        var ability = InstancedMonoBehaviour<AbilityData>.Instance.GetAbility(data);

        if(ability != null && InstancedMonoBehaviour<PlayerInventory>.Instance.HasEnoughSpirit(ability.spiritCost))
        {
            Challenge.ActionSelected(data, Target);
            HideInstant();
        }
        else
        {
            InstancedMonoBehaviour<InfoBox>.Instance.AddLocalizedMessageToQueue("NotEnoughSpirit");
        }
    }
    /// <summary>
    /// Empty or already used slots are ignored without feedback; otherwise the challenge receives
    /// the item and its slot index.
    /// </summary>
    public void ItemSelected(int index)
    {
        var item = PlayerInventory.Instance.EquippedItems[index];
        if(item == null || PlayerInventory.Instance.EquippedItemsUsed[index])
        {
            return;
        }

        Challenge.ItemSelected(Target, item, index);
        HideInstant();
    }
}
