/*
 * Builds each scene in code and registers the builders with EngineHost by name. A builder creates
 * GameObjects, adds the game's components and fills the fields a scene file would. Boot makes the
 * Phoenix core with its ad and billing trees plus a Core object that outlives level loads. Darts
 * and FireFighting share GameScene for managers, HUD and main camera, then add their mode and its
 * objects. The helpers create a child at a local position, and Set writes private fields by
 * reflection. Templates and menus that wait to be shown are deactivated once their fields are set.
 */
using System;
using System.IO;
using System.Reflection;
using AwesomeEngine.Audio;
using AwesomeEngine.Core;
using AwesomeEngine.Core.Managers;
using AwesomeEngine.Gameplay.GameMode;
using AwesomeEngine.Gui.Hud;
using AwesomeEngine.Gui.Hud.Components;
using AwesomeEngine.Gui.Hud.Parts;
using AwesomeEngine.Gui.Menu;
using Phoenix;
using Phoenix.Ads;
using Phoenix.Ads.AdProviders;
using Phoenix.Ads.AdProviders.Fuse;
using Phoenix.Billing;
using Phoenix.Billing.Integrations.Unibill;
using Phoenix.Testing;
using RenviRel.Gui.Hud.Components;
using RenviRel.Gui.Hud.Parts;
using RenviRel.Gui.Menus;
using RenviRel.Management;
using RenviRel.Management.Camera;
using RenviRel.Management.GameModes.Default;
using RenviRel.Management.GameModes.FireFighting;
using RenviRel.Props;
using UnityEngine;
using Button = AwesomeEngine.Gui.Components.Button;

namespace Host
{
	/// <summary>
	/// The scenes, built in code from the game's own classes with the fields a Unity scene would set.
	/// </summary>
	public static class Scenes
	{
		/// <summary>
		/// The offline Phoenix settings that Boot hands to PhoenixCore.
		/// </summary>
		public static string SettingsFile = Path.Combine(AppContext.BaseDirectory, "Resources", "PhoenixSettings.xml");

		/// <summary>
		/// Game code loads some of these names itself: "MainMenu" is Boot's start scene and
		/// LoadMenu's next scene, and "Darts" is the game scene for both menus. The host's load
		/// command can reach any of them.
		/// </summary>
		public static void Register()
		{
			EngineHost.RegisterScene("Boot", Boot);
			EngineHost.RegisterScene("MainMenu", MainMenuScene);
			// Loading holds only a LoadMenu, pointed back at MainMenu.
			EngineHost.RegisterScene("Loading", () => Add<LoadMenu>("LoadMenu")._nextScene = "MainMenu");
			EngineHost.RegisterScene("Darts", Darts);
			EngineHost.RegisterScene("FireFighting", FireFighting);
			EngineHost.RegisterScene("SdkTest", SdkTest);
		}

		private static void Boot()
		{
			// The core comes first so the ad and billing objects can be parented beneath it.
			var core = Add<PhoenixCore>("PhoenixCore");
			// Settings are read from the Resources folder beside the host executable and handed
			// over as the Android settings asset.
			core.OfflineSettings = new OfflineSettingsFiletable { AndroidGoogleSettings = TextAsset.FromFile(SettingsFile) };
			core.LoadStartScene = true;
			core.StartScene = "MainMenu";

			// Two AdManager types exist: the Phoenix one here and the game's own on the Core
			// object. The full names keep them apart.
			core.AdManager = Add<Phoenix.Ads.AdManager>("AdManager", core.transform);
			var providers = core.AdManager.AdProviderManager = core.AdManager.gameObject.AddComponent<AdProviderManager>();
			providers.AdProvidersRoot = Obj("AdProviders", core.AdManager.transform).transform;
			var fuse = Add<FuseAdProvider>("Fuse", providers.AdProvidersRoot);
			fuse.FuseSDKObject = Add<FuseSDK>("FuseSDK", fuse.transform);
			// The SDK object is left inactive, so Unity does not wake its components until
			// something activates it.
			fuse.FuseSDKObject.gameObject.SetActive(false);
			Add<GetMoreGamesAdProvider>("GetMoreGames", providers.AdProvidersRoot);

			var billing = core.BillerManager = Add<BillerManager>("Billing", core.transform);
			billing.BillersRoot = Obj("Billers", billing.transform).transform;
			Add<UnibillIntegration>("Unibill", billing.BillersRoot);
			billing.PurchasesRoot = Obj("Purchases", billing.transform).transform;
			var coins = Add<Purchase>("Coins", billing.PurchasesRoot);
			coins.ID = "coins";
			// Coins gets a store-specific product ID override. NoAds has no override and is marked
			// neither consumable nor a currency, while Coins keeps Purchase's defaults for both
			// flags.
			coins.GooglePlay = new Purchase.PurchaseOverride { Override = true, ID = "com.renvirel.coins" };
			var noAds = Add<Purchase>("NoAds", billing.PurchasesRoot);
			noAds.ID = "no_ads";
			noAds.IsConsumable = false;
			noAds.IsCurrency = false;

			var coreRoot = Obj("Core");
			// AwesomeCore keeps its whole GameObject across level loads, so the audio manager,
			// game ad manager and debug GUI added beside it persist too.
			coreRoot.AddComponent<AwesomeCore>();
			coreRoot.AddComponent<AudioManager>();
			coreRoot.AddComponent<RenviRel.Management.AdManager>().GameScene = "Darts";
			coreRoot.AddComponent<DebugGui>().style = new GUIStyle();
		}

		private static void MainMenuScene()
		{
			// Cam tags this camera MainCamera. The Animation component is there for the menu's
			// camera clip, which is only a named empty clip.
			Cam("MainCamera", null, true).gameObject.AddComponent<Animation>();
			var menu = Add<MainMenu>("MainMenu");
			menu.cameraAnimation = new AnimationClip { name = "MenuCamera" };
			menu.GameScene = "Darts";
			menu.buttonPlay = Btn("Play", menu.transform);
			menu.buttonMoreGames = Btn("MoreGames", menu.transform);
			menu.buttonToggleSound = Btn("Sound", menu.transform);
		}

		private static void SdkTest()
		{
			var ads = Add<AdTestGui>("AdTest");
			// Each ad is an interstitial that differs only in name and placement ID.
			ads.MainMenuAd = MakeAd("MainMenuAd", "main_menu", ads.transform);
			ads.EarnCoinsAd = MakeAd("EarnCoinsAd", "earn_coins", ads.transform);
			ads.MoreGamesAd = MakeAd("MoreGamesAd", "more_games", ads.transform);
			Add<SdkTestGui>("SdkTest").ZoneID = "zone-earn-coins";
			Add<TestTarget>("TestTarget");
		}

		private static void Darts()
		{
			// The car template is built inactive by CarPrefab. The passenger sits one unit above
			// it with its own Rigidbody, which LaunchPassenger needs to unparent it and give it a
			// velocity.
			Car car = CarPrefab<Car>("DartsCar");
			var dartsCar = car.gameObject.AddComponent<DartsCar>();
			dartsCar._passenger = Obj("Passenger", car.transform, 0, 1, 0);
			dartsCar._passenger.AddComponent<Rigidbody>();

			var scene = new GameScene(car, Obj("SpawnPoint").transform);
			var next = Add<NextRoundMenu>("NextRound", scene.Menus.transform);
			next.buttonNext = Btn("Next", next.transform);
			next.buttonPause = Btn("Pause", next.transform);
			// Menus are made under scene.Menus and hidden, because MenuManager collects inactive
			// children and activates a menu only when stacking it.
			next.gameObject.SetActive(false);
			scene.Menus.PauseMenu = PauseMenuOf<PauseMenu>("Pause", scene.Menus.transform);

			var mode = Add<DartsGameMode>("DartsGame");
			scene.Modes.GameMode = mode;
			mode.MaxTries = 3;
			mode.LaunchTimeout = 2;
			mode.TimeOut = 8;
			mode.LaunchSound = new AudioClip { name = "Launch" };
			mode.FlySound = new AudioClip { name = "Fly" };
			mode._mainCamera = scene.MainCamera;
			// The third-person camera component is the one GameScene added to the main camera. Its
			// target, CameraStart at (0, 3, -8), matches the camera's own start position.
			mode._camera = scene.MainCamera.gameObject.GetComponent<CarThirdPersonCamera>();
			mode._cameraStartPos = mode._camera.Target = Obj("CameraStart", null, 0, 3, -8).transform;
			mode.PointOfNoReturn = Obj("PointOfNoReturn", null, 0, 0, 40);

			Transform cameras = Obj("BoardCameras").transform, triggers = Obj("CameraTriggers").transform;
			mode._dartBoardCameras = new Camera[3];
			mode._cameraTriggers = new Transform[3];
			// Three disabled board cameras sit at z 55, 70 and 85, each 5 units past a trigger at
			// z 50, 65 and 80. LookatJustin turns each camera towards its static Target once one
			// is set.
			for (int i = 0; i < 3; i++)
			{
				mode._dartBoardCameras[i] = Cam("Board" + i, cameras, false, 6, 3, 55 + 15 * i);
				mode._dartBoardCameras[i].enabled = false;
				mode._dartBoardCameras[i].gameObject.AddComponent<LookatJustin>();
				mode._cameraTriggers[i] = Obj("Trigger" + i, triggers, 0, 0, 50 + 15 * i).transform;
			}

			Transform gui = Obj("Gui").transform;
			var totals = Add<RoundTotals>("Totals", gui);
			// RoundScore is an inactive template carrying the TextMesh and RoundScore components
			// together.
			totals.RoundScorePrefab = Obj("RoundScore");
			totals.RoundScorePrefab.AddComponent<TextMesh>();
			totals.RoundScorePrefab.AddComponent<RoundScore>();
			totals.RoundScorePrefab.SetActive(false);
			var background = Obj("Background", totals.transform);
			background.SetActive(false);
			Set(totals, "_background", background);
			// The mode's private _totals, _highscore, _strike, button and _targets fields are all
			// filled by reflection through Set.
			Set(mode, "_totals", totals);

			var highScores = Add<HighScoreGUI>("HighScores", gui);
			var list = Obj("List", highScores.transform);
			Set(highScores, "_container", list);
			Set(highScores, "_first", Number("First", list.transform));
			Set(highScores, "_second", Number("Second", list.transform));
			Set(highScores, "_third", Number("Third", list.transform));
			list.SetActive(false);
			Set(mode, "_highscore", highScores);

			mode.ScoreText = Number("Score", gui);
			mode.RoundText = Number("Round", gui);
			Set(mode, "_strike", Obj("Strike", gui));
			foreach (string button in new[] { "Restart", "MainMenu", "MoreGames" })
			{
				Button b = Btn(button, gui);
				b.gameObject.SetActive(false);
				// The field name is derived from the button name: "MainMenu" gives
				// "_mainMenuButton", and "MoreGames" gives "_moreGamesButton".
				Set(mode, "_" + char.ToLower(button[0]) + button.Substring(1) + "Button", b);
			}

			var pins = Add<PinManager>("Pins");
			// The pins stand at z 95, six of them at local x -2.5 to 2.5, one unit apart. Points
			// runs parallel to Pins: pin 0 is worth 5, pins 1–2 are worth 3 and pins 3–5 are worth
			// 2.
			pins.transform.position = new Vector3(0, 0, 95);
			pins.Pins = new Transform[6];
			pins.Points = new[] { 5, 3, 3, 2, 2, 2 };
			for (int i = 0; i < pins.Pins.Length; i++)
			{
				pins.Pins[i] = Obj("Pin" + i, pins.transform, i - 2.5f, 0, 0).transform;
			}
			Set(mode, "_targets", pins);

			// The AI car is also built by CarPrefab, so it starts inactive. Unlike the player
			// template, it is placed at x 6, aimed at the pins and activated in the scene.
			AiCar ai = CarPrefab<AiCar>("AiCar");
			ai.transform.position = new Vector3(6, 0, 0);
			ai.Target = pins.transform;
			ai.gameObject.SetActive(true);
		}

		private static void FireFighting()
		{
			Car truck = CarPrefab<Car>("FireTruck");
			var wheels = truck.gameObject.AddComponent<FireTruckWheelPatch>();
			// Rear wheel points sit at z -2, and the impose points 1.5 units further back. Both
			// pairs are at x ±1 and height 0.5.
			wheels.RearLeft = Obj("RearLeft", truck.transform, -1, 0.5f, -2).transform;
			wheels.RearRight = Obj("RearRight", truck.transform, 1, 0.5f, -2).transform;
			wheels.ImposeRearLeft = Obj("ImposeRearLeft", truck.transform, -1, 0.5f, -3.5f).transform;
			wheels.ImposeRearRight = Obj("ImposeRearRight", truck.transform, 1, 0.5f, -3.5f).transform;

			Transform spawn = Obj("SpawnPoint").transform;
			// The intro camera is a child of the spawn point, 4 up and 10 behind, with an
			// Animator. It starts inactive.
			Camera intro = Cam("IntroCamera", spawn, false, 0, 4, -10);
			intro.gameObject.AddComponent<Animator>();
			intro.gameObject.SetActive(false);
			var scene = new GameScene(truck, spawn);

			var hud = Add<FireFightingHudPart>("FireFightingHud", scene.Hud.transform);
			hud.Pointer = Add<ObjectivePointer>("Pointer", hud.transform);
			hud.textFiresExtinguished = Text("FiresExtinguished", hud.transform);
			// Fires start at "0". The three message texts get zero alpha, so they are invisible
			// until their colour is changed.
			hud.textFiresExtinguished.text = "0";
			hud.textTimeLeft = Text("TimeLeft", hud.transform);
			hud.textTimeEarned = Text("TimeEarned", hud.transform);
			hud.textHelpSpray = Text("HelpSpray", hud.transform);
			hud.textHelpFireExtinguished = Text("HelpFireExtinguished", hud.transform);
			foreach (TextMesh message in new[] { hud.textTimeEarned, hud.textHelpSpray, hud.textHelpFireExtinguished })
			{
				message.color = new Color(1, 1, 1, 0);
			}
			var countdown = Add<CountdownHudPart>("Countdown", scene.Hud.transform);
			countdown.textCountdown = Text("Text", countdown.transform);
			countdown.gameObject.SetActive(false);

			// Here the pause slot holds the GameOverMenu, so MainHudPart's pause button stacks the
			// game-over menu.
			scene.Menus.PauseMenu = PauseMenuOf<GameOverMenu>("GameOver", scene.Menus.transform);
			var result = Add<FireFightingResultMenu>("Result", scene.Menus.transform);
			result.textCurrent = Text("Current", result.transform);
			result.textLast = Text("Last", result.transform);
			result.textBest = Text("Best", result.transform);
			result.buttonRestart = Btn("Restart", result.transform);
			result.gameObject.SetActive(false);

			var mode = Add<FireFightingGameMode>("FireFightingGame");
			scene.Modes.GameMode = mode;
			mode.HudPart = hud;
			Transform zones = Obj("Zones").transform;
			// The zones sit at x 40, -40 and 0, all at z 80. Each gets smoke, a disabled building
			// camera 10 behind it, and two fires 5 up at local z 10 and 14 with 2-unit box
			// colliders.
			foreach (var (name, x) in new[] { ("ZoneA", 40f), ("ZoneB", -40f), ("ZoneC", 0f) })
			{
				var zone = Add<ExtinguishZone>(name, zones);
				zone.transform.position = new Vector3(x, 0, 80);
				zone.Smoke = Obj("Smoke", zone.transform, 0, 12, 10);
				zone.BuildingCamera = Cam("BuildingCamera", zone.transform, false, 0, 5, -10);
				zone.BuildingCamera.enabled = false;
				zone.Fires = Obj("Fires", zone.transform).transform;
				for (int i = 0; i < 2; i++)
				{
					Obj("Fire" + i, zone.Fires, 0, 5, 10 + 4 * i).AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
				}
				mode.ExtinguishZones.Add(zone);
			}

			GameObject hose = Obj("Hose");
			// The hose object is an inactive template stored on the mode, and its splash child
			// starts inactive too.
			mode.HoseControllerPrefab = hose.AddComponent<HoseController>();
			mode.HoseControllerPrefab.WaterBeam = Obj("WaterBeam", hose.transform);
			mode.HoseControllerPrefab.Splash = Obj("Splash", hose.transform);
			mode.HoseControllerPrefab.Splash.SetActive(false);
			hose.SetActive(false);
		}

		/// <summary>
		/// What both game scenes share: the managers, the car HUD and the main HUD, the following camera.
		/// </summary>
		private sealed class GameScene
		{
			public readonly MenuManager Menus;
			public readonly HudManager Hud;
			public readonly GameModeManager Modes;
			public readonly Camera MainCamera;

			/// <summary>
			/// Creates the shared objects in a fixed order: World, CarManager, Hud with the car and
			/// main HUD parts, Menu, GameMode and main camera. GameModeManager.Start calls
			/// GameMode.StartGameMode without a null check, so each scene using this class must
			/// assign Modes.GameMode before the first frame.
			/// </summary>
			public GameScene(Car carPrefab, Transform spawnPoint)
			{
				Add<WorldManager>("World");
				var cars = Add<CarManager>("CarManager");
				cars.carPrefab = carPrefab;
				cars.carSpawnPoint = spawnPoint;
				Hud = Add<HudManager>("Hud");
				CarHud(Hud.transform);
				var main = Add<MainHudPart>("MainHud", Hud.transform);
				main.buttonPause = Btn("Pause", main.transform);
				Menus = Add<MenuManager>("Menu");
				Modes = Add<GameModeManager>("GameMode");
				// The main camera is placed at (0, 3, -8) and tagged MainCamera.
				MainCamera = Cam("MainCamera", null, true, 0, 3, -8);
				MainCamera.gameObject.AddComponent<CarThirdPersonCamera>();
			}
		}

		private static void CarHud(Transform hud)
		{
			// Every CarHudPart control is made as a child. The steering and acceleration
			// alternatives are grouped under their own roots, so both sets of sliders can share
			// the name "Accel".
			var part = Add<CarHudPart>("CarHud", hud);
			Transform t = part.transform;
			part.debugButtonSwitchSteering = Btn("SwitchSteering", t);
			part.debugButtonSwitchAccel = Btn("SwitchAccel", t);
			part.buttonToggleCamera = Btn("ToggleCamera", t);
			part.steeringButtonsRoot = Obj("Arrows", t).transform;
			part.buttonLeft = Btn("Left", part.steeringButtonsRoot);
			part.buttonRight = Btn("Right", part.steeringButtonsRoot);
			part.steeringWheelRoot = Obj("Wheel", t).transform;
			part.steeringWheel = Add<SteeringWheel>("SteeringWheel", part.steeringWheelRoot);
			part.accelPedalsRoot = Obj("Pedals", t).transform;
			part.buttonForward = Btn("Forward", part.accelPedalsRoot);
			part.buttonBackward = Btn("Backward", part.accelPedalsRoot);
			part.accelSingleSliderRoot = Obj("SingleSlider", t).transform;
			part.sliderSingleAccel = Add<AccelerationSlider>("Accel", part.accelSingleSliderRoot);
			part.accelDoubleSliderRoot = Obj("DoubleSliders", t).transform;
			part.sliderDoubleAccel = Add<AccelerationSlider>("Accel", part.accelDoubleSliderRoot);
			part.sliderDoubleDecel = Add<AccelerationSlider>("Decel", part.accelDoubleSliderRoot);
			part.textSpeedKmh = Text("SpeedKmh", t);
			part.textSpeedMph = Text("SpeedMph", t);
			part.textGear = Text("Gear", t);
			part.LaunchButton = Btn("Launch", t);
			// The Launch button starts hidden.
			part.LaunchButton.gameObject.SetActive(false);
		}

		/// <summary>
		/// A menu with the pause menu's buttons and input indicators (PauseMenu and GameOverMenu share them).
		/// </summary>
		private static T PauseMenuOf<T>(string name, Transform parent) where T : Menu, new()
		{
			// Fields are set by name: buttonResume, buttonRestart, buttonQuit, then buttonInputX
			// and indicatorX for SteeringWheel, Arrows and Gyroscope. T must declare every one of
			// them, or Set throws.
			var menu = Add<T>(name, parent);
			foreach (string button in new[] { "Resume", "Restart", "Quit" })
			{
				Set(menu, "button" + button, Btn(button, menu.transform));
			}
			foreach (string input in new[] { "SteeringWheel", "Arrows", "Gyroscope" })
			{
				Set(menu, "buttonInput" + input, Btn("Input" + input, menu.transform));
				Set(menu, "indicator" + input, Add<SpriteRenderer>("Indicator" + input, menu.transform));
			}
			// The enabled and disabled status sprites are bare named sprites with no image.
			Set(menu, "spriteStatusEnabled", new Sprite { name = "enabled" });
			Set(menu, "spriteStatusDisabled", new Sprite { name = "disabled" });
			menu.gameObject.SetActive(false);
			return menu;
		}

		/// <summary>
		/// All car components go onto an inactive object, so none of them wake until it is
		/// activated or copied. The CenterOfMass point sits 0.5 up.
		/// </summary>
		private static T CarPrefab<T>(string name) where T : Car, new()
		{
			GameObject car = Obj(name);
			car.AddComponent<Rigidbody>();
			car.AddComponent<CarControl>().CenterOfMass = Obj("CenterOfMass", car.transform, 0, 0.5f, 0).transform;
			car.AddComponent<CarSound>();
			car.AddComponent<CarSettings>();
			car.AddComponent<CarCameras>();
			car.SetActive(false);
			return car.AddComponent<T>();
		}

		private static Ad MakeAd(string name, string placement, Transform parent)
		{
			var ad = Add<Ad>(name, parent);
			ad.PlacementID = placement;
			ad.AdType = AdType.Interstitial;
			return ad;
		}

		/// <summary>
		/// The parent is set before localPosition so the coordinates count from the parent. With a
		/// null parent they are world coordinates.
		/// </summary>
		private static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
		{
			var go = new GameObject(name);
			go.transform.parent = parent;
			go.transform.localPosition = new Vector3(x, y, z);
			return go;
		}

		/// <summary>
		/// Each call creates its own GameObject holding one component of type T.
		/// </summary>
		private static T Add<T>(string name, Transform parent = null) where T : Component, new()
		{
			return Obj(name, parent).AddComponent<T>();
		}

		private static Button Btn(string name, Transform parent)
		{
			return Add<Button>(name, parent);
		}

		private static TextMesh Text(string name, Transform parent)
		{
			return Add<TextMesh>(name, parent);
		}

		/// <summary>
		/// LGNumberSprite writes through GetComponent&lt;TextMesh&gt;, so the TextMesh is added
		/// first.
		/// </summary>
		private static LGNumberSprite Number(string name, Transform parent)
		{
			return Text(name, parent).gameObject.AddComponent<LGNumberSprite>();
		}

		/// <summary>
		/// Only cameras created with main set get the MainCamera tag.
		/// </summary>
		private static Camera Cam(string name, Transform parent, bool main, float x = 0, float y = 0, float z = 0)
		{
			var camera = Obj(name, parent, x, y, z).AddComponent<Camera>();
			if (main)
			{
				camera.gameObject.tag = "MainCamera";
			}
			return camera;
		}

		/// <summary>
		/// Sets a field the way Unity's scene serialization does, private [SerializeField] ones too.
		/// </summary>
		private static void Set(object target, string field, object value)
		{
			// GetField returns null for a misspelled or missing field, and SetValue then throws
			// NullReferenceException. A value of the wrong type throws ArgumentException.
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
		}
	}
}
