/*
 * Drives the running game from text command lines. Run splits a line into words, skips blank and #
 * lines, dispatches through Do, and turns any exception into an "error:" result so one bad line
 * does not stop a script. Input is simulated by writing fake touches or key presses into Input and
 * then stepping the engine one frame of `step` seconds, so each action is seen by game scripts in
 * the frame that follows it. Find resolves names to scene objects or shop buttons, and ScreenPoint
 * converts them to screen positions. Show, Player and Unit build a text snapshot of the window,
 * shop, HUD, lobby, units and currencies.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Game.Host
{
	/// <summary>
	/// The player's hands: runs one command line against the running game and returns what to print.
	/// wait SECONDS | tap NAME | stick X Y SECONDS | drag NAME DX DY | key KEYCODE | type TEXT | show | quit.
	/// NAME is an active object's name (NAME#2 for the second of that name), or a shop item's id or title.
	/// </summary>
	public class Commands
	{
		/// <summary>
		/// Seconds of game time per simulated frame. It is also the deltaTime of every fake touch
		/// and the unit stick uses to turn its duration into frames.
		/// </summary>
		public float step = 0.02f;
		/// <summary>
		/// Set by the quit command. Nothing in Commands clears it.
		/// </summary>
		public bool quit;

		/// <summary>
		/// Advances the engine exactly one frame, so input set before the call is processed in that
		/// frame.
		/// </summary>
		void Frame()
		{
			EngineLoop.Step(step);
		}

		void Touch(int finger, Vector2 position, Vector2 delta, TouchPhase phase)
		{
			// Replaces the whole touch list with this one touch, so two fingers are never down in
			// the same frame.
			Input.SetTouches(new Touch { fingerId = finger, position = position, deltaPosition = delta, phase = phase, tapCount = 1, deltaTime = step });
			Frame();
		}

		// a finger on the screen: down at from, moved to to over the frames, held there, then lifted
		void Swipe(int finger, Vector2 from, Vector2 to, int moveFrames, int holdFrames)
		{
			Touch(finger, from, Vector2.zero, TouchPhase.Began);
			Vector2 last = from;
			for (int i = 1; i <= moveFrames; i++)
			{
				// With moveFrames 10 the finger sits at 10%, 20%, … 100% of the way, and each
				// delta is the step from the previous position. With moveFrames 0 the loop does
				// not run.
				Vector2 p = Vector2.Lerp(from, to, (float)i / moveFrames);
				Touch(finger, p, p - last, TouchPhase.Moved);
				last = p;
			}
			// Stationary frames keep the finger down at the end point before it lifts.
			for (int i = 0; i < holdFrames; i++)
			{
				Touch(finger, to, Vector2.zero, TouchPhase.Stationary);
			}
			Touch(finger, to, Vector2.zero, TouchPhase.Ended);
			// After the Ended frame the list is cleared and one more frame runs, so the game sees
			// no finger afterwards.
			Input.SetTouches();
			Frame();
		}

		static float F(string s)
		{
			// Invariant culture makes "0.5" parse the same on any system locale. Bad text throws,
			// and Run reports it as an error line.
			return float.Parse(s, CultureInfo.InvariantCulture);
		}

		public string Run(string line)
		{
			// Runs of spaces and tabs are collapsed, so extra whitespace never produces empty
			// arguments.
			string[] a = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			// Returns null for nothing to print.
			if (a.Length == 0 || a[0].StartsWith("#"))
			{
				return null;
			}
			string result;
			try
			{
				result = Do(a);
			}
			catch (Exception e)
			{
				// A missing argument (for example "tap" with no name) also ends up here, as an
				// index error.
				result = "error: " + e.Message;
			}
			// Echoes the normalised command, for example "tap   Play" gives "> tap Play: clicked
			// Play".
			return "> " + string.Join(" ", a) + ": " + result;
		}

		string Do(string[] a)
		{
			switch (a[0])
			{
				case "wait":
					// Runs the engine for the given seconds in frames of `step`, then reports the
					// game time and the loaded level index.
					EngineLoop.Run(F(a[1]), step);
					return "t=" + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " level " + Application.loadedLevel;
				case "tap":
					return Tap(Find(a[1]));
				case "stick":
					// The virtual stick is pressed at 15% of the width and 25% of the height from
					// the bottom-left.
					Vector2 from = new Vector2(Screen.width * 0.15f, Screen.height * 0.25f);
					Vector2 dir = new Vector2(F(a[1]), F(a[2]));
					// The direction is scaled to a 60-pixel push, and (0,0) stays zero so it is
					// never normalised. Example: "stick 1 0 1" at step 0.02 moves 60 px right in
					// one frame, then holds for 50 − 2 = 48 frames; the hold is at least 1 frame.
					Swipe(2, from, from + (dir == Vector2.zero ? dir : dir.normalized * 60f), 1, Mathf.Max(1, Mathf.RoundToInt(F(a[3]) / step) - 2));
					return Player();
				case "drag":
					// "camera" skips the object lookup, and the drag starts at 75% width, 70%
					// height.
					GameObject g = a[1] == "camera" ? null : Find(a[1]);
					Vector2 start = g != null ? ScreenPoint(g) : new Vector2(Screen.width * 0.75f, Screen.height * 0.7f);
					// Uses finger 3, moves over 10 frames and releases with no hold.
					Swipe(3, start, start + new Vector2(F(a[2]), F(a[3])), 10, 0);
					return "dragged from " + start;
				case "key":
					// The key name is matched case-insensitively. An unknown name throws and
					// becomes an error line.
					KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), a[1], true);
					// Keeps the key down for one frame and up for the next, so both the press and
					// the release are seen.
					Input.PressKey(key);
					Frame();
					Input.ReleaseKey(key);
					Frame();
					return "pressed " + key;
				case "type":
					TouchScreenKeyboard keyboard = TouchScreenKeyboard.last;
					// Needs a keyboard that the game has opened and that is not yet finished.
					if (keyboard == null || keyboard.done)
					{
						return "no keyboard open";
					}
					// Rejoins the remaining words with single spaces, so tabs or repeated spaces
					// in the text become one space.
					keyboard.text = string.Join(" ", a.Skip(1));
					// Marking the keyboard done lets the game read the text in the next frame.
					keyboard.done = true;
					Frame();
					return "typed";
				case "show":
					return Show();
				case "quit":
					quit = true;
					return "bye";
			}
			return "unknown command (wait, tap, stick, drag, key, type, show, quit)";
		}

		// an NGUI click; a HUD button that reads touches (FireButton, JumpButton, ..., the weapon scroll) gets a finger tap
		string Tap(GameObject g)
		{
			// These buttons read raw touches, so they get a one-frame press and release by finger
			// 1 at their screen point. Every other object goes through NGUI's Click.
			if (g.GetComponent<BaseGameButton>() != null || g.GetComponent<ScrollEvents>() != null)
			{
				Vector2 p = ScreenPoint(g);
				Touch(1, p, Vector2.zero, TouchPhase.Began);
				Touch(1, p, Vector2.zero, TouchPhase.Ended);
				Input.SetTouches();
				Frame();
				return "touched " + g.name;
			}
			// The result of UICamera.Click decides which message is returned.
			bool clicked = UICamera.Click(g);
			Frame();
			return (clicked ? "clicked " : "not clickable (inactive or disabled): ") + g.name;
		}

		public static GameObject Find(string name)
		{
			// "Button#2" gives name "Button" and n = 2. A '#' at index 0, or a suffix that is not
			// a number, leaves the name whole. n counts down through the matches.
			int k, n = 1, hash = name.LastIndexOf('#');
			if (hash > 0 && int.TryParse(name.Substring(hash + 1), out k))
			{
				n = k;
				name = name.Substring(0, hash);
			}
			// the shown objects first (a hidden window's button of the same name comes after)
			foreach (Transform t in Object.FindObjectsOfType<Transform>().Where(t => t.name == name).OrderBy(t => Shown(t) ? 0 : 1))
			{
				// With "#0" or a negative suffix, n never reaches 0 here, so only the shop search
				// can match.
				if (--n == 0)
				{
					return t.gameObject;
				}
			}
			// Fallback: shop items matched by id or title, ignoring case, return their Choose
			// button (BtnChooseProductItem). The first match wins, and the #N suffix plays no
			// part.
			foreach (ProductItem p in Object.FindObjectsOfType<ProductItem>())
			{
				if (string.Equals(p.idItems, name, StringComparison.OrdinalIgnoreCase) || string.Equals(p.titleName, name, StringComparison.OrdinalIgnoreCase))
				{
					return p.GetComponentInChildren<BtnChooseProductItem>().gameObject;
				}
			}
			throw new Exception("no active object named " + name);
		}

		// where the object is on the screen: UI objects through the UI camera, world objects through the main camera
		public static Vector2 ScreenPoint(GameObject g)
		{
			// Objects under a root named "UI Root" are projected through the NGUI camera. If no
			// camera is found, the screen centre is returned.
			Camera cam = g.transform.root.name == "UI Root" ? UICamera.mainCamera : Camera.main;
			return cam != null ? (Vector2)cam.WorldToScreenPoint(g.transform.position) : new Vector2(Screen.width / 2, Screen.height / 2);
		}

		// visible: active, enabled, and no widget or panel on the way up is transparent
		static bool Visible(Behaviour w)
		{
			return w.isActiveAndEnabled && Shown(w.transform);
		}

		/// <summary>
		/// Walks up to the root. Any widget or panel on the way with alpha ≤ 0 hides the object;
		/// active state is not checked here.
		/// </summary>
		static bool Shown(Transform t)
		{
			for (; t != null; t = t.parent)
			{
				UIWidget widget = t.GetComponent<UIWidget>();
				UIPanel panel = t.GetComponent<UIPanel>();
				if ((widget != null && widget.alpha <= 0f) || (panel != null && panel.alpha <= 0f))
				{
					return false;
				}
			}
			return true;
		}

		static string Unit(GameUnit u)
		{
			// Prints "none" for a missing unit or one whose object is gone.
			if (u == null || u.gameObject == null)
			{
				return "none";
			}
			GameUnitInfo i = u.gameUnitInfo;
			Vector3 p = u.gameObject.transform.position;
			// The offline name is preferred, and the object name is used when it is empty.
			string name = string.IsNullOrEmpty(u.offlineName) ? u.gameObject.name : u.offlineName;
			string weapon = u.characterMotor != null && u.characterMotor.curWeaponPlayer != null ? " weapon " + u.characterMotor.curWeaponPlayer.name : "";
			return string.Format(CultureInfo.InvariantCulture, "{0} at ({1:0.0} {2:0.0} {3:0.0}) hp {4}/{5} armor {6}/{7} kills {8}{9}",
				name, p.x, p.y, p.z, i.HitPoints, i.maxHitPoints, i.ArmorPoints, i.maxArmorPoints, i.KillCount, weapon);
		}

		static string Player()
		{
			// Facing and camera yaw in degrees are added only when both the player and the camera
			// exist.
			return "player " + Unit(GameController.player) + (GameController.player != null && RPG_Camera.instance != null ? string.Format(CultureInfo.InvariantCulture, " facing {0:0} camera {1:0}", GameController.player.gameObject.transform.eulerAngles.y, RPG_Camera.instance.transform.eulerAngles.y) : "");
		}

		public static string Show()
		{
			StringBuilder s = new StringBuilder();
			BaseWindow top = WindowManager.instance != null ? WindowManager.instance.GetTopWindow() : null;
			s.AppendFormat(CultureInfo.InvariantCulture, "level {0}, t={1:0.00}, top window {2}", Application.loadedLevel, Time.time, top != null ? top.name : "none");
			// Only visible labels with non-empty text are listed.
			s.Append("\n  labels: " + string.Join(" | ", Object.FindObjectsOfType<UILabel>().Where(l => Visible(l) && l.text != "").Select(l => l.text)));
			// Lists NGUI buttons that are visible, enabled and have click handlers, game buttons
			// whose outer sprite is visible, and every ScrollEvents regardless of visibility.
			s.Append("\n  buttons: " + string.Join(" ", Object.FindObjectsOfType<UIButton>().Where(b => Visible(b) && b.isEnabled && b.onClick.Count > 0).Select(b => b.name)
				.Concat(Object.FindObjectsOfType<BaseGameButton>().Where(b => Visible(b.OuterSprite)).Select(b => b.name))
				.Concat(Object.FindObjectsOfType<ScrollEvents>().Select(b => b.name))));
			// Shop items are listed only while the gun shop is the top window.
			if (ShopController.instance != null && top is WindowShopGun)
			{
				s.Append("\n  items: " + string.Join(" | ", ShopController.instance.listItemProducts.Where(p => p != null).Select(p =>
					p.idItems + " " + p.price + (p.typePrice == TypePrice.Coins ? " coins" : " crystals") + (p.lockSign.activeSelf ? " locked" : "")
					+ (ProtectedPrefs.LoadBool(p.idItems) ? " owned" : "") + (p.equippedSign.activeSelf ? " equipped" : "") + (p == ShopController.instance.chooseProdObj ? " (selected)" : ""))));
			}
			GameWindow hud = GameWindow.instance;
			if (hud != null && Visible(hud))
			{
				s.Append("\n  hud: aim " + hud.aimSprite.spriteName + ", weapon button " + string.Join("/", hud.GetComponentsInChildren<ScrollEvents>().SelectMany(e => e.Buttons).Where(b => b.gameObject.activeSelf).Select(b => b.normalSprite)));
				foreach (StateBar b in hud.GetComponentsInChildren<StateBar>())
				{
					s.AppendFormat(CultureInfo.InvariantCulture, "\n  bar {0}: {1} hp {2:0.00} armor {3:0.00} level {4:0.00} icon {5}", b.name, b.nameLabel.text, b.healthBar.value, b.armorBar.value, b.levelBar.value, b.icon.spriteName);
				}
			}
			MainMenuController m = MainMenuController.instance;
			if (m != null && m.ourPlayer != null)
			{
				// First throws when no platform has index 0, and Run then reports an error.
				PetPlatformController front = m.petPlatforms.First(p => p.index == 0);
				// Placeholder {7} (held weapon) is the last argument, and the angles are given in
				// −180..180 through DeltaAngle.
				s.AppendFormat(CultureInfo.InvariantCulture, "\n  lobby: model {0} holding {7}, music {1}, background {2}, weapon preview turned {3:0}, pet platforms {4} (front {5}, turned {6:0})",
					m.ourPlayer.GetComponent<Animator>().GetBool("IsDeath") ? "in death pose" : "standing", Settings.isMusicOn ? "on" : "off",
					GameObject.Find("Background") != null ? "shown" : "hidden", Mathf.DeltaAngle(0f, PlatformWeapon.instance.transform.eulerAngles.y),
					string.Join(",", m.petPlatforms.Select(p => p.instancePet != null ? p.instancePet.name.Replace("_1(Clone)", "") : "-")),
					front.startIndex + 1, Mathf.DeltaAngle(0f, front.transform.eulerAngles.y), m.ourPlayer.GetComponentInChildren<Weapon>()?.name ?? "nothing");
			}
			if (GameController.instance != null)
			{
				s.Append("\n  " + Player() + "\n  pet " + Unit(GameController.playerPet));
				// Null unit lists count as empty.
				foreach (GameUnit u in GameController.enemyGameUnits ?? new List<GameUnit>())
				{
					s.Append("\n  enemy " + Unit(u));
				}
				foreach (GameUnit u in GameController.enemyPokemonGameUnits ?? new List<GameUnit>())
				{
					s.Append("\n  enemy pet " + Unit(u));
				}
			}
			int exp = Settings.PlayerExp;
			// The level is computed from experience through the player experience table.
			s.AppendFormat("\n  coins {0}, crystals {1}, experience {2} (level {3})", Settings.CoinsCount, Settings.CrystalCount, exp, GameUnitExp.GetLevelByExp(exp, ExpTableType.Player));
			return s.ToString();
		}
	}
}
