using System.Linq;
using Game.Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// the player in an offline arena (level 3), entered from the menu as the host does
	public class BattleTests : System.IDisposable
	{
		static Commands c;

		static GameUnit Player => GameController.player;

		// menu -> offline -> arena 1; bots join but stand still unless active (AppManager.botsMayAct)
		static void Arena(bool activeBots = false)
		{
			AppManager.botsMayAct = activeBots;
			c = World.Menu();
			c.Run("tap BtnOffline");
			c.Run("tap BtnArena1");
			World.RunUntil(() => Player != null && GameController.instance.isBattleStarted && GameController.player.characterMotor.curWeaponPlayer != null);
		}

		public void Dispose()
		{
			AppManager.botsMayAct = true;
		}

		// the first bot, put at the given offset from the player (player's axes)
		static GameUnit Bot(float right, float ahead)
		{
			World.RunUntil(() => GameController.enemyGameUnits?.Count > 0 && GameController.enemyGameUnits[0].offlineName != null);
			GameUnit bot = GameController.enemyGameUnits[0];
			Transform p = Player.gameObject.transform;
			bot.gameObject.transform.position = p.position + p.right * right + p.forward * ahead;
			return bot;
		}

		static void Hit(GameUnit target, int damage, GameUnit attacker)
		{
			target.gameObject.GetComponent<DamageReciver>().ApplyDamage(damage, attacker.photonView.viewID);
			EngineLoop.Step(0.02f);
		}

		static void Wait(float seconds)
		{
			float end = Time.time + seconds;
			World.RunUntil(() => Time.time >= end, seconds + 1);
		}

		[Fact]
		public void StickMovesSpaceJumpsAndLandsDragTurnsCameraFallReturnsToResurrectPoint()
		{
			Arena();
			Transform p = Player.gameObject.transform;
			Vector3 start = p.position;
			c.Run("stick 0 1 1");
			Assert.True((p.position - start).z > 2f, "stick forward moves the player");
			Wait(0.5f);
			c.Run("key Space");
			Wait(0.1f);
			Assert.True(p.position.y > 0.5f, "jumped");
			World.RunUntil(() => Player.characterMotor.CharacterController.isGrounded && p.position.y < 0.05f, 3);
			float yaw = RPG_Camera.instance.transform.eulerAngles.y;
			c.Run("drag camera 300 0");
			Assert.InRange(Mathf.DeltaAngle(yaw, RPG_Camera.instance.transform.eulerAngles.y), 5f, 60f);
			p.position = new Vector3(p.position.x, LevelManager.instance.minimumY - 1f, p.position.z);
			EngineLoop.Step(0.02f);
			Assert.Equal(Player.characterMotor.resurrectPoint, p.position);
		}

		[Fact]
		public void AimPicksTargetInConeMeleeStrikesStaffSendsProjectile()
		{
			Arena();
			GameUnit bot = Bot(0, 1.5f);
			World.RunUntil(() => Player.characterMotor.lastTargetProp == bot, 2);
			Assert.Equal("aimcenterRed", GameWindow.instance.aimSprite.spriteName);
			Assert.True(GameController.instance.ObjHighlighter.gameObject.activeSelf);
			ConfigAbility melee = Player.characterMotor.curWeaponPlayer.melleWeaponOption.baseWeaponOption.arrConfigAbility[0];
			c.Run("tap FireButton");
			World.RunUntil(() => bot.gameUnitInfo.ArmorPoints < bot.gameUnitInfo.maxArmorPoints, 2);
			Assert.InRange(bot.gameUnitInfo.maxArmorPoints - bot.gameUnitInfo.ArmorPoints, (int)melee.minValue, (int)melee.maxValue);

			// behind the player: out of the cone, no target
			bot.gameObject.transform.position = Player.gameObject.transform.position - Player.gameObject.transform.forward * 3f;
			World.RunUntil(() => Player.characterMotor.lastTargetProp == null, 2);
			Assert.Equal("aimcenter", GameWindow.instance.aimSprite.spriteName);

			// a staff: the projectile flies to the target 8 m ahead
			Player.gameObject.GetComponent<WeaponPlayer>().CreateWeapon("staff_fire", ShopItemTypes.WeaponRange);
			World.RunUntil(() => Player.characterMotor.curWeaponPlayer.howUse == HowUseWeapon.SendProjectile, 2);
			ConfigAbility staff = Player.characterMotor.curWeaponPlayer.baseWeaponOption.arrConfigAbility[0];
			Bot(0, 8f);
			World.RunUntil(() => Player.characterMotor.lastTargetProp == bot, 2);
			int armor = bot.gameUnitInfo.ArmorPoints;
			c.Run("tap FireButton");
			World.RunUntil(() => Object.FindObjectsOfType<Weapon>().Any(w => w.isContinuallyMovementForProjectile), 1);
			Assert.Equal(armor, bot.gameUnitInfo.ArmorPoints);
			World.RunUntil(() => bot.gameUnitInfo.ArmorPoints < armor, 2);
			Assert.InRange(armor - bot.gameUnitInfo.ArmorPoints, (int)staff.minValue, (int)staff.maxValue);
		}

		[Fact]
		public void DeathKillsPetCreditsKillerChatsAndRespawnsAfterDelay()
		{
			Arena();
			GameUnit bot = Bot(5, 5);
			c.Run("tap PetButton1");
			World.RunUntil(() => GameController.playerPet != null && GameController.playerPet.gameUnitInfo.HitPoints > 0, 3);
			GameUnit pet = GameController.playerPet;
			Hit(Player, 500, bot);
			Hit(Player, 500, bot);
			Assert.Equal(0, Player.gameUnitInfo.HitPoints);
			World.RunUntil(() => pet.gameUnitInfo.HitPoints == 0, 1);
			Assert.Equal(1, bot.gameUnitInfo.KillCount);
			Assert.Contains(bot.offlineName + " [-] killed", ChatController.instance.chatLabel.text);
			float died = Time.time;
			World.RunUntil(() => Player.gameUnitInfo.HitPoints > 0, 6);
			Assert.InRange(Time.time - died, 4.4f, 4.7f);
			Assert.Equal(Player.gameUnitInfo.maxHitPoints, Player.gameUnitInfo.HitPoints);
			Assert.Equal(Player.gameUnitInfo.maxArmorPoints, Player.gameUnitInfo.ArmorPoints);
			Assert.Contains(LevelManager.instance.ResurrectPoints, r => Vector3.Distance(r.transform.position, Player.gameObject.transform.position) < 1.1f);
			Hit(Player, 10, bot);
			Assert.Equal(Player.gameUnitInfo.maxArmorPoints, Player.gameUnitInfo.ArmorPoints);
			Wait(1f);
			Hit(Player, 10, bot);
			Assert.Equal(Player.gameUnitInfo.maxArmorPoints - 10, Player.gameUnitInfo.ArmorPoints);
		}

		[Fact]
		public void AddExpCrossingALevelShowsLevelUpAndAddsTheReward()
		{
			Arena();
			int coins = Settings.CoinsCount, crystals = Settings.CrystalCount;
			// nothing in the game calls AddExp: called here on the local player as the game would
			Player.gameUnitInfo.AddExp(150);
			EngineLoop.Step(0.02f);
			Assert.Equal(150, Settings.PlayerExp);
			Assert.IsType<LevelUpWindow>(WindowManager.instance.GetTopWindow());
			Assert.Equal("LEVEL 1", ((LevelUpWindow)WindowManager.instance.GetTopWindow()).levelLabel.text);
			Assert.Equal(coins + GameUnitExp.CoinRewardByLevel[1], Settings.CoinsCount);
			Assert.Equal(crystals + 10, Settings.CrystalCount);
			Assert.Equal(150, PlayerPrefs.GetInt("PlayerExp"));
		}

		[Fact]
		public void HudBarsTimerKillsSettingsPauseAndChat()
		{
			Arena();
			GameUnit bot = Bot(0, 2f);
			c.Run("tap PetButton1");
			World.RunUntil(() => GameController.playerPet != null && Player.characterMotor.lastTargetProp == bot, 3);
			Hit(Player, 20, bot);
			Hit(bot, 60, Player);
			Wait(0.1f);
			GameWindow hud = GameWindow.instance;
			Assert.Equal(0.6f, hud.ourPlayerStateBar.armorBar.value, 2);
			Assert.Equal(1f, hud.ourPlayerStateBar.healthBar.value, 2);
			Assert.Equal("Icon_Player", hud.ourPlayerStateBar.icon.spriteName);
			Assert.Equal(1f, hud.ourPetStateBar.healthBar.value, 2);
			Assert.Equal(ShopPreloader.dictionaryPrefabNameItemName[GameController.playerPet.gameObject.name], hud.ourPetStateBar.nameLabel.text);
			Assert.Equal(bot.offlineName, hud.enemyStateBars[0].nameLabel.text);
			Assert.Equal(0f, hud.enemyStateBars[0].armorBar.value, 2);
			Assert.Matches(@"^0[23]:\d\d$", hud.timerLabel.text);
			Hit(bot, 500, Player);
			Assert.Equal("1", hud.lbCountOurKill.text);

			Settings.isUIHPBarEnabled = false;
			Settings.isUIChatEnabled = false;
			EngineLoop.Step(0.02f);
			Assert.Equal(0f, hud.HealthWidget.alpha);
			Assert.Equal(0f, hud.ChatWidget.alpha);
			Settings.isUIHPBarEnabled = true;
			Settings.isUIChatEnabled = true;
			EngineLoop.Step(0.02f);
			Assert.Equal(1f, hud.ChatWidget.alpha);

			c.Run("tap BtnMenu");
			Assert.IsType<PauseWindow>(WindowManager.instance.GetTopWindow());
			c.Run("tap BtnResume");
			Assert.IsType<GameWindow>(WindowManager.instance.GetTopWindow());
			c.Run("tap BtnChat");
			c.Run("type hello all");
			Assert.EndsWith("Player[-]: hello all", ChatController.instance.chatLabel.text);
			Assert.Empty(EngineLoop.exceptions);
		}

		[Fact]
		public void Armour_TakesWholeHitsBeforeHitPoints_HealRaisesHitPoints()
		{
			Arena();
			GameUnit bot = Bot(5, 5);
			Hit(bot, 30, Player);
			Assert.Equal((20, 100), (bot.gameUnitInfo.ArmorPoints, bot.gameUnitInfo.HitPoints));
			Hit(bot, 30, Player);
			Assert.Equal((0, 100), (bot.gameUnitInfo.ArmorPoints, bot.gameUnitInfo.HitPoints));
			Hit(bot, 30, Player);
			Assert.Equal((0, 70), (bot.gameUnitInfo.ArmorPoints, bot.gameUnitInfo.HitPoints));
			bot.gameObject.GetComponent<DamageReciver>().Heal(20, Player.photonView.viewID);
			EngineLoop.Step(0.02f);
			Assert.Equal((0, 90), (bot.gameUnitInfo.ArmorPoints, bot.gameUnitInfo.HitPoints));
		}

		[Fact]
		public void KillCredit_GoesToTheKiller_PetKillsToTheirMaster()
		{
			Arena();
			GameUnit bot = Bot(5, 5);
			c.Run("tap PetButton1");
			World.RunUntil(() => GameController.playerPet != null && GameController.playerPet.gameUnitInfo.HitPoints > 0, 3);
			GameUnit pet = GameController.playerPet;
			Hit(bot, 500, pet);
			Hit(bot, 500, pet);
			Assert.Equal((1, 0), (Player.gameUnitInfo.KillCount, pet.gameUnitInfo.KillCount));
			Assert.Equal("1", GameWindow.instance.lbCountOurKill.text);

			World.RunUntil(() => bot.gameUnitInfo.HitPoints > 0, 6);
			GameObject botPet = bot.characterMotor.CreateMON("MOB/MON/Bulbasaur/Bulbasaur_1", bot.gameObject.transform.position + Vector3.right * 2f);
			World.RunUntil(() => GameController.enemyPokemonGameUnits?.Count > 0, 1);
			GameUnit enemyPet = GameController.enemyPokemonGameUnits.First(u => u.gameObject == botPet);
			Assert.Same(bot, enemyPet.parentGameUnit);
			Hit(Player, 500, enemyPet);
			Hit(Player, 500, enemyPet);
			Assert.Equal((1, 0), (bot.gameUnitInfo.KillCount, enemyPet.gameUnitInfo.KillCount));
			Assert.Contains(bot.offlineName + " [-] killed", ChatController.instance.chatLabel.text);
			Assert.Equal("1", GameWindow.instance.lbCountOurKill.text);
		}

		[Fact]
		public void LevelTable_BoundsAndRewardOnlyWhenALevelIsCrossed()
		{
			Assert.Equal(new[] { 0, 1, 1, 2, 15, 15 }, new[] { 99, 100, 299, 300, 36000, 90000 }.Select(e => GameUnitExp.GetLevelByExp(e, ExpTableType.Player)));
			Assert.Equal(3, GameUnitExp.GetLevelByExp(5000, ExpTableType.Pet));
			Assert.Equal(0.5f, GameUnitExp.GetProgressToNextLevel(200, ExpTableType.Player), 3);
			Arena();
			int coins = Settings.CoinsCount, crystals = Settings.CrystalCount;
			Player.gameUnitInfo.AddExp(60);
			Assert.Equal(60, Settings.PlayerExp);
			Assert.IsType<GameWindow>(WindowManager.instance.GetTopWindow());
			Assert.Equal((coins, crystals), (Settings.CoinsCount, Settings.CrystalCount));
			Assert.Equal(0.6f, Player.gameUnitInfo.levelProgress, 3);
			Player.gameUnitInfo.AddExp(240);
			Assert.Equal(2, Player.gameUnitInfo.Level);
			Assert.Equal((coins + GameUnitExp.CoinRewardByLevel[2], crystals + 10), (Settings.CoinsCount, Settings.CrystalCount));
			Player.gameUnitInfo.AddExp(100000);
			Assert.Equal(GameUnitExp.MaxExp[0], Settings.PlayerExp);
		}

		[Fact]
		public void WeaponCooldown_SecondFireWithinCooldownDoesNothing()
		{
			Arena();
			GameUnit bot = Bot(0, 1.5f);
			World.RunUntil(() => Player.characterMotor.lastTargetProp == bot, 2);
			c.Run("tap FireButton");
			World.RunUntil(() => bot.gameUnitInfo.ArmorPoints < bot.gameUnitInfo.maxArmorPoints, 2);
			int armor = bot.gameUnitInfo.ArmorPoints;
			c.Run("tap FireButton");
			Wait(0.4f);
			Assert.Equal(armor, bot.gameUnitInfo.ArmorPoints);
			Wait(Player.characterMotor.curWeaponPlayer.timeBetweenAttack);
			c.Run("tap FireButton");
			World.RunUntil(() => bot.gameUnitInfo.ArmorPoints < armor, 2);
		}

		[Fact]
		public void AreaWeapon_HitsAllInRadiusButNotTheShooter()
		{
			Arena();
			Player.gameObject.GetComponent<WeaponPlayer>().CreateWeapon("staff_stone", ShopItemTypes.WeaponRange);
			GameUnit bot = Bot(0, 2.5f);
			GameObject other = bot.characterMotor.CreateMON("MOB/MON/Bulbasaur/Bulbasaur_1", bot.gameObject.transform.position + Player.gameObject.transform.right * 1.5f);
			World.RunUntil(() => Player.characterMotor.lastTargetProp == bot && Player.characterMotor.curWeaponPlayer.name.StartsWith("staff_stone"), 2);
			c.Run("tap FireButton");
			World.RunUntil(() => bot.gameUnitInfo.ArmorPoints < bot.gameUnitInfo.maxArmorPoints, 2);
			Wait(0.2f);
			Assert.True(other.GetComponent<GameUnitInfo>().ArmorPoints < other.GetComponent<GameUnitInfo>().maxArmorPoints, "the unit beside the target is hit too");
			Assert.Equal(Player.gameUnitInfo.maxArmorPoints, Player.gameUnitInfo.ArmorPoints);
		}
	}
}
