/*
 * Builds a battle level at run time from text rows. BuildBattle splits one arenaTable row into a
 * header, respawn points and walls, then lays out the ground, walls, level manager, camera, game
 * controller and world HUD, and builds the HUD and battle windows under the UI root. UiRoot must
 * run first in it, because every Window call parents to the root it sets. BuildHud stores the
 * controls it makes in the static hud fields. BuildTutorial runs BuildBattle on the training row,
 * then reads those fields to hand them to the tutorial controller, and adds trigger checkpoints.
 */
using System;
using UnityEngine;

namespace Game.Host
{
	// the battle levels: the arenas ChangeSceneWindow offers (3, 4) and the tutorial (8), with the battle HUD
	public static partial class Scenes
	{
		// name, ground half size, custom ambient light | resurrect points (x z ...) | walls (x z width depth ...)
		static readonly string[] arenaTable =
		{
			"Forest 30 0|-12 -12 12 -12 12 12 -12 12|0 6 8 1 -8 -4 1 6",
			"Ice 25 1|-10 0 10 0 0 -10 0 10|5 5 4 1 -5 -5 4 1",
			"Training 30 0|0 0|",
		};

		// tutorial checkpoints (DestinationPointCollider, by OrderNumber): x y z trigger radius; the 3rd is reached by a jump,
		// the 4th is where the tutorial's bots appear
		static readonly float[,] checkpoints = { { 0, 1, 8, 1.5f }, { 8, 1, 8, 1.5f }, { 8, 4.7f, 8, 2.5f }, { 8, 0, 18, 1 } };

		// HUD objects the tutorial points at
		static GameObject hudPets, hudJump, hudFire, hudPetAttack, hudScroll, hudStick, hudChat;

		/// <summary>
		/// Empty pieces are dropped, so doubled spaces add nothing and an empty section gives an
		/// empty array; the training row's blank wall section gives no walls at all.
		/// </summary>
		static float[] Numbers(string s)
		{
			return Array.ConvertAll(s.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries), F);
		}

		static void BuildArena(int n)
		{
			BuildBattle(arenaTable[n]);
		}

		static GameWindow BuildBattle(string row)
		{
			string[] parts = row.Split('|');
			// Only head[1] and head[2] are read here; for "Forest 30 0" the half size is 30, so
			// the ground is 60 by 60.
			string[] head = parts[0].Split(' ');
			float half = F(head[1]);
			UiRoot();
			WeaponManager weapons = Managers();
			// With y0 -1 and height 1 the ground box spans y -1 to 0, so its top face lies at y 0,
			// under the walls that start there.
			Wall("Ground", 0, 0, half * 2, half * 2, -1f, 1f);
			float[] walls = Numbers(parts[2]);
			// Walls come in groups of four, and a trailing group shorter than four is skipped.
			// Forest's eight numbers give Wall1 at x 0, z 6, 8 wide and 1 deep, and Wall2 at x -8,
			// z -4, 1 wide and 6 deep, each 3 high.
			for (int i = 0; i + 3 < walls.Length; i += 4)
			{
				Wall("Wall" + (i / 4 + 1), walls[i], walls[i + 1], walls[i + 2], walls[i + 3], 0f, 3f);
			}
			Go("Decor").AddComponent<ContentTracker>().weakDeviceAction = WeakDeviceActions.destroy;

			LevelManager level = Go("LevelManager").AddComponent<LevelManager>();
			level.minimumY = -10f;
			// Only the text "1" turns the custom light on, and of the three rows only Ice has it;
			// the colour below is set either way.
			level.useCustomAmbientLight = head[2] == "1";
			level.ambientLight = new Color(0.6f, 0.7f, 0.9f);
			float[] spawns = Numbers(parts[1]);
			// Points come in x z pairs, and integer division drops an odd last number. Forest's
			// eight numbers give four points, and Training's "0 0" gives one at (0, 1, 0). All the
			// points are children of the level manager's object.
			level.ResurrectPoints = new GameObject[spawns.Length / 2];
			for (int i = 0; i < level.ResurrectPoints.Length; i++)
			{
				level.ResurrectPoints[i] = Go("ResurrectPoint" + (i + 1), level.gameObject, spawns[2 * i], 1f, spawns[2 * i + 1]);
			}

			GameObject cam = Go("Main Camera", null, 0, 3, -5);
			cam.tag = "MainCamera";
			RPG_Camera rpg = cam.AddComponent<RPG_Camera>();
			rpg.cam = cam.AddComponent<Camera>();
			// The mask holds only the bit of EnvLayer, the layer Wall gives the ground and walls;
			// the game controller gets the same mask below.
			rpg.LayerCast = 1 << EnvLayer;

			GameController game = Go("GameController").AddComponent<GameController>();
			game.LayerCastForMOBAI = 1 << EnvLayer;
			game.lineMOBMaterial = new Material(Shader.Find("Unlit/Color"));
			game.highlightPrefab = highlight;
			game.attackPrefabIndic = attackIndicator;
			WorldHUD world = Go("WorldHUD", ui).AddComponent<WorldHUD>();
			world.playerInfoPrefab = playerInfoHud;
			world.flyLabelPrefab = flyLabel;

			// This has to run after UiRoot, since every window BuildHud makes is parented to the
			// root it set.
			GameWindow hud = BuildHud();
			// This extra next-weapon button is bound to the WeaponManager that Managers returned,
			// by the method name "NextOurGameWeapon".
			Button(hud.gameObject, "BtnNextWeapon", 300, -170, weapons, "NextOurGameWeapon", ">", 40);
			PauseWindow pause = Window<PauseWindow>("PauseWindow");
			Button(pause.gameObject, "BtnResume", 0, 60, pause, "OnBtnResumeClick", "RESUME");
			Button(pause.gameObject, "BtnExit", 0, -60, pause, "OnBtnExitClick", "EXIT");
			StatisticsWindow statistics = Window<StatisticsWindow>("StatisticsWindow", true);
			StatisticsPlayers table = Go("Table", statistics.gameObject).AddComponent<StatisticsPlayers>();
			// The four rows step 60 pixels down from y 150 (150, 90, 30, -30), and index i lines
			// up across PlayersBgs, PlayersName and PlayersPoint.
			for (int i = 0; i < 4; i++)
			{
				table.PlayersBgs.Add(Widget<UISprite>(table.gameObject, "Own" + (i + 1), 0, 150 - 60 * i));
				table.PlayersName.Add(Label(table.gameObject, "Name" + (i + 1), -100, 150 - 60 * i));
				table.PlayersPoint.Add(Label(table.PlayersName[i].gameObject, "Kills" + (i + 1), 200, 0)); // under its name: hidden with it
			}
			Button(statistics.gameObject, "BtnExit", 0, -250, statistics, "OnBtnExitClick", "EXIT");
			LevelUpWindow levelUp = Dialog<LevelUpWindow>("LevelUpWindow");
			levelUp.levelLabel = Label(levelUp.gameObject, "Level", 0, 100);
			levelUp.coinsLabel = Label(levelUp.gameObject, "Coins", -100, 0);
			levelUp.crystalsLabel = Label(levelUp.gameObject, "Crystals", 100, 0);
			Label(Dialog<RewardWindow>("RewardWindow").gameObject, "Text", 0, 50, "REWARD");
			PetsWindow pets = Window<PetsWindow>("PetsWindow", true);
			pets.camera1 = Go("Camera1", pets.gameObject);
			pets.camera2 = Go("Camera2", pets.gameObject);
			pets.camera2.SetActive(false);
			// The HUD window is returned so BuildTutorial can reach its menu button and kill
			// counter.
			return hud;
		}

		// a box of the environment: ground or wall, from y0 up to y0 + height
		static void Wall(string name, float x, float z, float width, float depth, float y0, float height)
		{
			// The box centre sits at half its height above y0; a wall with y0 0 and height 3 is
			// centred at y 1.5 and spans y 0 to 3.
			GameObject g = Go(name, null, x, y0 + height * 0.5f, z);
			g.layer = EnvLayer;
			g.AddComponent<BoxCollider>().size = new Vector3(width, height, depth);
		}

		/// <summary>
		/// The sprite and the button script share one object, so the square of side size is both
		/// what is drawn and what OuterSprite points at.
		/// </summary>
		static T TouchButton<T>(GameObject parent, string name, float x, float y, int size) where T : BaseGameButton
		{
			UISprite sprite = Widget<UISprite>(parent, name, x, y, size);
			T b = sprite.gameObject.AddComponent<T>();
			b.OuterSprite = sprite;
			return b;
		}

		// a state bar: health, armour and level progress, icon, name; a tap on it turns the player to its unit
		static StateBar Bar(GameObject parent, string name, float x, float y, GameWindow window, string turnTo)
		{
			StateBar bar = Go(name, parent, x, y).AddComponent<StateBar>();
			bar.healthBar = Slider(bar.gameObject, "Health");
			bar.armorBar = Slider(bar.gameObject, "Armor");
			bar.levelBar = Slider(bar.gameObject, "Level");
			bar.icon = Widget<UISprite>(bar.gameObject, "Icon", -80, 0, 50);
			bar.nameLabel = Label(bar.gameObject, "Name", 0, 20);
			// With a null turnTo the bar gets no UIButton, so a tap on it does nothing; the
			// player's own bar is built this way.
			if (turnTo != null)
			{
				// The handler is looked up by name on the window, so turnTo must name a method of
				// GameWindow.
				bar.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(window, turnTo));
			}
			return bar;
		}

		static GameWindow BuildHud()
		{
			GameWindow w = Window<GameWindow>("GameWindow");
			GameObject g = w.gameObject;
			w.btnMenu = Button(g, "BtnMenu", 580, 320, w, "OnBtnMenuClick", "MENU", 60);
			w.btnPetDefenseMode = Button(g, "BtnPetDefense", 400, -20, w, "OnBtnPetDefenseModeClick", "DEFEND", 80);
			Button(g, "BtnReward", 580, 240, w, "sadfasf", "REWARD", 60);
			FireButton fire = TouchButton<FireButton>(g, "FireButton", 520, -220, 180);
			fire.FireAnimator = fire.gameObject.AddComponent<Animator>();
			JumpButton jump = TouchButton<JumpButton>(g, "JumpButton", 360, -290, 120);
			jump.JumpAnimator = jump.gameObject.AddComponent<Animator>();
			PetAttackButton petAttack = TouchButton<PetAttackButton>(g, "PetAttackButton", 540, -40, 120);
			petAttack.PetAttackAnimator = petAttack.gameObject.AddComponent<Animator>();
			w.btnPetAttackMode = petAttack.gameObject.AddComponent<UIButton>();
			// These statics are overwritten by each BuildHud call, so BuildTutorial must read them
			// right after its own BuildBattle.
			hudFire = fire.gameObject;
			hudJump = jump.gameObject;
			hudPetAttack = petAttack.gameObject;

			JoystickController stick = Go("Joystick", g, -450, -200).AddComponent<JoystickController>();
			stick.OuterSprite = Widget<UISprite>(stick.gameObject, "Outer", 0, 0, 200);
			stick.InnerSprite = Widget<UISprite>(stick.gameObject, "Inner", 0, 0, 80);
			hudStick = stick.gameObject;

			ScrollEvents scroll = Go("WeaponScroll", g, 300, -100).AddComponent<ScrollEvents>();
			GameObject s = scroll.gameObject;
			// The scroll area is 180 by 80, so the four corner objects at ±90, ±40 below sit
			// exactly on its edges, half its width and half its height out.
			scroll.OuterSprite = s.AddComponent<UIWidget>();
			scroll.OuterSprite.width = 180;
			scroll.OuterSprite.height = 80;
			scroll.center = s.transform;
			scroll.TopLeft = Go("TopLeft", s, -90, 40).transform;
			scroll.TopRight = Go("TopRight", s, 90, 40).transform;
			scroll.BottomLeft = Go("BottomLeft", s, -90, -40).transform;
			scroll.BottomRight = Go("BottomRight", s, 90, -40).transform;
			// Both weapon buttons get a null target, so no click handler is added here, and they
			// start at the scroll's centre.
			scroll.Buttons = new[] { Button(s, "Weapon1", 0, 0, null, null), Button(s, "Weapon2", 0, 0, null, null) };
			hudScroll = s;

			hudPets = Go("PetButtons", g, 0, -300);
			BtnEvents events = hudPets.AddComponent<BtnEvents>();
			// There are five pet slots, and every pet array of the window is indexed by slot
			// number.
			int n = 5;
			w.PetButtons = new UIButton[n];
			w.PetButtonFill = new UISprite[n];
			w.PetButtonIconBg = new UISprite[n];
			w.PetButtonBg = new UISprite[n];
			w.PetHPBacks = new UISlider[n];
			for (int i = 0; i < n; i++)
			{
				GameObject slot = Go("PetSlot" + (i + 1), hudPets);
				events.Btns.Add(slot);
				w.PetButtonBg[i] = Widget<UISprite>(slot, "Bg", 0, 0);
				w.PetButtonIconBg[i] = Widget<UISprite>(slot, "IconBg", 0, 0);
				// Slot i calls OnBtnSummonPet1 through OnBtnSummonPet5 on the window, one handler
				// name per slot.
				w.PetButtons[i] = Button(slot, "PetButton" + (i + 1), 0, 0, w, "OnBtnSummonPet" + (i + 1), null, 100);
				w.PetButtonFill[i] = Widget<UISprite>(slot, "Fill", 0, 0);
				w.PetHPBacks[i] = Slider(slot, "HP", 0, 60);
				// Each pet's HP slider starts hidden.
				w.PetHPBacks[i].gameObject.SetActive(false);
			}

			w.ourPlayerStateBar = Bar(g, "PlayerBar", -450, 300, w, null);
			w.ourPetStateBar = Bar(g, "PetBar", -450, 230, w, "RotatePlayerToPet");
			// Index 0 is the enemy's bar and index 1 the enemy pet's, and the enemy health widget
			// is added to index 0.
			w.enemyStateBars = new[] { Bar(g, "EnemyBar", 450, 300, w, "RotatePlayerToEnemy"), Bar(g, "EnemyPetBar", 450, 230, w, "RotatePlayerToEnemyPet") };
			w.HealthWidget = w.ourPlayerStateBar.gameObject.AddComponent<UIWidget>();
			w.EnemyHealthWidget = w.enemyStateBars[0].gameObject.AddComponent<UIWidget>();
			w.timerLabel = Label(g, "Timer", 0, 320);
			w.lbCountOurKill = Label(g, "KillCount", 120, 320, "0");

			w.aimSprite = Widget<UISprite>(g, "Aim", 0, 0, 40);
			w.animatorAim = w.aimSprite.gameObject.AddComponent<Animator>();
			w.aimGalo1 = Widget<UISprite>(w.aimSprite.gameObject, "Galo1", 0, 0, 60);
			w.aimGalo1.gameObject.AddComponent<DublicateColorSprite>().dublicateColorWidget = w.aimSprite;
			w.aimGalo2 = Widget<UISprite>(w.aimSprite.gameObject, "Galo2", 0, 0, 80);
			// The four 10-pixel corner marks sit 30 pixels out on both axes from the aim's centre.
			w.aimLeftDown = Widget<UISprite>(w.aimSprite.gameObject, "LeftDown", -30, -30, 10);
			w.aimLeftUp = Widget<UISprite>(w.aimSprite.gameObject, "LeftUp", -30, 30, 10);
			w.aimRightDown = Widget<UISprite>(w.aimSprite.gameObject, "RightDown", 30, -30, 10);
			w.aimRightUp = Widget<UISprite>(w.aimSprite.gameObject, "RightUp", 30, 30, 10);

			w.ChatWidget = Widget<UIWidget>(g, "Chat", -400, 100, 300);
			ChatController chat = Go("ChatController").AddComponent<ChatController>();
			// The PhotonView gives the chat controller a Photon view on its object for networked
			// calls.
			chat.gameObject.AddComponent<PhotonView>();
			chat.chatLabel = Label(w.ChatWidget.gameObject, "ChatText", 0, 0);
			hudChat = Button(g, "BtnChat", -580, 320, w, "OpenChat", "CHAT", 60).gameObject;
			return w;
		}

		static void BuildTutorial()
		{
			// Row 2 is the training row, so the tutorial has the 60 by 60 ground, no walls and a
			// single respawn point at the centre.
			GameWindow hud = BuildBattle(arenaTable[2]);
			GameObject g = hud.gameObject;
			GameTutorialController t = Go("GameTutorialController").AddComponent<GameTutorialController>();
			t.botPrefab = player;
			t.prefabDestinationPoint = destinationMarker;
			t.buttonMenu = hud.btnMenu;
			t.petChangeWidget = hudPets;
			t.buttonJump = hudJump;
			t.buttonFire = hudFire;
			t.buttonPetAttack = hudPetAttack;
			t.scrollWeapon = hudScroll;
			t.labelKillCount = hud.lbCountOurKill.gameObject;
			t.joystickController = hudStick;
			t.chatButton = hudChat;
			// The three 64-pixel pointer images are created at the screen centre and hidden below.
			t.arrowUITexture = Widget<UITexture>(g, "Arrow", 0, 0, 64);
			t.arrowRedUITexture = Widget<UITexture>(g, "ArrowRed", 0, 0, 64);
			t.fingerUITexture = Widget<UITexture>(g, "Finger", 0, 0, 64);
			t.arrow = t.arrowUITexture.gameObject;
			t.arrowRed = t.arrowRedUITexture.gameObject;
			t.finger = t.fingerUITexture.gameObject;
			t.arrow.SetActive(false);
			t.arrowRed.SetActive(false);
			t.finger.SetActive(false);
			t.tutorialWidget = Widget<UIWidget>(g, "TutorialMessage", 0, 150, 600);
			t.tutorialMessageLabel = Label(t.tutorialWidget.gameObject, "Text", 0, 0);
			Button(t.tutorialWidget.gameObject, "BtnTutorialOk", 0, -60, t, "CloseWindow", "OK", 60);
			// The message panel starts hidden, and its OK button calls CloseWindow on the tutorial
			// controller.
			t.tutorialWidget.gameObject.SetActive(false);

			GameObject points = Go("Checkpoints");
			// GetLength(0) is the number of checkpoint rows, four here, with one object made per
			// row.
			for (int i = 0; i < checkpoints.GetLength(0); i++)
			{
				GameObject p = Go("Checkpoint" + (i + 1), points, checkpoints[i, 0], checkpoints[i, 1], checkpoints[i, 2]);
				// Layer 2 is Unity's built-in Ignore Raycast layer, so raycasts with default masks
				// pass through these triggers.
				p.layer = 2;
				SphereCollider sphere = p.AddComponent<SphereCollider>();
				sphere.radius = checkpoints[i, 3];
				sphere.isTrigger = true;
				// OrderNumber is 0-based: the first row gets 0 and the jump-reached third row gets
				// 2.
				p.AddComponent<DestinationPointCollider>().OrderNumber = i;
			}
		}
	}
}
