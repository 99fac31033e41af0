/*
 * Builds the preloader, loading and menu levels, and holds the UI helpers every level shares.
 * UiRoot sets the static ui root that Window parents to, so it must run before any Window or
 * Dialog call. Label, Button and the windows' buttons all go through Widget, which makes a square
 * widget on a new object. Managers creates the shop, pet and weapon managers and returns the
 * WeaponManager, so callers can bind weapon buttons to it. BuildMenu uses these to lay out the
 * lobby's 3D platforms and its windows, with BuildShopWindow and BuildBank making the shop and
 * bank.
 */
using UnityEngine;

namespace Game.Host
{
	// the levels 0 (preloader), 1 (menu) and 2 (loading), and the UI pieces all levels use
	public static partial class Scenes
	{
		// the UI root of the level being built: its children are placed in screen pixels from the screen's centre
		static GameObject ui;

		static void UiRoot()
		{
			ui = Go("UI Root");
			// An orthographic size of 1 shows 2 world units of height, and this scale makes those
			// 2 units one screen height. One local unit is therefore one pixel: on a 720-pixel
			// screen the scale is 1/360, and a child at y 320 lies at about 0.89, inside the
			// visible ±1.
			ui.transform.localScale = Vector3.one * (2f / Screen.height);
			ui.AddComponent<WindowManager>();
			GameObject cam = Go("UICamera", null, 0, 0, -10);
			Camera camera = cam.AddComponent<Camera>();
			// Orthographic, so UI elements keep their pixel size whatever their depth.
			camera.orthographic = true;
			camera.orthographicSize = 1f;
			// UICamera is NGUI's component that turns touches and clicks into events on the
			// widgets this camera sees.
			cam.AddComponent<UICamera>();
		}

		static T Widget<T>(GameObject parent, string name, float x, float y, int size = 100) where T : UIWidget
		{
			T w = Go(name, parent, x, y).AddComponent<T>();
			// Widgets are square, with a side of size pixels, 100 by default.
			w.width = w.height = size;
			return w;
		}

		static UILabel Label(GameObject parent, string name, float x, float y, string text = "")
		{
			// A label gets the default 100-pixel box and an empty text unless one is given.
			UILabel l = Widget<UILabel>(parent, name, x, y);
			l.text = text;
			return l;
		}

		static UISlider Slider(GameObject parent, string name, float x = 0, float y = 0)
		{
			return Go(name, parent, x, y).AddComponent<UISlider>();
		}

		// an NGUI button: its sprite, its caption, and the handler the inspector wires (a script's method)
		static UIButton Button(GameObject parent, string name, float x, float y, MonoBehaviour target, string method, string caption = null, int size = 120)
		{
			// The size applies to the button's sprite, 120 pixels unless the caller gives another.
			UIButton b = Widget<UISprite>(parent, name, x, y, size).gameObject.AddComponent<UIButton>();
			// A null target leaves the button without a handler; the weapon scroll's buttons are
			// built this way.
			if (target != null)
			{
				b.onClick.Add(new EventDelegate(target, method));
			}
			if (caption != null)
			{
				// The caption is a child label named "Caption" at the button's centre; with a null
				// caption there is none.
				Label(b.gameObject, "Caption", 0, 0, caption);
			}
			return b;
		}

		// a window under the UI root; a window the code needs before it is shown stays awake (active, panel alpha 0)
		static T Window<T>(string name, bool awake = false) where T : BaseWindow
		{
			GameObject g = Go(name, ui);
			g.AddComponent<UIPanel>().alpha = 0f;
			T w = g.AddComponent<T>();
			// The active state is set only after both components exist, so a window built with
			// awake false starts inactive with its script already on it.
			g.SetActive(awake);
			return w;
		}

		// a window closed by its OK button (BaseWindow.Hide)
		static T Dialog<T>(string name, string buttonName = "BtnOk") where T : BaseWindow
		{
			T w = Window<T>(name);
			// The OK button sits 150 pixels below centre and calls Hide on the window by name;
			// LoadingWindow passes "BtnClose" as its button name.
			Button(w.gameObject, buttonName, 0, -150, w, "Hide", "OK");
			return w;
		}

		static void BuildPreloader()
		{
			// The progress slider goes under a separate LoadingBar object, not under the
			// Preloader; BuildLoading instead puts it under the loader itself.
			Go("Preloader").AddComponent<Preloader>().progressLoading = Slider(Go("LoadingBar"), "Progress");
		}

		static void BuildLoading()
		{
			GameObject g = Go("LevelLoader");
			g.AddComponent<LevelLoader>().progressLoading = Slider(g, "Progress");
		}

		// the managers every game level has: multiplayer, shop lists, pets, weapons
		static WeaponManager Managers()
		{
			ShopPreloader shop = Go("ShopPreloader").AddComponent<ShopPreloader>();
			// Six categories; each preloader's object is named after its enum value (for example
			// "WeaponMelee") under the shop object, and keeps the type in shopItemType.
			ShopItemTypes[] types = { ShopItemTypes.WeaponMelee, ShopItemTypes.WeaponRange, ShopItemTypes.WeaponPremium, ShopItemTypes.Armor, ShopItemTypes.Skin, ShopItemTypes.Pet };
			shop.categoryPreloaders = new CategoryPreloader[types.Length];
			for (int i = 0; i < types.Length; i++)
			{
				shop.categoryPreloaders[i] = Go(types[i].ToString(), shop.gameObject).AddComponent<CategoryPreloader>();
				shop.categoryPreloaders[i].shopItemType = types[i];
			}
			PetManager pets = Go("PetManager").AddComponent<PetManager>();
			SettingsTypePet[] settings = new SettingsTypePet[3];
			for (int i = 0; i < 3; i++)
			{
				// Each petTypeSettings row is read as HP, attack speed and mobility, with HP
				// truncated to an int (150.7 becomes 150). Row 0 goes to sCloseDD, row 1 to
				// sRangeDD and row 2 to sTank.
				settings[i] = new SettingsTypePet { HP = (int)petTypeSettings[i][0], speedAttack = petTypeSettings[i][1], mobility = petTypeSettings[i][2] };
			}
			pets.sCloseDD = settings[0];
			pets.sRangeDD = settings[1];
			pets.sTank = settings[2];
			// Every slot of the PetManager's petInfos array gets a fresh PetInfo, so that array
			// must already exist with its length set.
			for (int i = 0; i < pets.petInfos.Length; i++)
			{
				pets.petInfos[i] = new PetInfo();
			}
			// The WeaponManager is returned rather than stored, so each level builder can bind its
			// own weapon buttons to it.
			return Go("WeaponManager").AddComponent<WeaponManager>();
		}

		static void BuildMenu()
		{
			// UiRoot comes first because every window below is parented to the root it sets.
			UiRoot();
			WeaponManager weapons = Managers();
			// the multiplayer controller lives on (DontDestroyOnLoad) from the first menu
			MultiplayerController multiplayer = Go("MultiplayerController").AddComponent<MultiplayerController>();
			GameObject cam = Go("Main Camera", null, 0, 1.5f, -6);
			cam.tag = "MainCamera";
			cam.AddComponent<Camera>();

			// 3D lobby: background, the player's platform with his model, five pet platforms, the weapon preview platform
			MainMenuController menu = Go("MainMenuController").AddComponent<MainMenuController>();
			GameObject background = Go("Background", null, 0, 0, 10);
			// The lobby background is marked disable on weak devices, whereas the arena decor in
			// BuildBattle is marked destroy.
			background.AddComponent<ContentTracker>().weakDeviceAction = WeakDeviceActions.disable;
			menu.backgroundMaterial = new Material(Shader.Find("Unlit/Texture"));
			menu.standartBackground = new Texture2D(1, 1);
			menu.bankBackground = new Texture2D(1, 1);
			menu.heightToHide = 7f;
			menu.playerPlatform = Go("PlayerPlatform");
			menu.ourPlayer = BuildMenuModel(menu.playerPlatform);
			GameObject pets = Go("PetPlatforms");
			menu.petPlatforms = new PetPlatformController[5];
			for (int i = 0; i < 5; i++)
			{
				// x = -3 + 1.5i lines the five platforms up at -3, -1.5, 0, 1.5 and 3, all at z 4.
				PetPlatformController platform = Go("PetPlatform" + (i + 1), pets, -3f + 1.5f * i, 0, 4f).AddComponent<PetPlatformController>();
				platform.childObject = Go("Pet", platform.gameObject).transform;
				// Both startIndex and index begin as the slot number.
				platform.startIndex = platform.index = i;
				GameObject zone = Go("PetZone" + (i + 1), platform.gameObject);
				zone.AddComponent<PetPlatformTouchZone>();
				// Each touch zone's button calls Click on the PetPlatformTouchZone on the same
				// object.
				zone.AddComponent<UIButton>().onClick.Add(new EventDelegate(zone.GetComponent<PetPlatformTouchZone>(), "Click"));
				menu.petPlatforms[i] = platform;
			}
			// These three objects are what the bank hides: the player platform, the group of all
			// pet platforms, and the background.
			menu.hideForBank = new[] { menu.playerPlatform, pets, background };
			GameObject weaponPlatform = Go("WeaponPlatform", null, 2.3f, 1f, 0.9f);
			weaponPlatform.AddComponent<PlatformWeapon>().child = Go("Preview", weaponPlatform);

			// windows
			StartGameWindow start = Window<StartGameWindow>("StartGameWindow");
			GameObject s = start.gameObject;
			Button(s, "BtnOffline", 0, 60, start, "OnBtnOfflineClick", "PLAY OFFLINE");
			Button(s, "BtnOnline", 0, -60, start, "OnBtnOnlineClick", "PLAY ONLINE");
			Button(s, "BtnShop", -400, -250, start, "OnBtnShopClick", "SHOP");
			// The money window is the one window that starts both active and at alpha 1, so its
			// counters show from the start.
			IndicatorsMoneyWindow money = Window<IndicatorsMoneyWindow>("IndicatorsMoneyWindow", true);
			money.GetComponent<UIPanel>().alpha = 1f;
			money.coinValueLabel = Label(money.gameObject, "Coins", 300, 320);
			money.crystalValueLabel = Label(money.gameObject, "Crystals", 450, 320);
			money.btnShowBank = Button(money.gameObject, "BtnBank", 560, 320, money, "ShowBank", "+");
			// The start window's BANK button and the money window's "+" button call the same
			// ShowBank.
			Button(s, "BtnBankMenu", 400, -250, money, "ShowBank", "BANK");
			BtnMusic music = Go("Music", s, -550, 300).AddComponent<BtnMusic>();
			// The toggle sits on the music object itself, and its check mark is the MusicOn child.
			music.curTgBtn = music.gameObject.AddComponent<ToggleButton>();
			music.curTgBtn.checkMark = Go("MusicOn", music.gameObject);
			Button(s, "BtnMusicOn", -550, 250, music, "CheckActive", "MUSIC ON");
			Button(s, "BtnMusicOff", -550, 200, music, "CheckDeactive", "MUSIC OFF");
			PlayerMainLevelWidget level = Go("PlayerLevel", s, -300, 320).AddComponent<PlayerMainLevelWidget>();
			level.fillSprite = Widget<UISprite>(level.gameObject, "Fill", 0, -20);
			level.labelLevel = Label(level.gameObject, "Level", 0, 0);
			level.labelExp = Label(level.gameObject, "Exp", 100, 0);
			level.labelName = Label(level.gameObject, "Name", 0, 20);
			RotateZone(s, "RotatePlayer", RotateObjectTypes.PlayerPlatform);

			ChangeSceneWindow scene = Window<ChangeSceneWindow>("ChangeSceneWindow");
			Button(scene.gameObject, "BtnArena1", -200, 0, scene, "OnBtnArena1Click", "FOREST ARENA");
			Button(scene.gameObject, "BtnArena2", 200, 0, scene, "OnBtnArena2Click", "ICE ARENA");
			Button(scene.gameObject, "BtnBack", -550, 300, scene, "OnBtnBackClick", "BACK");

			WindowShopCategory category = Window<WindowShopCategory>("WindowShopCategory");
			string[] names = { "Melee", "Staff", "Gun", "Pet" };
			ShopItemTypes[] types = { ShopItemTypes.WeaponMelee, ShopItemTypes.WeaponRange, ShopItemTypes.WeaponPremium, ShopItemTypes.Pet };
			// The four categories sit at x -300, -100, 100 and 300 with captions MELEES, STAFFS,
			// GUNS and PETS. All four call OnCategoryClick, and the CategoryButton on each carries
			// the type; Staff maps to WeaponRange and Gun to WeaponPremium.
			for (int i = 0; i < 4; i++)
			{
				UIButton b = Button(category.gameObject, "Btn" + names[i], -300 + 200 * i, 0, category, "OnCategoryClick", names[i].ToUpper() + "S");
				CategoryButton c = b.gameObject.AddComponent<CategoryButton>();
				c.shopItemType = types[i];
				c.defaultIcon = Go("DefaultIcon", b.gameObject);
				c.itemIcon = Widget<UITexture>(b.gameObject, "Icon", 0, 20);
			}
			Button(category.gameObject, "BtnBack", -550, 300, category, "BackToMenu", "BACK");

			// The shop window is built awake, and its previous and next buttons are bound to the
			// menu's WeaponManager.
			GameObject shop = BuildShopWindow();
			Button(shop, "BtnPrevWeapon", 250, 0, weapons, "PreviousOurWeapon", "<");
			Button(shop, "BtnNextWeapon", 550, 0, weapons, "NextOurWeapon", ">");
			BuildBank();
			RoomCreateWindow room = Window<RoomCreateWindow>("RoomCreateWindow");
			room.createButton = Button(room.gameObject, "BtnCreate", 0, 0, room, "OnBtnCreateClick", "CREATE");
			Button(room.gameObject, "BtnClose", 0, -150, room, "Hide", "CLOSE");
			MessageBox box = Dialog<MessageBox>("MessageBox");
			box.messageLabel = Label(box.gameObject, "Message", 0, 50);
			DisconnectWindow disconnect = Dialog<DisconnectWindow>("DisconnectWindow");
			disconnect.titleLabel = Label(disconnect.gameObject, "Title", 0, 100);
			disconnect.messageLabel = Label(disconnect.gameObject, "Message", 0, 50);
			// The multiplayer controller gets the disconnect window so it can show it.
			multiplayer.disconnectWindow = disconnect;
			LoadingWindow loading = Dialog<LoadingWindow>("LoadingWindow", "BtnClose");
			loading.labelInfo = Label(loading.gameObject, "Info", 0, 50);
			loading.loaderBar = Go("LoaderBar", loading.gameObject);
		}

		// the lobby's model of the player: shows the equipped weapon and poses (AnimationPlayer); his game scripts stay off
		static GameObject BuildMenuModel(GameObject platform)
		{
			GameObject p = Go("Player", platform);
			p.tag = "Player";
			p.AddComponent<PhotonView>();
			Animator animator = p.AddComponent<Animator>();
			AnimationPlayer pose = p.AddComponent<AnimationPlayer>();
			// One Animator is shared by AnimationPlayer and CharacterAnimation.
			pose.AnimatorController = animator;
			// A tap on the model calls CheckDeath on its AnimationPlayer.
			p.AddComponent<UIButton>().onClick.Add(new EventDelegate(pose, "CheckDeath"));
			CharacterAnimation animation = p.AddComponent<CharacterAnimation>();
			animation.AnimatorController = animator;
			animation.enabled = false;
			CharacterMotor motor = p.AddComponent<CharacterMotor>();
			motor.CharacterAnimation = animation;
			// The weapon holder sits 0.35 right, 1.1 up and 0.3 forward of the model's origin.
			motor.positionWeapon = Go("WeaponHolder", p, 0.35f, 1.1f, 0.3f);
			motor.enabled = false;
			p.AddComponent<WeaponPlayer>();
			return p;
		}

		// a screen zone a finger drag turns a lobby platform with
		static void RotateZone(GameObject parent, string name, RotateObjectTypes type)
		{
			// A 400-pixel square at the parent's centre; RotatePlatformByTouch gets the platform
			// type it turns.
			Widget<UIWidget>(parent, name, 0, 0, 400).gameObject.AddComponent<RotatePlatformByTouch>().rotateObjectType = type;
		}

		static GameObject BuildShopWindow()
		{
			WindowShopGun shop = Window<WindowShopGun>("WindowShopGun", true);
			GameObject s = shop.gameObject;
			ShopController controller = s.AddComponent<ShopController>();
			controller.scrollPanel = Go("Scroll", s, 167, -250).AddComponent<UIPanel>();
			controller.itemLoader = Go("Items", controller.scrollPanel.gameObject).AddComponent<ItemLoader>();
			// The grid lays the shop items out in 120-wide cells inside the scroll panel.
			controller.itemLoader.grid = controller.itemLoader.gameObject.AddComponent<UIGrid>();
			controller.itemLoader.grid.cellWidth = 120f;
			controller.itemLoader.panel = controller.scrollPanel;
			controller.itemLoader.buttonItemPrefab = productItem;
			Button(s, "BtnBack", -550, 300, shop, "BackToMenu", "BACK");
			RotateZone(s, "RotateWeapon", RotateObjectTypes.WeaponPlatform);
			RotateZone(s, "RotatePet", RotateObjectTypes.PetPlatform);
			PlayerLevelWidget level = Go("PlayerLevel", s, -300, 320).AddComponent<PlayerLevelWidget>();
			level.fillSprite = Widget<UISprite>(level.gameObject, "Fill", 0, -20);
			level.labelLevel = Label(level.gameObject, "Level", 0, 0);

			GameObject info = Go("WeaponInfo", s, 400, 100);
			WeaponWidget weapon = info.AddComponent<WeaponWidget>();
			WeaponUpgradeWidget upgrade = info.AddComponent<WeaponUpgradeWidget>();
			// The seven labels stack 30 pixels apart from y 150 down to -30, and their order fixes
			// the indexes used below: 0 is the name and 6 the buy caption.
			UILabel[] labels = new UILabel[7];
			string[] names = { "Name", "Damage", "Speed", "Mobility", "Distance", "Price", "BuyCaption" };
			for (int i = 0; i < labels.Length; i++)
			{
				labels[i] = Label(info, names[i], 0, 150 - 30 * i);
			}
			upgrade.weaponNameLabel = labels[0];
			upgrade.damageLabel = labels[1];
			upgrade.speedLabel = labels[2];
			upgrade.mobilityLabel = labels[3];
			upgrade.distanceLabel = labels[4];
			// the equipped weapon's stats (the model's weapon) in their own column
			weapon.weaponNameLabel = Label(info, "EquippedName", -250, 150);
			weapon.damageLabel = Label(info, "EquippedDamage", -250, 120);
			weapon.speedLabel = Label(info, "EquippedSpeed", -250, 90);
			weapon.mobilityLabel = Label(info, "EquippedMobility", -250, 60);
			weapon.distanceLabel = Label(info, "EquippedDistance", -250, 30);
			upgrade.priceLabel = labels[5];
			upgrade.buyOrUpgradeLabel = labels[6];
			upgrade.buyOrUpgradeButton = Button(info, "BtnBuy", 0, -100, upgrade, "OnBtnBuyOrUpgrade");
			upgrade.coinPic = Go("CoinPic", info);
			upgrade.crystalPic = Go("CrystalPic", info);
			upgrade.textBuy = "BUY";
			upgrade.textUpgrade = "UPGRADE";
			WeaponSetButton set = Go("WeaponSet", info).AddComponent<WeaponSetButton>();
			// The set button's caption is an empty child label that the set script fills from
			// equipText or equippedText.
			set.setButton = Button(info, "BtnSet", 0, -160, set, "OnClick");
			set.label = Label(set.setButton.gameObject, "Caption", 0, 0);
			set.equipText = "EQUIP";
			set.equippedText = "EQUIPPED";
			weapon.weaponSetButton = set;

			GameObject petInfo = Go("PetInfo", s, 400, -200);
			PetWidget pet = petInfo.AddComponent<PetWidget>();
			PetUpgradeWidget petUpgrade = petInfo.AddComponent<PetUpgradeWidget>();
			// Chained assignments make PetWidget and PetUpgradeWidget share the same five labels.
			pet.labelPetName = petUpgrade.labelPetName = Label(petInfo, "PetName", 0, 150);
			pet.labelType = petUpgrade.labelType = Label(petInfo, "PetType", 0, 120);
			pet.labelHealth = petUpgrade.labelHealth = Label(petInfo, "PetHealth", 0, 90);
			pet.labelDamage = petUpgrade.labelDamage = Label(petInfo, "PetDamage", 0, 60);
			pet.labelMobility = petUpgrade.labelMobility = Label(petInfo, "PetMobility", 0, 30);
			pet.coinObject = Go("CoinPic", petInfo);
			pet.crystalObject = Go("CrystalPic", petInfo);
			PetSetButton petSet = Go("PetSet", petInfo).AddComponent<PetSetButton>();
			petSet.setButton = Button(petInfo, "BtnPetSet", 0, -60, petSet, "OnClick");
			petSet.labelText = Label(petSet.setButton.gameObject, "Caption", 0, 0);
			petSet.priceObject = Go("Price", petInfo);
			// The price label lives under priceObject, which is held by the set button script.
			pet.priceLabel = Label(petSet.priceObject, "PetPrice", 0, 0);
			petSet.textBuy = "BUY";
			petSet.textSet = "SET";
			petSet.textEquipped = "EQUIPPED";
			pet.petSetButton = petSet;
			return s;
		}

		static void BuildBank()
		{
			BankWindow bank = Window<BankWindow>("BankWindow");
			GameObject b = bank.gameObject;
			BankController controller = b.AddComponent<BankController>();
			bank.winCoinsObj = Go("CoinProducts", b);
			bank.winCrytalsObj = Go("CrystalProducts", b);
			// the tab shown first is crystals (OnEnable); CrystalsClick leaves it and shows the coins, CoinsClick goes back
			bank.myButtonCoin = Button(b, "BtnCoinsTab", -200, 250, bank, "CrystalsClick", "COINS");
			bank.myButtonCrystal = Button(b, "BtnCrystalsTab", 200, 250, bank, "CoinsClick", "CRYSTALS");
			Button(b, "BtnBack", -550, 300, bank, "BackToMenu", "BACK");
			for (int i = 0; i < bankTable.Length; i++)
			{
				string[] c = bankTable[i].Split(' ');
				// Each bankTable row is "id coins crystals". A row with coins "0" goes to the
				// crystals tab, and any other to the coins tab. x = -300 + 300 × (i % 2) puts even
				// rows at -300 and odd rows at 0, counted over the whole table, not per tab.
				ProductInfo product = Go("Product_" + c[0], c[1] == "0" ? bank.winCrytalsObj : bank.winCoinsObj, -300 + 300 * (i % 2), 0).AddComponent<ProductInfo>();
				// One id serves as the product id for all three stores.
				product.ProductIdIOS = product.ProductIdGoogle = product.ProductIdAmazone = c[0];
				// int.Parse throws on a field that is not an integer, which stops the bank build.
				product.AmountCoins = int.Parse(c[1]);
				product.AmountCrystals = int.Parse(c[2]);
				product.LabelAmount = Label(product.gameObject, "Amount", 0, 50);
				product.BtnBuy = Button(product.gameObject, "BtnBuy_" + c[0], 0, -50, product, "BtnClick", "BUY");
				controller.listProducts.Add(product);
			}
		}
	}
}
