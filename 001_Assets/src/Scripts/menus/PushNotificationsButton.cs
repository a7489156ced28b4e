/*
 * Turns push notification registration on or off to match the clicked toggle's new value.
 */
using UnityEngine;

public class PushNotificationsButton : MonoBehaviour
{
	void OnClick()
	{
		var status = UIToggle.current.value;
		
		if (status)
		{
			Upsight.registerForPushNotifications();
		}
		else
		{
			Upsight.deregisterForPushNotifications();
		}
	}
}
