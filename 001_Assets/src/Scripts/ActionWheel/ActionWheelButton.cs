/*
 * Turns a press on one action wheel button into a combat choice. The button's Action string picks
 * the behaviour, and for the UPPER_ buttons the wheel's current MenuState also counts, so one
 * button can mean different things in different menus. Each branch plays a UI sound, then either
 * calls the shared ActionWheel instance to switch menus or pick an item or ability, or reports an
 * action to the wheel's Challenge and hides the wheel at once.
 */
using UnityEngine;

public class ActionWheelButton : MonoBehaviour 
{
    /// <summary>
    /// Key that the switch in OnPressUp matches against; an unrecognised value makes a press do
    /// nothing.
    /// </summary>
    public string Action;
    /// <summary>
    /// Only read by the SPELL_ cases, where it is passed to ActionWheel.AbilitySelected.
    /// </summary>
    public string Data;
    public UISprite IconSprite;
  
    /// <summary>
    /// The UPPER_ slots are shared between menus: in "MAIN" they are defend or flee, spells and
    /// attack, and in "ITEMS" they select item 0, 1 or 2; in any other menu state they do nothing.
    /// </summary>
    private void OnPressUp()
    {
        LAHelpers.Print(this, Action);

        switch (Action)
        {
            case "CLOSE":

                InstancedMonoBehaviour<ActionWheel>.Instance.CloseButtonPresed();

                break;
            
            case "ITEMS":

                InstancedMonoBehaviour<SoundManager>.Instance.GetManager("UI").PlayClip("selectinventory", SoundManager.EFFECT_SOUND);

                InstancedMonoBehaviour<ActionWheel>.Instance.DisplayItemActions();

                break;

            case "UPPER_1":
                // In the main menu this slot does not act; it opens the spell submenu.
                if (InstancedMonoBehaviour<ActionWheel>.Instance.MenuState == "MAIN")
                {
                    InstancedMonoBehaviour<SoundManager>.Instance.GetManager("UI").PlayClip("selectspells", SoundManager.EFFECT_SOUND);

                    InstancedMonoBehaviour<ActionWheel>.Instance.DisplaySpellActions();
                }

                else if (InstancedMonoBehaviour<ActionWheel>.Instance.MenuState == "ITEMS")
                {
                    SoundManager.PlaySound("UI", "woodblock", SoundManager.EFFECT_SOUND);
                    InstancedMonoBehaviour<ActionWheel>.Instance.ItemSelected(1);
                }

                break;

            case "UPPER_0":

                // In the main menu slot 0 becomes flee when the challenge allows it, and defend
                // otherwise, so the player never gets both.
                if (InstancedMonoBehaviour<ActionWheel>.Instance.MenuState == "MAIN")
                {
                    if (InstancedMonoBehaviour<ActionWheel>.Instance.Challenge.IsFleeAvailable())
                    {
                        InstancedMonoBehaviour<ActionWheel>.Instance.Challenge.ActionSelected("FLEE", InstancedMonoBehaviour<ActionWheel>.Instance.Target);

                        InstancedMonoBehaviour<ActionWheel>.Instance.HideInstant();
                    }

                    else
                    {
                        InstancedMonoBehaviour<ActionWheel>.Instance.Challenge.ActionSelected("DEFEND", InstancedMonoBehaviour<ActionWheel>.Instance.Target);

                        InstancedMonoBehaviour<SoundManager>.Instance.GetManager("UI").PlayClip("selectdefend", SoundManager.EFFECT_SOUND);

                        InstancedMonoBehaviour<ActionWheel>.Instance.HideInstant();
                    }
                }

                else if (InstancedMonoBehaviour<ActionWheel>.Instance.MenuState == "ITEMS")
                {
                    SoundManager.PlaySound("UI", "woodblock", SoundManager.EFFECT_SOUND);
                    InstancedMonoBehaviour<ActionWheel>.Instance.ItemSelected(0);
                }

                break;

            case "UPPER_2":

                if (InstancedMonoBehaviour<ActionWheel>.Instance.MenuState == "MAIN")
                {
                    InstancedMonoBehaviour<SoundManager>.Instance.GetManager("UI").PlayClip("selectattack", SoundManager.EFFECT_SOUND);

                    InstancedMonoBehaviour<ActionWheel>.Instance.Challenge.ActionSelected("ATTACK", InstancedMonoBehaviour<ActionWheel>.Instance.Target);
                    
                    InstancedMonoBehaviour<ActionWheel>.Instance.HideInstant();
                }

                else if (InstancedMonoBehaviour<ActionWheel>.Instance.MenuState == "ITEMS")
                {
                    SoundManager.PlaySound("UI", "woodblock", SoundManager.EFFECT_SOUND);
                    InstancedMonoBehaviour<ActionWheel>.Instance.ItemSelected(2);
                }

                break;

            // All six spell slots share one handler; the ability to use comes from this button's
            // Data, not from the case label.
            case "SPELL_0":                
            case "SPELL_1":                
            case "SPELL_2":
            case "SPELL_3":
            case "SPELL_4":
            case "SPELL_5":

                SoundManager.PlaySound("UI", "woodblock", SoundManager.EFFECT_SOUND);
                InstancedMonoBehaviour<ActionWheel>.Instance.AbilitySelected(Data);

                break;
        }
    }

    /// <summary>
    /// Shows the tooltip for this button, or hides it, according to the press flag passed in.
    /// </summary>
    private void OnPress(bool over)
    {
        InstancedMonoBehaviour<ActionWheel>.Instance.DisplayTooltip(this, over);
    }
}
