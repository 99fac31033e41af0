/*
 * Builds in code the prefabs and level contents that the game loads. Install hands RegisterPrefabs
 * to EngineLoop.BuildAssets and puts a builder per level index into EngineLoop.levelBuilders.
 * RegisterPrefabs parses the space-separated tables, builds weapons (with projectiles), MONs and
 * the player, and registers each under a Resources path. ShopItem adds a store entry and an icon
 * texture for each weapon and MON. The static fields keep objects made there for the level
 * builders to place, and player is built last because BuildPlayer reads deathFx and respawnFx.
 */
using PokemonData;
using UnityEngine;

namespace Game.Host
{
	/// <summary>
	/// Unity's part: the prefabs of Resources and the levels' scenes, built in code.
	/// Install() registers the prefabs (EngineLoop.BuildAssets) and the level builders (EngineLoop.levelBuilders).
	/// </summary>
	public static partial class Scenes
	{
		// environment layer: ground and walls (RPG_Camera.LayerCast, GameController.LayerCastForMOBAI)
		public const int EnvLayer = 9;
		/// <summary>
		/// Level indices are the slots of levelBuilders and the positions in Install's names array:
		/// 3 Forest, 4 Ice, 8 Tutorial.
		/// </summary>
		public const int Menu = 1, Loading = 2, Arena1 = 3, Arena2 = 4, Tutorial = 8;

		// player weapons (WeaponPlayer.weaponPaths): path under Prefabs/Weapons, kind (M melee, S projectile, A area projectile),
		// damage min max, seconds between attacks, reach, mobility factor, shop category (0 melee, 1 staffs, 2 guns),
		// price, currency (c coins, k crystals), player level to buy, given at first start (1)
		static readonly string[] weaponTable =
		{
			"Melee/Cudgel M 10 14 0.8 2.5 1 0 0 c 0 1",
			"Melee/Kirka M 14 18 0.9 2.5 1 0 300 c 0 0",
			"Melee/Axe_ice M 16 22 0.9 3 0.95 0 600 c 2 0",
			"Melee/Fire_Sword M 20 26 0.8 3 0.95 0 900 c 3 0",
			"Melee/Sword_Scourge M 24 32 0.9 3 0.9 0 40 k 4 0",
			"Range/staff_fire S 8 12 1 20 1 1 0 c 0 1",
			"Range/staff_ice S 10 14 1 20 1 1 300 c 0 0",
			"Range/staff_nature S 10 16 1.1 20 1 1 500 c 2 0",
			"Range/staff_electro S 12 18 1.1 22 1 1 800 c 3 0",
			"Range/staff_stone A 8 12 1.5 18 0.95 1 1000 c 4 0",
			"Range/staff_teslagun S 14 20 0.8 22 0.95 2 30 k 1 0",
			"Range/staff_freezer S 12 16 0.7 20 0.95 2 40 k 2 0",
			"Range/staff_healgun S 10 14 0.6 20 1 2 50 k 3 0",
			"Range/staff_mortira A 16 24 2 25 0.9 2 60 k 4 0",
			"Range/staff_Sphere_flame A 12 18 1.5 20 0.9 2 80 k 5 0",
		};

		// MONs (MOB/MON/<name>/<name>_1): name, type (C close, R range, T tank), brain (M melee, R range, B boss), flies,
		// height, price, currency, player level to buy, given at first start
		static readonly string[] monTable =
		{
			"Pikachu R R 0 0.8 0 c 0 1",
			"Charmander R R 0 0.9 300 c 0 0",
			"Squirtle R R 0 0.9 300 c 1 0",
			"Bulbasaur C M 0 0.9 300 c 0 0",
			"Chikorita C M 0 0.9 400 c 2 0",
			"Sandshrew C M 0 0.9 400 c 2 0",
			"Zubat C M 1 1.2 500 c 3 0",
			"Gorsu C M 0 1.2 600 c 3 0",
			"Rapidash C M 0 1.6 800 c 4 0",
			"Magmar R R 0 1.6 900 c 4 0",
			"Weezing R R 1 1.5 20 k 5 0",
			"Batterfly R R 1 1.5 25 k 5 0",
			"Articuno R R 1 2 40 k 6 0",
			"Golem T B 0 1.6 50 k 6 0",
			"Avalugg T B 0 2 60 k 7 0",
		};

		// MON weapons per type (Prefabs/Weapons/Pet): kind, damage min max, seconds between attacks, reach; MON armour per type
		static readonly string[] petWeaponTable = { "PetClaws M 6 10 1 2.5", "PetSpit S 5 8 1 15", "PetSmash M 10 15 1 3" };
		/// <summary>
		/// Indexed by TypeMON, as are petWeaponTable and petTypeSettings, in "CRT" order. Example:
		/// Golem is T, index 2, so it gets armour 50 and PetSmash.
		/// </summary>
		static readonly int[] monArmor = { 20, 10, 50 };

		// pet type settings of PetManager (HP, seconds between attacks, mobility) per TypeMON
		static readonly float[][] petTypeSettings = { new[] { 120f, 1.5f, 6f }, new[] { 90f, 2f, 5f }, new[] { 220f, 2.5f, 4f } };

		// bank products: id, coins, crystals
		static readonly string[] bankTable = { "coins_1000 1000 0", "coins_5000 5000 0", "crystals_100 0 100", "crystals_500 0 500" };

		// assets the scenes refer to (not in Resources)
		static GameObject player, highlight, attackIndicator, destinationMarker, productItem, deathFx, respawnFx;
		/// <summary>
		/// Built in RegisterPrefabs: a HUD object with a HealthBar sprite child.
		/// </summary>
		static PlayerInfoHUD playerInfoHud;
		/// <summary>
		/// Built in RegisterPrefabs as a bare label object.
		/// </summary>
		static UILabel flyLabel;

		public static void Install()
		{
			EngineLoop.BuildAssets(RegisterPrefabs);
			// Slot 0 is the preloader.
			EngineLoop.levelBuilders[0] = BuildPreloader;
			EngineLoop.levelBuilders[Menu] = BuildMenu;
			EngineLoop.levelBuilders[Loading] = BuildLoading;
			EngineLoop.levelBuilders[Arena1] = () => BuildArena(0);
			EngineLoop.levelBuilders[Arena2] = () => BuildArena(1);
			EngineLoop.levelBuilders[Tutorial] = BuildTutorial;
			// The array index is the level index. Empty entries leave levelNames 5–7 untouched.
			string[] names = { "Preloader", "MainMenu", "Loading", "Forest", "Ice", "", "", "", "Tutorial" };
			for (int i = 0; i < names.Length; i++)
			{
				if (names[i] != "")
				{
					EngineLoop.levelNames[i] = names[i];
				}
			}
		}

		static GameObject Go(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
		{
			GameObject g = new GameObject(name);
			if (parent != null)
			{
				// Parenting happens before the local position is set, so x, y, z are relative to
				// the parent.
				g.transform.parent = parent.transform;
			}
			g.transform.localPosition = new Vector3(x, y, z);
			g.transform.localScale = Vector3.one;
			return g;
		}

		static float F(string s)
		{
			// Invariant culture, so table values such as "0.8" parse the same on every locale.
			return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
		}

		// an animation clip event: some frames after the bool parameter goes true, the messages go to the animator's object
		static void ClipEvent(Animator animator, string parameter, params string[] messages)
		{
			// Each message becomes its own event at frame 3 on the same parameter, so the player's
			// attack clip sends StrikeFX and Attack together.
			foreach (string message in messages)
			{
				animator.AddClipEvent(parameter, 3, message);
			}
		}

		/// <summary>
		/// Particle prefab with a PhotonView, registered under Prefabs/Particles/&lt;name&gt;. The
		/// summon effect also gets SummonSettings.
		/// </summary>
		static GameObject Fx(string name, bool summon = false)
		{
			GameObject g = new GameObject(name);
			g.AddComponent<ParticleSystem>();
			g.AddComponent<PhotonView>();
			if (summon)
			{
				g.AddComponent<SummonSettings>();
			}
			Resources.Register("Prefabs/Particles/" + name, g);
			return g;
		}

		static void RegisterPrefabs()
		{
			// Restarts shop order numbers at 0. Weapons take the first numbers, then MONs, in
			// table order.
			order = 0;
			Fx("ParticleSummon", true);
			Fx("ParticleDesummon");
			deathFx = Fx("DeathFX");
			respawnFx = Fx("RespawnFX");
			destinationMarker = Fx("DestinationPoint");
			// Blank 1×1 textures are registered under the tutorial's arrow and finger image paths.
			Resources.Register("UI/Tutor/Tutor_arrow", new Texture2D(1, 1));
			Resources.Register("UI/Tutor/Tutor_finger", new Texture2D(1, 1));

			highlight = new GameObject("Highlight");
			// Highlighter gets a child "Top" at the origin as its top point.
			highlight.AddComponent<Highlighter>().topTransform = Go("Top", highlight).transform;
			attackIndicator = new GameObject("AttackIndicator");
			attackIndicator.AddComponent<IndicatorTarget>();

			playerInfoHud = new GameObject("PlayerInfoHUD").AddComponent<PlayerInfoHUD>();
			playerInfoHud.healthBar = Go("HealthBar", playerInfoHud.gameObject).AddComponent<UISprite>();
			flyLabel = new GameObject("FlyLabel").AddComponent<UILabel>();
			// The template for shop list buttons; Commands.Find returns its Choose child for shop
			// items.
			productItem = BuildProductItem();

			foreach (string row in weaponTable)
			{
				string[] c = row.Split(' ');
				// Example row "Melee/Kirka M 14 18 0.9 2.5 1 0 300 c 0 0": path, kind M, damage
				// 14–18, 0.9 s between attacks, reach 2.5, mobility 1. The bot type follows the
				// Melee/ folder prefix.
				Weapon w = BuildWeapon(c[0], c[1][0], F(c[2]), F(c[3]), F(c[4]), F(c[5]), F(c[6]), c[0].StartsWith("Melee") ? TypeMaleBot.MaleMelee : TypeMaleBot.MaleRange);
				// Category column plus one: melee 1, staffs 2, guns 3. The same column is cast to
				// ShopItemTypes, so enum values 0–2 are these categories.
				w.weaponId = int.Parse(c[7]) + 1;
				ShopItem((ShopItemTypes)int.Parse(c[7]), w.gameObject, c[8], c[9], c[10], c[11]);
			}

			// One weapon per MON type, with mobility 1, shared by every MON of that type.
			Weapon[] petWeapons = new Weapon[petWeaponTable.Length];
			for (int i = 0; i < petWeapons.Length; i++)
			{
				string[] c = petWeaponTable[i].Split(' ');
				petWeapons[i] = BuildWeapon("Pet/" + c[0], c[1][0], F(c[2]), F(c[3]), F(c[4]), F(c[5]), 1f, TypeMaleBot.Pet);
			}
			foreach (string row in monTable)
			{
				string[] c = row.Split(' ');
				// The type letter's position in "CRT" gives TypeMON 0, 1 or 2. That value selects
				// the pet weapon here and the armour in BuildMon.
				int type = "CRT".IndexOf(c[1][0]);
				// Columns: brain letter, flies ("1" = yes), height.
				GameObject mon = BuildMon(c[0], (TypeMON)type, c[2][0], c[3] == "1", F(c[4]), petWeapons[type]);
				ShopItem(ShopItemTypes.Pet, mon, c[5], c[6], c[7], c[8]);
			}

			// Built after the effects above because BuildPlayer reads deathFx and respawnFx.
			player = BuildPlayer();
			Resources.Register("Player/Male", player);
		}

		/// <summary>
		/// Running counter that gives shop items their display order. It is reset at the start of
		/// RegisterPrefabs.
		/// </summary>
		static int order;

		// the shop's item for a prefab, under its category's folder, with its icon under UI/
		static void ShopItem(ShopItemTypes type, GameObject prefab, string price, string currency, string level, string free)
		{
			// The folder comes from the category's settings, and both the item path and the icon
			// path use it.
			string folder = BaseStoredItem.GetShopCatagorySettings(type).resourcePatch;
			bool pet = type == ShopItemTypes.Pet;
			// Pets drop the suffix: "Pikachu_1" gives id "Pikachu", while the icon keeps it as
			// "Icon_Pikachu_1".
			string id = pet ? prefab.name.Replace("_1", "") : prefab.name;
			BaseStoredItem item = new GameObject(id).AddComponent<BaseStoredItem>();
			item.shopItemType = type;
			item.prefab = prefab;
			item.idItem = id;
			// Examples: "staff_fire" becomes "FIRE", and "Sword_Scourge" becomes "SWORD SCOURGE".
			item.titleName = id.Replace("staff_", "").Replace('_', ' ').ToUpper();
			item.price = int.Parse(price);
			// "k" means crystals; any other letter means coins.
			item.typePrice = currency == "k" ? TypePrice.Crystal : TypePrice.Coins;
			item.playerMinimumLevel = int.Parse(level);
			item.isGiveOnFirstStart = free == "1";
			item.orderNumber = order++;
			item.shopLocalPosition = new Vector3(0f, 1f, 0f);
			Resources.Register(folder + "/" + id, item.gameObject);
			Resources.Register("UI/" + folder + "/" + (pet ? "Icon_" + prefab.name : id), new Texture2D(1, 1));
		}

		/// <summary>
		/// Damage min and max sit in a single ConfigAbility. The melee option shares the same base
		/// option object, so both read the same values.
		/// </summary>
		static Weapon NewWeapon(string name, float min, float max, TypeMaleBot bot)
		{
			GameObject g = new GameObject(name);
			g.AddComponent<PhotonView>();
			Weapon w = g.AddComponent<Weapon>();
			w.ability = g.AddComponent<Ability>();
			w.baseWeaponOption = new BaseWeaponOption { arrConfigAbility = new[] { new ConfigAbility { minValue = min, maxValue = max } } };
			w.melleWeaponOption = new MelleWeaponOption { baseWeaponOption = w.baseWeaponOption };
			w.typeBot = bot;
			return w;
		}

		// a weapon prefab under Prefabs/Weapons/<path>; a projectile weapon also gets its projectile there (<name>_ball)
		static Weapon BuildWeapon(string path, char kind, float min, float max, float cooldown, float reach, float mobility, TypeMaleBot bot)
		{
			// "Melee/Kirka" gives object name "Kirka", and "Pet/PetClaws" gives "PetClaws".
			int slash = path.IndexOf('/');
			Weapon w = NewWeapon(path.Substring(slash + 1), min, max, bot);
			w.timeBetweenAttack = cooldown;
			w.maxRaduisAttack = reach;
			w.factorWeaponToCharacterPosition = mobility;
			// One child 0.8 ahead serves as both the projectile spawn point and the muzzle effect
			// point.
			w.transformPosForProjectile = w.fxMuzzle = Go("Muzzle", w.gameObject, 0, 0, 0.8f).transform;
			// Both S and A send projectiles; A additionally hits all units within radius 3.
			if (kind != 'M')
			{
				w.howUse = HowUseWeapon.SendProjectile;
				Weapon p = NewWeapon(w.name + "_ball", min, max, bot);
				p.tag = "Projectile";
				SphereCollider sphere = p.gameObject.AddComponent<SphereCollider>();
				sphere.radius = 0.7f;
				sphere.isTrigger = true;
				p.typeShootProjectile = TypeShootProjectile.ShootWithTracking;
				p.speedProjectile = 20f;
				// The projectile reacts up to 10 units beyond the weapon's reach.
				p.reactionDistance = reach + 10f;
				p.heightFire = 1f;
				if (kind == 'A')
				{
					p.countTarget = TypeCountTarget.AllInRadius;
					p.maxRaduisRaycast = 3f;
				}
				w.projectilePrefab = p;
				// Registered in the weapon's own folder, for example "Range/staff_fire" gives
				// Prefabs/Weapons/Range/staff_fire_ball.
				Resources.Register("Prefabs/Weapons/" + path.Substring(0, slash + 1) + p.name, p.gameObject);
			}
			Resources.Register("Prefabs/Weapons/" + path, w.gameObject);
			return w;
		}

		static GameObject BuildMon(string name, TypeMON type, char brain, bool flies, float height, Weapon weapon)
		{
			// Registered as MOB/MON/<name>/<name>_1, for example MOB/MON/Pikachu/Pikachu_1.
			GameObject m = new GameObject(name + "_1");
			m.tag = "Pokemon";
			m.AddComponent<PhotonView>();
			CapsuleCollider capsule = m.AddComponent<CapsuleCollider>();
			capsule.height = height + 0.4f;
			capsule.radius = 0.5f;
			// Centred at half the capsule height so the bottom rests on the ground. Example:
			// height 0.8 gives a 1.2 capsule centred at 0.6.
			capsule.center = new Vector3(0f, capsule.height * 0.5f, 0f);
			NavMeshAgent nav = m.AddComponent<NavMeshAgent>();
			GameObject model = Go("Model", m);
			Animator animator = model.AddComponent<Animator>();
			model.AddComponent<FXAnimator>();
			ClipEvent(animator, "IsAttack", "AttackEvent");
			// Hips sit at the MON's height under Model/Root.
			Go("Hips", Go("Root", model), 0, height, 0);

			BaseMOBAnimation animation = m.AddComponent<BaseMOBAnimation>();
			animation.animator = animator;
			GameUnitInfo info = m.AddComponent<GameUnitInfo>();
			info.mobAnimation = animation;
			info.visualRoot = model.transform;
			info.displayName = name;
			info.maxArmorPoints = monArmor[(int)type];
			// The top point is 0.5 above the MON's height.
			info.topTransform = Go("Top", m, 0, height + 0.5f, 0).transform;
			DamageReciver damage = m.AddComponent<DamageReciver>();
			damage.gameUnitInfo = info;

			BaseMOBMotor motor = m.AddComponent<BaseMOBMotor>();
			motor.gameUnitInfo = info;
			motor.baseMOBAnimation = animation;
			motor.navMeshAgent = nav;
			motor.damageReciver = damage;
			// The weapon point is at 70% of the height, 0.4 forward, and it is also the shooting
			// point.
			motor.positionWeapon = Go("WeaponPoint", m, 0, height * 0.7f, 0.4f);
			motor.PointForShoot = motor.positionWeapon.transform;
			motor.weapons = new[] { new AddSettingsWeaponMod { weaponPref = weapon, applyProbability = 1 } };
			motor.typeMON = type;
			motor.pathToPref = "MOB/MON/" + name;
			// For a flying MON, the model is the flying body.
			motor.flyingBody = flies ? model : null;
			motor.timeDelayBeforeCreate = 0.5f;

			// M gives melee AI, B gives boss AI, and any other letter gives range AI.
			BaseMOBAI ai = brain == 'M' ? m.AddComponent<MeleeMOBAI>() : brain == 'B' ? m.AddComponent<BossMeleeMOBAI>() : m.AddComponent<RangeMOBAI>();
			ai.baseMOBMotor = motor;
			// A range AI attacks from as far as its weapon reaches.
			if (ai is RangeMOBAI)
			{
				((RangeMOBAI)ai).rangeAttackDistance = weapon.maxRaduisAttack;
			}
			Resources.Register(motor.pathToPref + "/" + m.name, m);
			return m;
		}

		static GameObject BuildPlayer()
		{
			GameObject p = new GameObject("Male");
			p.tag = "Player";
			CharacterController controller = p.AddComponent<CharacterController>();
			controller.height = 2f;
			controller.radius = 0.4f;
			controller.center = new Vector3(0f, 1f, 0f);
			PhotonView view = p.AddComponent<PhotonView>();

			GameObject model = Go("Model", p);
			Animator animator = model.AddComponent<Animator>();
			// The attack clip sends StrikeFX and then Attack to the model.
			ClipEvent(animator, "IsAttack", "StrikeFX", "Attack");
			WaitForAnimation wait = model.AddComponent<WaitForAnimation>();
			wait.audioPlayer = model.AddComponent<AudioPlayer>();
			GameObject body = Go("FullBody", model);
			SkinnedMeshRenderer skin = body.AddComponent<SkinnedMeshRenderer>();
			skin.material = new Material(Shader.Find("Mobile/Diffuse"));
			GameObject weaponBody = Go("WeaponBody", model);
			GameObject shield = Go("ShieldSphere", p, 0, 1, 0);
			// The shield sphere starts hidden.
			shield.SetActive(false);

			GameUnitInfo info = p.AddComponent<GameUnitInfo>();
			info.visualRoot = model.transform;
			info.maxHitPoints = 100;
			info.maxArmorPoints = 50;
			info.displayName = "Player";
			info.topTransform = Go("Top", p, 0, 2.2f, 0).transform;
			DamageReciver damage = p.AddComponent<DamageReciver>();
			damage.gameUnitInfo = info;

			CharacterAnimation animation = p.AddComponent<CharacterAnimation>();
			CharacterMotor motor = p.AddComponent<CharacterMotor>();
			info.characterAnimation = animation;
			wait.characterMotor = motor;
			animation.skinnedMeshRenderer = skin;
			animation.deathShader = Shader.Find("Custom/Dissolve");
			animation.deathFX = deathFx;
			animation.RespawnFX = respawnFx;
			animation.AnimatorController = animator;
			animation.characterMotor = motor;
			animation.waitForAnimation = wait;
			animation.FullBody = body;
			animation.WeaponBody = weaponBody;
			animation.CapBody = Go("CapBody", model, 0, 1.9f, 0);
			animation.gameUnitInfo = info;
			animation.shieldSphere = shield;

			motor.CharacterController = controller;
			motor.gameUnitInfo = info;
			motor.damageReciver = damage;
			motor.CharacterAnimation = animation;
			// Camera pivot at 1.7, near head height of the 2-unit controller.
			motor.TPSCameraPivot = Go("CameraPivot", p, 0, 1.7f, 0).transform;
			motor.positionWeapon = Go("WeaponHolder", weaponBody, 0.35f, 1.1f, 0.3f);
			motor.Speed = 5f;
			motor.Gravity = 20f;
			motor.defensivePetRadius = 10f;
			motor.offensivePetRadius = 30f;

			// The same motor is driven by the input controller, WeaponPlayer and BotAI.
			p.AddComponent<CharacterInputController>().aMotor = motor;
			WeaponPlayer weapons = p.AddComponent<WeaponPlayer>();
			motor.weaponPlayer = weapons;
			// The PhotonView observes SyncPlayer.
			view.observed = p.AddComponent<SyncPlayer>();
			NavMeshAgent nav = p.AddComponent<NavMeshAgent>();
			nav.speed = 4f;
			BotAI bot = p.AddComponent<BotAI>();
			bot.motor = motor;
			bot.unitInfo = info;
			bot.navAgent = nav;
			bot.weaponPlayer = weapons;
			p.AddComponent<AudioListener>();
			return p;
		}

		// the shop list's button (ItemLoader.buttonItemPrefab)
		static GameObject BuildProductItem()
		{
			// Child objects are the states the shop toggles: selected, not selected, equipped,
			// owned and locked, with the level label under Lock.
			GameObject g = new GameObject("ProductItem");
			ProductItem item = g.AddComponent<ProductItem>();
			item.itemIcon = g.AddComponent<UITexture>();
			item.but = Go("Selected", g);
			item.butNoActiv = Go("NotSelected", g);
			item.equippedSign = Go("Equipped", g);
			item.ownerObject = Go("Owned", g);
			item.lockSign = Go("Lock", g);
			item.lockLevel = Go("LockLevel", item.lockSign).AddComponent<UILabel>();
			item.deistvAfterBuy = whatDoAfterBuy.buyGun;
			item.showByKey = true;
			UIButton choose = Go("Choose", g).AddComponent<UIButton>();
			choose.gameObject.AddComponent<BtnChooseProductItem>();
			return g;
		}
	}
}
