// Stand-in for PlayerPrefsX ("ArrayPrefs2" community script): arrays kept in the engine's PlayerPrefs store, each as one JSON string under its key.
using System.Text.Json;
using UnityEngine;

public static class PlayerPrefsX
{
	public static bool SetStringArray(string key, string[] arr)
	{
		return Set(key, arr ?? new string[0]);
	}

	public static string[] GetStringArray(string key)
	{
		return Get(key, new string[0]);
	}

	public static bool SetIntArray(string key, int[] arr)
	{
		return Set(key, arr ?? new int[0]);
	}

	public static int[] GetIntArray(string key)
	{
		return Get(key, new int[0]);
	}

	public static bool SetBoolArray(string key, bool[] arr)
	{
		return Set(key, arr ?? new bool[0]);
	}

	public static bool[] GetBoolArray(string key)
	{
		return Get(key, new bool[0]);
	}

	private static bool Set<T>(string key, T[] arr)
	{
		PlayerPrefs.SetString(key, JsonSerializer.Serialize(arr));
		return true;
	}

	// A missing key (or one not holding such an array) reads as an empty array.
	private static T[] Get<T>(string key, T[] empty)
	{
		if (!PlayerPrefs.HasKey(key))
		{
			return empty;
		}
		try
		{
			return JsonSerializer.Deserialize<T[]>(PlayerPrefs.GetString(key, "")) ?? empty;
		}
		catch (JsonException)
		{
			return empty;
		}
	}
}
