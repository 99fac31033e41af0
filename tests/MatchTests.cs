/*
 * Drives whole matches through the host's World and Commands helpers, which load scenes, tap named
 * buttons and step the engine until a condition holds. Offline and Online bring the game to a
 * known start, either an offline arena with a given number of bots or the online lobby, and each
 * test goes on from there. The online tests read the Photon room's custom properties C0, C1 and
 * C2, which AddRoom also fills to seed the lobby with rooms to choose among. The SyncPlayer tests
 * cover both directions: the local view's last written stream, and a remote copy fed by calling
 * the private serialize callback directly.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using Game.Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// offline and online matches, the scoreboard, remote movement (SyncPlayer)
	public class MatchTests
	{
		/// <summary>
		/// Null-safe while no WindowManager exists yet, for example during a scene change, so
		/// RunUntil conditions can poll it on any frame.
		/// </summary>
		static BaseWindow Top()
		{
			return WindowManager.instance == null ? null : WindowManager.instance.GetTopWindow();
		}

		// from the menu: Offline, the Forest arena; runs until the player (and the given number of bots) are there
		static Commands Offline(int bots)
		{
			Commands c = World.Menu();
			c.Run("tap BtnOffline");
			c.Run("tap BtnArena1");
			World.RunUntil(() => Application.loadedLevel == Scenes.Arena1 && GameController.player != null);
			// Bots join over time, so this second wait gets a bound of its own; Offline(0) passes
			// at once.
			World.RunUntil(() => (GameController.enemyGameUnits?.Count ?? 0) >= bots, 40);
			return c;
		}

		// from the menu: Online, in the lobby with the arena choice
		static Commands Online()
		{
			Commands c = World.Menu();
			// Set before connecting so the scoreboard row later reads "Ann".
			PlayerPrefs.SetString("PlayerName", "Ann");
			c.Run("tap BtnOnline");
			World.RunUntil(() => PhotonNetwork.insideLobby && Top() is ChangeSceneWindow);
			return c;
		}

		[Fact]
		public void OfflineMatchSpawnsPlayerAndBotsEndsWithScoreboardAndLeavesToMenu()
		{
			Commands c = Offline(0);
			Vector3 p = GameController.player.gameObject.transform.position;
			// The spawn is compared on x and z only, with a 0.01 tolerance, so a height adjustment
			// when landing does not fail the match.
			Assert.Contains(LevelManager.instance.ResurrectPoints, r => Mathf.Abs(r.transform.position.x - p.x) < 0.01f && Mathf.Abs(r.transform.position.z - p.z) < 0.01f);
			float start = Time.time;
			c.Run("wait 2");
			// The match lasts 180 s, so 2 s in, the timer shows 178 s as 02:58, which starts with
			// "02:5".
			Assert.StartsWith("02:5", GameWindow.instance.timerLabel.text);
			// Waits for all three bots, and for at least one enemy pet whose parent is one of
			// those bots.
			World.RunUntil(() => GameController.enemyGameUnits?.Count == 3 && GameController.enemyPokemonGameUnits != null && GameController.enemyPokemonGameUnits.Any(u => GameController.enemyGameUnits.Contains(u.parentGameUnit)), 45);
			Assert.True(Time.time - start > 20f, "bots join one every 10 s");
			Assert.All(GameController.enemyGameUnits, u => Assert.NotNull(u.characterMotor.curWeaponPlayer));

			// 1600 steps of 0.1 s bound the wait at 160 s; added to the more than 20 s already
			// spent while bots joined, that passes the 180 s match end.
			for (int i = 0; i < 1600 && !(Top() is StatisticsWindow); i++)
			{
				EngineLoop.Step(0.1f); // the match's 180 s in coarser frames (as the host's --step 0.1)
			}
			Assert.Empty(EngineLoop.exceptions);
			Assert.IsType<StatisticsWindow>(Top());
			Assert.True(GameController.instance.isGameOver && Time.time - start > 179);
			// One row for the player plus one for each of the three bots.
			Assert.Equal(4, StatisticsPlayers.players.Count);
			// After game over the bots are removed; both the bot list and the enemy list must
			// empty within 2 s.
			World.RunUntil(() => GameController.instance.botList.Count == 0 && GameController.enemyGameUnits.Count == 0, 2);
			c.Run("tap BtnExit");
			World.RunUntil(() => Application.loadedLevel == Scenes.Menu && Top() is ChangeSceneWindow);
		}

		[Fact]
		public void OnlineMatchCreatesRoomInstantiatesPlayerLeavesAndConnectAgainShowsServerUnavailable()
		{
			Commands c = Online();
			c.Run("tap BtnArena2");
			World.RunUntil(() => Application.loadedLevel == Scenes.Arena2);
			Assert.Null(GameController.player);
			// Called while GameController.player is still null, so any exception would be recorded
			// before the player spawns.
			StatisticsPlayers.instance.StatisticsUpdate(); // the scoreboard before the own player is spawned
			World.RunUntil(() => GameController.player != null);
			Room room = PhotonNetwork.room;
			// C0 and C2 are the level and location values this arena writes; C1 must be a double,
			// the room's creation time on the network clock.
			Assert.Equal(new object[] { 0, 4 }, new[] { room.customProperties["C0"], room.customProperties["C2"] });
			Assert.IsType<double>(room.customProperties["C1"]);
			Assert.Equal(PhotonNetwork.player, GameController.player.photonView.owner);
			StatisticsPlayers.instance.StatisticsUpdate();
			Assert.Equal("Ann", StatisticsPlayers.players.Single().Name);
			// the own player is armed online too (its weapon instantiated over the network), and fires
			World.RunUntil(() => GameController.player.characterMotor.curWeaponPlayer != null, 5);
			Assert.Same(GameController.player.characterMotor.positionWeapon.transform, GameController.player.characterMotor.curWeaponPlayer.transform.parent);
			c.Run("tap FireButton");
			Assert.Empty(EngineLoop.exceptions);

			c.Run("tap BtnMenu");
			c.Run("tap BtnExit");
			World.RunUntil(() => Application.loadedLevel == Scenes.Menu && Top() is StartGameWindow && PhotonNetwork.room == null);
			// The only room was the one just left, so none remain in the list.
			Assert.Empty(PhotonNetwork.rooms);

			// a second Connect while the first is under way (a later menu: the kept controller's window)
			StartGameWindow.control.OnBtnOnlineClick();
			StartGameWindow.control.OnBtnOnlineClick();
			DisconnectWindow w = Assert.IsType<DisconnectWindow>(Top());
			Assert.Equal("Server unavailable", w.titleLabel.text);
		}

		[Fact]
		public void ScoreboardWindowListsRowsSortedByKillsWithOwnRowMarked()
		{
			Offline(3);
			GameController.player.gameUnitInfo.KillCount = 5;
			int[] kills = { 9, 0, 7 };
			for (int i = 0; i < 3; i++)
			{
				GameController.enemyGameUnits[i].gameUnitInfo.KillCount = kills[i];
			}
			WindowManager.instance.ShowWindow(typeof(StatisticsWindow)); // as GameWindow does at game over
			StatisticsPlayers table = StatisticsPlayers.instance;
			// Kills 5 for the player and 9, 0, 7 for the bots sort descending to Bot 1 (9), Bot 3
			// (7), PLAYER (5), Bot 2 (0); the own row lands at index 2, the only one with its
			// background shown.
			Assert.Equal(new[] { "Bot 1", "Bot 3", "PLAYER", "Bot 2" }, table.PlayersName.Select(l => l.text));
			Assert.Equal(new[] { false, false, true, false }, table.PlayersBgs.Select(b => b.gameObject.activeSelf));
			Assert.Equal("5", table.PlayersPoint[2].text);
		}

		[Fact]
		public void ScoreboardSortFollowsOwnRowThroughSwapsAndKeepsTies()
		{
			Offline(3);
			// Each case is the player's kills followed by the three bots' kills. The first gives
			// 4, 3, 2, 1 for Bot 3, Bot 2, PLAYER, Bot 1. The second ties three rows at 3 kills,
			// so its expected order pins how ties are placed after the first case's sort, with the
			// own index moving to 0.
			int[][] cases = { new[] { 2, 1, 3, 4 }, new[] { 3, 3, 0, 3 } };
			string[][] order = { new[] { "Bot 3", "Bot 2", "PLAYER", "Bot 1" }, new[] { "PLAYER", "Bot 1", "Bot 3", "Bot 2" } };
			int[] own = { 2, 0 };
			for (int k = 0; k < 2; k++)
			{
				GameController.player.gameUnitInfo.KillCount = cases[k][0];
				for (int i = 0; i < 3; i++)
				{
					GameController.enemyGameUnits[i].gameUnitInfo.KillCount = cases[k][i + 1];
				}
				StatisticsPlayers.instance.StatisticsUpdate();
				Assert.Equal(order[k], StatisticsPlayers.players.Select(r => r.Name));
				Assert.Equal(own[k], StatisticsPlayers.ownPlayerIndex);
			}
		}

		[Fact]
		public void ResurrectPointSkipsPointsNearPlayerAndBotsAndLandsOnGround()
		{
			Offline(2);
			GameObject[] points = LevelManager.instance.ResurrectPoints;
			// Each of the first three spawn points is made busy: the player stands 0.9 m off point
			// 0, one bot stands exactly on point 1, and the other stands 0.9 m off point 2 and 1.5
			// m up. Only point 3 stays free.
			GameController.player.gameObject.transform.position = points[0].transform.position + new Vector3(0.9f, 0, 0);
			GameController.enemyGameUnits[0].gameObject.transform.position = points[1].transform.position;
			GameController.enemyGameUnits[1].gameObject.transform.position = points[2].transform.position + new Vector3(0, 1.5f, -0.9f);
			// Repeated 20 times so that a random pick cannot pass by luck.
			for (int i = 0; i < 20; i++)
			{
				Vector3 r = GameController.instance.GetResurrectPoint();
				Assert.Equal(points[3].transform.position.x, r.x);
				Assert.Equal(points[3].transform.position.z, r.z);
				// Height is checked apart from x and z: the returned point must sit on the ground
				// at y 0, within three decimals.
				Assert.Equal(0f, r.y, 3);
			}
		}

		/// <summary>
		/// Builds a room with the same lobby-visible property keys a created room carries (level
		/// C0, time C1, location C2) and puts it straight into the client's room list.
		/// </summary>
		static Room AddRoom(string name, int level, double time, int location)
		{
			Hashtable props = new Hashtable { { "password", "" }, { "C0", level }, { "C1", time }, { "C2", location } };
			Room r = new Room(name, new RoomOptions { maxPlayers = 4, customRoomProperties = props, customRoomPropertiesForLobby = new[] { "password", "C0", "C1", "C2" } }, MultiplayerController.mainLobby);
			PhotonNetwork.rooms.Add(r);
			return r;
		}

		[Fact]
		public void RandomRoomJoinsOnlyAFittingRoomAndAFailedCreateShowsRoomExists()
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			// Under this culture doubles format with a decimal comma, so the room-time handling
			// must not depend on the current culture.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // a comma for the decimal point
			Commands c = Online();
			double now = PhotonNetwork.time;
			// Each decoy fails one rule: location 4 is the value the Arena2 room carried in the
			// online test above, "old" is 200 s old, and "stronger" has level 1. "fit" matches on
			// level and location and is 60 s old.
			AddRoom("other arena", 0, now, 4);
			AddRoom("old", 0, now - 200, 3);
			AddRoom("stronger", 1, now, 3);
			Room fit = AddRoom("fit", 0, now - 60, 3);

			// Creating a room whose name is already listed must fail with a "Room exists" message
			// and leave the client outside any room.
			PhotonNetwork.CreateRoom("fit", new RoomOptions(), MultiplayerController.mainLobby);
			World.RunUntil(() => Top() is MessageBox);
			Assert.Equal("Room exists", ((MessageBox)Top()).messageLabel.text);
			Assert.Null(PhotonNetwork.room);

			c.Run("tap BtnArena1");
			World.RunUntil(() => PhotonNetwork.room != null);
			Assert.Same(fit, PhotonNetwork.room);
			// The count stays at 4, so the tap joined the fitting room instead of creating a
			// fifth.
			Assert.Equal(4, PhotonNetwork.rooms.Count);
			CultureInfo.CurrentCulture = culture;
		}

		[Fact]
		public void SyncPlayerWritesOwnPositionAndRotationEachSendTick()
		{
			Commands c = Online();
			c.Run("tap BtnArena1");
			World.RunUntil(() => Application.loadedLevel == Scenes.Arena1 && GameController.player != null);
			// The stick pushes the player away from the spawn before the sent state is read, which
			// the last assertion checks.
			c.Run("stick 1 0 0.5");
			c.Run("wait 1");
			Transform t = GameController.player.gameObject.transform;
			PhotonView view = GameController.player.photonView;
			Assert.IsType<SyncPlayer>(view.observed);
			PhotonStream sent = view.lastStream;
			// Waits for a new stream object, so the checked data comes from a send tick after the
			// move and not from an earlier one.
			World.RunUntil(() => view.lastStream != sent, 1);
			Assert.True(view.lastStream.isWriting);
			// The written stream must hold exactly the position and then the rotation of the
			// player's own transform.
			Assert.Equal(new object[] { t.position, t.rotation }, view.lastStream.ToArray());
			Assert.NotEqual(LevelManager.instance.ResurrectPoints[0].transform.position.x, t.position.x);
		}

		[Fact]
		public void SyncPlayerMovesARemoteCopyBetweenReceivedStatesAfterTheDelay()
		{
			Offline(0);
			GameObject go = new GameObject("Remote");
			PhotonView view = go.AddComponent<PhotonView>();
			// Owner id 2 is not the local player, so the view counts as remote and SyncPlayer
			// reads incoming states instead of writing.
			view.ownerId = 2;
			SyncPlayer sync = go.AddComponent<SyncPlayer>();
			view.observed = sync;
			MethodInfo receive = typeof(SyncPlayer).GetMethod("OnPhotonSerializeView", BindingFlags.Instance | BindingFlags.NonPublic);
			// Wraps a read-mode stream of position and yaw rotation and passes it to the private
			// callback, as an arriving network update would.
			Action<Vector3, float> send = (pos, yaw) => receive.Invoke(sync, new object[] { new PhotonStream(false, new object[] { pos, Quaternion.Euler(0, yaw, 0) }), new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.time, view) });

			EngineLoop.Step(0.02f);
			// The remote copy renders 2/sendRate seconds in the past; with a send rate of 20, for
			// example, that is 0.1 s.
			float delay = 2f / PhotonNetwork.sendRate, tA = Time.time;
			send(new Vector3(0, 0, 0), 0);
			World.RunUntil(() => Time.time >= tA + 0.2f);
			float tB = Time.time;
			send(new Vector3(4, 0, 2), 80);
			World.RunUntil(() => Time.time >= tB + 0.04f);
			// The fraction of the way from state A to state B at the delayed render time. With the
			// 0.1 s delay above and tB about tA + 0.2, at tB + 0.04: (0.24 - 0.1) / 0.2 = 0.7.
			float f = (Time.time - delay - tA) / (tB - tA);
			Assert.InRange(f, 0.2f, 0.8f);
			// the copy follows the interpolated point at 40 units a second (it lags behind it, no snap)
			Vector3 p = go.transform.position;
			// Since state B arrived, the copy has moved 40 units a second straight toward (4, 0,
			// 2), so z/x stays 0.5; being below 4f shows it still trails the interpolated point.
			Assert.Equal(40f * (Time.time - tB), p.magnitude, 2);
			Assert.Equal(0.5f, p.z / p.x, 2);
			Assert.True(p.x < 4 * f);
			Assert.Equal(80 * f, go.transform.eulerAngles.y, 1);
			// Past the delay both states have been played out and the copy rests exactly on B.
			World.RunUntil(() => Time.time >= tB + delay + 0.1f);
			Assert.Equal(new Vector3(4, 0, 2), go.transform.position);
			Assert.Equal(80f, go.transform.eulerAngles.y, 1);
		}
	}
}
