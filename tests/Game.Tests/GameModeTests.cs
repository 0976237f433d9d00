/*
 * End-to-end tests that boot the game on the simulated engine, advance simulated time with Run and
 * feed keys, mouse and clicks through EngineHost, then read results back by hierarchy path as
 * TextMesh text, activation or component state. The GameTest base resets the engine and static
 * state before each test. The checks rest on scene paths and object names, and on how many
 * simulated seconds have passed.
 */
using System.Linq;
using AwesomeEngine.Core.Managers;
using AwesomeEngine.Gameplay.GameMode;
using AwesomeEngine.Tools.Timing;
using RenviRel.Management;
using RenviRel.Management.GameModes.FireFighting;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class GameModeTests : GameTest
	{
		/// <summary>
		/// Lays each listed pin on its side by setting its world rotation to 90 degrees about x,
		/// with no physics involved; pins are found by the paths Pins/Pin0, Pins/Pin1 and so on.
		/// </summary>
		private static void KnockDown(params int[] pins)
		{
			foreach (int pin in pins)
			{
				Find("Pins/Pin" + pin).transform.rotation = Quaternion.Euler(90, 0, 0);
			}
		}

		[Fact]
		public void DartsFromLaunchToFinalScoreAndHighScores()
		{
			// Worked case: pins 0 to 2 in round 1 give 11, pin 3 in round 2 gives 2 and round 3
			// downs none, so the final score, the top high score and the HighScore2 pref are all
			// 13.
			StartDarts();
			Assert.Equal("1", Text("Gui/Round"));
			Assert.True(Active("Hud/CarHud/Launch"));

			EngineHost.PressKey(KeyCode.L);
			Run(0.1f);
			Assert.False(Active("Hud/CarHud"));
			Assert.Null(Find("/Passenger").transform.parent);
			KnockDown(0, 1, 2);
			Run(0.1f);
			Assert.Equal("11", Text("Gui/Score"));
			Assert.True(Active("Gui/Strike"));
			Run(8);
			Click("Menu/NextRound/Next");
			Run(0.2f);

			Assert.Equal("2", Text("Gui/Round"));
			Assert.False(Active("Gui/Strike"));
			Click("Hud/CarHud/Launch");
			Run(0.1f);
			KnockDown(3);
			Run(8.1f);
			Click("Menu/NextRound/Next");
			Run(0.2f);

			Assert.Equal("3", Text("Gui/Round"));
			// Round 3 is never launched by key or button: with the up arrow held, the car HUD is
			// still shown after 4.5 seconds but is gone after 6.
			EngineHost.HoldKey(KeyCode.UpArrow);
			Run(4.5f);
			Assert.True(Active("Hud/CarHud"));
			Run(1.5f);
			Assert.False(Active("Hud/CarHud"));
			EngineHost.ReleaseKey(KeyCode.UpArrow);
			Run(8.1f);

			Assert.Equal("13", Text("Gui/Score"));
			Assert.True(Active("Gui/Restart") && Active("Gui/MainMenu") && Active("Gui/MoreGames"));
			Assert.False(Active("Hud/MainHud/Pause"));
			Assert.Equal(new[] { "Round 1: 11", "Round 2: 2", "Round 3: 0" },
				Find("Gui/Totals").GetComponentsInChildren<TextMesh>().Select(t => t.text));
			Assert.Equal("13", Text("Gui/HighScores/List/First"));
			Assert.Equal("0", Text("Gui/HighScores/List/Second"));
			Assert.True(Get<Camera>("BoardCameras/Board2").enabled);

			Click("Gui/MainMenu");
			Run(0.1f);
			Assert.Equal("MainMenu", Application.loadedLevelName);
			Assert.Equal(13, PlayerPrefs.GetInt("HighScore2"));
			NoErrors();
		}

		[Fact]
		public void TheNextRoundMenu()
		{
			StartDarts();
			EngineHost.PressKey(KeyCode.L);
			Run(8.2f);
			Assert.True(Active("Menu/NextRound"));
			Assert.Equal("Round 1: 0", Text("Gui/Totals/RoundScore(Clone)"));

			Click("Menu/NextRound/Pause");
			Assert.False(Active("Gui/Totals") || Active("Menu/NextRound"));
			Assert.True(Active("Menu/Pause"));
			Click("Menu/Pause/Resume");
			Assert.True(Active("Menu/NextRound") && Active("Gui/Totals"));

			Click("Menu/NextRound/Next");
			Run(0.2f);
			Assert.False(Active("Menu/NextRound"));
			Assert.Equal("2", Text("Gui/Round"));
			Assert.True(Active("Hud/CarHud/Launch"));
		}

		[Fact]
		public void RoundTotalsAreRebuiltWhenTheRoundCountChanges()
		{
			StartDarts();
			var totals = Get<RoundTotals>("Gui/Totals");
			// After two rounds of scores, three scores with 1 must rebuild to three lines whose
			// texts follow the scores, with only the first active; GetComponentsInChildren(true)
			// is needed to see the hidden ones.
			totals.SetScores(new[] { 4, 5 }, 2);

			totals.SetScores(new[] { 1, 2, 3 }, 1);
			Run(0.05f);

			RoundScore[] lines = totals.GetComponentsInChildren<RoundScore>(true);
			Assert.Equal(new[] { "Round 1: 1", "Round 2: 2", "Round 3: 3" }, lines.Select(l => l.GetComponent<TextMesh>().text));
			Assert.Equal(new[] { true, false, false }, lines.Select(l => l.gameObject.activeSelf));
			Assert.Equal(-2, lines[2].transform.position.y - totals.transform.position.y, 3);
		}

		[Fact]
		public void FireFightingFromCountdownToAnExtinguishedBuildingAndTheResult()
		{
			Boot();
			Load("FireFighting");
			Assert.Equal("3", Text("Hud/Countdown/Text"));
			Assert.Equal("CountdownCam3", Get<Animator>("SpawnPoint/IntroCamera").playingState);
			Assert.False(CarManager.Instance.Car.enabled);
			Assert.False(Active("Hud/CarHud"));

			Run(3.1f);
			Assert.Equal("Go!", Text("Hud/Countdown/Text"));
			Assert.True(CarManager.Instance.Car.enabled);
			Assert.True(Active("Hud/CarHud") && Active("Hud/FireFightingHud/Pointer"));
			Assert.Equal("1:59", Text("Hud/FireFightingHud/TimeLeft"));
			var mode = (FireFightingGameMode)Manager<GameModeManager>.Instance.GameMode;
			ExtinguishZone zone = mode.ExtinguishZone;

			// Worked case: with the car 40 units along +x from the zone, the pointer's forward x
			// must be -1, pointing back toward the zone.
			CarManager.Instance.Car.transform.position = zone.transform.position + new Vector3(40, 3, 0);
			Run(0.05f);
			Assert.Equal(-1, Find("Hud/FireFightingHud/Pointer").transform.forward.x, 3);
			CarManager.Instance.Car.transform.position = zone.transform.position;
			Run(0.1f);
			Assert.NotNull(Find("FireFightingGame/Hose(Clone)"));
			Assert.True(zone.BuildingCamera.enabled);
			Assert.False(Active("Hud/CarHud"));

			EngineHost.SetMouse(400, 300, true);
			Run(0.5f);
			EngineHost.SetMouse(400, 300, false);

			Assert.Equal("1", Text("Hud/FireFightingHud/FiresExtinguished"));
			// 139 to 140 seconds is above the 1:59 shown at Go, so putting the fire out added
			// time; the HUD must show the same value.
			Assert.InRange(Timer.TimeStamp.Seconds, 139, 140);
			Assert.Equal(Timer.TimeStamp.ToString(), Text("Hud/FireFightingHud/TimeLeft"));
			Assert.Null(Find("FireFightingGame/Hose(Clone)"));
			Assert.NotEqual(zone, mode.ExtinguishZone);
			Assert.True(Get<Camera>("MainCamera").enabled);

			Run(140);
			Assert.True(Active("Menu/Result"));
			Assert.False(Active("Hud"));
			Assert.Equal("1", Text("Menu/Result/Current"));
			Assert.Equal("1", Text("Menu/Result/Best"));
			Assert.Equal("0", Text("Menu/Result/Last"));

			// Sending OnTimeLimitReached ends the restarted game at once: current falls to 0, best
			// keeps 1 and last becomes the earlier run's 1.
			Click("Menu/Result/Restart");
			Run(3.5f);
			Find("FireFightingGame").SendMessage("OnTimeLimitReached");
			Assert.Equal("0", Text("Menu/Result/Current"));
			Assert.Equal("1", Text("Menu/Result/Best"));
			Assert.Equal("1", Text("Menu/Result/Last"));
			NoErrors();
		}

		[Fact]
		public void AZoneIsNeverPickedTwiceInARow()
		{
			Boot();
			Load("FireFighting");
			Run(3.5f);
			var mode = (FireFightingGameMode)Manager<GameModeManager>.Instance.GameMode;

			for (int job = 0; job < 6; job++)
			{
				ExtinguishZone zone = mode.ExtinguishZone;
				CarManager.Instance.Car.transform.position = zone.transform.position;
				Run(0.1f);
				EngineHost.SetMouse(400, 300, true);
				Run(0.4f);
				EngineHost.SetMouse(400, 300, false);
				Run(0.1f);
				Assert.NotEqual(zone, mode.ExtinguishZone);
				Assert.False(zone.gameObject.activeSelf);
			}
			Assert.Equal("6", Text("Hud/FireFightingHud/FiresExtinguished"));
		}

		[Fact]
		public void TheFireFightingHudMessagesFadeInAndOut()
		{
			Boot();
			Load("FireFighting");
			Run(3.5f);
			var hud = Get<FireFightingHudPart>("Hud/FireFightingHud");

			// 20.7 shows as +20, so it is cut down rather than rounded; alpha is partway up after
			// 0.15 s, at 1 by 0.45 s, fading by 2.95 s and at 0 by 3.95 s.
			hud.ShowTimeEarnedMessage(20.7f);
			Assert.Equal("+20 seconds", Text("Hud/FireFightingHud/TimeEarned"));
			Run(0.15f);
			Assert.InRange(Get<TextMesh>("Hud/FireFightingHud/TimeEarned").color.a, 0.2f, 0.8f);
			Run(0.3f);
			Assert.Equal(1, Get<TextMesh>("Hud/FireFightingHud/TimeEarned").color.a);
			Run(2.5f);
			Assert.InRange(Get<TextMesh>("Hud/FireFightingHud/TimeEarned").color.a, 0.1f, 0.9f);
			Run(1);
			Assert.Equal(0, Get<TextMesh>("Hud/FireFightingHud/TimeEarned").color.a);

			// Shown again while it stays: the earlier showing no longer fades the new one out early.
			hud.ShowTimeEarnedMessage(20);
			Run(1);
			hud.ShowTimeEarnedMessage(20);
			Run(1.8f);
			Assert.Equal(1, Get<TextMesh>("Hud/FireFightingHud/TimeEarned").color.a);
			Run(1.5f);
			Assert.Equal(0, Get<TextMesh>("Hud/FireFightingHud/TimeEarned").color.a);
		}

		[Fact]
		public void TheFireTruckWheelPatch()
		{
			Boot();
			Load("FireFighting");
			// After one frame ImposeRearLeft must take the rear-left wheel's raised height and
			// 40-degree tilt about x while keeping its own x and z.
			var patch = CarManager.Instance.Car.GetComponent<FireTruckWheelPatch>();
			patch.RearLeft.position += new Vector3(0, 0.3f, 0);
			patch.RearLeft.rotation = Quaternion.Euler(40, 0, 0);
			Vector3 before = patch.ImposeRearLeft.position;

			Run(0.05f);

			Assert.Equal(patch.RearLeft.position.y, patch.ImposeRearLeft.position.y, 4);
			Assert.Equal(before.x, patch.ImposeRearLeft.position.x, 4);
			Assert.Equal(before.z, patch.ImposeRearLeft.position.z, 4);
			Assert.Equal(40, patch.ImposeRearLeft.rotation.eulerAngles.x, 2);
		}

		[Fact]
		public void TheDebugOverlay()
		{
			Boot();
			// Both messages, the two-line one as a single entry, appear in order and stay for the
			// next frame; a later message leaves only itself on screen.
			DebugGui.ShowMessage("two\nlines");
			DebugGui.ShowMessage("green", Color.green);
			Run(0.05f);
			Assert.Equal(new[] { "two\nlines", "green" }, EngineHost.LastScreen);
			Run(0.05f);
			Assert.Equal(new[] { "two\nlines", "green" }, EngineHost.LastScreen);

			DebugGui.ShowMessage("next");
			Run(0.05f);
			Assert.Equal(new[] { "next" }, EngineHost.LastScreen);
		}
	}
}
