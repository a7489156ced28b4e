/*
 * Drives a character stats screen. StatsMenuBase is reached through InstancedMonoBehaviour and
 * keeps the selected team index. On Start, OnEnable and when the player cycles characters, it
 * pushes the chosen PlayerCharacter to every registered sub-menu, and each sub-menu fills its own
 * NGUI widgets. Tooltip components react to press events: they first SendMessage a named method on
 * a target, passing themselves so the receiver can fill in the text, and then ask the hub to show
 * or hide its single shared tooltip.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LocalizedStatsMenuTooltip : MonoBehaviour
{
    /// <summary>
    /// Key looked up through LocalizationData.GetData on every press, so the text follows the
    /// current language.
    /// </summary>
    public string LocalizationID;
    public GameObject Target;
    public string CustomMethod;

	/// <summary>
	/// over is passed straight to DisplayTooltip: true shows the tooltip, false hides it.
	/// </summary>
	void OnPress(bool over)
    {
        if (over && CustomMethod != string.Empty)
        {
            // Defaulting to the own GameObject is stored in the field, so later presses reuse it.
            if (Target == null)
                Target = gameObject;
            
            // DontRequireReceiver keeps a missing method from raising an error.
            Target.SendMessage(CustomMethod, this, SendMessageOptions.DontRequireReceiver);
        }

        // Looked up even on release; the hub ignores the text when hiding.
        string text = LocalizationData.GetData(LocalizationID);

        InstancedMonoBehaviour<StatsMenuBase>.Instance.DisplayTooltip(over, text, transform.position);
    }
}

public class StatsMenuBase : InstancedMonoBehaviour<StatsMenuBase>
{
    /// <summary>
    /// Base for panels the hub notifies; both hooks are empty, so subclasses override only what
    /// they need.
    /// </summary>
    public class StatsSubMenu : MonoBehaviour
    {
        public virtual void SwitchedCharacter(PlayerCharacter toCharacter)
        {
        }
        public virtual void StatsMenuOpened()
        {
        }
    }

    /// <summary>
    /// Set only by SwitchCharacter; the trait tooltip receivers read it to describe whoever is
    /// currently shown.
    /// </summary>
    public PlayerCharacter SelectedCharacter { get; set; }

    public List<StatsSubMenu> SubMenus;

    /// <summary>
    /// Start and OnEnable both refresh from SelectedIndex, so reopening the menu restores the last
    /// viewed character.
    /// </summary>
    void Start()
    {
        SwitchCharacter(InstancedMonoBehaviour<PlayerTeam>.Instance[SelectedIndex]);
    }

    void OnEnable()
    {
        SwitchCharacter(InstancedMonoBehaviour<PlayerTeam>.Instance[SelectedIndex]);
    }

    /// <summary>
    /// Calls StatsMenuOpened on each sub-menu in list order.
    /// </summary>
    void Display()
    {
        foreach (var subMenu in SubMenus)
        {
            subMenu.StatsMenuOpened();
        }
    }

    public void NextCharacter()
    {
        var team = InstancedMonoBehaviour<PlayerTeam>.Instance;
        PlayerCharacter[] teamCharacters = team.GetAllCharacters();
        // Wraps forward: with 3 characters, index 2 becomes (2 + 1) % 3 = 0.
        SelectedIndex = (SelectedIndex + 1) % teamCharacters.Length;
        SwitchCharacter(teamCharacters[SelectedIndex % teamCharacters.Length]);
    }

    public void PreviousCharacter()
    {
        var team = InstancedMonoBehaviour<PlayerTeam>.Instance;
        PlayerCharacter[] teamCharacters = team.GetAllCharacters();
        // Wraps backward: with 3 characters, index 0 becomes -1 and is reset to 2.
        SelectedIndex--;

        if (SelectedIndex < 0)
        {
            SelectedIndex = teamCharacters.Length - 1;
        }

        SwitchCharacter(teamCharacters[SelectedIndex % teamCharacters.Length]);
    }

    /// <summary>
    /// Serialized public field, so the position survives the menu being disabled and enabled again.
    /// </summary>
    public int SelectedIndex;

    public void SwitchCharacter(PlayerCharacter to)
    {
        // Stored before notifying, so a sub-menu that reads SelectedCharacter during the callback
        // sees the new character.
        SelectedCharacter = to;

        foreach (var subMenu in SubMenus) 
            subMenu.SwitchedCharacter(to);
    }

    public UISprite TooltipBG;
    public UILabel TooltipText;

    /// <summary>
    /// Displays a tooltip to display the string text.
    /// </summary>
    /// <param name="display">Whether to display or not display.</param>
    /// <param name="text">String to display.</param>
    /// <param name="pos">Position to show relative to.</param>
    public void DisplayTooltip(bool display, string text, Vector3 pos)
    {
        if (!display)
        {
            // Hiding moves the background far off-screen instead of disabling it.
            TooltipBG.transform.position = new Vector3(-10000, 0, 0);
        }
        else
        {
            TooltipText.text = text;
            // Loads the label's settings into NGUIText so CalculatePrintedSize measures with this
            // label's font.
            TooltipText.UpdateNGUIText();

            var size = NGUIText.CalculatePrintedSize(TooltipText.text);
            // Pads the text: a 200x40 text gives a 250x65 background.
            TooltipBG.width = (int)(size.x + 50);
            TooltipBG.height = (int)(size.y + 25);

            // Right-hand limit for local x: a 250-wide background gives 512 - 250 - 25 = 237.
            float max = 512 - TooltipBG.width - 25;

            // Placed slightly above the pressed widget, then clamped in local space if it would
            // pass max.
            TooltipBG.transform.position = pos + Vector3.up * .1f;

            if (TooltipBG.transform.localPosition.x > max)
            {
                TooltipBG.transform.localPosition = new Vector3(max, TooltipBG.transform.localPosition.y, 0);
            }
        }
    }
}

/// <summary>
/// Icon for one ability. DisplayTooltip has the shape SendMessage uses from StatsMenuTooltip, so it
/// can act as a CustomMethod receiver.
/// </summary>
public class StatsMenuSkillsIcon : MonoBehaviour
{
    public UISprite Icon;
    private Ability ability;

    public void SetAbility(Ability ability)
    {
        this.ability = ability;
        Icon.spriteName = ability.IconName;
    }

    void DisplayTooltip(StatsMenuTooltip t)
    {
        // Runs before the tooltip reads TooltipToShow, so the ability's wheel name is what gets
        // shown.
        t.TooltipToShow = ability.LocalizedActionWheelName;
    }
}

public class StatsMenuSkillsTab : StatsMenuBase.StatsSubMenu
{
    public List<StatsMenuSkillsIcon> Icons;

    /// <summary>
    /// Hides every icon, then fills slots from 0 using only SPELLS abilities in list order. For
    /// example [spell, other, spell] fills icons 0 and 1.
    /// </summary>
    public override void SwitchedCharacter(PlayerCharacter toCharacter)
    {
        for (int i = 0; i < Icons.Count; i++)
        {
            Icons[i].gameObject.SetActive(false);
        }

        int slot = 0;
        for(int i = 0; i < toCharacter.AdditionalAbilities.Count; i++)
        {
            // Each stored ability id is resolved through the AbilityData singleton.
            Ability a = InstancedMonoBehaviour<AbilityData>.Instance.GetAbility(toCharacter.AdditionalAbilities[i]);

            if (a.Group == AbilityGroup.SPELLS)
            {
                Icons[slot].SetAbility(a);
                Icons[slot].gameObject.SetActive(true);
                slot++;
            }
        }

    }
}

/// <summary>
/// Like the localized tooltip, but the text is held directly, and a CustomMethod receiver may
/// overwrite it.
/// </summary>
public class StatsMenuTooltip : MonoBehaviour
{
    public string TooltipToShow;
    public GameObject Target;
    public string CustomMethod;
    

	void OnPress(bool over)
    {
        if(over && CustomMethod != string.Empty)
        {
            if (Target == null)
                Target = gameObject;

            Target.SendMessage(CustomMethod, this, SendMessageOptions.DontRequireReceiver);
        }
        // TooltipToShow is read after SendMessage, so a receiver's change shows up on this same
        // press.
        InstancedMonoBehaviour<StatsMenuBase>.Instance.DisplayTooltip(over, TooltipToShow, transform.position);
    }
}

public class StatsSubMenuAttributes : StatsMenuBase.StatsSubMenu
{
    public UIMenuStarLabel Str;
    public UIMenuStarLabel Spd;
    public UIMenuStarLabel Int;

    public UILabel DamageLabel;
    public UILabel ArmorLabel;
    public UILabel CritLabel;
    public UILabel EvadeLabel;
    public UILabel IndexLabel;
    public GameObject Mover;

    public override void SwitchedCharacter(PlayerCharacter toCharacter)
    {
        // Star labels get equal new and base values, so no change is pending on display.
        Str.NewValue = Str.BaseValue = toCharacter.CombatChallengeData.Strength;
        Spd.NewValue = Spd.BaseValue = toCharacter.CombatChallengeData.Speed;
        Int.NewValue = Int.BaseValue = toCharacter.CombatChallengeData.Intellect;

        // Damage is shown as twice strength: strength 7 shows "14".
        DamageLabel.text = "" + (toCharacter.CombatChallengeData.Strength * 2);
        ArmorLabel.text = "" + toCharacter.CombatChallengeData.Defense;
        CritLabel.text = "" + toCharacter.CombatChallengeData.BaseCritChance;
        EvadeLabel.text = "" + toCharacter.CombatChallengeData.BaseEvadeChance;
    }

    void FixedUpdate()
    {
        // The page indicator is derived from how far Mover has slid, checked every physics step: x
        // above -200 is page 1.
        if (Mover.transform.localPosition.x > -200)
            IndexLabel.text = "1/2";
        else
            IndexLabel.text = "2/2";
    }
}

public class StatsSubMenuIcon : StatsMenuBase.StatsSubMenu
{
    public UISprite PortraitIcon;

    public override void SwitchedCharacter(PlayerCharacter toCharacter)
    {
        PortraitIcon.spriteName = toCharacter.MenuPortrait;
    }
}

public class StatsSubMenuName : StatsMenuBase.StatsSubMenu
{
    public UILabel Label;

    public override void SwitchedCharacter(PlayerCharacter toCharacter)
    {
        Label.text = toCharacter.Name;
    }
}

public class StatsSubMenuTabs : StatsMenuBase.StatsSubMenu
{
    public GameObject EquipmentTab;
    public GameObject SkillsTab;

    /// <summary>
    /// Tab visibility only; SwitchedCharacter keeps the empty base behaviour.
    /// </summary>
    public void SwitchToSkills()
    {
        SkillsTab.SetActive(true);
        EquipmentTab.SetActive(false);
    }

    public void SwitchToEquipment()
    {
        SkillsTab.SetActive(false);
        EquipmentTab.SetActive(true);
    }
}

public class StatsSubMenuTraits : StatsMenuBase.StatsSubMenu
{
    public UISprite LeftTrait;
    public UISprite RightTrait;

    public UILabel LeftTraitValue;
    public UILabel RightTraitValue;

    public override void SwitchedCharacter(PlayerCharacter toCharacter)
    {
        base.SwitchedCharacter(toCharacter);

        // The percent is scaled and formatted with at most one decimal: 0.125 gives "12.5%" and
        // 0.5 gives "50%".
        SetTraitIcon(LeftTrait, LeftTraitValue, toCharacter.Traits[0], ((toCharacter.GetTraitPercentFromIndex(0)) * 100f).ToString("0.#") + "%");
        SetTraitIcon(RightTrait, RightTraitValue, toCharacter.Traits[1], ((toCharacter.GetTraitPercentFromIndex(1)) * 100f).ToString("0.#") + "%");
    }

    void SetTraitIcon(UISprite sprite, UILabel label, Trait t, string text)
    {
        string spriteName = t.PortraitString;

        // A trait with an empty portrait name hides both its icon and its value.
        if (spriteName == string.Empty)
        {
            sprite.enabled = false;
            label.enabled = false;
        }
        else
        {
            label.text = text;
            sprite.spriteName = spriteName;
            label.enabled = true;
            sprite.enabled = true;
        }
    }

    void Trait1Tooltip(StatsMenuTooltip t)
    {
        // Reads the hub's current character, so the tooltip matches what is displayed.
        t.TooltipToShow = InstancedMonoBehaviour<StatsMenuBase>.Instance.SelectedCharacter.Traits[0].LocalizedName();
    }

    void Trait2Tooltip(StatsMenuTooltip t)
    {
        t.TooltipToShow = InstancedMonoBehaviour<StatsMenuBase>.Instance.SelectedCharacter.Traits[1].LocalizedName();
    }
}
