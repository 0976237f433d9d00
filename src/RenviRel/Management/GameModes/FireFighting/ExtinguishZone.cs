/*
 * Switches a set of fires on and off together with the smoke, and puts out single fires, keeping
 * ActiveFires as the ones still burning. The fires are the children of Fires, which Initialize
 * collects, so it must run first: until then the fire list is empty and ActiveFires is null. On
 * every frame that the main player is within Radius, OnPlayerInPosition is raised again.
 */
using System;
using System.Collections.Generic;
using AwesomeEngine.Core.Managers;
using AwesomeEngine.World;
using UnityEngine;

namespace RenviRel.Management.GameModes.FireFighting
{
	using Camera = UnityEngine.Camera;

	/// <summary>
	/// A burning building: its fires are the children of Fires. While enabled, it tells when the main
	/// player is within Radius.
	/// </summary>
	public class ExtinguishZone : MonoBehaviour
	{
		public Transform Fires;
		public GameObject Smoke;
		public Camera BuildingCamera;
		public float Radius = 10.0f;

		public event Action<ExtinguishZone> OnPlayerInPosition;

		public List<Transform> ActiveFires { get; private set; }

		private readonly List<Transform> allFires = new List<Transform>();

		public void Initialize()
		{
			allFires.Clear();
			for (int i = 0; i < Fires.childCount; i++)
			{
				allFires.Add(Fires.GetChild(i));
			}
			ActiveFires = new List<Transform>();
		}

		public void SetFireAndSmokeEnabled(bool fireEnabled)
		{
			foreach (Transform fire in allFires)
			{
				fire.gameObject.SetActive(fireEnabled);
			}
			// A fresh copy, so ExtinguishFire's removals never shrink allFires.
			ActiveFires = fireEnabled ? new List<Transform>(allFires) : new List<Transform>();
			Smoke.SetActive(fireEnabled);
		}

		public void ExtinguishFire(Transform fire)
		{
			fire.gameObject.SetActive(false);
			ActiveFires.Remove(fire);
		}

		private void Update()
		{
			Player player = Manager<WorldManager>.Instance.MainPlayer;
			// With Radius 10, a player exactly 10 units away counts, and one 10.01 away does not.
			if (player != null && OnPlayerInPosition != null && Vector3.Distance(player.GetTransform().position, transform.position) <= Radius)
			{
				OnPlayerInPosition(this);
			}
		}
	}
}
