/*
 * Pauses gameplay and mutes audio while this menu is stacked, and offers resume, restart, quit and
 * a choice of car controller setup. The menu manager calls OnStacked and OnUnstacked as a pair:
 * the first sets volume to 0 and IsPaused to true, and the second restores volume from
 * SoundEnabled and clears the pause. Restart and quit leave through a level load instead, so they
 * restore volume themselves and set AdManager.IsAdPending so the next scene shows an ad. The
 * controller buttons write the setup to the CarHudPart found through HudManager and then redraw
 * the three indicator sprites from it.
 */
using AwesomeEngine.Audio;
using AwesomeEngine.Core;
using AwesomeEngine.Core.Managers;
using AwesomeEngine.Gui.Components;
using AwesomeEngine.Gui.Hud;
using AwesomeEngine.Gui.Menu;
using RenviRel.Gui.Hud.Parts;
using RenviRel.Management;
using UnityEngine;
using Button = AwesomeEngine.Gui.Components.Button;

namespace RenviRel.Gui.Menus
{
	/// <summary>
	/// Menu displayed when game is paused.
	/// </summary>
	public class PauseMenu : Menu
	{
		// Buttons

		public Button buttonResume;
		public Button buttonRestart;
		public Button buttonQuit;
		public Button buttonInputSteeringWheel;
		public Button buttonInputArrows;
		public Button buttonInputGyroscope;

		// Other GUI elements

		public SpriteRenderer indicatorSteeringWheel;
		public SpriteRenderer indicatorArrows;
		public SpriteRenderer indicatorGyroscope;
		/// <summary>
		/// Swapped into the indicators: the enabled sprite marks the current controller setup, and
		/// the disabled sprite marks the other two.
		/// </summary>
		public Sprite spriteStatusEnabled;
		public Sprite spriteStatusDisabled;


		// Monobehaviours



		void Awake ()
		{
			// Map button events
			buttonResume.OnClicked += OnResumeClicked;
			buttonRestart.OnClicked += OnRestartClicked;
			buttonQuit.OnClicked += OnQuitClicked;
			// Resume, restart and quit are wired without a null check and must be assigned; each
			// input button is checked and may be left empty.
			if (buttonInputSteeringWheel != null)
				buttonInputSteeringWheel.OnClicked += OnInputSteeringWheelClicked;
			if (buttonInputArrows != null)
				buttonInputArrows.OnClicked += OnInputArrowsClicked;
			if (buttonInputGyroscope != null)
				buttonInputGyroscope.OnClicked += OnInputGyroscopeClicked;


		}

		void OnEnable ()
		{
			// Refreshes the indicators every time the menu is shown, so they match the current
			// setup even if it changed after the last showing.
			UpdateInputButtons();
		}
		
		void OnResumeClicked (GuiComponent sender)
		{
			AwesomeCore.Instance.IsPaused = false;
			// Unstack this menu, which uses OnUnstacked() to continue gameplay
			MenuManager.Instance.DeactivateMenu();
		}

		void OnRestartClicked (GuiComponent sender)
		{
			// Show ad at scene reload
			AdManager.IsAdPending = true;

			// Restore sounds
			var audioManager = AudioManager.Instance;
			// OnStacked muted the audio; this sets it back to 1 or 0 by the sound setting before
			// the level restarts.
			audioManager.Volume = audioManager.SoundEnabled ? 1f : 0f;

			AwesomeCore.Instance.RestartLevel();
		}

		void OnQuitClicked (GuiComponent sender)
		{
			// Show ad at scene load
			AdManager.IsAdPending = true;

			// Restore sounds
			var audioManager = AudioManager.Instance;
			audioManager.Volume = audioManager.SoundEnabled ? 1f : 0f;

			AwesomeCore.Instance.LoadLevel("MainMenu");
		}

		public override void OnStacked ()
		{
			// Mute all sounds
			AudioManager.Instance.Volume = 0;

			// Stop gameplay
			AwesomeCore.Instance.IsPaused = true;
		}

		public override void OnUnstacked ()
		{
			// Restore sound
			var audioManager = AudioManager.Instance;
			// Full volume when sound is enabled, silence otherwise.
			AudioManager.Instance.Volume = audioManager.SoundEnabled ? 1f : 0f;

			// Continue gameplay
			AwesomeCore.Instance.IsPaused = false;
		}

		void OnSoundClicked (GuiComponent sender)
		{
			var audioManager = AudioManager.Instance;
			audioManager.SoundEnabled = !audioManager.SoundEnabled;
		}

		void OnInputSteeringWheelClicked (GuiComponent sender)
		{
			var hud = HudManager.GetHudPart<CarHudPart>();
			hud.Setup = CarHudPart.ControllerSetup.WheelSlider;
			UpdateInputButtons();
		}

		void OnInputArrowsClicked (GuiComponent sender)
		{
			var hud = HudManager.GetHudPart<CarHudPart>();
			hud.Setup = CarHudPart.ControllerSetup.ArrowPedals;
			UpdateInputButtons();
		}

		void OnInputGyroscopeClicked (GuiComponent sender)
		{
			var hud = HudManager.GetHudPart<CarHudPart>();
			hud.Setup = CarHudPart.ControllerSetup.GyroSliders;
			UpdateInputButtons();
		}

		/// <summary>
		/// Marks the indicator whose setup equals the HUD's current one. With Setup ArrowPedals,
		/// for example, arrows gets spriteStatusEnabled and the wheel and gyroscope get
		/// spriteStatusDisabled. Without a CarHudPart nothing changes, and an unassigned indicator
		/// is skipped.
		/// </summary>
		void UpdateInputButtons ()
		{
			var hud = HudManager.GetHudPart<CarHudPart>();
			if (hud == null)
				return;

			if (indicatorSteeringWheel != null)
				indicatorSteeringWheel.sprite = hud.Setup == CarHudPart.ControllerSetup.WheelSlider ? spriteStatusEnabled : spriteStatusDisabled;
			
			if (indicatorArrows != null)
				indicatorArrows.sprite = hud.Setup == CarHudPart.ControllerSetup.ArrowPedals ? spriteStatusEnabled : spriteStatusDisabled;
			
			if (indicatorGyroscope != null)
				indicatorGyroscope.sprite = hud.Setup == CarHudPart.ControllerSetup.GyroSliders ? spriteStatusEnabled : spriteStatusDisabled;
		}
	}
}
