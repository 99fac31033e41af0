/*
 * Plays offline arena fights to check weapon switching, pet summoning and cooldowns, MOB AI
 * targeting and BotAI. Arena brings in the player and the first bot and sets
 * AppManager.botsMayAct, so most tests can place units by hand without bots moving. Tests that
 * turn it off set it back in finally. Helpers put units ahead of the camera, spawn a MOB as the
 * player's pet, read life as hit points plus armor, and read private fields through reflection to
 * watch BotAI's target, mode and pet.
 */
using System.Linq;
using System.Reflection;
using Game.Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// weapon switch, pets, MOB AI kinds, bots
	public class PetsBotsTests
	{
		// offline arena 1 from the menu, the player and bot 1 in; bots act only when asked
		static Commands Arena(bool bots, string secondPet = null)
		{
			Commands c = World.Menu();
			// Filled before the match starts, so the arena builds the second pet button from it.
			if (secondPet != null) Settings.selectedPets[1] = secondPet;
			AppManager.botsMayAct = bots;
			c.Run("tap BtnOffline");
			c.Run("tap BtnArena1");
			World.RunUntil(() => GameController.player != null && WeaponManager.instance.testObjectWeaponPlayer != null
				&& GameController.enemyGameUnits != null && GameController.enemyGameUnits.Count > 0, 40);
			return c;
		}

		static GameUnit Bot(int i) { return GameController.enemyGameUnits[i]; }

		// puts a unit d metres ahead of the camera from the player (the aim)
		static void PutAhead(GameObject g, float d)
		{
			// The forward vector is flattened and normalised, so the unit lands exactly d metres
			// away on the player's own height plane.
			Vector3 f = RPG_Camera.instance.transform.forward; f.y = 0;
			g.transform.position = GameController.player.gameObject.transform.position + f.normalized * d;
		}

		static GameUnit Mon(string name, Vector3 at)
		{
			GameObject go = GameController.player.characterMotor.CreateMON("MOB/MON/" + name + "/" + name + "_1", at);
			// Waits until the new object is registered as playerPet, so the returned unit is this
			// one and not an earlier pet.
			World.RunUntil(() => GameController.playerPet != null && GameController.playerPet.gameObject == go, 1);
			return GameController.playerPet;
		}

		/// <summary>
		/// Armor is counted as well, so a hit that only removes armor still shows as damage.
		/// </summary>
		static int Life(GameUnit u) { return u.gameUnitInfo.HitPoints + u.gameUnitInfo.ArmorPoints; }

		/// <summary>
		/// Reads only private instance fields; any other field name makes GetField return null and
		/// the call throw.
		/// </summary>
		static object Get(object o, string field) { return o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o); }

		[Fact]
		public void SwipeCreatesNextEquippedCategoryOnPlayerEvenAfterABotArms()
		{
			try
			{
				Commands c = Arena(false);
				Assert.Equal("Cudgel(Clone)", GameController.player.characterMotor.curWeaponPlayer.name);
				// a bot arms as BotAI does: first tries the melee category, then the range one
				for (int i = 0; i < 3 && Bot(0).characterMotor.curWeaponPlayer == null; i++)
					Bot(0).characterMotor.weaponPlayer.CreateWeapon("staff_ice", (ShopItemTypes)i);
				Assert.Equal("staff_ice(Clone)", Bot(0).characterMotor.curWeaponPlayer.name);
				c.Run("drag WeaponScroll -60 0");
				EngineLoop.Run(1);
				// A left drag moves to the next equipped category, a right drag goes back, and a
				// tap moves forward again. The bot's weapon must stay as it was, so switching on
				// the player does not touch weapons on another unit.
				Assert.Equal("staff_fire(Clone)", GameController.player.characterMotor.curWeaponPlayer.name);
				Assert.Contains(ScrollEvents.Instance.Buttons, b => b.gameObject.activeSelf && b.normalSprite == "staff_fire");
				c.Run("drag WeaponScroll 60 0");
				EngineLoop.Run(1);
				Assert.Equal("Cudgel(Clone)", GameController.player.characterMotor.curWeaponPlayer.name);
				c.Run("tap WeaponScroll");
				EngineLoop.Run(1);
				Assert.Equal("staff_fire(Clone)", GameController.player.characterMotor.curWeaponPlayer.name);
				Assert.Equal("staff_ice(Clone)", Bot(0).characterMotor.curWeaponPlayer.name);
			}
			finally { AppManager.botsMayAct = true; }
		}

		[Fact]
		public void PetButtonSummonsPetWhichAttacksAimedTargetShowsHpAndIsDesummonedAtZero()
		{
			try
			{
				Commands c = Arena(false);
				GameWindow w = GameWindow.instance;
				Assert.True(w.PetButtons[0].gameObject.activeInHierarchy);
				Assert.False(w.PetButtons[1].gameObject.activeInHierarchy);
				Assert.Equal("Icon_Pikachu", w.PetButtons[0].normalSprite);
				c.Run("tap PetButton1");
				EngineLoop.Run(0.3f);
				// 0.3 s after the tap only the summon effect (a SummonSettings object) exists; the
				// pet itself appears within the next 0.5 s.
				Assert.Null(GameController.playerPet);
				Assert.NotEmpty(Object.FindObjectsOfType<SummonSettings>());
				World.RunUntil(() => GameController.playerPet != null, 0.5f);
				GameUnit pet = GameController.playerPet;
				Assert.Equal("Pikachu_1(Clone)", pet.gameObject.name);
				// A new pet starts defensive; the attack button turns it offensive against the bot
				// put 8 m ahead in the aim.
				Assert.False(pet.baseMOBAI.isOffensiveMode);
				Assert.True(w.PetHPBacks[0].gameObject.activeSelf);

				PutAhead(Bot(0).gameObject, 8);
				EngineLoop.Run(0.2f);
				c.Run("tap PetAttackButton");
				Assert.True(pet.baseMOBAI.isOffensiveMode);
				Assert.NotNull(pet.gameObject.GetComponentInChildren<IndicatorTarget>());
				int before = Life(Bot(0));
				World.RunUntil(() => Life(Bot(0)) < before, 5);
				Assert.Same(Bot(0).gameObject, pet.baseMOBAI.attackedEnemy);

				// Half the max hit points must show as a 0.5 slider.
				pet.gameUnitInfo.HitPoints = pet.gameUnitInfo.maxHitPoints / 2;
				Assert.Equal(0.5f, w.PetHPBacks[0].value, 2);
				pet.gameUnitInfo.HitPoints = 0;
				World.RunUntil(() => pet.gameObject == null, 4);
				Assert.False(w.PetHPBacks[0].gameObject.activeSelf);
				// When the pet dies, its hit points of 0 are written back into its PetInfo.
				Assert.Equal(0, PetManager.instance.petInfos[0].hitPoints);
			}
			finally { AppManager.botsMayAct = true; }
		}

		[Fact]
		public void SummonCooldownIsPerButtonAndEachPetKeepsItsHpAndLives()
		{
			try
			{
				Commands c = Arena(false, "Charmander");
				GameWindow w = GameWindow.instance;
				PetInfo pikachu = PetManager.instance.petInfos[0], charmander = PetManager.instance.petInfos[1];
				Assert.Equal("Icon_Charmander", w.PetButtons[1].normalSprite);
				c.Run("tap PetButton1");
				World.RunUntil(() => GameController.playerPet != null, 1);
				EngineLoop.Run(0.1f);
				GameController.playerPet.gameUnitInfo.HitPoints = 0;
				World.RunUntil(() => GameController.playerPet.gameObject == null, 4);
				c.Run("tap PetButton2");
				World.RunUntil(() => GameController.playerPet.gameObject != null, 1);
				EngineLoop.Run(0.1f);
				GameUnit second = GameController.playerPet;
				second.gameUnitInfo.HitPoints = 50;
				// While the second pet is out, tapping the first button during its cooldown
				// changes nothing.
				c.Run("tap PetButton1");
				EngineLoop.Run(1);
				Assert.Same(second, GameController.playerPet);

				// A fill of 1 marks the end of button 1's cooldown; the tap then swaps out the
				// second pet. The first pet comes back at full hit points with its lives at 0,
				// while the second keeps its 50.
				World.RunUntil(() => w.PetButtonFill[0].fillAmount >= 1f, 30);
				EngineLoop.Run(0.1f);
				c.Run("tap PetButton1");
				World.RunUntil(() => GameController.playerPet != second && GameController.playerPet.gameObject != null, 1);
				EngineLoop.Run(0.1f);
				Assert.Equal(0, pikachu.lifeCount);
				Assert.Equal(pikachu.maxHitPoints, GameController.playerPet.gameUnitInfo.HitPoints);
				Assert.Equal(50, charmander.hitPoints);
				GameController.playerPet.gameUnitInfo.HitPoints = 0;
				World.RunUntil(() => GameController.playerPet.gameObject == null, 4);
				EngineLoop.Run(0.1f);
				// The first pet has died again with no lives left, so its button is disabled.
				Assert.Equal(UIButtonColor.State.Disabled, w.PetButtons[0].state);

				World.RunUntil(() => w.PetButtonFill[1].fillAmount >= 1f, 5);
				EngineLoop.Run(0.1f);
				c.Run("tap PetButton2");
				World.RunUntil(() => GameController.playerPet.gameObject != null, 1);
				EngineLoop.Run(0.1f);
				// Summoned again, the second pet resumes from the 50 hit points it had when
				// swapped out.
				Assert.Equal(50, GameController.playerPet.gameUnitInfo.HitPoints);
			}
			finally { AppManager.botsMayAct = true; }
		}

		[Fact]
		public void DefensivePetFollowsMasterAndTakesOnlyAnAttackerNearHim()
		{
			try
			{
				Commands c = Arena(false);
				c.Run("tap PetButton1");
				World.RunUntil(() => GameController.playerPet != null, 1);
				BaseMOBAI ai = GameController.playerPet.baseMOBAI;
				GameUnitInfo master = GameController.player.gameUnitInfo;

				PutAhead(Bot(0).gameObject, 20);
				// Records the bot as the master's last attacker. At 20 m the defensive pet ignores
				// it, and at 6 m it takes it on.
				master.lastAttackerViewId = Bot(0).photonView.viewID;
				EngineLoop.Run(0.5f);
				Assert.Null(ai.attackedEnemy);

				PutAhead(Bot(0).gameObject, 6);
				EngineLoop.Run(0.1f);
				Assert.Same(Bot(0).gameObject, ai.attackedEnemy);

				// With the attacker cleared and the bot 40 m further off, the pet drops the target
				// and sets its move destination within 3 m of the player.
				master.lastAttackerViewId = 0;
				Bot(0).gameObject.transform.position += new Vector3(0, 0, 40);
				GameController.player.gameObject.transform.position += new Vector3(0, 0, -8);
				EngineLoop.Run(0.5f);
				Assert.Null(ai.attackedEnemy);
				Assert.True((ai.baseMOBMotor.destinationPoint - GameController.player.gameObject.transform.position).magnitude < 3f);
			}
			finally { AppManager.botsMayAct = true; }
		}

		[Fact]
		public void MeleeClosesInAndStrikesRangeShootsOnlyInSightBossHuntsPetsFirst()
		{
			try
			{
				Arena(false);
				// melee: from 10 m off walks up and hits
				GameObject bot = Bot(0).gameObject;
				bot.transform.position = new Vector3(10, 0, -15);
				GameUnit melee = Mon("Bulbasaur", new Vector3(0, 0, -15));
				melee.baseMOBAI.SetTarget(Bot(0));
				int before = Life(Bot(0));
				World.RunUntil(() => Life(Bot(0)) < before, 6);
				// Starting 10 m apart, the melee pet has to close to under 3 m before the hit
				// lands.
				Assert.True((melee.gameObject.transform.position - bot.transform.position).magnitude < 3f);

				// range: a wall (Wall1, z 5.5..6.5) between keeps it from shooting; in sight it shoots from where it stands
				bot.transform.position = new Vector3(0, 0, 10);
				GameUnit range = Mon("Charmander", new Vector3(0, 0, 2));
				// With its speed at 0 the range pet can't walk around the wall, so damage can only
				// come from where it stands. It stays silent with the wall between (z 2 to z 10)
				// and fires once the bot moves to (10, 0, 2) on its own line.
				range.baseMOBMotor.NormalSpeed = 0;
				range.baseMOBAI.SetTarget(Bot(0));
				before = Life(Bot(0));
				EngineLoop.Run(3);
				Assert.Equal(before, Life(Bot(0)));
				bot.transform.position = new Vector3(10, 0, 2);
				World.RunUntil(() => Life(Bot(0)) < before, 4);

				// boss: the nearest pet (even when a player is nearer), then the nearest player
				GameObject boss = (GameObject)Object.Instantiate(Resources.Load("MOB/MON/Golem/Golem_1"), new Vector3(-20, 0, -20), Quaternion.identity);
				// Around the boss at (-20, 0, -20) the player is 3 m off, the bot 5 m, and the
				// range pet about 42 m at (10, 0, 10). The boss still picks the pet, and once the
				// pet is dead, the player, the nearer of the two.
				GameController.player.gameObject.transform.position = new Vector3(-17, 0, -20);
				bot.transform.position = new Vector3(-25, 0, -20);
				range.gameObject.transform.position = new Vector3(10, 0, 10);
				EngineLoop.Run(0.2f);
				BaseMOBAI ai = boss.GetComponent<BaseMOBAI>();
				Assert.Same(range.gameObject, ai.attackedEnemy);
				range.gameUnitInfo.HitPoints = 0;
				EngineLoop.Run(0.1f);
				Assert.Same(GameController.player.gameObject, ai.attackedEnemy);
			}
			finally { AppManager.botsMayAct = true; }
		}

		[Fact]
		public void WeightedWeaponPickGivesEachWeaponItsShare()
		{
			try
			{
				Arena(false);
				GameObject go = (GameObject)Object.Instantiate(Resources.Load("MOB/MON/Bulbasaur/Bulbasaur_1"), new Vector3(20, 0, 20), Quaternion.identity);
				BaseMOBMotor motor = go.GetComponent<BaseMOBMotor>();
				Weapon claws = motor.weapons[0].weaponPref;
				// Weights 1, 0 and 3 should give shares of 1/4, 0 and 3/4, so about 200, 0 and 600
				// of 800 picks. The ranges allow ±60, and a weight of 0 must never be picked.
				motor.weapons = new[] { new AddSettingsWeaponMod { weaponPref = claws, applyProbability = 1 },
					new AddSettingsWeaponMod { weaponPref = claws, applyProbability = 0 },
					new AddSettingsWeaponMod { weaponPref = claws, applyProbability = 3 } };
				// One short run lets the MOB initialise with the replaced weapon list before the
				// private pick method is called.
				EngineLoop.Run(0.1f);
				MethodInfo pick = typeof(BaseMOBMotor).GetMethod("GetAddSettingsWeapon", BindingFlags.NonPublic | BindingFlags.Instance);
				int[] n = new int[3];
				for (int i = 0; i < 800; i++)
					n[System.Array.IndexOf(motor.weapons, pick.Invoke(motor, null))]++;
				Assert.InRange(n[0], 140, 260);
				Assert.Equal(0, n[1]);
				Assert.InRange(n[2], 540, 660);
			}
			finally { AppManager.botsMayAct = true; }
		}

		[Fact]
		public void BotArmsWalksToTargetFiresSummonsAndSendsItsPet()
		{
			Arena(true);
			GameUnit bot = Bot(0);
			BotAI ai = bot.gameObject.GetComponent<BotAI>();
			Assert.NotNull(bot.characterMotor.curWeaponPlayer);
			// The bot's weapon must be one of the store items, matched through the prefab name
			// each item id maps to.
			Assert.Contains(bot.characterMotor.curWeaponPlayer.name.Replace("(Clone)", ""), ShopPreloader.allStoreItemIds.Select(id => ShopPreloader.dictItemIdPrefabName[id]));
			World.RunUntil(() => Get(ai, "target") != null && ai.navAgent.velocity.sqrMagnitude > 0, 5);
			GameUnit target = (GameUnit)Get(ai, "target");
			// The nav agent is heading for the target's current position.
			Assert.Equal(target.gameObject.transform.position, ai.navAgent.destination);
			int before = Life(target);
			World.RunUntil(() => Life(target) < before, 20);
			Assert.Equal("AttackingTarget", Get(ai, "mode").ToString());
			// Within 25 s the bot must summon a pet and switch it to offensive; the pet object's
			// name must equal namePet from the bot's private petInfo.
			World.RunUntil(() => bot.childGameUnit != null && bot.childGameUnit.gameObject != null && bot.childGameUnit.baseMOBAI.isOffensiveMode, 25);
			Assert.Equal(((PetInfo)Get(ai, "petInfo")).namePet, bot.childGameUnit.gameObject.name);
		}

		[Fact]
		public void BotRepicksWeaponAndPetAfterItsRespawn()
		{
			Arena(true);
			GameUnit bot = Bot(0);
			BotAI ai = bot.gameObject.GetComponent<BotAI>();
			// Picks the staff the bot does not hold, then cuts the store pools down to that weapon
			// and to a single pet id, so any choice after the respawn can only land on these.
			string next = bot.characterMotor.curWeaponPlayer.name == "staff_ice(Clone)" ? "staff_fire" : "staff_ice";
			ShopPreloader.allStoreItemIds.RemoveAll(id => id != next);
			ShopPreloader.allStorePetItemIds.RemoveAll(id => id != "Squirtle");
			ShopPreloader.allStorePetItemIds.Add("Squirtle");
			bot.gameUnitInfo.HitPoints = 0;
			// The bot is killed and respawns once its hit points rise above 0; the short run after
			// lets it arm again before the weapon check.
			World.RunUntil(() => bot.gameUnitInfo.HitPoints > 0, 10);
			EngineLoop.Run(0.1f);
			Assert.Equal(next + "(Clone)", bot.characterMotor.curWeaponPlayer.name);
			World.RunUntil(() => bot.childGameUnit != null && bot.childGameUnit.gameObject != null && bot.childGameUnit.gameObject.name == "Squirtle_1(Clone)", 10);
		}
	}
}
