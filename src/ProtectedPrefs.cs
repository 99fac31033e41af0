using UnityEngine;

// Saved values of the game (money, experience, owned and equipped items), written to disk at once
public static class ProtectedPrefs
{
	public static int LoadInt(string key)
	{
		return PlayerPrefs.GetInt(key, 0);
	}

	public static bool LoadBool(string key, bool defaultValue = false)
	{
		return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
	}

	public static string LoadString(string key)
	{
		return PlayerPrefs.GetString(key, string.Empty);
	}

	public static void SaveInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
		PlayerPrefs.Save();
	}

	public static void SaveBool(string key, bool value)
	{
		SaveInt(key, value ? 1 : 0);
	}

	public static void SaveString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
		PlayerPrefs.Save();
	}
}
