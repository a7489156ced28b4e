/*
 * Runs a demo level on top of the tutorial flow. Reaching waypoint Page2_1 or finishing
 * SpeechBubble14 locks comic movement, waits for a left mouse button, fades out that event's black
 * panel and unlocks movement. Start also shows the top menu.
 */
using UnityEngine;
using System.Collections;

public class DemoLevelScript : TutorialScript
{
 
    public GameObject Page2BlackPanel, Page16BlackPanel;

    protected override void ArrivedAtWaypoint(object[] data)
    {
        base.ArrivedAtWaypoint(data);
        ComicWaypoint wp = (ComicWaypoint)data[0];

        if(wp.name =="Page2_1")
            StartCoroutine(FadeoutBlackPanelOnClick(Page2BlackPanel));
    }

    public override void Start()
    {
        base.Start();
        InstancedMonoBehaviour<TopMenuHandler>.Instance.ShowHideTopMenu(true);
    }

    IEnumerator FadeoutBlackPanelOnClick(GameObject panel)
    {
        InstancedMonoBehaviour<NewComicInputHandler>.Instance.LockMovement();

        yield return new WaitForSeconds(0.1f);

        while (true)
        {
            yield return new WaitForEndOfFrame();

            // GetMouseButton is true for every frame the button is held, so a button already down
            // after the delay ends the wait at once.
            if (Input.GetMouseButton(0))
                break;
        }

        panel.FadeOut(null, 1);
        
        InstancedMonoBehaviour<NewComicInputHandler>.Instance.UnlockMovement();
    }

    public override void SpeechFinished(SpeechBubbleScript speechBubbleScript)
    {
        base.SpeechFinished(speechBubbleScript);

        if (speechBubbleScript.name == "SpeechBubble14")
            StartCoroutine(FadeoutBlackPanelOnClick(Page16BlackPanel));
    }

}
