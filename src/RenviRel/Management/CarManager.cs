using AwesomeEngine.Core.Managers;
using RenviRel.Management.Camera;
using RenviRel.Props;
using UnityEngine;

namespace RenviRel.Management
{
	/// <summary>
	/// Spawns the player's car and feeds it input every frame, also while the car is disabled, so a
	/// disabled car coasts with its inputs reset.
	/// </summary>
	public class CarManager : Manager<CarManager>
	{
		public Car carPrefab;

		/// <summary>
		/// Where the car spawns. Its first child is the intro camera.
		/// </summary>
		public Transform carSpawnPoint;

		public CarCameraType CarCameraType { get; set; }

		public Car Car { get; private set; }

		public Car SpawnStartingCar()
		{
			Car = (Car)Instantiate(carPrefab, carSpawnPoint.position, carSpawnPoint.rotation);

			CarThirdPersonCamera carCamera = FindObjectOfType<CarThirdPersonCamera>();
			if (carCamera != null)
			{
				carCamera.Target = Car.transform;
			}
			return Car;
		}

		private void Update()
		{
			if (Car != null)
			{
				Car.UpdateInput();
			}
		}
	}
}
