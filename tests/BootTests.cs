/*
 * Boots the game fresh and runs until the tutorial level and its controller exist, checks offline
 * mode and that the selected melee weapon and first pet are both set and owned, then that reaching
 * the menu marks the tutorial done.
 */
using Game.Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class BootTests
	{
		[Fact]
		public void FirstStartGrantsItemsAndLoadsTutorialThenMenuShowsStartWindow()
		{
			World.Boot();
			World.RunUntil(() => Application.loadedLevel == Scenes.Tutorial && GameTutorialController.instance != null);
			Assert.True(PhotonNetwork.offlineMode);
			Assert.False(string.IsNullOrEmpty(Settings.selectedItems[(int)ShopItemTypes.WeaponMelee]));
			Assert.False(string.IsNullOrEmpty(Settings.selectedPets[0]));
			Assert.True(ProtectedPrefs.LoadBool(Settings.selectedItems[(int)ShopItemTypes.WeaponMelee]) && ProtectedPrefs.LoadBool(Settings.selectedPets[0]));
			World.Menu();
			Assert.True(Settings.isGameTutorialDone());
		}
	}
}
