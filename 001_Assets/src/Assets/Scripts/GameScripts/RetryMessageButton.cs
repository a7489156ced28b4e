/*
 * On click, sends a replay message to the single level script instance.
 */
using UnityEngine;

public class RetryMessageButton : MonoBehaviour
{
	
	void OnClick()
	{
        InstancedMonoBehaviour<LevelScript>.Instance.SendMessage("ReplayButtonClicked");
	}
}
