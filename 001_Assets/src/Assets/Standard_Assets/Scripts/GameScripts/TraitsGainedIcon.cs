/*
 * Fades the panel in over one second; the adventure version then fades it out 1.1 seconds later,
 * just after the fade-in ends.
 */
using UnityEngine;

public class TraitsGainedIcon : MonoBehaviour
{
	public UILabel AmountLabel;
	public UISprite TraitsIcon;
	public UIPanel Panel;

    public void DisplayComic()
    {
        TweenAlpha.Begin(Panel.gameObject, 1.0f, 1);
    }

    public void DisplayAdventure()
    {
        TweenAlpha.Begin(Panel.gameObject, 1.0f, 1);

        LAHelpers.ExecuteIn(1.1f, () => TweenAlpha.Begin(Panel.gameObject, 1.0f, 0));
    }
}
