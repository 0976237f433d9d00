/*
 * Lets the player spray water at the fires of one ExtinguishZone. SetExtinguishZone must run
 * first: it swaps the main camera for the zone's building camera and starts a zero exposure timer
 * for each active fire. While the left mouse button is held, Update raycasts from the cursor, aims
 * the hose and splash at the nearest hit and adds frame time to every fire collider hit. When the
 * zone has no active fires left, the cameras are swapped back and OnFiresExtinguished is raised.
 */
using System.Collections.Generic;
using AwesomeEngine.Core.Managers;
using AwesomeEngine.Gui.Hud;
using UnityEngine;

namespace RenviRel.Management.GameModes.FireFighting
{
	using Camera = UnityEngine.Camera;

	public class HoseController : MonoBehaviour
	{
		public delegate void FiresExtinguishedHandler(HoseController hoseController);

		public event FiresExtinguishedHandler OnFiresExtinguished;

		public GameObject WaterBeam;
		public GameObject Splash;

		private Camera buildingCamera;
		private ExtinguishZone extinguishZone;

		/// <summary>
		/// Seconds of water each fire collider has received; the time adds up across separate
		/// sprays.
		/// </summary>
		private Dictionary<Collider, float> fireTimes = new Dictionary<Collider, float>();
		
		private Camera prevCamera; 

		private FireFightingHudPart hudPart;

		public void SetExtinguishZone(ExtinguishZone extinguishZone)
		{
			this.extinguishZone = extinguishZone;

			buildingCamera = extinguishZone.BuildingCamera;

			prevCamera = Camera.main;
			prevCamera.enabled = false;

			buildingCamera.enabled = true;

			fireTimes = new Dictionary<Collider, float>();
			foreach (Transform activeFire in extinguishZone.ActiveFires)
			{
				// Without a collider the raycast could never hit the fire, so a BoxCollider is
				// added.
				if (activeFire.collider == null) activeFire.gameObject.AddComponent<BoxCollider>();

				// We need to measure the exposure time of each fire separately
				fireTimes[activeFire.collider] = 0;
			}

			transform.rotation = Quaternion.LookRotation(buildingCamera.transform.forward);

			hudPart = HudManager.GetHudPart<FireFightingHudPart>();
			hudPart.ShowSprayHelpMessage();
		}

		private void ActivateFiresExtinguishedCallback()
		{
			Camera buildCam = extinguishZone.BuildingCamera;
			buildCam.enabled = false;

			prevCamera.enabled = true;

			// Update repeats this check on every frame with the button held. FireFightingGameMode
			// unsubscribes in its handler and destroys the hose, so it reacts only once.
			if (OnFiresExtinguished != null) OnFiresExtinguished(this);
		}

		private void Update()
		{
			if (!Input.GetMouseButton(0))
			{
				return;
			}

			Vector3 camPos = buildingCamera.transform.position;

			Ray waterRay = buildingCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit[] hits = Physics.RaycastAll(waterRay);

			// Nothing hit
			if (hits.Length == 0)
			{
				Splash.SetActive(false);
				return;
			}

			// Find hit that is closest to camera
			float minDistance = Mathf.Infinity;

			RaycastHit nearestHit = new RaycastHit(); 

			foreach (RaycastHit hit in hits)
			{
				if (hit.distance < minDistance)
				{
					nearestHit = hit;
					minDistance = hit.distance;
				}

				// Every hit along the ray counts, not just the nearest one, so fires behind other
				// objects still receive water.
				if (fireTimes.ContainsKey(hit.collider))
				{
					// Extinguish fire if exposed long enough
					if ((fireTimes[hit.collider] += Time.deltaTime) >= 0.2f)
					{
						extinguishZone.ExtinguishFire(hit.collider.transform);
					}
				}
			}

			// Look towards hit point
			Vector3 waterDir = nearestHit.point - camPos;
			Quaternion waterRot = Quaternion.LookRotation(waterDir);
			transform.rotation = waterRot;

			if (!Splash.activeSelf) Splash.SetActive(true);

			// Update splash effect position and rotation
			Splash.transform.position = nearestHit.point;
			Splash.transform.rotation = Quaternion.LookRotation(nearestHit.normal);

			// All fires extinguished?
			if (extinguishZone.ActiveFires.Count == 0) ActivateFiresExtinguishedCallback();
		}
	}
}
