/*
 * A pause-style menu that freezes the game and mutes audio while it is on the menu stack, and
 * offers resume, restart, quit and a choice of three controller setups. OnStacked sets the volume
 * to zero and pauses. OnUnstacked and the restart and quit handlers restore the volume from the
 * SoundEnabled flag. A controller choice goes to the CarHudPart through its Setup property, which
 * applies and saves it, and the sprite indicators are then redrawn from the HUD's current setup.
 */
using AwesomeEngine.Audio;
using AwesomeEngine.Core;
using AwesomeEngine.Core.Managers;
using AwesomeEngine.Gui.Components;
using RenviRel.Gui.Hud.Parts;
using AwesomeEngine.Gui.Hud;
using AwesomeEngine.Gui.Menu;
using UnityEngine;
using RenviRel.Management;

namespace RenviRel.Gui.Menus {
	public class GameOverMenu : Menu {
		public Button buttonResume;
		public Button buttonRestart;
		public Button buttonQuit;

		public Button buttonInputSteeringWheel;
		public Button buttonInputArrows;
		public Button buttonInputGyroscope;

		public SpriteRenderer indicatorSteeringWheel;
		public SpriteRenderer indicatorArrows;
		public SpriteRenderer indicatorGyroscope;

		public Sprite spriteStatusEnabled;
		public Sprite spriteStatusDisabled;

		void Awake () {
			this.buttonResume.OnClicked += this.OnResumeClicked;
			this.buttonRestart.OnClicked += this.OnRestartClicked;
			this.buttonQuit.OnClicked += this.OnQuitClicked;

			// The three input buttons are optional, but resume, restart and quit are not checked
			// and must be assigned.
			if (buttonInputSteeringWheel != null)
			{
				this.buttonInputSteeringWheel.OnClicked += this.OnInputSteeringWheelClicked;
			}
			
			if (buttonInputArrows != null)
			{
				this.buttonInputArrows.OnClicked += this.OnInputArrowsClicked;
			}
			
			if (buttonInputGyroscope != null)
			{
				this.buttonInputGyroscope.OnClicked += this.OnInputGyroscopeClicked;
			}
		}

		void OnEnable() {
			// Refreshes the indicators each time the menu appears, so they reflect the HUD's
			// current setup.
			this.UpdateInputButtons();
		}

		private void OnResumeClicked (GuiComponent sender) {
			AwesomeCore.Instance.IsPaused = false;
			MenuManager.Instance.DeactivateMenu ();
		}

		private void OnRestartClicked (GuiComponent sender) {
			AdManager.IsAdPending = true;
			// The volume set to 0 in OnStacked is restored before the level loads.
			AudioManager audio = AudioManager.Instance;
			audio.Volume = audio.SoundEnabled ? 1 : 0;
			AwesomeCore.Instance.RestartLevel ();
		}

		private void OnQuitClicked (GuiComponent sender) {
			// The volume set to 0 in OnStacked is restored before the level loads.
			AudioManager audio = AudioManager.Instance;
			audio.Volume = audio.SoundEnabled ? 1 : 0;
			AwesomeCore.Instance.LoadLevel ("MainMenu");
		}

		public override void OnStacked () {
			AudioManager.Instance.Volume = 0;
			AwesomeCore.Instance.IsPaused = true;	
		}

		public override void OnUnstacked () {
			AudioManager audio = AudioManager.Instance;
			
			audio.Volume = audio.SoundEnabled ? 1 : 0;
			AwesomeCore.Instance.IsPaused = false;
		}
		
		private void OnSoundClicked (GuiComponent sender) {
			AudioManager audio = AudioManager.Instance;
			
			// Only the flag flips here, and the volume follows it the next time OnUnstacked,
			// restart or quit applies it.
			audio.SoundEnabled = !audio.SoundEnabled;
		}
		
		private void OnInputSteeringWheelClicked (GuiComponent sender) {
			CarHudPart hud = HudManager.GetHudPart<CarHudPart>();
			// The Setup setter switches the HUD's controls and saves the choice, so it persists
			// across a restart.
			hud.Setup = CarHudPart.ControllerSetup.WheelSlider;
			
			this.UpdateInputButtons();
		}
		
		private void OnInputArrowsClicked (GuiComponent sender) {
			CarHudPart hud = HudManager.GetHudPart<CarHudPart>();
			hud.Setup = CarHudPart.ControllerSetup.ArrowPedals;
			
			this.UpdateInputButtons();
		}
		
		private void OnInputGyroscopeClicked (GuiComponent sender) {
			CarHudPart hud = HudManager.GetHudPart<CarHudPart>();
			hud.Setup = CarHudPart.ControllerSetup.GyroSliders;
			
			this.UpdateInputButtons();
		}
		
		/// <summary>
		/// Does nothing when no CarHudPart is found. Otherwise only the indicator matching the
		/// current setup gets the enabled sprite, and any indicator may be left unassigned.
		/// </summary>
		private void UpdateInputButtons() {
			CarHudPart hud = HudManager.GetHudPart<CarHudPart>();
			
			if (hud == null)
				return;
			
			if (indicatorSteeringWheel != null) {
				indicatorSteeringWheel.sprite = hud.Setup == CarHudPart.ControllerSetup.WheelSlider ? spriteStatusEnabled : spriteStatusDisabled;
			}
			
			if (indicatorArrows != null) {
				indicatorArrows.sprite = hud.Setup == CarHudPart.ControllerSetup.ArrowPedals ? spriteStatusEnabled : spriteStatusDisabled;
			}
			
			if (indicatorGyroscope != null) {
				indicatorGyroscope.sprite = hud.Setup == CarHudPart.ControllerSetup.GyroSliders ? spriteStatusEnabled : spriteStatusDisabled;
			}
		}
	}
}
