/*
 * Drives the in-car HUD. It shows one steering control group and one acceleration control group
 * according to a chosen controller setup, and refreshes the speed and gear text every frame from
 * the current car. UpdateSetup expands a ControllerSetup into a steering mode and an acceleration
 * mode, and UpdateControls then toggles the matching root objects. The setup is stored in
 * PlayerPrefs as its enum name and restored in Awake, while the debug switch handlers change the
 * modes directly without touching or saving it.
 */
using RenviRel.Management;
using RenviRel.Management.Camera;
using UnityEngine;
using AwesomeEngine.Core.Managers;
using AwesomeEngine.Gui.Components;
using AwesomeEngine.Gui.Hud;
using AwesomeEngine.Gui.Hud.Parts;
using RenviRel.Gui.Hud.Components;
using RenviRel.Props;

namespace RenviRel.Gui.Hud.Parts {
	public class CarHudPart : HudPart {
		/// <summary>
		/// UpdateControls shows neither the wheel root nor the buttons root when the mode is Gyro.
		/// </summary>
		public enum SteeringMode {
			Wheel,
			Buttons,
			Gyro
		}
		
		public enum AccelerationMode {
			Pedals,
			SingleSlider,
			DoubleSliders
		}

		public enum ControllerSetup {
			WheelSlider,
			ArrowPedals,
			GyroSliders
		}

		private const string controlSetupKey = "HudControlSetup";
		
		public Button debugButtonSwitchSteering;
		public Button debugButtonSwitchAccel;
		public Button buttonLeft;
		public Button buttonRight;
		public Button buttonForward;
		public Button buttonBackward;
        public Button buttonToggleCamera;
		
		public AccelerationSlider sliderSingleAccel;
		public AccelerationSlider sliderDoubleAccel;
		public AccelerationSlider sliderDoubleDecel;

		public SteeringWheel steeringWheel;

		public Transform accelPedalsRoot;
		public Transform accelSingleSliderRoot;
		public Transform accelDoubleSliderRoot;
		public Transform steeringButtonsRoot;
		public Transform steeringWheelRoot;

		public TextMesh textSpeedKmh;
		public TextMesh textSpeedMph;
		public TextMesh textGear;

		public Button LaunchButton;
		
		private SteeringMode steeringInput;
		private AccelerationMode accelerationInput = AccelerationMode.DoubleSliders;
		private ControllerSetup setup;

		public SteeringMode SteeringInput {
			get {
				return steeringInput;
			}

			set {
				steeringInput = value;
				this.UpdateControls();
			}
		}

		public AccelerationMode AccelerationInput {
			get {
				return accelerationInput;
			}

			set {
				accelerationInput = value;
				this.UpdateControls();
			}
		}

		public ControllerSetup Setup {
			get {
				return setup;
			}

			// Each assignment overwrites both input modes, refreshes the visible controls and
			// writes the choice to PlayerPrefs.
			set {
				setup = value;
				this.UpdateSetup();
				this.SaveSetup();
			}
		}

		void Awake() {
			debugButtonSwitchSteering.OnClicked += this.OnSwitchSteeringClicked;
			debugButtonSwitchAccel.OnClicked += this.OnSwitchAccelClicked;
            if (buttonToggleCamera != null)
            {
                buttonToggleCamera.OnClicked += this.OnToggleCameraClicked;
            }

			// LoadSetup must run before the controls are shown, because it sets both input modes
			// through Setup.
			this.LoadSetup();
			this.UpdateControls();
		}

		private void OnToggleCameraClicked (GuiComponent sender)
		{
			CarManager carManager = CarManager.Instance;
			
			if (carManager == null)
				return;
			
			// Backward switches to Topdown, and any other camera type switches to Backward.
			carManager.CarCameraType = carManager.CarCameraType == CarCameraType.Backward ? CarCameraType.Topdown : CarCameraType.Backward;
		}

		void Update() {
			this.UpdateSpeedIndicators();
		}

		[ContextMenu("Update controls")]
		public void UpdateControls() {
			steeringButtonsRoot.gameObject.SetActive(steeringInput == SteeringMode.Buttons);
			steeringWheelRoot.gameObject.SetActive(steeringInput == SteeringMode.Wheel);
			accelPedalsRoot.gameObject.SetActive (accelerationInput == AccelerationMode.Pedals);
			accelSingleSliderRoot.gameObject.SetActive (accelerationInput == AccelerationMode.SingleSlider);
			accelDoubleSliderRoot.gameObject.SetActive (accelerationInput == AccelerationMode.DoubleSliders);
		}

		private void OnSwitchSteeringClicked (GuiComponent sender) {
			// Toggles between Wheel and Buttons, and from Gyro it goes to Wheel. Setup is left
			// unchanged, so the next LoadSetup restores the saved modes.
			this.steeringInput = this.steeringInput == SteeringMode.Wheel ? SteeringMode.Buttons : SteeringMode.Wheel;	
			this.UpdateControls();
		}
			
		private void OnSwitchAccelClicked (GuiComponent sender) {
			// SingleSlider goes to DoubleSliders, and any other mode, Pedals included, goes to
			// SingleSlider.
			this.accelerationInput = this.accelerationInput == AccelerationMode.SingleSlider ? AccelerationMode.DoubleSliders : AccelerationMode.SingleSlider;
			this.UpdateControls();
		}

		private void UpdateSetup ()
		{
			switch (setup) {
				case ControllerSetup.ArrowPedals:
					this.steeringInput = SteeringMode.Buttons;
					this.accelerationInput = AccelerationMode.Pedals;
					break;
				case ControllerSetup.WheelSlider:
					this.steeringInput = SteeringMode.Wheel;
					this.accelerationInput = AccelerationMode.SingleSlider;
					break;
				case ControllerSetup.GyroSliders:
					this.steeringInput = SteeringMode.Gyro;
					this.accelerationInput = AccelerationMode.DoubleSliders;
					break;
			}

			this.UpdateControls();
		}

		public void SaveSetup() {
			PlayerPrefs.SetString (controlSetupKey, this.setup.ToString());
		}

		public void LoadSetup() {
			// With no stored key, the default ArrowPedals is applied and then saved through the
			// Setup setter.
			if (!PlayerPrefs.HasKey (controlSetupKey)) {
				this.Setup = ControllerSetup.ArrowPedals;
				return;
			}

			string serializedSetupKey = PlayerPrefs.GetString (controlSetupKey);
			ControllerSetup loadedSetup = ControllerSetup.ArrowPedals;

			// Enum.Parse expects the stored enum name. An unknown or malformed string falls back
			// to ArrowPedals, which is then written back over the bad value.
			try {
				loadedSetup = (ControllerSetup)System.Enum.Parse (typeof (ControllerSetup), serializedSetupKey);
			} catch {
				Debug.LogWarning ("Unable to load controller setup. Using default setup.");
			}

			this.Setup = loadedSetup;
		}

		private void UpdateSpeedIndicators() {
			Car car = CarManager.Instance.Car;
			
			if (car == null)
				return;
			
			// Speeds are rounded to the nearest whole number, so 47.6 becomes "48 km/h".
			textSpeedKmh.text = Mathf.RoundToInt (car.GetSpeedKmh()) + " km/h";
			textSpeedMph.text = Mathf.RoundToInt (car.GetSpeedMph()) + " mph";

			// A positive gear shows its number, and zero shows N in green. Any negative gear shows
			// R, so -1 gives a white R.
			textGear.text = car.Gear > 0 ? car.Gear.ToString () : (car.Gear == 0 ? "N" : "R");
			textGear.color = car.Gear == 0 ? Color.green : Color.white;
		}
	}
}
