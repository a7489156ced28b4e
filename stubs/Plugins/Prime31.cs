// Stand-in for the Prime31 plug-ins: P31Prefs (prefs / iCloud key-value store) over the engine's PlayerPrefs, and GoogleIAB (Android in-app billing), which never reports a paid purchase by itself.
using System;
using UnityEngine;

public static class P31Prefs
{
	public static bool hasKey(string key)
	{
		return PlayerPrefs.HasKey(key);
	}

	public static int getInt(string key)
	{
		return PlayerPrefs.GetInt(key, 0);
	}

	public static int getInt(string key, int defaultValue)
	{
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public static void setInt(string key, int val)
	{
		PlayerPrefs.SetInt(key, val);
	}

	// Bools are the ints 0 and 1, so getInt and getBool read the same key.
	public static bool getBool(string key)
	{
		return PlayerPrefs.GetInt(key, 0) != 0;
	}

	public static void setBool(string key, bool val)
	{
		PlayerPrefs.SetInt(key, val ? 1 : 0);
	}

	public static float getFloat(string key)
	{
		return PlayerPrefs.GetFloat(key, 0f);
	}

	public static void setFloat(string key, float val)
	{
		PlayerPrefs.SetFloat(key, val);
	}

	public static string getString(string key)
	{
		return PlayerPrefs.GetString(key, "");
	}

	public static void setString(string key, string val)
	{
		PlayerPrefs.SetString(key, val);
	}

	// Same encoding as PlayerPrefsX's string arrays: the game mixes the two on the same keys.
	public static string[] GetStringArray(string key)
	{
		return PlayerPrefsX.GetStringArray(key);
	}

	public static void setStringArray(string key, string[] val)
	{
		PlayerPrefsX.SetStringArray(key, val);
	}

	public static void removeObjectForKey(string key)
	{
		PlayerPrefs.DeleteKey(key);
	}

	public static void removeAll()
	{
		PlayerPrefs.DeleteAll();
	}

	public static bool synchronize()
	{
		PlayerPrefs.Save();
		return true;
	}
}

public class GooglePurchase
{
	public string productId;
	public string orderId;
}

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<string, int> purchaseFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;

	// What the store would send on a paid purchase. Nothing in the game calls it: only a test's own call.
	public static void purchaseSucceeded(string productId)
	{
		Debug.Log("GoogleIAB: purchase succeeded: " + productId);
		Action<GooglePurchase> handler = purchaseSucceededEvent;
		if (handler != null)
		{
			handler(new GooglePurchase { productId = productId, orderId = "order." + productId });
		}
	}

	internal static void billingSupported()
	{
		Action handler = billingSupportedEvent;
		if (handler != null)
		{
			handler();
		}
	}

	internal static void purchaseFailed(string error, int response)
	{
		Action<string, int> handler = purchaseFailedEvent;
		if (handler != null)
		{
			handler(error, response);
		}
	}
}

public static class GoogleIAB
{
	// Google Play billing response code "user canceled": the purchase was not paid.
	private const int ResponseUserCanceled = 1;


	public static void init(string publicKey)
	{
		Debug.Log("GoogleIAB: init");
		GoogleIABManager.billingSupported();
	}

	// The stand-in's store never takes payment: every purchase fails.
	public static void purchaseProduct(string sku)
	{
		Debug.Log("GoogleIAB: purchaseProduct " + sku + ": not paid");
		GoogleIABManager.purchaseFailed("Purchase of " + sku + " was not paid", ResponseUserCanceled);
	}
}
