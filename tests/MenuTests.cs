/*
 * Checks menu behaviour by tapping named objects through the host's command lines and then reading
 * widget labels, saved prefs and Settings. The Do helper fails a step whose response reports an
 * error or an unclickable target, and Reload loads the menu scene again to stand for a later
 * start. Shop opens a category with fixed coin and crystal balances, and the shop rule tests then
 * call ShopController directly. Several tests change static switches (payForTest, isWeakDevice,
 * the checkMusic handler) and undo them in finally blocks so later tests start clean.
 */
using System;
using System.Linq;
using Game.Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// shop, bank, music, level widgets, weak device, menu model pose; then the shop's rules
	public class MenuTests
	{
		// runs host command lines; each must reach its object
		static void Do(Commands c, params string[] lines)
		{
			foreach (string line in lines)
			{
				string r = c.Run(line);
				Assert.DoesNotContain("error", r);
				Assert.DoesNotContain("not clickable", r);
			}
		}

		// the menu level loaded again (a later start of the menu)
		static void Reload()
		{
			Application.LoadLevel(Scenes.Menu);
			// One frame is stepped after the load call so the new scene's objects exist before the
			// wait polls WindowManager.
			EngineLoop.Step(0.02f);
			World.RunUntil(() => WindowManager.instance != null && WindowManager.instance.GetTopWindow() is StartGameWindow);
		}

		static ProductItem Item(string id)
		{
			// Fails through First if the shop list has no product with this id.
			return ShopController.instance.listItemProducts.First(p => p.idItems == id);
		}

		static Commands Shop(string category, int coins = 0, int crystals = 0)
		{
			Commands c = World.Menu();
			// Balances are set after the menu is up, so each shop test starts from these exact
			// amounts.
			Settings.CoinsCount = coins;
			Settings.CrystalCount = crystals;
			// The 0.5 s wait lets the category's product list fill before items are tapped.
			Do(c, "tap BtnShop", "tap " + category, "wait 0.5");
			return c;
		}

		[Fact]
		public void ShopBuysEquipsSetsAndShowsPetsOnTheCarousel()
		{
			Commands c = Shop("BtnMelee", 700);
			Do(c, "tap Kirka", "wait 0.2");
			Assert.Equal("Kirka(Clone)", PlatformWeapon.instance.child.GetComponentInChildren<Weapon>().name);
			Assert.Equal("DAMAGE: 14-18", WeaponUpgradeWidget.instance.damageLabel.text);
			// Kirka costs 300 coins: 700 becomes 400, and the coin label shows the new value.
			Do(c, "tap BtnBuy", "wait 0.2");
			Assert.True(ProtectedPrefs.LoadBool("Kirka"));
			Assert.Equal("Kirka", Settings.selectedItems[(int)ShopItemTypes.WeaponMelee]);
			Assert.Equal(400, Settings.CoinsCount);
			Assert.Equal("400", IndicatorsMoneyWindow.instance.coinValueLabel.text);
			Assert.True(Item("Kirka").equippedSign.activeSelf);
			Do(c, "tap Cudgel", "wait 0.2", "tap BtnSet", "wait 0.2");
			Assert.Equal("Cudgel", Settings.selectedItems[(int)ShopItemTypes.WeaponMelee]);
			Assert.Equal("Cudgel(Clone)", MainMenuController.instance.ourPlayer.GetComponentInChildren<Weapon>().name);
			// After switching to Cudgel, Kirka shows as owned and no longer as equipped.
			Assert.True(Item("Kirka").ownerObject.activeSelf);
			Do(c, "drag RotateWeapon 100 0");
			// A horizontal drag on the rotate area must turn the weapon platform about y.
			Assert.NotEqual(0f, PlatformWeapon.instance.transform.eulerAngles.y);

			Do(c, "tap BtnBack", "wait 1", "tap BtnShop", "tap BtnPet", "wait 0.5", "tap PetZone2", "wait 1", "tap Charmander", "wait 0.5");
			// The pet tapped after PetZone2 goes on the second platform. Buying it drops coins
			// from 400 to 100 (a 300-coin price), fills pet slot 1, and leaves slot 0 on the
			// first-start pet.
			PetPlatformController second = MainMenuController.instance.petPlatforms[1];
			Assert.Equal(0, second.index);
			Assert.Equal("Charmander_1(Clone)", second.instancePet.name);
			Assert.Equal("TYPE: Range", WindowShopGun.instance.GetComponentInChildren<PetWidget>().labelType.text);
			Do(c, "tap BtnPetSet", "wait 0.2");
			Assert.Equal(100, Settings.CoinsCount);
			Assert.Equal("Charmander", Settings.selectedPets[1]);
			Assert.Equal("Pikachu", Settings.selectedPets[0]);
			Assert.Empty(EngineLoop.exceptions);
		}

		[Fact]
		public void BankPurchaseWaitsThenFailsUnpaidAndPaysOnlyForATest()
		{
			Commands c = World.Menu();
			Assert.Equal("0", IndicatorsMoneyWindow.instance.coinValueLabel.text);
			Do(c, "tap BtnBankMenu", "tap BtnCoinsTab", "tap BtnBuy_coins_1000");
			// Tapping a bank pack first shows a waiting screen; when the payment is not made, the
			// game returns to the bank with the balance unchanged.
			Assert.IsType<LoadingWindow>(WindowManager.instance.GetTopWindow());
			Assert.Equal("Waiting", LoadingWindow.instance.labelInfo.text);
			World.RunUntil(() => WindowManager.instance.GetTopWindow() is BankWindow, 3);
			Assert.Equal(0, Settings.CoinsCount);
			try
			{
				// This flag makes the payment succeed; finally clears it again so other tests see
				// unpaid purchases.
				GoogleIABManager.payForTest = true;
				Do(c, "tap BtnCrystalsTab", "tap BtnBuy_crystals_100");
				World.RunUntil(() => WindowManager.instance.GetTopWindow() is BankWindow, 3);
			}
			finally
			{
				GoogleIABManager.payForTest = false;
			}
			// Only the crystal pack was paid: 100 crystals arrive, and the earlier unpaid coin
			// pack added nothing.
			Assert.Equal(100, Settings.CrystalCount);
			Assert.Equal(0, Settings.CoinsCount);
			Assert.Equal("100", IndicatorsMoneyWindow.instance.crystalValueLabel.text);
			Do(c, "tap BtnBack");
			Assert.IsType<StartGameWindow>(WindowManager.instance.GetTopWindow());
		}

		[Fact]
		public void MusicToggleKeepsTheSettingAndRaisesCheckMusic()
		{
			Commands c = World.Menu();
			int raised = 0;
			Action count = () => raised++;
			BtnMusic.checkMusic += count;
			try
			{
				Do(c, "tap BtnMusicOff");
				Assert.False(Settings.isMusicOn);
				Reload();
				// After the reload the toggle must show the saved "off" state, so the setting
				// outlives the scene.
				Assert.False(UnityEngine.Object.FindObjectOfType<BtnMusic>().curTgBtn.isChecked);
				Do(c, "tap BtnMusicOn");
				Assert.True(Settings.isMusicOn);
				// Two taps, two events; the reload in between is expected to raise none.
				Assert.Equal(2, raised);
			}
			finally
			{
				BtnMusic.checkMusic -= count;
			}
		}

		[Fact]
		public void LevelWidgetsShowTheSavedExperience()
		{
			Commands c = World.Menu();
			// 350 exp is level 2 with 50 of its 300 points, so the labels read "LEVEL 2" and
			// "50/300" and the bar fills to 50/300.
			Settings.PlayerExp = 350;
			ProtectedPrefs.SaveString("PlayerName", "Ash");
			Settings.UpdateAllKeychain();
			Reload();
			PlayerMainLevelWidget main = UnityEngine.Object.FindObjectOfType<PlayerMainLevelWidget>();
			Assert.Equal("LEVEL 2", main.labelLevel.text);
			Assert.Equal("50/300", main.labelExp.text);
			Assert.Equal("Ash", main.labelName.text);
			Assert.Equal(50f / 300f, main.fillSprite.fillAmount, 3);
			Do(c, "tap BtnShop", "tap BtnStaff", "wait 0.2");
			PlayerLevelWidget shop = UnityEngine.Object.FindObjectOfType<PlayerLevelWidget>();
			Assert.Equal("LEVEL 2", shop.labelLevel.text);
			Assert.Equal(50f / 300f, shop.fillSprite.fillAmount, 3);
		}

		[Fact]
		public void WeakDeviceHidesOrDestroysTrackedContent()
		{
			try
			{
				Settings.isWeakDevice = true;
				World.Menu();
				// On a weak device the menu background is gone, and a newly created object holding
				// a ContentTracker is destroyed within one frame.
				Assert.Null(GameObject.Find("Background"));
				GameObject decor = new GameObject("Decor");
				decor.AddComponent<ContentTracker>();
				EngineLoop.Step(0.02f);
				// Unity's overloaded == reports a destroyed object as null even though the C#
				// reference remains, which Assert.Null would not see.
				Assert.True(decor == null);
			}
			finally
			{
				Settings.isWeakDevice = false;
			}
			World.Menu();
			// With the flag off again, a fresh menu has its background back.
			Assert.NotNull(GameObject.Find("Background"));
		}

		[Fact]
		public void TappingTheMenuModelTogglesTheDeathPose()
		{
			Commands c = World.Menu();
			Animator model = MainMenuController.instance.ourPlayer.GetComponent<Animator>();
			Do(c, "tap Player");
			Assert.True(model.GetBool("IsDeath"));
			Do(c, "tap Player");
			Assert.False(model.GetBool("IsDeath"));
			// The second tap clears the death flag and sets ActionId to 1.
			Assert.Equal(1, model.GetInteger("ActionId"));
		}

		// coins pay for coin items, crystals for crystal items; short of either: nothing bought, nothing taken
		[Fact]
		public void PriceIsCheckedInTheItemsOwnCurrency()
		{
			// Kirka costs 300 coins and Sword_Scourge 40 crystals. At 299 coins Kirka fails even
			// with 1000 crystals, and at 39 crystals the sword fails even with 1000 coins; neither
			// balance is touched by a failed buy.
			Shop("BtnMelee", 299, 1000);
			ShopController shop = ShopController.instance;
			shop.BuyProductItemWithId("Kirka");
			Assert.False(ProtectedPrefs.LoadBool("Kirka"));
			Assert.Equal(299, Settings.CoinsCount);
			Assert.Equal(1000, Settings.CrystalCount);
			Settings.CoinsCount = 1000;
			Settings.CrystalCount = 39;
			shop.BuyProductItemWithId("Sword_Scourge");
			Assert.False(ProtectedPrefs.LoadBool("Sword_Scourge"));
			Assert.Equal(39, Settings.CrystalCount);
			Settings.CrystalCount = 40;
			// At exactly 40 crystals the buy succeeds and drops crystals to 0, with coins
			// unchanged.
			shop.BuyProductItemWithId("Sword_Scourge");
			Assert.True(ProtectedPrefs.LoadBool("Sword_Scourge"));
			Assert.Equal(0, Settings.CrystalCount);
			Assert.Equal(1000, Settings.CoinsCount);
			shop.BuyProductItemWithId("Kirka");
			Assert.Equal(700, Settings.CoinsCount);
			Assert.Equal(0, Settings.CrystalCount);
		}

		// an owned item is not sold again: no charge, no buy button, the set button instead
		[Fact]
		public void OwnedItemIsNotBoughtAgain()
		{
			Commands c = Shop("BtnMelee", 1000);
			ShopController.instance.BuyProductItemWithId("Cudgel");
			ShopController.instance.BuyProductItemWithId("Kirka");
			ShopController.instance.BuyProductItemWithId("Kirka");
			// 1000 - 300 = 700: only the first Kirka buy charged anything; the Cudgel call and the
			// repeated Kirka call took nothing.
			Assert.Equal(700, Settings.CoinsCount);
			Do(c, "tap Kirka", "wait 0.1");
			Assert.False(WeaponUpgradeWidget.instance.buyOrUpgradeButton.gameObject.activeSelf);
			Assert.True(WeaponWidget.instance.weaponSetButton.setButton.gameObject.activeSelf);
		}

		// the list follows orderNumber, not the load order; items above the player's level are locked and can't be bought
		[Fact]
		public void ItemsAreListedByOrderNumberAndLockedByLevel()
		{
			World.Menu();
			// Moving Kirka to 99 and Sword_Scourge to -1 puts them last and first, so the list
			// order must come from sorting on orderNumber.
			ItemLoader.FindByItemId("Kirka", ShopItemTypes.WeaponMelee).orderNumber = 99;
			ItemLoader.FindByItemId("Sword_Scourge", ShopItemTypes.WeaponMelee).orderNumber = -1;
			// 300 exp is level 2 with 0 progress, below the 3LVL needed by Fire_Sword;
			// Sword_Scourge is locked as well.
			Settings.PlayerExp = 300;
			// A new command runner is used here because this test reaches the menu without keeping
			// World.Menu's return value.
			Commands c = new Commands();
			Do(c, "tap BtnShop", "tap BtnMelee", "wait 0.2");
			Assert.Equal(new[] { "Sword_Scourge", "Cudgel", "Axe_ice", "Fire_Sword", "Kirka" }, ShopController.instance.listItemProducts.Select(p => p.idItems));
			Assert.Equal(new[] { true, false, false, true, false }, ShopController.instance.listItemProducts.Select(p => p.lockSign.activeSelf));
			Assert.Equal("3LVL", Item("Fire_Sword").lockLevel.text);
			Do(c, "tap Fire_Sword", "wait 0.1");
			Assert.False(WeaponUpgradeWidget.instance.buyOrUpgradeButton.isEnabled);
		}

		// first start: the free items are owned and fill empty slots; a later start gives nothing
		[Fact]
		public void FirstStartGiftsOnlyTheFreeItemsOnce()
		{
			World.Boot();
			World.RunUntil(() => GameTutorialController.instance != null);
			Assert.True(new[] { "Cudgel", "staff_fire", "Pikachu" }.All(id => ProtectedPrefs.LoadBool(id)));
			Assert.False(ProtectedPrefs.LoadBool("Kirka") || ProtectedPrefs.LoadBool("Charmander"));
			// Slot 0 (melee) and slot 1 get the free items and slot 2 stays empty; only pet slot 0
			// is filled.
			Assert.Equal(new[] { "Cudgel", "staff_fire", "" }, Settings.selectedItems.Take(3));
			Assert.Equal(new[] { "Pikachu", "" }, Settings.selectedPets.Take(2));
			World.Menu();
			// Ownership is cleared before a later start; if the gift ran again, the reload would
			// set it back to true.
			ProtectedPrefs.SaveBool("Cudgel", false);
			Reload();
			Assert.False(ProtectedPrefs.LoadBool("Cudgel"));
		}
	}
}
