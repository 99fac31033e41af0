/*
 * Holds the game's global settings. The build target decides the market platform, and graphics and
 * control flags live in plain static fields. Saved values (coins, crystals, experience, music) go
 * through ProtectedPrefs on every property access. The static constructor loads the equipped item
 * ids, pet ids and player name once, on the first use of Settings, and UpdateAllKeychain reloads
 * them.
 */
using UnityEngine;

public enum TypeBuild
{
	GoogleRelease,
	AmazonRelease
}

public enum MarketPlatform
{
	GooglePlay,
	Amazon
}

public static class Settings
{
	public static TypeBuild currentBuild = TypeBuild.GoogleRelease;
	public static string appVersion = "1.0";
	public static int rateSend = 20;

	public static bool useUnityStandartShader;
	public static bool isEnableShadow;
	public static bool isWeakDevice;
	public static bool isRunningWithIntegratedLocalHost;

	public static bool inverseFingerControl;
	public static float fingerControlSensitivity = 1f;
	public static bool isUIHPBarEnabled = true;
	public static bool isUIChatEnabled = true;

	public static bool isTutorialJustCompleted;
	public static string playerName;

	// equipped item id per ShopItemTypes ("SlotNumber" + i) and pet item id per pet slot ("PetSlotNumber" + i)
	public static string[] selectedItems = new string[7];
	public static string[] selectedPets = new string[5];

	static Settings()
	{
		UpdateAllKeychain();
	}

	public static MarketPlatform currentPlatform
	{
		get
		{
			// Any build other than AmazonRelease counts as Google Play.
			return currentBuild == TypeBuild.AmazonRelease ? MarketPlatform.Amazon : MarketPlatform.GooglePlay;
		}
	}

	/// <summary>
	/// Nothing is cached: every get reads PlayerPrefs, and every set saves at once.
	/// </summary>
	public static int CoinsCount
	{
		get { return ProtectedPrefs.LoadInt("CoinsCount_"); }
		set { ProtectedPrefs.SaveInt("CoinsCount_", value); }
	}

	public static int CrystalCount
	{
		get { return ProtectedPrefs.LoadInt("CrystalCount_"); }
		set { ProtectedPrefs.SaveInt("CrystalCount_", value); }
	}

	public static int PlayerExp
	{
		get { return ProtectedPrefs.LoadInt("PlayerExp"); }
		set { ProtectedPrefs.SaveInt("PlayerExp", value); }
	}

	public static bool isMusicOn
	{
		// Music stays on until a false value is saved.
		get { return ProtectedPrefs.LoadBool("IsMusicOn", true); }
		set { ProtectedPrefs.SaveBool("IsMusicOn", value); }
	}

	public static bool isGameTutorialDone()
	{
		return ProtectedPrefs.LoadBool("IsGameTutotialDone");
	}

	// reads the equipped items and the name again from the saved values and writes them to disk
	public static void UpdateAllKeychain()
	{
		for (int i = 0; i < selectedItems.Length; i++)
		{
			// A slot with nothing saved reads as an empty string, not null.
			selectedItems[i] = ProtectedPrefs.LoadString("SlotNumber" + i);
		}
		for (int i = 0; i < selectedPets.Length; i++)
		{
			selectedPets[i] = ProtectedPrefs.LoadString("PetSlotNumber" + i);
		}
		playerName = ProtectedPrefs.LoadString("PlayerName");
		PlayerPrefs.Save();
	}
}
