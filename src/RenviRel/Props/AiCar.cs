/*
 * Car subclass that steers toward Target each frame, while throttle still comes from the arrow
 * keys. UpdateInput is overridden as empty, so the base touch, accelerometer and keyboard path is
 * bypassed. With no Target it sets no input.
 */
using UnityEngine;

namespace RenviRel.Props
{
	/// <summary>
	/// Simple AI controller for cars.
	/// </summary>
	public class AiCar : Car 
	{
		public Transform Target;

		protected override void Update()
		{
			base.Update();

			if (Target == null)
			{
				return;
			}

			ResetInput();

			if (Input.GetKey(KeyCode.UpArrow))
			{
				ProcessInputForward();
			}
			else if (Input.GetKey(KeyCode.DownArrow))
			{
				ProcessInputBackward();
			}
			
			// Steer towards the target
			Vector3 targetDir = Target.position - this.transform.position;

			Quaternion lookRotation = Quaternion.LookRotation(targetDir);
			Quaternion inverseForwardRotation = Quaternion.Inverse(this.transform.rotation);
			Quaternion finalRotation = inverseForwardRotation * lookRotation;

			float angle = Vector3.Angle(targetDir, this.transform.forward);
			// A yaw below 180 in the relative rotation means the target lies to the right, giving
			// positive steer. Reverse gear flips the sign. For example, a target 30° off with
			// MaxSteeringAngle 15 gives 2, clamped to 1.
			int dir = (finalRotation.eulerAngles.y < 180) ? 1 : -1;

			if (Gear == -1) dir *= -1;

			SteerInput = Mathf.Clamp((angle / MaxSteeringAngle) * dir, -1.0f, 1.0f);
		}

		public override void UpdateInput()
		{
		}
	}
}
