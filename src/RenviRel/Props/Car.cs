/*
 * Wraps the CarControl, CarSound, CarSettings and CarCameras components on the same object and
 * turns input into their control values. Awake switches CarSettings to external input and collects
 * the child colliders. UpdateInput clears the inputs, then applies touch, accelerometer and
 * keyboard in that order, so a later source that sets a value overwrites an earlier one. The class
 * also reports speed and whether the car lies upside down at rest.
 */
using System.Collections.Generic;
using AwesomeEngine.Core.Managers;
using AwesomeEngine.Gui.Hud;
using RenviRel.Gui.Hud.Parts;
using UnityEngine;

namespace RenviRel.Props
{
	/// <summary>
	/// Controller that takes player input and updates the car accordingly.
	/// </summary>
	public class Car : MonoBehaviour
	{
		protected float accelerometerSteerSpeed = 0.8f;
		protected float accelerationDeadzone = 0.05f;
		protected float accelerationAngleMax = 90.0f;

		public CarControl CarControl { get; private set; }
		public CarSound CarSound { get; private set; }
		public CarSettings CarSettings { get; private set; }
		public CarCameras CarCameras { get; private set; }

		/// <summary>
		/// Read from CarSound.currentGear. SetAcceleration treats a negative value as reverse and a
		/// positive value as forward.
		/// </summary>
		public int Gear { get { return CarSound.currentGear; } }
		public float MaxSteeringAngle
		{
			get { return CarControl.steerMax; }
			set { CarControl.steerMax = value; }
		}
		public Transform CenterOfMass { get { return CarControl.CenterOfMass; } }

		public HashSet<Collider> Colliders { get; private set; } 

		public int GearInput
		{
			get { return CarControl.gearInput; }
			// Clamped to -1..1, so for example 3 becomes 1.
			set { CarControl.gearInput = Mathf.Clamp(value, -1, 1); }
		}

		public float BrakeInput
		{
			get { return CarControl.brakeInput; }
			set { CarControl.brakeInput = Mathf.Clamp(value, -1.0f, 1.0f); }
		}

		public float HandbrakeInput
		{
			get { return CarControl.handbrakeInput; }
			set { CarControl.handbrakeInput = Mathf.Clamp(value, -1.0f, 1.0f); }
		}

		public float MotorInput
		{
			get { return CarControl.motorInput; }
			set { CarControl.motorInput = Mathf.Clamp(value, -1.0f, 1.0f); }
		}

		public float SteerInput
		{
			get { return CarControl.steerInput; }
			set { CarControl.steerInput = Mathf.Clamp(value, -1.0f, 1.0f); }
		}

		protected virtual void Awake()
		{
			CarControl = GetComponent<CarControl>();
			CarSound = GetComponent<CarSound>();
			CarSettings = GetComponent<CarSettings>();
			CarCameras = GetComponent<CarCameras>();

			CarSettings.externalInput = true;

			// Passing true also collects colliders on inactive children.
			Colliders = new HashSet<Collider>(GetComponentsInChildren<Collider>(true));
		}
		
		protected virtual void Start()
		{
		}

		protected virtual void Update()
		{
		}

		public virtual void UpdateInput()
		{
			// Inputs are reset before the enabled check, so a disabled car receives zero brake,
			// motor and steer input. GearInput is not reset and keeps its last value.
			ResetInput();

			if (!enabled)
			{
				return;
			}

			UpdateInputTouch();
			UpdateInputAccelerometer();
			UpdateInputKeyboard();
		}

		protected void UpdateInputKeyboard()
		{
			if (Input.GetKey(KeyCode.UpArrow))
			{
				ProcessInputForward();
			}
			else if (Input.GetKey(KeyCode.DownArrow))
			{
				ProcessInputBackward();
			}

			if (Input.GetKey(KeyCode.LeftArrow))
			{
				ProcessInputLeft();
			}
			else if (Input.GetKey(KeyCode.RightArrow))
			{
				ProcessInputRight();
			}

			if (Input.GetKey(KeyCode.Space))
			{
				HandbrakeInput = 1.0f;
			}
		}

		protected void UpdateInputTouch()
		{
			CarHudPart carHudPart = HudManager.GetHudPart<CarHudPart>();
			if (carHudPart == null)
			{
				return;
			}

			if (carHudPart.AccelerationInput == CarHudPart.AccelerationMode.Pedals)
			{
				if (carHudPart.buttonForward.IsDown)
				{
					ProcessInputForward();
				}
				else if (carHudPart.buttonBackward.IsDown)
				{
					ProcessInputBackward();
				}
			}

			if (carHudPart.SteeringInput == CarHudPart.SteeringMode.Buttons)
			{
				if (carHudPart.buttonLeft.IsDown)
				{
					ProcessInputLeft();
				}
				else if (carHudPart.buttonRight.IsDown)
				{
					ProcessInputRight();
				}
			}

			if (carHudPart.AccelerationInput == CarHudPart.AccelerationMode.SingleSlider)
			{
				SetAcceleration(carHudPart.sliderSingleAccel.Input);
			}

			if (carHudPart.AccelerationInput == CarHudPart.AccelerationMode.DoubleSliders)
			{
				SetAcceleration(carHudPart.sliderDoubleAccel.Input);

				float brakeAccel = carHudPart.sliderDoubleDecel.Input;

				// A negative decel slider drives backward at 60% strength, so -0.5 becomes -0.3. A
				// positive value up to 0.5 brakes, and anything higher applies the handbrake, so
				// 0.8 gives handbrake 0.8.
				if (brakeAccel < 0.0f)
				{
					SetAcceleration(brakeAccel*0.6f);
				}
				else if (brakeAccel > 0.0f)
				{
					if (brakeAccel <= 0.5f)
						BrakeInput = brakeAccel;
					else
						HandbrakeInput = brakeAccel;
				}
			}

			if (carHudPart.SteeringInput == CarHudPart.SteeringMode.Wheel)
			{	
				SteerInput = carHudPart.steeringWheel.SteeringAngle;
			}
		}

		protected void UpdateInputAccelerometer()
		{
			CarHudPart carHudPart = HudManager.GetHudPart<CarHudPart>();
			if (carHudPart == null || carHudPart.SteeringInput != CarHudPart.SteeringMode.Gyro)
			{
				return;
			}

			float steer = 0.0f;
			// Tilt below 0.05 after scaling by 0.8 is ignored. The ±90 limit sits far above the ±1
			// clamp in SteerInput, so SteerInput ends up as the scaled x; for example, x 0.5 gives
			// steer 0.4.
			Vector3 accel = Input.acceleration*accelerometerSteerSpeed;

			if (Mathf.Abs(accel.x) > accelerationDeadzone)
			{
				steer -= accel.x;
				if (steer > accelerationAngleMax)
				{
					steer = accelerationAngleMax;
				}
				if (steer < -1.0f*accelerationAngleMax)
				{
					steer = -1.0f*accelerationAngleMax;
				}
			}

			SteerInput = -1.0f*steer;
		}

		protected void ResetInput()
		{
			BrakeInput = 0.0f;
			HandbrakeInput = 0.0f;
			MotorInput = 0.0f;
			SteerInput = 0.0f;
		}

		public void ProcessInputForward()
		{
			SetAcceleration(1.0f);
		}

		public void ProcessInputBackward()
		{
			SetAcceleration(-1.0f);
		}

		public void ProcessInputLeft()
		{
			SteerInput = -1.0f;
		}

		public void ProcessInputRight()
		{
			SteerInput = +1.0f;
		}
		
		private void SetAcceleration(float accel)
		{
			// Asking to move against the current gear only brakes fully and leaves the gear
			// unchanged. For example, forward input while Gear is -1 sets BrakeInput 1 and no
			// motor. An input of exactly 0 changes nothing.
			if (accel > 0.0f)
			{
				// Drive up
				if (Gear < 0)
				{
					BrakeInput = 1.0f;
				}
				else
				{
					GearInput = 1;
					MotorInput = accel;
				}
			}
			else if (accel < 0.0f)
			{
				// Drive down
				if (Gear > 0)
				{
					BrakeInput = 1.0f;
				}
				else
				{
					GearInput = -1;
					MotorInput = Mathf.Abs(accel);
				}
			}
		}

		/// <summary>
		/// Only the forward and right projections are used, so vertical velocity such as falling
		/// adds no speed.
		/// </summary>
		private float GetSpeedMs()
		{
			return new Vector2(
				Vector3.Dot(rigidbody.velocity, this.transform.forward),
				Vector3.Dot(rigidbody.velocity, this.transform.right)
			).magnitude;
		}

		public float GetSpeedMph()
		{
			// Conversion factors from m/s: 2.237 for mph and 3.6 for km/h, so 10 m/s gives 36
			// km/h.
			return GetSpeedMs() * 2.237f;
		}

		public float GetSpeedKmh()
		{
			return GetSpeedMs() * 3.6f;
		}

		public bool IsFlipped()
		{
			// Counts as flipped only when the roll angle is between 90 and 270 degrees and both
			// linear and angular speed are below 1.
			float rot = transform.rotation.eulerAngles.z;

			Vector3 velocity = rigidbody.velocity;
			Vector3 angularVelocity = rigidbody.angularVelocity;

			return velocity.magnitude < 1.0f && angularVelocity.magnitude < 1.0f && (rot > 90 && rot < 270);
		}
	}
}
