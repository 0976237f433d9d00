/*
 * Drives the car game through whole scenes from the test base class. Each test boots, loads or
 * starts a level, and feeds input through the engine host as keys, mouse messages, tilt or GUI
 * clicks. It advances time with Run, then checks the audio, ad and car singletons, HUD text, the
 * log and saved player prefs. The Drag helper imitates a touch drag from one fixed screen point,
 * so the slider and wheel expectations below are tied to its pixel offsets. Logged is given a mark
 * from Mark where a message has to come from one particular action.
 */
using AwesomeEngine.Audio;
using AwesomeEngine.Core;
using AwesomeEngine.Tools.Timing;
using RenviRel.Gui.Hud.Parts;
using RenviRel.Management;
using RenviRel.Management.Camera;
using RenviRel.Props;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class MenuAndCarTests : GameTest
	{
		/// <summary>
		/// Presses at screen point (400, 300), then moves by dx, dy and sends a drag, so the
		/// control sees an offset of exactly (dx, dy) on every call. No mouse-up is sent, so the
		/// control stays held until a test sends OnMouseUp itself.
		/// </summary>
		private static void Drag(string path, float dx, float dy)
		{
			EngineHost.SetMouse(400, 300);
			Find(path).SendMessage("OnMouseDown");
			EngineHost.SetMouse(400 + dx, 300 + dy);
			Find(path).SendMessage("OnMouseDrag");
		}

		[Fact]
		public void TheMainMenu()
		{
			Boot();
			Assert.True(Get<Animation>("MainCamera").isPlaying);
			AudioManager audio = AudioManager.Instance;

			// The first click mutes and drops the volume to 0, and the second click restores the
			// volume to 1.
			Click("MainMenu/Sound");
			Assert.False(audio.SoundEnabled);
			Assert.Equal(0, audio.Volume);
			Click("MainMenu/Sound");
			Assert.True(audio.SoundEnabled);
			Assert.Equal(1, audio.Volume);

			Click("MainMenu/MoreGames");
			Assert.True(Logged("OpenURL: https://play.google.com/store/apps/details?id=com.example.moregames"));

			// Escape on the main menu is expected to request a quit after a short run.
			EngineHost.PressKey(KeyCode.Escape);
			Run(0.05f);
			Assert.True(EngineHost.QuitRequested);
		}

		[Fact]
		public void TheLoadingScreenMovesOnAfterASecond()
		{
			Boot();
			Load("Loading");
			// The scene is still loading after 0.8 seconds and is on the main menu after 1.2
			// seconds in all, which pins the hand-over to somewhere near one second.
			Run(0.8f);
			Assert.Equal("Loading", Application.loadedLevelName);
			Run(0.4f);
			Assert.Equal("MainMenu", Application.loadedLevelName);
		}

		[Fact]
		public void TheGamesAdTiming()
		{
			Boot();
			// Booting alone is expected to show the game_over ad through the fuse provider.
			Assert.True(Logged("Showing ad \"game_over\" using AdProvider \"fuse\"."));
			AdManager ads = AdManager.Instance;

			// The mark is taken before Play, so the caching message has to come from starting the
			// game, and no ad may be shown at that point.
			int mark = Mark();
			Click("MainMenu/Play");
			Run(0.1f);
			Assert.True(Logged("Caching ad...", mark));
			Assert.False(Logged("Showing ad...", mark));

			// Only every fourth registered game over is expected to show an ad: runs 4 and 8 give
			// true, and runs 1–3 and 5–7 give false.
			for (int gameOver = 1; gameOver <= 8; gameOver++)
			{
				mark = Mark();
				ads.RegisterGameOver();
				Assert.Equal(gameOver % 4 == 0, Logged("Showing ad...", mark));
			}

			// A second main-menu ad requested right after the first is expected to show nothing.
			ads.ShowMainMenuAd();
			mark = Mark();
			ads.ShowMainMenuAd();
			Assert.False(Logged("Showing", mark));
		}

		[Fact]
		public void DrivingByKeysAndByTouch()
		{
			StartDarts();
			Car car = CarManager.Instance.Car;

			// One second of throttle from standstill is expected to stay in first gear at 25–35
			// km/h, and the HUD mirrors the gear and the rounded mph speed.
			EngineHost.HoldKey(KeyCode.UpArrow);
			Run(1);
			Assert.Equal(1, car.Gear);
			Assert.InRange(car.GetSpeedKmh(), 25, 35);
			Assert.Equal("1", Text("Hud/CarHud/Gear"));
			Assert.Equal(Mathf.RoundToInt(car.GetSpeedMph()) + " mph", Text("Hud/CarHud/SpeedMph"));
			// Steering left gives input -1, and half a second of it is expected to land the yaw in
			// 300–359 degrees, because Euler angles wrap a left turn below zero around to 360.
			EngineHost.HoldKey(KeyCode.LeftArrow);
			Run(0.5f);
			Assert.Equal(-1, car.SteerInput);
			Assert.InRange(car.transform.rotation.eulerAngles.y, 300, 359);
			EngineHost.ReleaseKey(KeyCode.LeftArrow);
			EngineHost.ReleaseKey(KeyCode.UpArrow);

			// The HUD arrow and pedal buttons act as held keys from OnMouseDown until OnMouseUp.
			Find("Hud/CarHud/Arrows/Right").SendMessage("OnMouseDown");
			Find("Hud/CarHud/Pedals/Forward").SendMessage("OnMouseDown");
			Run(0.1f);
			Assert.Equal(1, car.SteerInput);
			Assert.Equal(1, car.MotorInput);
			Find("Hud/CarHud/Arrows/Right").SendMessage("OnMouseUp");
			Find("Hud/CarHud/Pedals/Forward").SendMessage("OnMouseUp");

			var hud = Get<CarHudPart>("Hud/CarHud");
			hud.Setup = CarHudPart.ControllerSetup.WheelSlider;
			// A 60 pixel drag on the accel slider is expected to give motor 0.5, and a -80 pixel
			// drag on the wheel to give steer -0.5, each checked to 3 decimals.
			Drag("Hud/CarHud/SingleSlider/Accel", 0, 60);
			Drag("Hud/CarHud/Wheel/SteeringWheel", -80, 0);
			Run(0.1f);
			Assert.Equal(0.5f, car.MotorInput, 3);
			Assert.Equal(-0.5f, car.SteerInput, 3);
			Find("Hud/CarHud/Wheel/SteeringWheel").SendMessage("OnMouseUp");

			hud.Setup = CarHudPart.ControllerSetup.GyroSliders;
			// A tilt of 0.5 on x is expected to give steer 0.4. A tilt of 0.05 is expected to give
			// exactly 0, so a small tilt near level is ignored.
			EngineHost.SetTilt(new Vector3(0.5f, 0, 0));
			Run(0.1f);
			Assert.Equal(0.4f, car.SteerInput, 3);
			EngineHost.SetTilt(new Vector3(0.05f, 0, 0));
			Run(0.1f);
			Assert.Equal(0, car.SteerInput);
		}

		[Fact]
		public void BrakeBeforeReverseAndTheDecelSliderSplit()
		{
			StartDarts();
			Car car = CarManager.Instance.Car;
			EngineHost.HoldKey(KeyCode.UpArrow);
			Run(1);
			EngineHost.ReleaseKey(KeyCode.UpArrow);

			// Holding down while still rolling forward is expected to brake in gear 1 with no
			// motor. Two seconds later the car is in reverse, and moving backwards, which the
			// negative dot product of velocity and forward shows.
			EngineHost.HoldKey(KeyCode.DownArrow);
			Run(0.1f);
			Assert.Equal(1, car.Gear);
			Assert.Equal(1, car.BrakeInput);
			Assert.Equal(0, car.MotorInput);
			Run(2);
			Assert.Equal(-1, car.Gear);
			Assert.True(Vector3.Dot(car.rigidbody.velocity, car.transform.forward) < 0);
			Assert.Equal("R", Text("Hud/CarHud/Gear"));
			EngineHost.ReleaseKey(KeyCode.DownArrow);

			Get<CarHudPart>("Hud/CarHud").Setup = CarHudPart.ControllerSetup.GyroSliders;
			string decel = "Hud/CarHud/DoubleSliders/Decel";
			// Each Drag starts again from the same point, so the offsets are independent. A 30
			// pixel drag gives brake 0.25 and no handbrake, 90 pixels gives handbrake 0.75 with no
			// brake, and -60 pixels gives motor 0.3 with gear input -1.
			Drag(decel, 0, 30);
			Run(0.05f);
			Assert.Equal(0.25f, car.BrakeInput, 3);
			Assert.Equal(0, car.HandbrakeInput);
			Drag(decel, 0, 90);
			Run(0.05f);
			Assert.Equal(0, car.BrakeInput);
			Assert.Equal(0.75f, car.HandbrakeInput, 3);
			Drag(decel, 0, -60);
			Run(0.05f);
			Assert.Equal(0.3f, car.MotorInput, 3);
			Assert.Equal(-1, car.GearInput);
		}

		[Fact]
		public void AnAiCarSteersTowardsItsTarget()
		{
			StartDarts();
			var ai = Get<AiCar>("AiCar");
			// Right after the start the AI is expected to steer at -3.614 / 30, about -0.12 when
			// checked to 2 decimals, and not to drive yet.
			Run(0.05f);
			Assert.Equal(-3.614f / 30f, ai.SteerInput, 2);
			Assert.Equal(0, ai.MotorInput);

			// Once the player accelerates, the AI drives at full motor and after 3 seconds is
			// expected within x 0–5 and z 30–95.
			EngineHost.HoldKey(KeyCode.UpArrow);
			Run(3);
			Assert.Equal(1, ai.MotorInput);
			Assert.InRange(ai.transform.position.x, 0, 5);
			Assert.InRange(ai.transform.position.z, 30, 95);
			EngineHost.ReleaseKey(KeyCode.UpArrow);

			// Moved to x 100 and facing along +z, the AI is expected to steer at the full -1
			// limit.
			ai.transform.position = new Vector3(100, 0, 95);
			ai.transform.rotation = Quaternion.identity;
			Run(0.05f);
			Assert.Equal(-1, ai.SteerInput);

			ai.transform.position = new Vector3(-2, 0, 105);
			// Turned around at z 105, the AI is still expected to steer to the negative side.
			ai.transform.rotation = Quaternion.Euler(0, 180, 0);
			Run(0.05f);
			Assert.True(ai.SteerInput < 0);
		}

		[Fact]
		public void TheCarHudSetupIsSavedAndApplied()
		{
			StartDarts();
			// Without a saved choice, StartDarts is expected to store ArrowPedals and show only
			// the pedals and arrows.
			Assert.Equal("ArrowPedals", PlayerPrefs.GetString("HudControlSetup"));
			Assert.True(Active("Hud/CarHud/Pedals") && Active("Hud/CarHud/Arrows"));
			Assert.False(Active("Hud/CarHud/Wheel"));

			// The setup is set and the level restarted, so the checks below show that it was saved
			// and applied on reload: wheel and single slider on, pedals and arrows off.
			Get<CarHudPart>("Hud/CarHud").Setup = CarHudPart.ControllerSetup.WheelSlider;
			AwesomeCore.Instance.RestartLevel();
			Run(0.1f);

			Assert.True(Active("Hud/CarHud/Wheel") && Active("Hud/CarHud/SingleSlider"));
			Assert.False(Active("Hud/CarHud/Pedals") || Active("Hud/CarHud/Arrows"));
			// SwitchAccel shows the double sliders while the saved setup stays WheelSlider.
			Click("Hud/CarHud/SwitchAccel");
			Assert.True(Active("Hud/CarHud/DoubleSliders"));
			Assert.Equal("WheelSlider", PlayerPrefs.GetString("HudControlSetup"));

			// The top-down camera is expected 25 units above the car, checked to 3 decimals.
			Click("Hud/CarHud/ToggleCamera");
			Run(0.05f);
			Assert.Equal(CarCameraType.Topdown, CarManager.Instance.CarCameraType);
			Assert.Equal(CarManager.Instance.Car.transform.position.y + 25, Find("MainCamera").transform.position.y, 3);
		}

		[Fact]
		public void AStoredSetupThatIsNotAMemberNameFallsBackToArrowPedals()
		{
			Boot();
			// A saved value that is no enum member is expected to log a warning, rewrite the pref
			// to ArrowPedals and show the pedals.
			PlayerPrefs.SetString("HudControlSetup", "Joystick");
			Click("MainMenu/Play");
			Run(0.1f);

			Assert.True(Logged("Warning: Unable to load controller setup. Using default setup."));
			Assert.Equal("ArrowPedals", PlayerPrefs.GetString("HudControlSetup"));
			Assert.True(Active("Hud/CarHud/Pedals"));
		}

		[Fact]
		public void ThePauseMenu()
		{
			StartDarts();
			// Pausing sets the time scale and the volume to 0, and the arrows indicator matches
			// the default setup.
			Click("Hud/MainHud/Pause");
			Assert.True(Active("Menu/Pause"));
			Assert.Equal(0, Time.timeScale);
			Assert.Equal(0, AudioManager.Instance.Volume);
			Assert.Equal("enabled", Get<SpriteRenderer>("Menu/Pause/IndicatorArrows").sprite.name);

			// Picking the gyroscope in the pause menu swaps the indicator sprites and also
			// switches the live HUD setup.
			Click("Menu/Pause/InputGyroscope");
			Assert.Equal("enabled", Get<SpriteRenderer>("Menu/Pause/IndicatorGyroscope").sprite.name);
			Assert.Equal("disabled", Get<SpriteRenderer>("Menu/Pause/IndicatorArrows").sprite.name);
			Assert.Equal(CarHudPart.ControllerSetup.GyroSliders, Get<CarHudPart>("Hud/CarHud").Setup);

			Click("Hud/MainHud/Pause");
			Click("Menu/Pause/Resume");
			Assert.False(Active("Menu/Pause"));
			Assert.Equal(1, Time.timeScale);
			Assert.Equal(1, AudioManager.Instance.Volume);

			Click("Hud/MainHud/Pause");
			int mark = Mark();
			// Restart from pause is expected to set the time scale back to 1, show an ad and close
			// the menu.
			Click("Menu/Pause/Restart");
			Run(0.1f);
			Assert.Equal(1, Time.timeScale);
			Assert.True(Logged("Showing ad...", mark));
			Assert.False(Active("Menu/Pause"));

			Click("Hud/MainHud/Pause");
			Click("Menu/Pause/Quit");
			Run(0.1f);
			Assert.Equal("MainMenu", Application.loadedLevelName);
		}

		[Fact]
		public void TheGameOverMenu()
		{
			Boot();
			// In this level the pause button is expected to open the game-over menu instead of the
			// pause menu.
			Load("FireFighting");
			Run(4);
			AudioManager.Instance.SoundEnabled = false;
			Click("Hud/MainHud/Pause");
			Assert.True(Active("Menu/GameOver"));
			Assert.Equal(0, Time.timeScale);

			Click("Menu/GameOver/InputSteeringWheel");
			Assert.Equal("enabled", Get<SpriteRenderer>("Menu/GameOver/IndicatorSteeringWheel").sprite.name);
			// With sound turned off, resuming leaves the volume at 0, so Resume follows the sound
			// flag and does not force the volume to 1.
			Click("Menu/GameOver/Resume");
			Assert.Equal(1, Time.timeScale);
			Assert.Equal(0, AudioManager.Instance.Volume);

			AudioManager.Instance.SoundEnabled = true;
			// After 4 + 117 seconds of play the timer is expected at 1–3 seconds. A restart plus
			// 3.5 seconds is expected to put it at 119–120 with no result menu, and the sound back
			// at volume 1.
			Run(117);
			Assert.InRange(Timer.TimeStamp.Seconds, 1, 3);
			Click("Hud/MainHud/Pause");
			Click("Menu/GameOver/Restart");
			Run(3.5f);
			Assert.Equal(1, AudioManager.Instance.Volume);
			Assert.False(Active("Menu/Result"));
			Assert.InRange(Timer.TimeStamp.Seconds, 119, 120);

			Click("Hud/MainHud/Pause");
			// Quit from the game-over menu returns to the main menu with the time scale back at 1.
			Click("Menu/GameOver/Quit");
			Run(0.1f);
			Assert.Equal("MainMenu", Application.loadedLevelName);
			Assert.Equal(1, Time.timeScale);
		}
	}
}
