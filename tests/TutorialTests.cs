/*
 * These tests drive the game tutorial from boot to the menu, sending taps, stick moves, drags and
 * key presses through the Commands object returned by World.Boot. Between inputs, World.RunUntil
 * steps frames until a condition holds. Each test then checks the step counter and flags on the
 * live tutorial controller. Start boots a fresh world and waits until a given step has begun, so
 * each test starts from clean prefs.
 */
using Game.Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class TutorialTests
	{
		/// <summary>
		/// Read anew on every use, so it follows the current controller instance rather than one
		/// captured earlier.
		/// </summary>
		static GameTutorialController T => GameTutorialController.instance;

		// the step has begun (its first frame has run)
		static bool At(int step) => T != null && T.stepDone != null && T.tutorialCurrentStep == step && T.stepDone.ContainsKey(step);

		// a clean start up to the tutorial's first steps
		static Commands Start(int step)
		{
			Commands c = World.Boot();
			World.RunUntil(() => At(step));
			return c;
		}

		[Fact]
		public void TutorialPlaysThroughToTheMenu()
		{
			Commands c = Start(0);
			Assert.Contains("clicked", c.Run("tap BtnTutorialOk"));
			Assert.Equal(1, T.tutorialCurrentStep);
			World.RunUntil(() => At(2));
			// The step is asserted as soon as the command returns, so the stick command itself
			// must run enough frames to reach the checkpoint.
			c.Run("stick 0 1 1.5");
			Assert.Equal(3, T.tutorialCurrentStep);
			c.Run("stick 1 0 1.6");
			Assert.Equal(4, T.tutorialCurrentStep);
			c.Run("key Space");
			// Exactly one enemy is required, so index 0 below is the bot to aim at.
			World.RunUntil(() => T.tutorialCurrentStep == 5 && GameController.enemyGameUnits?.Count == 1, 3);
			GameUnit bot = GameController.enemyGameUnits[0];
			World.RunUntil(() => GameController.player.characterMotor.lastTargetProp != null, 1);
			Assert.Same(bot.gameObject, GameController.player.characterMotor.lastTargetProp.gameObject);
			Assert.Contains("touched", c.Run("tap FireButton"));
			World.RunUntil(() => bot.gameUnitInfo.HitPoints == 0, 2);
			Assert.Equal(1, GameController.player.gameUnitInfo.KillCount);
			World.RunUntil(() => At(7), 15);
			// The weapon name is saved before the swipe so the change can be proved afterwards.
			string weapon = GameController.player.characterMotor.curWeaponPlayer.name;
			c.Run("drag WeaponScroll 60 0");
			World.RunUntil(() => T.tutorialCurrentStep == 8, 1);
			Assert.True(T.isWeaponSwipe);
			Assert.NotEqual(weapon, GameController.player.characterMotor.curWeaponPlayer.name);
			Assert.Contains("clicked", c.Run("tap PetButton1"));
			World.RunUntil(() => T.tutorialCurrentStep == 9 && GameController.enemyGameUnits?.Count == 1, 3);
			Assert.NotNull(GameController.playerPet);
			c.Run("wait 0.5");
			Assert.Contains("touched", c.Run("tap PetAttackButton"));
			World.RunUntil(() => T.tutorialCurrentStep == 10, 10);
			Assert.True(T.isPetAggro);
			World.RunUntil(() => Application.loadedLevel == Scenes.Menu && WindowManager.instance != null && WindowManager.instance.GetTopWindow() is StartGameWindow, 10);
			Assert.True(ProtectedPrefs.LoadBool("IsGameTutotialDone"));
		}

		// a checkpoint counts only the local player entering it
		[Fact]
		public void CheckpointCountsOnlyThePlayer()
		{
			Commands c = Start(2);
			GameObject other = new GameObject("Other");
			other.AddComponent<CharacterController>().height = 2f;
			// A second character is placed on the first checkpoint, and step 2 must still hold
			// half a second later.
			other.transform.position = T.destinationPoints[0].transform.position;
			EngineLoop.Run(0.5f);
			Assert.Equal(2, T.tutorialCurrentStep);
			c.Run("stick 0 1 1.5");
			Assert.Equal(3, T.tutorialCurrentStep);
		}

		// the bot of step 9 dying without the pet's strike repeats the summon and attack steps with a new bot
		[Fact]
		public void BotKilledWithoutThePetRepeatsTheStep()
		{
			Commands c = Start(1);
			// Jumps ahead by setting the step and the message index together. After the repeat,
			// the index is 9.
			T.tutorialCurrentStep = 8;
			T.messageIdx = 7;
			World.RunUntil(() => T.petChangeWidget.activeSelf, 1);
			c.Run("tap PetButton1");
			World.RunUntil(() => T.tutorialCurrentStep == 9 && GameController.enemyGameUnits?.Count == 1, 3);
			GameUnit bot = GameController.enemyGameUnits[0];
			// Killing the bot directly leaves the pet's strike out.
			bot.gameUnitInfo.HitPoints = 0;
			// A destroyed Unity object compares equal to null, so this waits for removal. The next
			// line waits for the replacement.
			World.RunUntil(() => bot.gameObject == null, 6);
			World.RunUntil(() => GameController.enemyGameUnits?.Count == 1, 1);
			Assert.Equal(9, T.tutorialCurrentStep);
			Assert.Equal(9, T.messageIdx);
			Assert.False(T.isPetAggro);
			Assert.NotSame(bot, GameController.enemyGameUnits[0]);
		}
	}
}
