// Stand-in for the vehicle-physics plugin: a plain car model. Motor input pushes the Rigidbody along the
// car's forward axis in the engaged gear's direction, brakes slow it, steering turns it while it moves.
// A gear engages only when the car has (nearly) stopped; standing without throttle it is in neutral.
using UnityEngine;

public class CarControl : MonoBehaviour
{
	private const float acceleration = 8f, brakeDeceleration = 12f, handbrakeDeceleration = 20f, topSpeed = 30f, stoppedSpeed = 0.2f;

	public float steerMax = 30f;
	public int gearInput;
	public float brakeInput;
	public float handbrakeInput;
	public float motorInput;
	public float steerInput;
	public Transform CenterOfMass;

	private void FixedUpdate()
	{
		CarSound sound = GetComponent<CarSound>();
		Vector3 forward = transform.forward;
		float speed = Vector3.Dot(rigidbody.velocity, forward);
		float dt = Time.deltaTime;

		if (Mathf.Abs(speed) < stoppedSpeed)
		{
			sound.currentGear = motorInput > 0 ? gearInput : 0;
		}
		speed += sound.currentGear * motorInput * acceleration * dt;

		float braking = (Mathf.Abs(brakeInput) * brakeDeceleration + Mathf.Abs(handbrakeInput) * handbrakeDeceleration) * dt;
		speed = speed > 0 ? System.Math.Max(0, speed - braking) : System.Math.Min(0, speed + braking);
		speed = Mathf.Clamp(speed, -topSpeed, topSpeed);

		if (Mathf.Abs(speed) > stoppedSpeed)
		{
			transform.rotation = Quaternion.Euler(0, steerInput * steerMax * dt * System.Math.Sign(speed), 0) * transform.rotation;
		}
		rigidbody.velocity = transform.forward * speed;
	}
}
