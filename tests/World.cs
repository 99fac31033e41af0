using System;
using Game.Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	// Starts the game as the host does: a clean engine and prefs, the host's scenes, level 0, frames.
	public static class World
	{
		public static Commands Boot()
		{
			// Every boot resets engine, network and prefs, so no test sees state left by another.
			EngineLoop.Reset();
			PhotonNetwork.ResetAll();
			PlayerPrefs.filePath = null;
			PlayerPrefs.DeleteAll();
			Settings.UpdateAllKeychain();
			Scenes.Install();
			Application.LoadLevel(0);
			return new Commands();
		}

		// runs frames until the condition holds; fails after the given game seconds
		public static void RunUntil(Func<bool> done, float seconds = 30f)
		{
			// Frames are a fixed 0.02 game seconds; the default 30 allows 1500 frames.
			for (float t = 0; !done(); t += 0.02f)
			{
				Assert.True(t < seconds, "timed out");
				EngineLoop.Step(0.02f);
			}
			// Exceptions thrown inside frames are checked here, once the condition holds.
			Assert.Empty(EngineLoop.exceptions);
		}

		// a player who has played the tutorial through: first-start items granted, back in the menu
		public static Commands Menu()
		{
			Commands c = Boot();
			RunUntil(() => GameTutorialController.instance != null);
			GameTutorialController.instance.StepUpdate_19_Exit();
			RunUntil(() => Application.loadedLevel == Scenes.Menu && WindowManager.instance != null && WindowManager.instance.GetTopWindow() is StartGameWindow);
			return c;
		}
	}
}
