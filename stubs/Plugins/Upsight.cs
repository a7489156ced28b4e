// Stand-in for the Upsight (ex-PlayHaven) analytics / push SDK: logs what was asked.
using System.Collections.Generic;
using UnityEngine;

public static class Upsight
{
	public static void registerForPushNotifications()
	{
		Debug.Log("Upsight: registerForPushNotifications");
	}

	public static void deregisterForPushNotifications()
	{
		Debug.Log("Upsight: deregisterForPushNotifications");
	}

	/// <summary>
	/// Only logs the request; no content is fetched or shown, unlike the real Upsight SDK.
	/// </summary>
	public static void sendContentRequest(string placementID, bool showsOverlayImmediately, bool shouldAnimate, Dictionary<string, object> dimensions)
	{
		Debug.Log("Upsight: sendContentRequest " + placementID + " (showsOverlayImmediately " + showsOverlayImmediately
			+ ", shouldAnimate " + shouldAnimate + ", dimensions " + (dimensions == null ? 0 : dimensions.Count) + ")");
	}
}
