using UnityEngine;

/// <summary>
/// The darts car: it carries a passenger and launches it forward at the target.
/// </summary>
public class DartsCar : MonoBehaviour
{
	public GameObject _passenger;

	/// <summary>
	/// Added to the car's velocity at launch, along the car's own axes.
	/// </summary>
	public Vector3 LaunchVelocity = new Vector3(0, 4, 12);

	public void LaunchPassenger()
	{
		_passenger.transform.parent = null;
		_passenger.rigidbody.velocity = rigidbody.velocity + transform.rotation * LaunchVelocity;
	}
}
