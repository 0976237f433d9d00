/*
 * Player that owns one car, spawned by CarManager in Awake and parented under the player by the
 * Car setter. GetTransform returns the car's transform when a car exists, otherwise the player's
 * own.
 */
using AwesomeEngine.Core.Managers;
using AwesomeEngine.Gui.Hud;
using AwesomeEngine.World;
using RenviRel.Gui.Hud.Parts;
using RenviRel.Management;
using RenviRel.Props;
using UnityEngine;

namespace RenviRel.World
{
	/// <summary>
	/// Simple player class that represents the world player.
	/// </summary>
	public class OcPlayer : Player
	{
		private Car car;

		public Car Car
		{
			get { return car; }
			set
			{
				car = value;
				car.transform.parent = this.transform;
			}
		}

		public override Transform GetTransform()
		{
			return Car ? Car.transform : transform;
		}
		
		private void Awake()
		{
			CarManager carManager = Manager<CarManager>.Instance;
			Car car = carManager.SpawnStartingCar();
			this.Car = car;
		}
	}
}
